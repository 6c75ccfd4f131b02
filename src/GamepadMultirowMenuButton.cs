using UnityEngine.UI;

/// <summary>
/// A button in a row of a GamepadMultiRowMenu; indexX is its column.
/// </summary>
public class GamepadMultirowMenuButton : Button
{
    public int indexX;
    public GamepadMultiRowMenu parentMenu;

    /// <summary>
    /// As the event system does, the scripts on the button selected before get OnDeselect and
    /// those on this one OnSelect; selecting the selected button again changes nothing.
    /// </summary>
    public override void Select()
    {
        Button previous = selected;
        if (previous == this)
        {
            return;
        }
        base.Select();
        if (previous != null)
        {
            previous.gameObject.SendMessage("OnDeselect");
        }
        gameObject.SendMessage("OnSelect");
    }
}
