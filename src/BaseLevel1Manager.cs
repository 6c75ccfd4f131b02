/*
 * Runs the first base level's spawn loop on top of GenericLevelManager, driven frame by frame from
 * Update. A major-wave timer runs only while no big units are alive, and each tick spends one wave
 * on a transport, a strong group or, at the end, the boss. Minefields and the minor waves keep
 * running on their own timers until the boss appears. All timers pause while a dialog is showing
 * or LevelEvents has a conversation queued. The spawn helpers only pick random counts and
 * positions and hand them to masterLevelManager.
 */
using System;
using System.Collections;
using UnityEngine;

public class BaseLevel1Manager : GenericLevelManager
{
	private const float MISSILE_TIME = 16f;

	private float lastMissileSpawn;

	private void Start()
	{
		base.Start();
		eventManager.StartConversation(new ConversationManager.Conversation(new ConversationManager.ConversationLine[]
		{
			new ConversationManager.ConversationLine("robo_name", "robo_normal", "base_level_1_objective", DialogBox.ActiveBgType.None),
			new ConversationManager.ConversationLine("oxelg_captain", "boss5", "base_level_1_xelg_start", DialogBox.ActiveBgType.None)
		}), false);
        MusicHolder.instance.PlayRandomSoundtrack(4f);
    }

	private void Awake()
	{
        Init();
		// Starts the minor-spawn accumulator at minorSpawnDelay instead of zero, so the first
		// minor wave needs less waiting.
		lastMinorSpawn = minorSpawnDelay;
	}

    // Update is called once per frame
    public void Update()
	{
		if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
		{
			return;
		}
		if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
		{
			lastMajorSpawn += Time.deltaTime;
			if (lastMajorSpawn > majorSpawnDelay)
			{
				lastMajorSpawn = 0f;
				// Pulls the minor timer back one second on every major tick, which pushes the next
				// minor wave later.
				lastMinorSpawn -= 1f;
				// Two waves in, an extra transport appears if the owl is at KNOW_MORE or above and
				// in the team.
				if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
				{
					masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
					wavesLeft--;
				}
				else if (wavesLeft == levelWaveAmount / 2)
				{
					masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
					eventManager.SchedulePlotConversation(masterLevelManager);
					wavesLeft--;
				}
				else if (canSpawnStrongEnemies())
				{
					wavesLeft--;
					switch (UnityEngine.Random.Range(0, 3))
					{
						case 0:
							masterLevelManager.SpawnTortoises(2);
							break;
						case 1:
							masterLevelManager.SpawnCarriers();
							break;
						default:
							masterLevelManager.SpawnHunters();
							break;
					}
				}
				else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
				{
					bossSpawned = true;
					masterLevelManager.bigUnits++;
					StartCoroutine(InitBossSpawn());
				}
			}
		}
		if (!bossSpawned)
		{
			// lastMissileSpawn starts at 0, so the first minefield drops on the first frame that
			// gets here with more than one wave left. After that one drops every 16 scaled
			// seconds.
			lastMissileSpawn -= Time.deltaTime;
			if (lastMissileSpawn <= 0f && wavesLeft > 1)
			{
				lastMissileSpawn = MISSILE_TIME;
				masterLevelManager.SpawnMineField();
			}
			if (masterLevelManager.bigUnits > 0)
			{
				// With a big unit alive the accumulator grows at a third of the speed: a 6 second
				// delay takes about 18 seconds.
				lastMinorSpawn += Time.deltaTime * 0.33f;
			}
			else
			{
				lastMinorSpawn += Time.deltaTime;
			}
			// Also fires whenever the small-unit count falls to the limit, whatever the timer
			// says.
			if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
			{
				TriggerMinorSpawn();
				lastMinorSpawn = 0f;
			}
		}
	}

	private void SpawnAds()
	{
	}

	private void TriggerMinorSpawn()
	{
		// A living big unit gets the miniboss support groups. Otherwise two times in three the
		// game spawns three rows, and one time in three it spawns two.
		if (masterLevelManager.bigUnits > 0)
		{
			SpawnMinibossAds();
		}
		else if (UnityEngine.Random.Range(0, 3) > 0)
		{
			SpawnThreeRows();
		}
		else
		{
			SpawnTwoRows();
			if (UnityEngine.Random.Range(0, 3) > 0)
			{
				SpawnAds();
			}
		}
	}

	public void SpawnMinibossAds()
	{
		switch (UnityEngine.Random.Range(0, 3))
		{
		case 0:
			masterLevelManager.SpawnRandomPathFollower(new GameObject[]
			{
				masterLevelManager.waypointFollowerNonShootingFighterPrefab
			}, UnityEngine.Random.Range(1, 4) + ((session.difficultyMode != Session.DIFFICULTY_MODE.INSANE) ? 0 : 4), UnityEngine.Random.Range(120, 150), 3, 0);
			break;
		case 1:
			masterLevelManager.SpawnTargetingEnemy(4, 60f, false);
			break;
		case 2:
			masterLevelManager.SpawnTurningFighters(false, -1000f);
			break;
		}
	}

	private void SpawnGreaterRow(bool upper)
	{
		switch (UnityEngine.Random.Range(0, 1))
		{
		case 0:
		{
			// Four enemies normally and eight on INSANE. For the lower row the second value is
			// -110 + amount * 30, which gives 10 or 130.
			int amount = 4 + ((session.difficultyMode != Session.DIFFICULTY_MODE.INSANE) ? 0 : 4);
			masterLevelManager.SpawnTargetingEnemy(amount, (!upper) ? (-110f + amount * 30) : 110f, true);
			break;
		}
		case 1:
			masterLevelManager.SpawnMovingDoubleGunPlatform((!upper) ? 3 : 2, (!upper) ? 3 : 2);
			break;
		}
	}

	private void SpawnMinorRowSides(bool upper)
	{
		switch (UnityEngine.Random.Range(0, 3))
		{
		case 0:
			// Upper values run 113.33, 93.33, 73.33 and 53.33. The second loop starts 10 nearer at
			// 103.33 and uses 430, so its three ships sit between these four. The lower side
			// mirrors them with negative values.
			for (int i = 0; i < 4; i++)
			{
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 400f, (!upper) ? (-113.333336f + i * 20f) : (113.333336f - i * 20f), 80f, Quaternion.Euler(0f, 0f, 90f));
			}
			for (int j = 0; j < 3; j++)
			{
				masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 430f, (!upper) ? (-103.333336f + j * 20f) : (103.333336f - j * 20f), 80f, Quaternion.Euler(0f, 0f, 90f));
			}
			break;
		default:
		{
			// Two enemies, or four on INSANE, so the lower value is -50 or 10.
			int amount = 2 + ((session.difficultyMode != Session.DIFFICULTY_MODE.INSANE) ? 0 : 2);
			masterLevelManager.SpawnTargetingEnemy(amount, (!upper) ? (-110f + amount * 30) : 110f, true);
			break;
		}
		}
	}

	private void SpawnMinorRowCenter()
	{
		switch (UnityEngine.Random.Range(0, 2))
		{
		case 0:
			masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + ((session.difficultyMode != Session.DIFFICULTY_MODE.INSANE) ? 0 : 5), UnityEngine.Random.Range(100, 175), 0);
			break;
		case 1:
			masterLevelManager.SpawnTurningFighters(true, -1000f);
			break;
		}
	}

	private void SpawnThreeRows()
	{
		SpawnMinorRowSides(true);
		SpawnMinorRowCenter();
		SpawnMinorRowSides(false);
	}

	private void SpawnTwoRows()
	{
		if (UnityEngine.Random.Range(0, 3) == 0)
		{
			// Two path-follower groups of 6 or 7 ships each, or 10 or 11 on INSANE.
			masterLevelManager.SpawnRandomPathFollower(new GameObject[]
			{
				masterLevelManager.waypointFollowerShootingFighterPrefab,
				masterLevelManager.waypointFollowerNonShootingFighterPrefab
			}, UnityEngine.Random.Range(6, 8) + ((session.difficultyMode != Session.DIFFICULTY_MODE.INSANE) ? 0 : 4), UnityEngine.Random.Range(120, 150), 4, 4);
			masterLevelManager.SpawnRandomPathFollower(new GameObject[]
			{
				masterLevelManager.waypointFollowerShootingFighterPrefab,
				masterLevelManager.waypointFollowerNonShootingFighterPrefab
			}, UnityEngine.Random.Range(6, 8) + ((session.difficultyMode != Session.DIFFICULTY_MODE.INSANE) ? 0 : 4), UnityEngine.Random.Range(120, 150), 5, 5);
		}
		else
		{
			SpawnGreaterRow(true);
			SpawnGreaterRow(false);
		}
	}

	public IEnumerator InitBossSpawn()
	{
		eventManager.WarnAboutBoss("base_level_1_boss_approaching");
		// Realtime wait, so the delay still runs out if timeScale is changed.
		yield return new WaitForSecondsRealtime(5f);
        spawnedBossReference = Instantiate(bossPrefab, new Vector3(-200f, -200f), Quaternion.identity);
		spawnedBossReference.GetComponent<SpiderBoss>().Init(eventManager, masterLevelManager.BossDied);
	}
}
