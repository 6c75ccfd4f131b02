/*
 * Save writes every option to the given BinaryWriter in one fixed sequence, and Load reads that
 * sequence back, checking the file's version before each later group so that an older file is read
 * only as far as it goes. The per-player arrays are walked together by one index, player by
 * player.
 */
using System.IO;

/// <summary>
/// The player's options, saved inside the session file; Load reads what Save writes, in the same
/// order, and a field newer than the file's version keeps its default.
/// </summary>
public class Settings
{
    /// <summary>
    /// Stored as its int value, so the order of the members is part of the file; NOT_SELECTED is 0.
    /// </summary>
    public enum SupportedLanguage
    {
        NOT_SELECTED,
        EN,
        RU
    }

    public const string SCREEN_SHAKE_STR_OFF = "screen_shake_off";

    public bool soundOn = true;
    public bool musicOn = true;
    public float soundVolume = 1f;
    public float musicVolume = 0.8f;

    public int screenW = 1920;
    public int screenH = 1080;
    public bool isFullscreen = true;

    /// <summary>
    /// 0 short, 1 medium, 2 long.
    /// </summary>
    public short dialogueDuration = 1;
    public bool dialogueSlowdown = true;

    public bool screenshakeEnabled = true;
    public float screenshakeAmount = 1f;

    /// <summary>
    /// Per player, one slot for each of Session.MAX_PLAYER_AMOUNT.
    /// </summary>
    public float[] vibrationAmount = { 1f, 1f };
    /// <summary>
    /// Must be at least as long as vibrationAmount, since Save and Load index all three arrays by
    /// its length.
    /// </summary>
    public bool[] controlAcceleration = { true, true };
    public bool[] gamepadStickLimitsMovement = { false, false };

    public bool playTutorial = true;
    public bool skipDeathAnim = false;
    public bool skipPlotConversations = false;

    public SupportedLanguage currentLanguage = SupportedLanguage.NOT_SELECTED;

    public void Save(BinaryWriter writer)
    {
        writer.Write(soundOn);
        writer.Write(musicOn);
        writer.Write(soundVolume);
        writer.Write(musicVolume);
        writer.Write(screenW);
        writer.Write(screenH);
        writer.Write(isFullscreen);

        //Session.Version.EXTRA_SETTINGS
        writer.Write(dialogueDuration);
        writer.Write(screenshakeEnabled);
        writer.Write(screenshakeAmount);
        // Each player's three values are written together as a float and two bools, 6 bytes, so
        // two players take 12 bytes.
        for (int i = 0; i < vibrationAmount.Length; i++)
        {
            writer.Write(vibrationAmount[i]);
            writer.Write(controlAcceleration[i]);
            writer.Write(gamepadStickLimitsMovement[i]);
        }
        writer.Write(playTutorial);
        writer.Write(skipDeathAnim);
        writer.Write(skipPlotConversations);

        //Session.Version.LANGUAGE_SUPPORT
        writer.Write((int)currentLanguage);

        //Session.Version.DIALOGUE_SLOWDOWN
        writer.Write(dialogueSlowdown);
    }

    /// <summary>
    /// Nothing in the stream marks a field, so every read must match Save's type and order; one
    /// read out of place shifts every value after it.
    /// </summary>
    public void Load(BinaryReader reader, int saveVer)
    {
        soundOn = reader.ReadBoolean();
        musicOn = reader.ReadBoolean();
        soundVolume = reader.ReadSingle();
        musicVolume = reader.ReadSingle();
        screenW = reader.ReadInt32();
        screenH = reader.ReadInt32();
        isFullscreen = reader.ReadBoolean();

        // A file from before EXTRA_SETTINGS holds only the seven values above for the settings.
        if (saveVer >= Session.Version.EXTRA_SETTINGS)
        {
            dialogueDuration = reader.ReadInt16();
            screenshakeEnabled = reader.ReadBoolean();
            screenshakeAmount = reader.ReadSingle();
            // The slot count comes from this object's array, not from the file, so the file must
            // have been written with the same count.
            for (int i = 0; i < vibrationAmount.Length; i++)
            {
                vibrationAmount[i] = reader.ReadSingle();
                controlAcceleration[i] = reader.ReadBoolean();
                gamepadStickLimitsMovement[i] = reader.ReadBoolean();
            }
            playTutorial = reader.ReadBoolean();
            skipDeathAnim = reader.ReadBoolean();
            skipPlotConversations = reader.ReadBoolean();
        }

        if (saveVer >= Session.Version.LANGUAGE_SUPPORT)
        {
            currentLanguage = (SupportedLanguage)reader.ReadInt32();
        }

        // These checks must follow the order in which Save writes the groups.
        if (saveVer >= Session.Version.DIALOGUE_SLOWDOWN)
        {
            dialogueSlowdown = reader.ReadBoolean();
        }
    }
}
