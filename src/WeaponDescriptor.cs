/// <summary>
/// Weapon kinds that ShipDescriptor names as each ship's default weapon.
/// </summary>
public class WeaponDescriptor
{
    public enum WEAPON_TYPE
    {
        PLAYER_NORMAL,
        PLAYER_HEAVY
    }
}
