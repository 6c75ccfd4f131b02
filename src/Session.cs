/*
 * Keeps the game's persistent progress and the state of the current run in one lazily created
 * instance, and stores both in a versioned binary save file. On first access the constructor
 * loads: initStructures builds defaults and LoadData overwrites them from disk. If loading fails,
 * any existing file is copied to a numbered backup and everything is reset. Ally unlock levels
 * divide allyProgress by the plot conversation counts held by ConversationManager, so that
 * manager's tables must be loaded before relationships advance. Save writes fields in the order
 * LoadData reads them, and adds run and player data only while a game is in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Session
{
    /// <summary>
    /// Save format revisions in ascending order. LoadData compares the file's stored number against
    /// these to skip fields an older save lacks.
    /// </summary>
    public struct Version
    {
        public const int INITIAL = 0;
        public const int EXTRA_SETTINGS = 1;
        public const int EXTRA_ALLIES = 2;
        public const int SHIP_UNLOCKS = 3;
        public const int RUN_PROGRESS_SAVE = 4;
        public const int LANGUAGE_SUPPORT = 5;
        public const int DIALOGUE_SLOWDOWN = 6;
        public const int MAX_CHAR_SELECT = 7;
    }

    /// <summary>
    /// initStructures and fullReset copy one entry per ship type, so this array needs at least
    /// SHIP_TYPE.AMOUNT entries.
    /// </summary>
    public static readonly short[] MAX_PARTS_TO_UNLOCK_SHIP = { 0, 0, 0, 5, 10, 15, 15 };

    /// <summary>
    /// Stored as a single byte in the save file.
    /// </summary>
    public enum DIFFICULTY_MODE : byte
    {
        EASY,
        NORMAL,
        INSANE
    }
    
    public bool showIntro = true;
    public Settings settings;
    public Leaderboard leaderboard;

    public const int MAX_PLAYER_AMOUNT = 2;

    public bool gameInProgress;

    public short[] partsToUnlockShip;

    public AllyDescriptor.AllyUnlockStatus[] allyUnlockStatus;
    /// <summary>
    /// Square grid of relationship counts indexed by both ally types; advanceAllyRelationships
    /// keeps it symmetric.
    /// </summary>
    public short[][] allyProgress;

    /// <summary>
    /// The combo starts at 1, and PrepareForGame restores it to 1 for each run.
    /// </summary>
    public ulong comboMeter = 1;
    public ulong currentScore;
    public float comboFill;

    public ulong accumulatedUnlockExp;
    public UnlockableDescriptor.UNLOCKABLE_TYPE currentUnlockableType;

    public static readonly string SAVE_FILE_NAME = "session";
    public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + "/" + SAVE_FILE_NAME + ".sav";

    /// <summary>
    /// Version of the last file read, passed on to the settings, leaderboard and player loaders so
    /// they can branch on it.
    /// </summary>
    private int loadedSaveVer;
    private bool skipLoad;

    private static Session sessionInstance = null;

    public DIFFICULTY_MODE difficultyMode;

    public int levelNum;

    public int currentPlayerAmount;

    public BulletProgressHolder[] bulletProgresses;
    public PlayerDescriptor[] players;

    /// <summary>
    /// One list per player slot. Only RemoveAlly in easy mode fills it, ResetPlayerData clears it,
    /// and it is not written to the save file.
    /// </summary>
    private List<AllyDescriptor.AType>[] justDied = { new List<AllyDescriptor.AType>(), new List<AllyDescriptor.AType>() };

    private const float SAVE_SAFETY_INTERVAL = 5f;
    private float lastSaveTime = -100f;

    /// <summary>
    /// The newest Version constant; the writer always uses this layout.
    /// </summary>
    private const int CURRENT_SAVE_FILE_VERSION = Version.MAX_CHAR_SELECT;
    /// <summary>
    /// Save sets this and SaveOnDesktop clears it on both success and failure; while it is set,
    /// further Save calls return at once.
    /// </summary>
    private bool saveInProgress = false;

    private Session()
    {
        PerformLoad();
    }

    public static Session getInstance()
    {
        if (sessionInstance == null)
        {
            sessionInstance = new Session();
        }
        return sessionInstance;
    }

    private void PerformLoad()
    {
        // Defaults must exist first because LoadData writes into settings, leaderboard and the
        // player descriptors rather than creating them.
        initStructures();

        bool loaded = false;
        if (!skipLoad)
        {
            loaded = Load();
        }
        if (!loaded)
        {
            // Even when nothing was loaded, the language handler is still configured; NOT_SELECTED
            // maps to English in SetLanguage.
            SetLanguage(Settings.SupportedLanguage.NOT_SELECTED);
            // Copies any existing save to a numbered .bak file before fullReset replaces the
            // in-memory state.
            makeBackup();
            fullReset();
        }
        else
        {
            SetLanguage(settings.currentLanguage);
        }
    }

    public void SetLanguage(Settings.SupportedLanguage newLanguage)
    {
        // A save happens only when the value changes, so passing the current language just
        // reapplies it to TranslationHandler.
        if (settings.currentLanguage != newLanguage)
        {
            settings.currentLanguage = newLanguage;
            Save();
        }
        switch (settings.currentLanguage)
        {
            case Settings.SupportedLanguage.NOT_SELECTED:
            case Settings.SupportedLanguage.EN:
                TranslationHandler.getInstance().SetLanguage("en");
                break;
            case Settings.SupportedLanguage.RU:
                TranslationHandler.getInstance().SetLanguage("ru");
                break;
        }
    }

    public void initStructures()
    {
        allyProgress = new short[(int)AllyDescriptor.AType.AMOUNT][];
        for (int i = 0; i < (int)AllyDescriptor.AType.AMOUNT; i++)
        {
            allyProgress[i] = new short[(int)AllyDescriptor.AType.AMOUNT];
        }

        //Players
        players = new PlayerDescriptor[MAX_PLAYER_AMOUNT];

        //Allies
        allyUnlockStatus = new AllyDescriptor.AllyUnlockStatus[(int)AllyDescriptor.AType.AMOUNT - 1];
        // Index 0 starts unlocked at the basic level and every other ally starts locked. The array
        // is one shorter than the AType count.
        allyUnlockStatus[0] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
        for (int i = 1; i < allyUnlockStatus.Length; i++)
        {
            allyUnlockStatus[i] = AllyDescriptor.AllyUnlockStatus.LOCKED;
        }

        //Ships
        partsToUnlockShip = new short[(int)ShipDescriptor.SHIP_TYPE.AMOUNT];
        for (int i = 0; i < (int)ShipDescriptor.SHIP_TYPE.AMOUNT; i++)
        {
            partsToUnlockShip[i] = MAX_PARTS_TO_UNLOCK_SHIP[i];
        }

        //Bullets
        bulletProgresses = new BulletProgressHolder[MAX_PLAYER_AMOUNT];

        settings = new Settings();
        leaderboard = new Leaderboard();

        // Runs last because it fills players and bulletProgresses, which were just allocated
        // empty.
        ResetPlayerData();
    }

    private void checkUnlockAlly(AllyDescriptor.AType ally)
    {
        float perc = getCharacterUnlockPercentage(ally);
        // Thresholds on the share of plot conversations seen: above 0.995 the ally becomes fully
        // known, and from 0.5 up only a basic status is raised to KNOW_MORE. For example, 10 of 20
        // gives 0.5 and KNOW_MORE, while 20 of 20 gives KNOW_ALL. No branch lowers a status.
        if (perc > 0.995f)
        {
            allyUnlockStatus[(int)ally] = AllyDescriptor.AllyUnlockStatus.KNOW_ALL;
        }
        else if (perc >= 0.5f)
        {
            if (allyUnlockStatus[(int)ally] == AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC)
            {
                allyUnlockStatus[(int)ally] = AllyDescriptor.AllyUnlockStatus.KNOW_MORE;
            }

        }
    }

    public void advanceAllyRelationships(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
    {
        // Both orderings are incremented so each ally's row counts the shared progress. When a1
        // equals a2, the same cell rises by two.
        allyProgress[(int)a1][(int)a2]++;
        allyProgress[(int)a2][(int)a1]++;

        checkUnlockAlly(a1);
        checkUnlockAlly(a2);
    }

    public void ResetPlayerData(bool restart = false, bool easyMode = false)
    {
        for (int i = 0; i < players.Length; i++)
        {
            // Empty slots get a new descriptor on the basic ship. Existing descriptors keep their
            // ship and are reset according to restart and easyMode.
            if (players[i] == null)
            {
                players[i] = new PlayerDescriptor(i, ShipDescriptor.SHIP_TYPE.BASIC);
            }
            else
            {
                players[i].Reset(restart, easyMode);
            }
            bulletProgresses[i] = new BulletProgressHolder();
        }
        // Defaults to one player; PrepareForGame overrides this after calling here.
        currentPlayerAmount = 1;

        justDied[0].Clear();
        justDied[1].Clear();
    }

    public float getDamageModifiers(int playerNum, AllyDescriptor.AType allyType)
    {
        // Easy mode raises the base to 1.5, and ally-specific pickups add on top. For example,
        // easy mode with AMOON_GOD holding PLUS_BULLET_DAMAGE_I and PLUS_BULLET_DAMAGE_II gives
        // 1.5 + 0.05 + 0.1 = 1.65.
        float modifier = 1.0f;

        if (difficultyMode == DIFFICULTY_MODE.EASY)
        {
            modifier = 1.5f;
        }

        if (playerNum >= 0 && playerNum <= currentPlayerAmount)
        {
            if (allyType == AllyDescriptor.AType.GENTLEMAN_SNAKE)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_PRIEST_DAMAGE))
                {
                    modifier += 0.25f;
                }
            }
            else if (allyType == AllyDescriptor.AType.ALLIGATOR_PRIEST)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_PRIEST_DAMAGE))
                {
                    modifier += 0.5f;
                }
            }
            else if (allyType == AllyDescriptor.AType.AMOON_GOD)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_BULLET_DAMAGE_I))
                {
                    modifier += 0.05f;
                }
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_BULLET_DAMAGE_II))
                {
                    modifier += 0.1f;
                }
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP))
                {
                    modifier += 0.25f;
                }
            }
            else if (allyType == AllyDescriptor.AType.HUMAN_VETERAN)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.JACK_DAMAGE_BOOST))
                {
                    modifier += 0.5f;
                }
            }
            else if (allyType == AllyDescriptor.AType.OXELG_SAMURAI)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OXELG_DAMAGE_BOOST))
                {
                    modifier += 0.3f;
                }
            }
            else if (allyType == AllyDescriptor.AType.OWL_BRUTE)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OWL_DAMAGE_BOOST))
                {
                    modifier += 0.25f;
                }
            }
            else if (allyType == AllyDescriptor.AType.UNKILLABLE_GIRL)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.GIRL_DAMAGE_BOOST))
                {
                    modifier += 0.4f;
                }
            }
        }

        // A fully known OXELG_SAMURAI in this player's current team adds 0.25 whichever ally is
        // asked about. The >= test matches KNOW_ALL and any status whose enum value is higher.
        if (players[playerNum].currentAllies.Contains(AllyDescriptor.AType.OXELG_SAMURAI) &&
            allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI] >= AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            modifier += 0.25f;
        }

        return modifier;
    }

    public float GetHealBonus()
    {
        float modifier = 1.0f;
        // A fully known GENTLEMAN_SNAKE raises healing to 1.25 times; otherwise it stays at 1.0.
        if (allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] >= AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            modifier += 0.25f;
        }
        return modifier;
    }

    public void RemoveAlly(int playerNum, AllyDescriptor.AType aType)
    {
        players[playerNum].currentAllies.Remove(aType);
        // A fully known UNKILLABLE_GIRL leaves the team without being recorded in deadAllies or
        // justDied.
        if (aType == AllyDescriptor.AType.UNKILLABLE_GIRL &&
            allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] >= AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            return;
        }

        if (difficultyMode == DIFFICULTY_MODE.EASY)
        {
            justDied[playerNum].Add(aType);
        }

        players[playerNum].deadAllies.Add(aType);
    }

    public void AddPickUp(int playerNum, PickupDescriptor.PICKUP_TYPE pType)
    {
        players[playerNum].selectedPickups.Add(pType);
    }

    public bool HasPickup(int playerNum, PickupDescriptor.PICKUP_TYPE pType)
    {
        return players[playerNum].selectedPickups.Contains(pType);
    }

    public bool PrepareForGame(int numberOfPlayers, int levelNumber, bool restart, bool easyMode)
    {
        gameInProgress = false;
        currentScore = 0;
        comboFill = 0f;
        comboMeter = 1;

        ResetPlayerData(restart, easyMode);

        // Clamps the requested count to MAX_PLAYER_AMOUNT, so asking for 3 gives 2.
        currentPlayerAmount = Math.Min(numberOfPlayers, MAX_PLAYER_AMOUNT);

        levelNum = levelNumber;

        return true;
    }

    public int getUnlockedAllyAmount()
    {
        int total = 0;
        // Counting starts at index 1, so the ally at index 0 is not included in the total.
        for (int i = 1; i < allyUnlockStatus.Length; i++)
        {
            if (allyUnlockStatus[i] > 0)
            {
                total++;
            }
        }
        return total;
    }

    public bool isAllyUnlocked(AllyDescriptor.AType aType)
    {
        // Any status whose underlying value is above zero counts as unlocked.
        return (allyUnlockStatus[(int)aType] > 0);
    }

    public void fullReset()
    {
        // initStructures also replaces settings, leaderboard and every player descriptor, so this
        // discards saved preferences along with progress.
        initStructures();

        gameInProgress = false;

        for (int i = 0; i < allyProgress.Length; i++)
        {
            for (int j = 0; j < allyProgress.Length; j++)
            {
                allyProgress[i][j] = 0;
            }
        }

        for (int i = 0; i < (int)ShipDescriptor.SHIP_TYPE.AMOUNT; i++)
        {
            partsToUnlockShip[i] = MAX_PARTS_TO_UNLOCK_SHIP[i];
        }

        // Unlock progress restarts at the NONE unlockable with no experience.
        accumulatedUnlockExp = 0;
        currentUnlockableType = UnlockableDescriptor.UNLOCKABLE_TYPE.NONE;

    }

    public void Save(bool force = false)
    {
        if (saveInProgress) return;

        // Records when this save started, even though the call does not check the time itself.
        lastSaveTime = Time.realtimeSinceStartup;

        saveInProgress = true;
        LoadingIndicator.Show(TranslationHandler.Translate("saving"));

        SaveOnDesktop();


        LoadingIndicator.Hide();

    }

    private void WriteGameData(BinaryWriter writer)
    {
        // The field order here is the save format and must stay in step with the reads in
        // LoadData.
        writer.Write(CURRENT_SAVE_FILE_VERSION);

        writer.Write(TranslationHandler.getInstance().language);

        settings.Save(writer);

        //Allies
        for (int i = 0; i < allyUnlockStatus.Length; i++)
        {
            // Each unlock status is written as a 16-bit value and read back with ReadInt16.
            writer.Write((short)allyUnlockStatus[i]);
        }

        for (int i = 0; i < allyProgress.Length; i++)
        {
            for (int j = 0; j < allyProgress.Length; j++)
            {
                writer.Write(allyProgress[i][j]);
            }
        }

        for (int i = 0; i < partsToUnlockShip.Length; i++)
        {
            writer.Write(partsToUnlockShip[i]);
        }

        writer.Write((byte)difficultyMode);

        writer.Write(accumulatedUnlockExp);
        writer.Write((byte)currentUnlockableType);

        leaderboard.Save(writer);

        //Game Progress
        writer.Write(gameInProgress);
        // Run state and player descriptors follow only while a game is in progress, and only the
        // first currentPlayerAmount players are written.
        if (gameInProgress) //then save run info
        {
            writer.Write(currentPlayerAmount);
            writer.Write(levelNum);
            writer.Write(currentScore);
            writer.Write(comboMeter);
            writer.Write(comboFill);

            for (int i = 0; i < currentPlayerAmount; i++)
            {
                players[i].Save(writer);
            }
        }

        writer.Close();
    }

    private void SaveOnDesktop()
    {
        try
        {
            // Keeps the previous save as .old, overwriting any earlier copy. When no save exists
            // yet the copy throws, and that failure is only logged.
            File.Copy(GetFileSavePath(), GetFileSavePath() + ".old", true);
        }
        catch (Exception)
        {
            Debug.Log("Could not make file backup to path: " + GetFileSavePath() + ".old");
        }

        try
        {
            // FileMode.Create creates or truncates the file, so from here on the previous contents
            // survive only in the .old copy.
            using (BinaryWriter writer = new BinaryWriter(new FileStream(GetFileSavePath(), FileMode.Create), Encoding.UTF8))
            {
                WriteGameData(writer);
            }
            saveInProgress = false;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            saveInProgress = false;
        }
    }

    private void makeBackup()
    {
        if (hasSaveFile())
        {
            int increment = 1;
            string extension = ".bak";
            // Finds the first unused number. With session.sav1.bak and session.sav2.bak already
            // present, the copy goes to session.sav3.bak.
            while (File.Exists(GetFileSavePath() + increment.ToString() + extension))
            {
                increment++;
            }
            File.Copy(GetFileSavePath(), GetFileSavePath() + increment.ToString() + extension);
        }
    }

    public bool isSaving()
    {
        return saveInProgress;
    }

    private bool LoadData(BinaryReader reader)
    {
        // The version is read first because every later branch depends on it.
        loadedSaveVer = reader.ReadInt32();

        string lang = reader.ReadString();

        settings.Load(reader, loadedSaveVer);

        //Allies
        for (int i = 0; i < allyUnlockStatus.Length; i++)
        {
            if (loadedSaveVer < Version.EXTRA_ALLIES && i > 3) //Ver 1 of the save didnt have extra Allies, Ver 0 only has up to the 4th ally
            {
                allyUnlockStatus[i] = AllyDescriptor.AllyUnlockStatus.LOCKED;
            }
            else
            {
                allyUnlockStatus[i] = (AllyDescriptor.AllyUnlockStatus)reader.ReadInt16();
            }
        }

        for (int i = 0; i < allyProgress.Length; i++)
        {
            for (int j = 0; j < allyProgress.Length; j++)
            {
                // For older saves only cells with both indices at most 4 are read; the rest are
                // zeroed without consuming bytes.
                if (loadedSaveVer < Version.EXTRA_ALLIES) //Ver 1 of the save didnt have extra Allies, Ver 0 only has up to the 4th ally
                {
                    if (i > 4 || j > 4)
                    {
                        allyProgress[i][j] = 0;
                        continue;
                    }
                }

                allyProgress[i][j] = reader.ReadInt16();
            }
        }

        // Before SHIP_UNLOCKS the file holds no part counts, so the defaults from initStructures
        // stay.
        if (loadedSaveVer >= Version.SHIP_UNLOCKS)
        {
            for (int i = 0; i < partsToUnlockShip.Length; i++)
            {
                partsToUnlockShip[i] = reader.ReadInt16();
            }
        }

        difficultyMode = (DIFFICULTY_MODE)reader.ReadByte();

        accumulatedUnlockExp = reader.ReadUInt64();
        currentUnlockableType = (UnlockableDescriptor.UNLOCKABLE_TYPE)reader.ReadByte();

        leaderboard.Load(reader, loadedSaveVer);

        // Saves older than RUN_PROGRESS_SAVE carry no run state, so no game is resumed from them.
        if (loadedSaveVer >= Version.RUN_PROGRESS_SAVE)
        {
            gameInProgress = reader.ReadBoolean();
            if (gameInProgress)
            {
                currentPlayerAmount = reader.ReadInt32();
                levelNum = reader.ReadInt32();
                currentScore = reader.ReadUInt64();
                comboMeter = reader.ReadUInt64();
                comboFill = reader.ReadSingle();

                for (int i = 0; i < currentPlayerAmount; i++)
                {
                    players[i].Load(reader, loadedSaveVer);
                }
            }
        }
        else
        {
            gameInProgress = false;
        }

        // An empty stored language falls back to English. PerformLoad then applies
        // settings.currentLanguage through SetLanguage.
        if (string.IsNullOrEmpty(lang))
        {
            lang = "en";
        }

        if (lang == "en")
        {
            TranslationHandler.getInstance().SetLanguage("en");
        }

        reader.Close();

        return true;
    }

    private bool LoadSwitch()
    {
        return false;
    }

    private bool LoadDesktop()
    {
        bool loaded = false;

        try
        {
            if (hasSaveFile())
            {
                // Any exception while opening or reading makes this return false, and PerformLoad
                // then backs up the file and resets.
                using (BinaryReader reader = new BinaryReader(new FileStream(GetFileSavePath(), FileMode.Open)))
                {
                    loaded = LoadData(reader);
                }

                return loaded;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Game loading error!" + e.Message + "\n" + e.StackTrace);
            Debug.Log(e.Message);
        }

        return false;
    }

    private bool Load()
    {
        return LoadDesktop();
    }

    private bool hasSaveFile()
    {
        return File.Exists(GetFileSavePath());
    }

    public static string GetFileSavePath()
    {
        return SAVE_FILE_PATH;
    }

    public static void Quit()
    {
        Session.getInstance().Save();
        Application.Quit();
    }

    public void AddToUnlockScore(ulong score)
    {
        if (currentUnlockableType < UnlockableDescriptor.UNLOCKABLE_TYPE.AMOUNT)
        {
            accumulatedUnlockExp += score;
            // The threshold must be strictly exceeded, and leftover experience is discarded. For
            // example, with a threshold of 1000 and 900 stored, adding 300 gives 1200, so the next
            // unlockable becomes current and the total restarts at 0. One call advances at most
            // one step.
            if (accumulatedUnlockExp > UnlockableDescriptor.getNextUnlockableExp(currentUnlockableType))
            {
                currentUnlockableType++;
                accumulatedUnlockExp = 0;
            }
        }
        else
        {
            // Once the type reaches AMOUNT, experience no longer accumulates.
            accumulatedUnlockExp = 0;
        }
    }

    public void WriteDownScore()
    {
        // The leaderboard entry is named after the first player's ship, and the same score also
        // feeds unlock progress.
        leaderboard.Add(ShipDescriptor.GAME_SHIPS[players[0].selectedShip].name, currentScore);
        AddToUnlockScore(currentScore);
    }

    public bool isAllyInTeam(AllyDescriptor.AType aType)
    {
        // With one player only the first slot is checked; any other count checks both slots.
        if (currentPlayerAmount == 1)
        {
            return players[0].currentAllies.Contains(aType);
        }
        else
        {
            return (players[0].currentAllies.Contains(aType) || players[1].currentAllies.Contains(aType));
        }
    }

    public bool isAllyInUse(AllyDescriptor.AType aType)
    {
        if (currentPlayerAmount == 1)
        {
            // An ally counts as in use if it is in the current team or has died this run.
            return (players[0].deadAllies.Contains(aType) || players[0].currentAllies.Contains(aType));
        }
        else
        {
            return (players[0].deadAllies.Contains(aType) || players[1].deadAllies.Contains(aType) || players[0].currentAllies.Contains(aType) || players[1].currentAllies.Contains(aType));
        }
    }

    public bool isShipinUse(ShipDescriptor.SHIP_TYPE sType)
    {
        if (currentPlayerAmount == 1)
        {
            return (players[0].selectedShip == sType);
        }
        else
        {
            return (players[0].selectedShip == sType || players[1].selectedShip == sType);
        }
    }

    public float getCharacterUnlockPercentage(AllyDescriptor.AType ally)
    {
        // Progress is the sum of this ally's row in allyProgress divided by its plot conversation
        // count. With a total of 0, the float division yields NaN or infinity instead of throwing,
        // which makes checkUnlockAlly either leave the status unchanged or set KNOW_ALL.
        int total = ConversationManager.getInstance().getCharacterTotalPhraseAmount(ally);
        int progress = 0;
        for (int i = 0; i < allyProgress[(int)ally].Length; i++)
        {
            progress += allyProgress[(int)ally][i];
        }
        return ((float)progress / total);
    }

    public void Unmount()
    {
    }
    
}
