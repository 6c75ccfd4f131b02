using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the level object beside LevelEvents and the level's wave script: it puts the team into
/// the level, spawns the enemies that the waves ask for and counts them until they die. Arguments
/// that steer a unit once it flies (speeds, turns, exits) are for the enemies' flight scripts, which
/// this project does not hold.
/// </summary>
public class MasterLevelManager : MonoBehaviour
{
    public Session session;
    public LevelEvents eventManager;
    public GenericLevelManager activeLevel;

    public bool showingDialogs;
    public int bigUnits;
    public int smallUnits;

    /// <summary>
    /// The living allies of each player.
    /// </summary>
    public List<Damageable>[] allies;

    public GameObject playerShipPrefab;
    public GameObject allyShipPrefab;

    public GameObject waypointFollowerShootingFighterPrefab;
    public GameObject waypointFollowerNonShootingFighterPrefab;
    public GameObject stoppingShootingFighter;
    public GameObject transportPrefab;
    public GameObject tortoisePrefab;
    public GameObject carrierPrefab;
    public GameObject hunterPrefab;
    public GameObject minePrefab;
    public GameObject targetingEnemyPrefab;
    public GameObject turningFighterPrefab;
    public GameObject doubleGunPlatformPrefab;
    public GameObject sinFighterPrefab;

    /// <summary>
    /// Each current player's ship goes in on the left, with the allies chosen for it behind.
    /// </summary>
    void Awake()
    {
        session = Session.getInstance();
        eventManager = GetComponent<LevelEvents>();
        allies = new List<Damageable>[Session.MAX_PLAYER_AMOUNT];
        for (int i = 0; i < Session.MAX_PLAYER_AMOUNT; i++)
        {
            allies[i] = new List<Damageable>();
        }
        for (int i = 0; i < session.currentPlayerAmount; i++)
        {
            GameObject ship = Instantiate(playerShipPrefab, new Vector3(-200f, 40f - 80f * i), Quaternion.identity);
            ship.GetComponent<ShipVisuals>().sc.playerNum = i;
            ship.GetComponent<Damageable>().onDeath = eventManager.PlayerDied;
            for (int j = 0; j < session.players[i].currentAllies.Count; j++)
            {
                GameObject ally = Instantiate(allyShipPrefab, new Vector3(-230f - 20f * j, 60f - 80f * i - 40f * j), Quaternion.identity);
                ally.GetComponent<ShipVisuals>().sc.playerNum = i;
                AllyDeathHandler handler = ally.GetComponent<AllyDeathHandler>();
                handler.allyType = session.players[i].currentAllies[j];
                handler.events = eventManager;
                ally.GetComponent<Damageable>().onDeath = handler.OnDeath;
                allies[i].Add(ally.GetComponent<Damageable>());
            }
        }
    }

    /// <summary>
    /// Conversations wait for a clear screen; the waves hold back while one is scheduled.
    /// </summary>
    public bool canStartConversation()
    {
        return bigUnits == 0 && smallUnits == 0;
    }

    public bool canSpawnStrongEnemies()
    {
        return bigUnits == 0 && !showingDialogs;
    }

    public void RemoveFriendly(int playerNum, Damageable friendly)
    {
        allies[playerNum].Remove(friendly);
    }

    /// <summary>
    /// A fallen player's allies leave the level with it.
    /// </summary>
    public void RemoveAllAllies(int playerNum)
    {
        foreach (Damageable ally in allies[playerNum])
        {
            ally.gameObject.SetActive(false);
        }
        allies[playerNum].Clear();
    }

    /// <summary>
    /// Instantiates amount units from first on by step, the templates taken in turn, and counts
    /// them; onDeath replaces the plain count-down.
    /// </summary>
    private void Spawn(GameObject[] templates, int amount, bool big, Vector3 first, Vector3 step, Quaternion rotation, Damageable.DeathCallback onDeath = null)
    {
        Debug.Log("Spawn: " + amount + " x " + templates[0].name + (templates.Length > 1 ? " and others" : string.Empty) + " at " + first);
        for (int i = 0; i < amount; i++)
        {
            GameObject unit = Instantiate(templates[i % templates.Length], first + step * i, rotation);
            unit.GetComponent<Damageable>().onDeath = onDeath ?? (big ? new Damageable.DeathCallback(BigUnitDied) : SmallUnitDied);
            if (big)
            {
                bigUnits++;
            }
            else
            {
                smallUnits++;
            }
        }
    }

    private void Spawn(GameObject template, int amount, bool big, Vector3 first, Vector3 step)
    {
        Spawn(new GameObject[] { template }, amount, big, first, step, Quaternion.identity);
    }

    private void SmallUnitDied(GameObject unit)
    {
        smallUnits--;
        eventManager.OnEnemyDeath(unit);
        unit.SetActive(false);
    }

    private void BigUnitDied(GameObject unit)
    {
        bigUnits--;
        eventManager.OnEnemyDeath(unit);
        unit.SetActive(false);
    }

    public void DefaultTransportDeathCallback(GameObject transport)
    {
        BigUnitDied(transport);
    }

    public void SpawnTransport(Damageable.DeathCallback onDeath)
    {
        Spawn(new GameObject[] { transportPrefab }, 1, true, new Vector3(260f, 0f), new Vector3(0f, 0f), Quaternion.identity, onDeath);
    }

    public void SpawnTortoises(int amount)
    {
        Spawn(tortoisePrefab, amount, true, new Vector3(250f, -50f), new Vector3(0f, 100f));
    }

    public void SpawnCarriers()
    {
        Spawn(carrierPrefab, 2, true, new Vector3(250f, -80f), new Vector3(0f, 160f));
    }

    public void SpawnHunters()
    {
        Spawn(hunterPrefab, 3, true, new Vector3(250f, -90f), new Vector3(0f, 90f));
    }

    public void SpawnMineField()
    {
        Spawn(minePrefab, 6, false, new Vector3(220f, -100f), new Vector3(10f, 40f));
    }

    /// <summary>
    /// path picks the lane the followers enter on.
    /// </summary>
    public void SpawnRandomPathFollower(GameObject[] templates, int amount, int speed, int path, int exitPath)
    {
        Spawn(templates, amount, false, new Vector3(250f, 120f - 40f * path), new Vector3(20f, 0f), Quaternion.identity);
    }

    /// <summary>
    /// A column down from startY when fromSide, else a row along the top edge.
    /// </summary>
    public void SpawnTargetingEnemy(int amount, float startY, bool fromSide)
    {
        Spawn(targetingEnemyPrefab, amount, false, new Vector3(250f, startY), fromSide ? new Vector3(0f, -30f) : new Vector3(30f, 0f));
    }

    public void SpawnTurningFighters(bool fromTop, float turnX)
    {
        Spawn(turningFighterPrefab, 4, false, new Vector3(250f, fromTop ? 130f : -130f), new Vector3(25f, 0f));
    }

    public void SpawnMovingDoubleGunPlatform(int amount, int lane)
    {
        Spawn(doubleGunPlatformPrefab, amount, false, new Vector3(250f, 120f - 40f * lane), new Vector3(40f, 0f));
    }

    public void SpawnStraightMovingShip(GameObject template, float x, float y, float speed, Quaternion rotation)
    {
        Spawn(new GameObject[] { template }, 1, false, new Vector3(x, y), new Vector3(0f, 0f), rotation);
    }

    /// <summary>
    /// rows rows of amount fighters, centred on the screen's middle.
    /// </summary>
    public void SpawnSinFighters(int rows, int amount, int amplitude, int phase)
    {
        for (int r = 0; r < rows; r++)
        {
            Spawn(sinFighterPrefab, amount, false, new Vector3(250f, (r - (rows - 1) / 2f) * 60f), new Vector3(20f, 0f));
        }
    }

    /// <summary>
    /// The boss is counted as a big unit by the level that spawned it. Its fall plays a finisher
    /// line, and then the run's score is written down and the level ends.
    /// </summary>
    public void BossDied(GameObject boss)
    {
        bigUnits--;
        boss.SetActive(false);
        eventManager.StartConversation(new ConversationManager.Conversation(new ConversationManager.ConversationLine[] { eventManager.GetRandomBossDefeatedLine() }, false, delegate
        {
            session.WriteDownScore();
            session.Save(true);
            UnityEngine.SceneManagement.SceneManager.LoadScene("ThanksForPlayingScreen");
        }));
    }
}
