/*
 * Drives level one on the engine host's simulated clock and checks what the scene exposes: dialog
 * lines, unit counts, the wave counter, ally progress in the session, the defeat menu, loaded
 * scenes and the save file. Each test builds a fresh session and scene, advances time with
 * EngineHost.Run or RunFrame, and sets state directly (wavesLeft, settings, damage) to reach a
 * branch without playing through to it. Most helpers follow one pattern: run past the intro for
 * INTRO_SECONDS, then change a counter and run just long enough for the next timed event to fire
 * once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using A = AllyDescriptor.AType;

public class LevelTests
{
    /// <summary>
    /// The intro's two lines take 7 seconds at the default dialog time.
    /// </summary>
    private const float INTRO_SECONDS = 7.1f;

    /// <summary>
    /// Starts a fresh session, prepares it with (1, 1, false, false) and builds level one. Allies
    /// are selected before Build, so the scene is built with them already in the team.
    /// </summary>
    private static Level1Scene StartLevel(params A[] allies)
    {
        Session session = TestScene.NewSession();
        session.PrepareForGame(1, 1, false, false);
        for (int i = 0; i < allies.Length; i++)
        {
            // Slot i takes allies[i], so the order of the arguments is the slot order; with no
            // arguments every slot stays empty.
            session.players[0].SelectAlly(i, allies[i]);
        }
        return Level1Scene.Build();
    }

    /// <summary>
    /// Anything that carries a ShipController is spared. Every other Damageable, mines included,
    /// takes 100000 damage, which the tests rely on to clear the screen in one call.
    /// </summary>
    private static void KillEnemies()
    {
        foreach (Damageable unit in Object.FindObjectsOfType<Damageable>())
        {
            if (unit.GetComponent<ShipController>() == null)
            {
                unit.TakeDamage(100000f);
            }
        }
    }

    private static GameObject PlayerShip()
    {
        // The first ShipVisuals without an AllyDeathHandler is taken as the player's ship; with
        // two players, whichever of them the search returns first is the one chosen.
        return Object.FindObjectsOfType<ShipVisuals>().First(ship => ship.GetComponent<AllyDeathHandler>() == null).gameObject;
    }

    private static int Count(string unitName)
    {
        // Instantiated copies carry the prefab name plus "(Clone)", so Count("Mine") matches
        // objects named "Mine(Clone)" and ignores the prefab itself.
        return Object.FindObjectsOfType<Damageable>().Count(unit => unit.gameObject.name == unitName + "(Clone)");
    }

    /// <summary>
    /// After the intro, the next major wave comes with wavesLeft as given.
    /// </summary>
    private static Level1Scene MajorWaveAt(int wavesLeft, params A[] allies)
    {
        return MajorWave(StartLevel(allies), wavesLeft);
    }

    /// <summary>
    /// Sets wavesLeft after the intro, then runs majorSpawnDelay plus 0.1 seconds so the major wave
    /// timer fires exactly once. With wavesLeft 8 the wave is chosen for 8 and leaves the counter
    /// at 7.
    /// </summary>
    private static Level1Scene MajorWave(Level1Scene scene, int wavesLeft)
    {
        EngineHost.Run(INTRO_SECONDS);
        scene.waves.wavesLeft = wavesLeft;
        EngineHost.Run(scene.waves.majorSpawnDelay + 0.1f);
        return scene;
    }

    private static GameObject KillFirstAllyAfterIntro(Level1Scene scene)
    {
        EngineHost.Run(INTRO_SECONDS);
        // Takes the ally in player 0's first slot and deals 1000 damage to it. The object is
        // returned so tests can watch it stay active and then switch off.
        GameObject ally = scene.master.allies[0][0].gameObject;
        ally.GetComponent<Damageable>().TakeDamage(1000f);
        return ally;
    }

    private static int ProgressSum()
    {
        // Adds up every cell of the allyProgress matrix. One conversation between two characters
        // raises both [a][b] and [b][a], so a single stage adds 2 to the sum.
        return Session.getInstance().allyProgress.Sum(row => row.Sum(stage => stage));
    }

    [Fact]
    public void OpeningConversationThenWaves()
    {
        Level1Scene scene = StartLevel(A.ALLIGATOR_PRIEST);
        // A single frame is enough to start the intro: the first speaker is Robo, music is
        // playing, and two ships exist, the player's and the one ally's.
        EngineHost.RunFrame(1f / 60f);
        Assert.Equal("Robo", scene.dialogBox.nameText.text);
        Assert.NotNull(MusicHandler.currentHandler.musicSource.clip);
        Assert.Equal(2, Object.FindObjectsOfType<ShipVisuals>().Length);

        // Spawning pauses while dialogs show.
        EngineHost.Run(6f);
        Assert.Equal("Oxelg Captain", scene.dialogBox.nameText.text);
        Assert.True(scene.master.showingDialogs);
        Assert.Equal(0, scene.master.smallUnits + scene.master.bigUnits);

        // After 14 seconds the dialogs are over and one major wave has run, leaving wavesLeft at 9
        // with at least two big and more than six small units.
        EngineHost.Run(8f);
        Assert.False(scene.master.showingDialogs);
        Assert.Equal(9, scene.waves.wavesLeft);
        Assert.True(scene.master.bigUnits >= 2);
        Assert.True(scene.master.smallUnits > 6);
    }

    [Fact]
    public void MinorSpawnsRefillAndMinefieldsComeEvery16Seconds()
    {
        Level1Scene scene = StartLevel();
        EngineHost.Run(INTRO_SECONDS);
        // Six mines are already present when the intro ends. KillEnemies removes them along with
        // the small units, and one frame later minor spawning has refilled the small units.
        Assert.Equal(6, Count("Mine"));
        KillEnemies();
        Assert.Equal(0, scene.master.smallUnits);
        EngineHost.RunFrame(1f / 60f);
        Assert.True(scene.master.smallUnits > 0);

        // After 16 more seconds a new field of six mines is present, and it still comes when
        // wavesLeft has dropped to 1.
        EngineHost.Run(16f);
        Assert.Equal(6, Count("Mine"));
        scene.waves.wavesLeft = 1;
        EngineHost.Run(16f);
        Assert.Equal(6, Count("Mine"));
    }

    [Fact]
    public void MajorWaveBranches()
    {
        // Two waves in, a known owl in the team brings a transport alone.
        Level1Scene scene = StartLevel(A.OWL_BRUTE);
        // KNOW_MORE on the owl turns the wave at 8 into a single transport with one big unit. The
        // wave still lowers the counter by one, from 8 to 7.
        Session.getInstance().allyUnlockStatus[(int)A.OWL_BRUTE] = AllyDescriptor.AllyUnlockStatus.KNOW_MORE;
        MajorWave(scene, 8);
        Assert.Equal(1, scene.master.bigUnits);
        Assert.Equal(7, scene.waves.wavesLeft);
        Assert.Equal(1, Count("Transport"));

        // An owl only basically known brings strong enemies instead.
        scene = MajorWaveAt(8, A.OWL_BRUTE);
        Assert.True(scene.master.bigUnits >= 2);
        Assert.Equal(0, Count("Transport"));

        // Halfway, a transport and a plot conversation.
        scene = MajorWaveAt(5, A.ALLIGATOR_PRIEST);
        Assert.Equal(1, Count("Transport"));
        Assert.Equal(4, scene.waves.wavesLeft);
        Assert.True(scene.events.conversationScheduled());

        // The last wave is strong enemies, not the boss.
        scene = MajorWaveAt(1);
        Assert.Equal(0, scene.waves.wavesLeft);
        Assert.False(scene.waves.bossSpawned);
    }

    [Fact]
    public void MidLevelConversationWaitsForAClearScreenThenAdvancesTheRelationship()
    {
        Level1Scene scene = MajorWaveAt(5, A.ALLIGATOR_PRIEST, A.GENTLEMAN_SNAKE);
        // Three seconds with enemies still alive is not enough for the scheduled conversation to
        // start. It begins on the first frame after the screen is cleared, and no progress is
        // counted before it ends.
        EngineHost.Run(3f);
        Assert.False(scene.master.showingDialogs);
        KillEnemies();
        EngineHost.RunFrame(1f / 60f);
        Assert.True(scene.master.showingDialogs);
        Assert.Equal(0, ProgressSum());

        // Eleven seconds plays the conversation through; its end clears the schedule and adds one
        // stage to each side of the pair.
        EngineHost.Run(11f);
        Assert.False(scene.events.conversationScheduled());
        // One stage, kept on both sides of the pair.
        Assert.Equal(2, ProgressSum());
    }

    [Fact]
    public void SkippedPlotConversationAdvancesTheRelationshipAtOnce()
    {
        Level1Scene scene = StartLevel(A.ALLIGATOR_PRIEST);
        // With plot conversations skipped, the wave at 5 schedules nothing. Player-to-priest
        // progress goes straight to 1 instead.
        Session.getInstance().settings.skipPlotConversations = true;
        MajorWave(scene, 5);
        Assert.False(scene.events.conversationScheduled());
        Assert.Equal(1, Session.getInstance().allyProgress[(int)A.PLAYER][(int)A.ALLIGATOR_PRIEST]);
    }

    [Fact]
    public void ScheduledConversationsPlayInOrderWithTheirCallbacks()
    {
        Level1Scene scene = StartLevel();
        EngineHost.Run(INTRO_SECONDS);
        // The screen is cleared first, because a scheduled conversation waits for no enemies, as
        // the mid-level test shows.
        KillEnemies();
        List<string> ended = new List<string>();
        scene.events.ScheduleConversation(new ConversationManager.Conversation(new ConversationManager.ConversationLine[]
        {
            new ConversationManager.ConversationLine("priest_name", "priest_normal", "first line"),
            new ConversationManager.ConversationLine("snake_name", "snake_normal", "second line")
        }, false, delegate { ended.Add("first"); }));
        scene.events.ScheduleConversation(new ConversationManager.Conversation(new ConversationManager.ConversationLine[]
        {
            new ConversationManager.ConversationLine("robo_name", "robo_normal", "third line")
        }, false, delegate { ended.Add("second"); }));

        // At the default dialog time a line lasts about 3.5 seconds, the intro's two lines taking
        // 7. At 4 seconds the first conversation is on its second line and its callback has not
        // run yet.
        EngineHost.Run(4f);
        Assert.Equal("second line", scene.dialogBox.dialogText.text);
        Assert.Equal("Gentleman Snake", scene.dialogBox.nameText.text);
        Assert.Empty(ended);
        // At 7.5 seconds the second conversation is showing, and the first callback ran when the
        // first conversation ended. At 11 seconds both have run in scheduling order and the queue
        // is empty.
        EngineHost.Run(3.5f);
        Assert.Equal("third line", scene.dialogBox.dialogText.text);
        Assert.Equal(new[] { "first" }, ended);
        EngineHost.Run(3.5f);
        Assert.Equal(new[] { "first", "second" }, ended);
        Assert.False(scene.events.conversationScheduled());
    }

    [Fact]
    public void AllyDeathShowsItsLineThenExplodes()
    {
        Level1Scene scene = StartLevel(A.ALLIGATOR_PRIEST);
        GameObject ally = KillFirstAllyAfterIntro(scene);

        // The dying ally speaks its own line with its dead portrait. It leaves both the scene's
        // and the player's ally lists at once and is recorded among the dead, but its object stays
        // active until the explosion, which comes within 3.6 seconds.
        Assert.Equal("Alligator Priest", scene.dialogBox.nameText.text);
        Assert.StartsWith("priest_dead", scene.dialogBox.portraitImage.sprite.name);
        Assert.Empty(scene.master.allies[0]);
        Assert.Empty(Session.getInstance().players[0].currentAllies);
        Assert.Equal(new[] { A.ALLIGATOR_PRIEST }, Session.getInstance().players[0].deadAllies);
        Assert.True(ally.activeSelf);
        EngineHost.Run(3.6f);
        Assert.False(ally.activeSelf);
    }

    [Fact]
    public void AllyDeathWithoutAnimationsExplodesSilentlyAfterThreeSeconds()
    {
        Level1Scene scene = StartLevel(A.GENTLEMAN_SNAKE);
        // With death animations off, no death line replaces the intro's last speaker. The ally
        // leaves the team at once and is switched off between 2.9 and 3.1 seconds after its death.
        Session.getInstance().settings.skipDeathAnim = true;
        GameObject ally = KillFirstAllyAfterIntro(scene);

        Assert.Equal("Oxelg Captain", scene.dialogBox.nameText.text);
        Assert.False(Session.getInstance().isAllyInTeam(A.GENTLEMAN_SNAKE));
        EngineHost.Run(2.9f);
        Assert.True(ally.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(ally.activeSelf);
    }

    [Fact]
    public void LastPlayerDeathShowsTheDefeatMenuAndSaves()
    {
        Level1Scene scene = StartLevel(A.ALLIGATOR_PRIEST);
        EngineHost.Run(INTRO_SECONDS);
        // With wavesLeft at 4, the defeat menu reports a fill of 0.6 and "60%".
        scene.waves.wavesLeft = 4;
        GameObject ally = scene.master.allies[0][0].gameObject;
        PlayerShip().GetComponent<Damageable>().TakeDamage(1000f);

        Assert.Equal("Systems failing... I am sorry, everyone...", scene.dialogBox.dialogText.text);
        // The allies go away at the moment the player dies, but the defeat menu waits. Four
        // seconds later time is stopped, the camera has zoomed in below 150, the bullet pool is
        // off and the session has been saved.
        Assert.False(ally.activeSelf);
        Assert.False(scene.defeatMenu.isActiveAndEnabled);
        EngineHost.Run(4f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(scene.events.gameCamera.orthographicSize < 150f);
        Assert.True(scene.defeatMenu.isActiveAndEnabled);
        Assert.Equal(0.6f, scene.defeatMenu.progressBar.fillAmount, 4);
        Assert.Equal("Defeated. 60% of the waves were beaten.", scene.defeatMenu.progressText.text);
        Assert.False(UbhObjectPool.instance.turnedOn);
        Assert.True(File.Exists(Session.GetFileSavePath()));
    }

    [Fact]
    public void SecondPlayerLineDoesNotThawTheDefeat()
    {
        TestScene.NewSession().PrepareForGame(2, 1, false, false);
        Level1Scene scene = Level1Scene.Build();
        EngineHost.Run(INTRO_SECONDS);
        // Ships are sorted by descending playerNum, so ships[0] belongs to the higher-numbered
        // player.
        Damageable[] ships = Object.FindObjectsOfType<ShipVisuals>().OrderByDescending(ship => ship.sc.playerNum).Select(ship => ship.GetComponent<Damageable>()).ToArray();
        ships[0].TakeDamage(1000f);
        // The second death comes 0.5 seconds after the first. The test checks that this later
        // sequence does not set time running again: 3.6 seconds after the first death, time is
        // still stopped and the menu is shown.
        EngineHost.Run(0.5f);
        ships[1].TakeDamage(1000f);
        EngineHost.Run(3.1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(scene.defeatMenu.isActiveAndEnabled);
    }

    [Fact]
    public void BossComesAfterItsWarningAndItsFallEndsTheLevel()
    {
        // Once a major wave is reached with wavesLeft 0, the boss is flagged and announced with a
        // warning line and panel. The boss object itself only exists about 5 seconds later.
        Level1Scene scene = MajorWaveAt(0);
        Assert.True(scene.waves.bossSpawned);
        Assert.Equal("Something big is coming. Get ready!", scene.dialogBox.dialogText.text);
        Assert.True(scene.warningPanel.isActiveAndEnabled);
        Assert.Null(scene.waves.spawnedBossReference);
        EngineHost.Run(5.1f);
        Assert.NotNull(scene.waves.spawnedBossReference);

        // The score is set before the boss falls, so the save written on the way to the thanks
        // screen holds it. Reloading the session reads it back as the first leaderboard record.
        Session.getInstance().currentScore = 50000;
        scene.waves.spawnedBossReference.GetComponent<Damageable>().TakeDamage(100000f);
        Assert.Equal("Target destroyed. On to the next one.", scene.dialogBox.dialogText.text);
        EngineHost.Run(3.6f);
        Assert.Equal("ThanksForPlayingScreen", SceneManager.loadedScene);
        Assert.Equal(50000UL, TestScene.ReloadSession().leaderboard.records[0].score);
    }

    [Fact]
    public void DefeatAtTheBossShowsItsLostHealth()
    {
        Level1Scene scene = MajorWaveAt(0);
        EngineHost.Run(5.1f);
        // After 500 damage the boss line on the defeat menu reads "25%" and the menu shows the
        // boss portrait.
        scene.waves.spawnedBossReference.GetComponent<Damageable>().TakeDamage(500f);
        PlayerShip().GetComponent<Damageable>().TakeDamage(1000f);
        EngineHost.Run(4f);
        Assert.Equal("Defeated at the boss. 25% of its armour was torn off.", scene.defeatMenu.progressText.text);
        Assert.Equal("boss_spider", scene.defeatMenu.portraitImage.sprite.name);
    }
}
