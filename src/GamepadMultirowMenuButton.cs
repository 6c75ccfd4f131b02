using UnityEngine.UI;

/// <summary>
/// A button in a row of a GamepadMultiRowMenu; indexX is its column.
/// </summary>
public class GamepadMultirowMenuButton : Button
{
    public int indexX;
    public GamepadMultiRowMenu parentMenu;
}
