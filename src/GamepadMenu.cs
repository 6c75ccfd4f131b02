using UnityEngine;

/// <summary>
/// A menu that one player's gamepad drives; it takes input only while interactable.
/// </summary>
public class GamepadMenu : MonoBehaviour
{
    public int pNum;
    public bool interactable = true;

    /// <summary>
    /// Every activation turns the menu on again for the player that pNum names.
    /// </summary>
    void OnEnable()
    {
        TurnOn();
    }

    public void TurnOn()
    {
        interactable = true;
    }
}
