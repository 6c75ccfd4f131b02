public class PickupDescriptor
{
    /// <summary>
    /// Saved as a uint; the order is the save file's.
    /// </summary>
    public enum PICKUP_TYPE : uint
    {
        PLUS_PRIEST_DAMAGE,
        PLUS_BULLET_DAMAGE_I,
        PLUS_BULLET_DAMAGE_II,
        PLUS_DAMAGE_MINUS_HP,
        JACK_DAMAGE_BOOST,
        OXELG_DAMAGE_BOOST,
        OWL_DAMAGE_BOOST,
        GIRL_DAMAGE_BOOST
    }
}
