/*
 * Lays out level 1's scene in code. Small helpers make inactive objects, child UI components and
 * named assets. Build creates the camera, music, effects, dialog, warning, defeat and fade
 * objects, then wires them and the enemy templates into the components on the level object. The
 * level object is switched on only after every field is set. Build hands back the level's main
 * components so a caller can read their state after frames run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level 1 as its scene file would lay it out: the objects, their components and the fields wired
/// in the inspector. Templates stay inactive; Build turns on what the scene starts with.
/// </summary>
public class Level1Scene
{
    /// <summary>
    /// Together with PORTRAIT_MOODS this fixes the order of the portrait slots: each character gets
    /// one slot per mood, in the order listed.
    /// </summary>
    private static readonly string[] PORTRAIT_CHARACTERS = { "robo", "p2", "priest", "snake", "veteran", "samurai", "owl", "girl" };
    private static readonly string[] PORTRAIT_MOODS = { "normal", "joy", "angry", "dead" };

    public GameObject level;
    public LevelEvents events;
    public MasterLevelManager master;
    public BaseLevel1Manager waves;
    public DialogBox dialogBox;
    public DefeatMenu defeatMenu;
    public WarningPanel warningPanel;

    /// <summary>
    /// Deactivating at once means components added afterwards get no Awake or OnEnable until the
    /// object is switched on, so their fields can be filled first.
    /// </summary>
    public static GameObject Inactive(string name)
    {
        GameObject item = new GameObject(name);
        item.SetActive(false);
        return item;
    }

    /// <summary>
    /// The new object is parented under parent, so it moves and shows with it; only the one added
    /// component is returned.
    /// </summary>
    public static T Child<T>(GameObject parent, string name) where T : Component, new()
    {
        GameObject item = new GameObject(name);
        item.transform.parent = parent.transform;
        return item.AddComponent<T>();
    }

    /// <summary>
    /// The name matters, because lookups such as DialogBox.getPortrait match assets by name.
    /// </summary>
    public static T Asset<T>(string name) where T : Object, new()
    {
        T asset = new T();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// MasterLevelManager.Awake reaches the ShipController through ShipVisuals.sc to set playerNum,
    /// and for allies fills in the AllyDeathHandler, so the template must already carry both links.
    /// </summary>
    private static GameObject Ship(string name, float hp, bool ally)
    {
        GameObject ship = Enemy(name, hp);
        ship.AddComponent<ShipVisuals>().sc = ship.AddComponent<ShipController>();
        if (ally)
        {
            ship.AddComponent<AllyDeathHandler>();
        }
        return ship;
    }

    /// <summary>
    /// Templates stay inactive so they never act in the scene themselves; Damageable copies maxHp
    /// into hp in its Awake.
    /// </summary>
    private static GameObject Enemy(string name, float hp)
    {
        GameObject template = Inactive(name);
        template.AddComponent<Damageable>().maxHp = hp;
        return template;
    }

    /// <summary>
    /// The music object that every scene of the game holds.
    /// </summary>
    public static void BuildMusic()
    {
        // Both AudioSources sit on the same object: the first added becomes the music source and
        // the second the sound source.
        GameObject audio = Inactive("Music");
        MusicHandler handler = audio.AddComponent<MusicHandler>();
        handler.musicSource = audio.AddComponent<AudioSource>();
        handler.soundSource = audio.AddComponent<AudioSource>();
        MusicHolder holder = audio.AddComponent<MusicHolder>();
        holder.soundtracks = new AudioClip[] { Asset<AudioClip>("soundtrack_1"), Asset<AudioClip>("soundtrack_2") };
        holder.buttonConfirm = Asset<AudioClip>("button_confirm");
        // Switched on only at the end, once handler and holder are filled.
        audio.SetActive(true);
    }

    /// <summary>
    /// The speech window, hidden until a line is shown, with a blank portrait for each
    /// character's moods and the bosses.
    /// </summary>
    public static DialogBox BuildDialogBox()
    {
        GameObject box = Inactive("DialogBox");
        DialogBox db = box.AddComponent<DialogBox>();
        db.portraitImage = Child<Image>(box, "Portrait");
        db.nameText = Child<Text>(box, "Name");
        db.dialogText = Child<Text>(box, "Line");
        db.background = Child<Image>(box, "Background");
        db.dyingBackground = Child<Image>(box, "DyingBackground").gameObject;
        // 8 characters times 4 moods gives 32 slots, plus 2 for the bosses, 34 in all.
        db.portraits = new Sprite[PORTRAIT_CHARACTERS.Length * PORTRAIT_MOODS.Length + 2];
        for (int i = 0; i < PORTRAIT_CHARACTERS.Length * PORTRAIT_MOODS.Length; i++)
        {
            // Slot i takes character i / 4 and mood i % 4, so i = 9 gives character 2 and mood 1,
            // "priest_joy".
            db.portraits[i] = Asset<Sprite>(PORTRAIT_CHARACTERS[i / PORTRAIT_MOODS.Length] + "_" + PORTRAIT_MOODS[i % PORTRAIT_MOODS.Length]);
        }
        // The boss portraits fill the last two slots, after every character's moods.
        db.portraits[db.portraits.Length - 2] = Asset<Sprite>("boss1");
        db.portraits[db.portraits.Length - 1] = Asset<Sprite>("boss5");
        return db;
    }

    public static Level1Scene Build()
    {
        Level1Scene scene = new Level1Scene();

        GameObject cameraObject = new GameObject("Main Camera");
        Camera camera = cameraObject.AddComponent<Camera>();
        // At z = -10 the camera sits behind objects placed at z = 0, which it faces along +z.
        camera.transform.position = new Vector3(0f, 0f, -10f);

        BuildMusic();

        GameObject effects = Inactive("Effects");
        // The explosion template stays inactive; the director only holds it, and becomes the
        // active director in its Awake once Effects is switched on.
        effects.AddComponent<EffectDirector>().explosionPrefab = Inactive("Explosion");

        DialogBox db = BuildDialogBox();

        GameObject warning = Inactive("WarningPanel");
        WarningPanel wPanel = warning.AddComponent<WarningPanel>();
        wPanel.warningText = Child<Text>(warning, "Warning");

        GameObject defeat = Inactive("DefeatMenu");
        DefeatMenu dMenu = defeat.AddComponent<DefeatMenu>();
        dMenu.portraitImage = Child<Image>(defeat, "Portrait");
        dMenu.progressBar = Child<Image>(defeat, "Progress");
        dMenu.progressText = Child<Text>(defeat, "Defeat");

        GameObject fade = Inactive("Fade");
        AutoFadeOut autoFade = fade.AddComponent<AutoFadeOut>();
        autoFade.cover = Child<Image>(fade, "Cover");
        // A fully transparent black cover; AutoFadeOut keeps the colour and raises alpha towards 1
        // once Fade is switched on, which Build itself never does.
        autoFade.cover.color = new Color(0f, 0f, 0f, 0f);

        GameObject level = Inactive("Level");
        LevelEvents levelEvents = level.AddComponent<LevelEvents>();
        MasterLevelManager master = level.AddComponent<MasterLevelManager>();
        BaseLevel1Manager waves = level.AddComponent<BaseLevel1Manager>();
        // LevelEvents gets every UI piece built above, all before level is activated.
        levelEvents.autoFade = autoFade;
        levelEvents.db = db;
        levelEvents.manager = master;
        levelEvents.wPanel = wPanel;
        levelEvents.dMenu = dMenu;
        levelEvents.gameCamera = camera;
        levelEvents.friendlyDeathSound = Asset<AudioClip>("friendly_death");
        levelEvents.finalizedDeathSound = Asset<AudioClip>("explosion");
        levelEvents.engineSound = Asset<AudioClip>("engine");
        levelEvents.alarm = Asset<AudioClip>("alarm");

        // Player ship 100 hp, ally 60; only the ally template carries an AllyDeathHandler.
        master.playerShipPrefab = Ship("PlayerShip", 100f, false);
        master.allyShipPrefab = Ship("AllyShip", 60f, true);
        master.waypointFollowerShootingFighterPrefab = Enemy("ShootingFollower", 10f);
        master.waypointFollowerNonShootingFighterPrefab = Enemy("Follower", 10f);
        master.stoppingShootingFighter = Enemy("StoppingFighter", 10f);
        master.transportPrefab = Enemy("Transport", 200f);
        master.tortoisePrefab = Enemy("Tortoise", 150f);
        master.carrierPrefab = Enemy("Carrier", 150f);
        master.hunterPrefab = Enemy("Hunter", 100f);
        master.minePrefab = Enemy("Mine", 5f);
        master.targetingEnemyPrefab = Enemy("TargetingFighter", 10f);
        master.turningFighterPrefab = Enemy("TurningFighter", 10f);
        master.doubleGunPlatformPrefab = Enemy("DoubleGunPlatform", 40f);
        master.sinFighterPrefab = Enemy("SinFighter", 10f);

        // The boss template goes to the wave script rather than the master, which holds no boss
        // field.
        GameObject boss = Enemy("SpiderBoss", 2000f);
        boss.AddComponent<SpriteRenderer>().sprite = Asset<Sprite>("boss_spider");
        boss.AddComponent<SpiderBoss>();
        waves.bossPrefab = boss;

        // Effects comes on before the level so its director is active when the level's components
        // wake. Activating the level last runs MasterLevelManager.Awake, which instantiates
        // playerShipPrefab and allyShipPrefab; done earlier, those fields would still be empty.
        effects.SetActive(true);
        level.SetActive(true);

        // These handles let Program read wavesLeft and the unit counts after the frames run.
        scene.level = level;
        scene.events = levelEvents;
        scene.master = master;
        scene.waves = waves;
        scene.dialogBox = db;
        scene.defeatMenu = dMenu;
        scene.warningPanel = wPanel;
        return scene;
    }
}
