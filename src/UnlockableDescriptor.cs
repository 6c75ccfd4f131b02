public class UnlockableDescriptor
{
    /// <summary>
    /// Unlocked in this order as run scores add up; saved as a byte.
    /// </summary>
    public enum UNLOCKABLE_TYPE : byte
    {
        NONE,
        HEAVY_SHIP,
        INSANE_DIFFICULTY,
        AMOUNT
    }

    /// <summary>
    /// Indexed by the type being worked towards from.
    /// </summary>
    private static readonly ulong[] NEXT_UNLOCKABLE_EXP = { 20000, 50000, 100000 };

    /// <summary>
    /// The experience that must be passed while at this type to reach the next one.
    /// </summary>
    public static ulong getNextUnlockableExp(UNLOCKABLE_TYPE type)
    {
        return NEXT_UNLOCKABLE_EXP[(int)type];
    }
}
