using UnityEngine;

/// <summary>
/// Flies a ship for its player; an ally's ship belongs to the player it escorts.
/// </summary>
public class ShipController : MonoBehaviour
{
    public int playerNum;
}
