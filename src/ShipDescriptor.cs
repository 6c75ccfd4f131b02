/*
 * Maps each ship type to its display name and default weapon in the static GAME_SHIPS table;
 * AMOUNT has no entry, so looking it up there throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class ShipDescriptor
{
    /// <summary>
    /// At most Session.MAX_PARTS_TO_UNLOCK_SHIP.Length types.
    /// </summary>
    public enum SHIP_TYPE
    {
        BASIC,
        HEAVY,
        /// <summary>
        /// Equals the number of real types before it, 2.
        /// </summary>
        AMOUNT
    }

    public static readonly Dictionary<SHIP_TYPE, ShipDescriptor> GAME_SHIPS = new Dictionary<SHIP_TYPE, ShipDescriptor>
    {
        {SHIP_TYPE.BASIC, new ShipDescriptor("Basic", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL)},
        {SHIP_TYPE.HEAVY, new ShipDescriptor("Heavy", WeaponDescriptor.WEAPON_TYPE.PLAYER_HEAVY)}
    };

    public string name;
    public WeaponDescriptor.WEAPON_TYPE defaultWeapon;

    public ShipDescriptor(string _name, WeaponDescriptor.WEAPON_TYPE _defaultWeapon)
    {
        name = _name;
        defaultWeapon = _defaultWeapon;
    }
}
