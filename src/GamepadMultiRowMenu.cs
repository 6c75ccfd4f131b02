/// <summary>
/// A gamepad menu laid out in rows of buttons.
/// </summary>
public class GamepadMultiRowMenu : GamepadMenu
{
    public class Row
    {
        public GamepadMultirowMenuButton[] buttons;
    }

    public Row[] rows;

    public void TurnOff()
    {
        interactable = false;
    }
}
