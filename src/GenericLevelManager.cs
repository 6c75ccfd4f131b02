using UnityEngine;

/// <summary>
/// What every level's wave script shares: its peers on the level object, the wave count and the
/// spawn timers that the level's Update drives.
/// </summary>
public class GenericLevelManager : MonoBehaviour
{
    /// <summary>
    /// Minor waves also come at once while no more small units than this are alive.
    /// </summary>
    private const int SMALL_UNIT_AMOUNT_LIMIT = 2;

    public LevelEvents eventManager;
    public MasterLevelManager masterLevelManager;
    public Session session;

    public int levelWaveAmount = 10;
    public int wavesLeft;

    public float lastMajorSpawn;
    public float majorSpawnDelay = 6f;
    public float lastMinorSpawn;
    public float minorSpawnDelay = 5f;

    public bool bossSpawned;
    public GameObject bossPrefab;
    public GameObject spawnedBossReference;

    protected void Init()
    {
        eventManager = GetComponent<LevelEvents>();
        masterLevelManager = GetComponent<MasterLevelManager>();
        session = Session.getInstance();
        wavesLeft = levelWaveAmount;
    }

    protected void Start()
    {
        masterLevelManager.activeLevel = this;
    }

    /// <summary>
    /// False once the waves run out, so the boss branch can follow.
    /// </summary>
    public bool canSpawnStrongEnemies()
    {
        return wavesLeft > 0 && masterLevelManager.canSpawnStrongEnemies();
    }

    public float getMinorSpawnDelay()
    {
        return minorSpawnDelay;
    }

    public int getSmallUnitAmountLimit()
    {
        return SMALL_UNIT_AMOUNT_LIMIT;
    }
}
