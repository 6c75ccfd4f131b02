/// <summary>
/// The characters that fly in a team and talk in conversations, with their unlock levels.
/// </summary>
public class AllyDescriptor
{
    /// <summary>
    /// Save version 0 knew only the first four; the order is the save file's.
    /// </summary>
    public enum AType
    {
        PLAYER,
        ALLIGATOR_PRIEST,
        GENTLEMAN_SNAKE,
        HUMAN_VETERAN,
        OXELG_SAMURAI,
        OWL_BRUTE,
        UNKILLABLE_GIRL,
        AMOON_GOD,
        NONE,
        AMOUNT
    }

    public enum AllyUnlockStatus : short
    {
        LOCKED,
        UNLOCKED_BASIC,
        KNOW_MORE,
        KNOW_ALL
    }

    /// <summary>
    /// Translation key prefixes, indexed by AType.
    /// </summary>
    private static readonly string[] KEY_PREFIXES = { "robo", "priest", "snake", "veteran", "samurai", "owl", "girl", "amoon" };

    /// <summary>
    /// A portrait is named after its character and mood: "priest_normal" gives "priest_name".
    /// </summary>
    public static string getNameFromPortrait(string portrait)
    {
        return portrait.Split('_')[0] + "_name";
    }

    /// <summary>
    /// One description per unlock level: "priest_description_2" at KNOW_MORE.
    /// </summary>
    public static string GetRelevantDescription(AType ally, AllyUnlockStatus status)
    {
        return KEY_PREFIXES[(int)ally] + "_description_" + (int)status;
    }
}
