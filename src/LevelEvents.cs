/*
 * Handles a level's events, attached next to a MasterLevelManager: ally and player deaths, the
 * queue of conversations, boss warnings and the defeat menu. When a player dies, FinalDeathStep
 * shows a death dialog, and its close callback explodes the ship. When no players are left, that
 * callback also freezes time and sets deathAnimDone, and Update then shows the defeat menu and
 * saves. Conversations go into scheduledConversations, and Update starts the head of the queue
 * once the manager allows. advanceDialogs chains the lines through dialog close callbacks and
 * removes the head at the end. musicFaded keeps a single music fade-out and fade-in running at a
 * time across deaths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelEvents : MonoBehaviour
{
	public delegate void FocusDoneCallback();

    private List<ConversationManager.Conversation> scheduledConversations = new List<ConversationManager.Conversation>();

    public AutoFadeOut autoFade;

    public DialogBox db;

    public MasterLevelManager manager;

    public WarningPanel wPanel;

    public AudioClip friendlyDeathSound;

    public AudioClip finalizedDeathSound;

    public AudioClip engineSound;

    public AudioClip alarm;

    /// <summary>
    /// Indexed by playerNum and sized to the player count in Awake, so every playerNum passed in
    /// must be below currentPlayerAmount.
    /// </summary>
    [SerializeField]
    public bool[] playerDied;

    [SerializeField]
    public int livingPlayers = 1;

    public Camera gameCamera;

    public bool deathAnimDone;

    private ConversationManager.Conversation activeConversation;

    private int conversationIndex;

    public DefeatMenu dMenu;

    private int deadEnemies;

    private const float CAMERA_FOCUS_TIME = 1.3f;

    private bool musicFaded;

    public void OnEnemyDeath(GameObject deadObject)
    {
        deadEnemies++;
        // The counter wraps back to zero at 25; nothing else reads it.
        if (deadEnemies == 25)
        {
            deadEnemies = 0;
        }
    }

    private void Awake()
    {
        livingPlayers = Session.getInstance().currentPlayerAmount;
        // With death animations skipped, deathAnimDone starts true, so Update can show the defeat
        // menu as soon as livingPlayers reaches zero without waiting for a dialog callback.
        deathAnimDone = Session.getInstance().settings.skipDeathAnim;
        playerDied = new bool[livingPlayers];
        for (int i = 0; i < livingPlayers; i++)
        {
            playerDied[i] = false;
        }
    }

    /// <summary>
    /// Over 1.3 real seconds, eases the camera toward the target's current position (keeping the
    /// camera's depth) while zooming the orthographic size from 150 down to 45, then calls fdCb if
    /// given.
    /// </summary>
    public IEnumerator FocusCamera(GameObject target, FocusDoneCallback fdCb)
    {
        float t = 0f;
        Vector3 initialCameraPos = gameCamera.transform.position;
        while (t < CAMERA_FOCUS_TIME)
        {
            // Recomputed every frame so the camera follows a moving target. It uses unscaled time
            // because FinalDeathStep can set timeScale to 0.
            Vector3 targetPos = new Vector3(target.transform.position.x, target.transform.position.y, initialCameraPos.z);
            t += Time.unscaledDeltaTime;
            // SmoothStep clamps its fraction, so the frame where t passes 1.3 lands exactly on the
            // target and on a size of 45.
            gameCamera.transform.position = Vector3.Lerp(initialCameraPos, targetPos, Mathf.SmoothStep(0f, 1f, t / CAMERA_FOCUS_TIME));
            gameCamera.orthographicSize = Mathf.SmoothStep(150f, 45f, t / CAMERA_FOCUS_TIME);
            yield return null;
        }
        if (fdCb != null)
        {
            fdCb();
        }
    }

    private void HandleDeath(GameObject deadObject)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
        MusicHandler.currentHandler.PlayAudio(finalizedDeathSound, 1f);
        StartCoroutine(ExplosiveWave(deadObject, false));
        deadObject.gameObject.SetActive(false);
    }

    private IEnumerator SilentDeath(GameObject deadObject)
    {
        // Scaled wait: it stays frozen while timeScale is 0.
        yield return new WaitForSeconds(3f);
        HandleDeath(deadObject);
    }

    public void AllyDied(GameObject deadObject, AllyDescriptor.AType aType)
    {
        // Once every player is dead, an ally death does nothing, and the ally is not removed from
        // the manager or the session.
        if (livingPlayers <= 0)
        {
            return;
        }
        string portrait = string.Empty;
        string lineKey = string.Empty;
        string nameKey = string.Empty;
        switch (aType)
        {
            case AllyDescriptor.AType.ALLIGATOR_PRIEST:
                // Range(1, 3) gives 1 or 2. A type with no case here leaves all three keys empty.
                lineKey = "priest_death_" + UnityEngine.Random.Range(1, 3);
                portrait = "priest_dead";
                nameKey = "priest_name";
                break;
            case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                lineKey = "snake_death_" + UnityEngine.Random.Range(1, 3);
                portrait = "snake_dead";
                nameKey = "snake_name";
                break;
            case AllyDescriptor.AType.HUMAN_VETERAN:
                lineKey = "veteran_death_" + UnityEngine.Random.Range(1, 3);
                portrait = "veteran_dead";
                nameKey = "veteran_name";
                break;
            case AllyDescriptor.AType.OXELG_SAMURAI:
                lineKey = "samurai_death_" + UnityEngine.Random.Range(1, 3);
                portrait = "samurai_dead";
                nameKey = "samurai_name";
                break;
            case AllyDescriptor.AType.OWL_BRUTE:
                lineKey = "owl_death_" + UnityEngine.Random.Range(1, 3);
                portrait = "owl_dead";
                nameKey = "owl_name";
                break;
            case AllyDescriptor.AType.UNKILLABLE_GIRL:
                lineKey = "girl_death_" + UnityEngine.Random.Range(1, 3);
                portrait = "girl_joy";
                nameKey = "girl_name";
                break;
        }
        // The ally leaves the manager and the session at once, before the death dialog or the
        // delayed explosion.
        manager.RemoveFriendly(deadObject.GetComponent<ShipVisuals>().sc.playerNum, deadObject.GetComponent<Damageable>());
        Session.getInstance().RemoveAlly(deadObject.GetComponent<ShipVisuals>().sc.playerNum, aType);
        if (Session.getInstance().settings.skipDeathAnim)
        {
            StartCoroutine(SilentDeath(deadObject));
        }
        else
        {
            db.Show(portrait, nameKey, lineKey, delegate
            {
                HandleDeath(deadObject);
            }, Session.getInstance().settings.dialogueSlowdown, 1f, DialogBox.ActiveBgType.Dying, true);
        }
        StartCoroutine(DeathSoundPlay());
        // Total quiet time is the 4 second wait plus the 4 second fade-in, after which
        // ReturnMusicToNormal clears the flag. A death within those 8 seconds starts no second
        // fade.
        if (!musicFaded)
        {
            musicFaded = true;
            StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 1f));
            StartCoroutine(ReturnMusicToNormal(4f, 4f));
        }
    }

    private IEnumerator DeathSoundPlay()
    {
        yield return new WaitForSeconds(.2f);
        MusicHandler.currentHandler.PlayAudio(friendlyDeathSound, 1f);
    }

    private IEnumerator ReturnMusicToNormal(float waittime, float fadeInTime)
    {
        yield return new WaitForSeconds(waittime);
        StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, fadeInTime));
        yield return new WaitForSeconds(fadeInTime);
        musicFaded = false;
    }

    public void PlayerDied(GameObject deadObject)
    {
        int playerNum = deadObject.GetComponent<ShipVisuals>().sc.playerNum;
        // FinalDeathStep runs before the decrement, but its dialog callback reads livingPlayers
        // only when it fires, so for the last player it sees zero.
        FinalDeathStep(deadObject, playerNum);
        manager.RemoveAllAllies(playerNum);
        playerDied[playerNum] = true;
        livingPlayers--;
        if (livingPlayers <= 0)
        {
            // Only the last player's death zooms the camera, with an empty done callback.
            StartCoroutine(FocusCamera(deadObject, delegate
            {
            }));
        }
    }

    public void SchedulePlotConversation(MasterLevelManager mlm)
    {
        // PLAYER plus each distinct ally type still flying with a living player. If no ally is
        // left, the method returns without scheduling.
        List<AllyDescriptor.AType> characters = new List<AllyDescriptor.AType>();
        characters.Add(AllyDescriptor.AType.PLAYER);
        for (int i = 0; i < Session.getInstance().currentPlayerAmount; i++)
        {
            if (playerDied[i])
            {
                continue;
            }
            for (int j = 0; j < mlm.allies[i].Count; j++)
            {
                AllyDeathHandler deathHandler = mlm.allies[i][j].GetComponent<AllyDeathHandler>();
                if (deathHandler != null && !characters.Contains(deathHandler.allyType))
                {
                    characters.Add(deathHandler.allyType);
                }
            }
        }
        if (characters.Count <= 1)
        {
            return;
        }
        Debug.Log("Shuffled ally list" + characters.Count);
        UIUtil.ShuffleList(ref characters);
        ConversationManager.Conversation conversation = null;
        AllyDescriptor.AType aType = AllyDescriptor.AType.NONE;
        AllyDescriptor.AType aType2 = AllyDescriptor.AType.NONE;
        // Tries pairs in shuffled order, (0,1), (0,2) … (1,2) …, and stops at the first pair with
        // a progression conversation for its current progress value.
        for (int k = 0; k < characters.Count - 1 && conversation == null; k++)
        {
            for (int l = k + 1; l < characters.Count && conversation == null; l++)
            {
                aType = characters[k];
                aType2 = characters[l];
                conversation = ConversationManager.getInstance().getCharProgressionConversation(aType, aType2, Session.getInstance().allyProgress[(int)aType][(int)aType2]);
            }
        }
        if (conversation == null)
        {
            Debug.Log("No conversation found");
            // Takes the first from the lower half and the second from the upper half, so the two
            // indices always differ. With 3 characters that is index 0 with 1 or 2.
            aType = characters[UnityEngine.Random.Range(0, characters.Count / 2)];
            aType2 = characters[UnityEngine.Random.Range(characters.Count / 2, characters.Count)];
            conversation = ConversationManager.getInstance().getCharacterBanter(aType, aType2);
        }
        else if (!Session.getInstance().settings.skipPlotConversations)
        {
            // The relationship advances only after the conversation's last line closes. When plot
            // conversations are skipped it advances at once below and nothing is queued. Banter
            // never advances it.
            conversation.postCallback = delegate
            {
                Session.getInstance().advanceAllyRelationships(aType, aType2);
            };
        }
        else
        {
            Session.getInstance().advanceAllyRelationships(aType, aType2);
        }
        if (conversation != null && !Session.getInstance().settings.skipPlotConversations)
        {
            ScheduleConversation(conversation);
        }
    }

    public void FinalDeathStep(GameObject deadObject, int pnum)
    {
        StartCoroutine(DeathSoundPlay());
        // Player 0 uses the robo keys, and any other player number uses the p2 keys.
        db.Show((pnum != 0) ? "p2_dead" : "robo_dead", (pnum != 0) ? "p2_name" : "robo_name", (pnum != 0) ? "p2_death" : "robo_death_1", delegate
        {
            IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
            MusicHandler.currentHandler.PlayAudio(finalizedDeathSound, 1f);
            StartCoroutine(ExplosiveWave(deadObject, true));
            deadObject.gameObject.SetActive(false);
            // Runs when the dialog closes. Setting deathAnimDone with time frozen lets Update
            // bring up the defeat menu.
            if (livingPlayers <= 0)
            {
                deathAnimDone = true;
                Time.timeScale = 0f;
                autoFade.gameObject.SetActive(true);
            }
        }, Session.getInstance().settings.dialogueSlowdown, 1f, DialogBox.ActiveBgType.Dying, true);
        if (!musicFaded)
        {
            musicFaded = true;
            StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 3f));
            StartCoroutine(ReturnMusicToNormal(4f, 4f));
        }
    }

    public IEnumerator ExplosiveWave(GameObject center, bool playerDeath)
    {
        int explosionAmount = 3;
        while (explosionAmount > 0)
        {
            GameObject exp = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, center.transform.position + Vector3.up * 15f, UIUtil.RandomAngle());
            // Each of the three explosions is scaled to the dead ship's x scale but never below
            // 0.5. They come 0.15 real seconds apart, so they still play with time frozen.
            exp.transform.localScale = Vector3.one * Mathf.Max(0.5f, center.transform.localScale.x);
            explosionAmount--;
            yield return new WaitForSecondsRealtime(0.15f);
        }
    }

    private void Start()
    {
        // Replaces any inspector value with the MasterLevelManager on the same GameObject.
        manager = GetComponent<MasterLevelManager>();
    }

    private void Update()
    {
        // Repeats every frame, saving each time, until dMenu reports itself active and enabled.
        if (livingPlayers <= 0 && deathAnimDone && !dMenu.isActiveAndEnabled)
        {
            UbhObjectPool.instance.turnedOn = false;
            if (manager.activeLevel.bossSpawned)
            {
                if (manager.activeLevel.spawnedBossReference != null)
                {
                    // The progress passed is the damage done to the boss, one minus its remaining
                    // health fraction.
                    dMenu.Show(manager.activeLevel.bossSpawned, manager.activeLevel.spawnedBossReference.GetComponent<SpriteRenderer>().sprite, 1f - manager.activeLevel.spawnedBossReference.GetComponent<Damageable>().getHpPercentage());
                }
                else
                {
                    dMenu.Show(false, db.getPortrait("boss1"), 1f);
                }
            }
            else
            {
                // Progress is the share of waves cleared: with 10 waves and 4 left it is 0.6.
                dMenu.Show(false, db.getPortrait("boss1"), 1f - (float)manager.activeLevel.wavesLeft / manager.activeLevel.levelWaveAmount);
            }
            Session.getInstance().Save(true);
        }
        if (manager.canStartConversation() && scheduledConversations.Count > 0 && !manager.showingDialogs)
        {
            StartConversation(scheduledConversations[0], true);
        }
    }


	public void ScheduleConversation(ConversationManager.Conversation conversation)
	{
		scheduledConversations.Add(conversation);
	}

	public bool conversationScheduled()
	{
		return scheduledConversations.Count > 0;
	}

	public void StartConversation(ConversationManager.Conversation newConversation, bool fromScheduled = false)
	{
		// With no living players nothing starts, and a queued conversation stays queued.
		if (livingPlayers > 0)
		{
			manager.showingDialogs = true;
			activeConversation = newConversation;
			// Falls back to English when no language has been set.
			if (TranslationHandler.getInstance().language == string.Empty)
			{
				TranslationHandler.getInstance().SetLanguage("en");
			}
			conversationIndex = 0;
			advanceDialogs(fromScheduled);
		}
	}

	internal void WarnAboutBoss(string bossline)
	{
		wPanel.Show(4f);
		PlayAlarm();
		// Null callback: the warning line is a single dialog with no chained action.
		db.Show("robo_normal", "robo_name", bossline, null, false, 1f, DialogBox.ActiveBgType.None, true);
	}

	public void advanceDialogs(bool fromScheduled)
	{
		// Each line's close callback calls this method again. conversationIndex is incremented
		// only at the end, so the chain depends on the callback firing after this call returns.
		if (conversationIndex < activeConversation.lines.Count)
		{
			db.Show(activeConversation.lines[conversationIndex].portrait_name, activeConversation.lines[conversationIndex].header, activeConversation.lines[conversationIndex].language_key, delegate
			{
				advanceDialogs(fromScheduled);
			}, activeConversation.slowDown && Session.getInstance().settings.dialogueSlowdown, 1f, activeConversation.lines[conversationIndex].bgType, activeConversation.semiTransparent);
		}
		else
		{
			manager.showingDialogs = false;
			if (fromScheduled)
			{
				// Only a conversation started from the queue is removed. A direct
				// StartConversation call leaves the queue as it is.
				scheduledConversations.RemoveAt(0);
			}
			if (activeConversation.postCallback != null)
			{
				activeConversation.postCallback();
			}
		}
		conversationIndex++;
	}

	public ConversationManager.ConversationLine GetRandomBossDefeatedLine()
	{
		List<ConversationManager.ConversationLine> list = new List<ConversationManager.ConversationLine>();
		// The robo line is always a candidate. Each ally in each player's list adds one more, so
		// with one priest and one snake each line has a one in three chance.
		list.Add(new ConversationManager.ConversationLine("robo_name", "robo_joy", "robo_boss_finisher_1", DialogBox.ActiveBgType.None));
		for (int i = 0; i < manager.session.currentPlayerAmount; i++)
		{
			for (int j = 0; j < manager.session.players[i].currentAllies.Count; j++)
			{
				switch (manager.session.players[i].currentAllies[j])
				{
				case AllyDescriptor.AType.ALLIGATOR_PRIEST:
					list.Add(new ConversationManager.ConversationLine("priest_name", "priest_angry", "priest_boss_finisher_1", DialogBox.ActiveBgType.None));
					break;
				case AllyDescriptor.AType.GENTLEMAN_SNAKE:
					list.Add(new ConversationManager.ConversationLine("snake_name", "snake_joy", "snake_boss_finisher_1", DialogBox.ActiveBgType.None));
					break;
				case AllyDescriptor.AType.HUMAN_VETERAN:
					list.Add(new ConversationManager.ConversationLine("veteran_name", "veteran_joy", "veteran_boss_finisher_1", DialogBox.ActiveBgType.None));
					break;
				case AllyDescriptor.AType.OXELG_SAMURAI:
					list.Add(new ConversationManager.ConversationLine("samurai_name", "samurai_angry", "samurai_boss_finisher_1", DialogBox.ActiveBgType.None));
					break;
				case AllyDescriptor.AType.OWL_BRUTE:
					list.Add(new ConversationManager.ConversationLine("owl_name", "owl_angry", "owl_boss_finisher_1", DialogBox.ActiveBgType.None));
					break;
				case AllyDescriptor.AType.UNKILLABLE_GIRL:
					list.Add(new ConversationManager.ConversationLine("girl_name", "girl_joy", "girl_boss_finisher_1", DialogBox.ActiveBgType.None));
					break;
				}
			}
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public void hideDialogs()
	{
		db.CloseWindowInstantly();
	}

	internal void PlayAlarm()
	{
        StartCoroutine(Alarm());
	}

	public IEnumerator Alarm()
	{
		// Eight plays half a second apart, about four seconds in scaled time.
		for (int i = 0; i < 8; i++)
		{
			MusicHandler.currentHandler.PlayAudio(alarm, .9f);
			yield return new WaitForSeconds(0.5f);
		}
	}


}
