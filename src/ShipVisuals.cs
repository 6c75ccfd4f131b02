using UnityEngine;

/// <summary>
/// The look of a player's or an ally's ship, beside the controller that flies it.
/// </summary>
public class ShipVisuals : MonoBehaviour
{
    public ShipController sc;
}
