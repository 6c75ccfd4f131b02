/*
 * Exercises the game's session singleton and its helpers: saving and reloading, reading damaged
 * and version 0 save files, relationship-driven ally unlocks, damage and heal modifiers, the
 * leaderboard, run restarts, unlock scoring, language switching and conversation lookup. Most
 * facts begin with TestScene.NewSession, which clears the scene, deletes every file in the
 * persistent data folder and builds a first-start session. TestScene.ReloadSession drops the
 * cached instance so the next getInstance reads the save file, as a new start of the game would.
 * Because these singletons are process-wide, the facts rely on the assembly setting that runs
 * tests one at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;
using A = AllyDescriptor.AType;
using S = AllyDescriptor.AllyUnlockStatus;

public class SessionTests
{
    [Fact]
    public void SaveRoundTripThroughNewSession()
    {
        Session session = TestScene.NewSession();
        session.PrepareForGame(2, 1, false, false);
        session.players[1].SelectShip(ShipDescriptor.SHIP_TYPE.HEAVY);
        session.players[1].SelectAlly(0, A.OWL_BRUTE);
        session.AddPickUp(1, PickupDescriptor.PICKUP_TYPE.OWL_DAMAGE_BOOST);
        session.allyUnlockStatus[(int)A.OWL_BRUTE] = S.KNOW_MORE;
        session.advanceAllyRelationships(A.PLAYER, A.HUMAN_VETERAN);
        session.currentScore = 12345;
        // WriteDownScore is expected to put currentScore into the top leaderboard record with the
        // description "Basic", which the test never sets itself.
        session.WriteDownScore();
        session.settings.dialogueDuration = 2;
        session.gameInProgress = true;
        session.Save();

        // ReloadSession discards the cached instance, so everything asserted below has passed
        // through the save file.
        Session loaded = TestScene.ReloadSession();
        Assert.Equal(S.KNOW_MORE, loaded.allyUnlockStatus[(int)A.OWL_BRUTE]);
        Assert.Equal(1, loaded.allyProgress[(int)A.HUMAN_VETERAN][(int)A.PLAYER]);
        Assert.Equal("Basic", loaded.leaderboard.records[0].description);
        Assert.Equal(12345UL, loaded.leaderboard.records[0].score);
        Assert.Equal(2, loaded.settings.dialogueDuration);
        Assert.True(loaded.gameInProgress);
        Assert.Equal(2, loaded.currentPlayerAmount);
        Assert.Equal(ShipDescriptor.SHIP_TYPE.HEAVY, loaded.players[1].selectedShip);
        // Only the ship was selected, so the heavy player weapon is expected to follow from
        // choosing the heavy ship.
        Assert.Equal(WeaponDescriptor.WEAPON_TYPE.PLAYER_HEAVY, loaded.players[1].selectedWeapon);
        Assert.Equal(new[] { A.OWL_BRUTE }, loaded.players[1].currentAllies);
        Assert.True(loaded.HasPickup(1, PickupDescriptor.PICKUP_TYPE.OWL_DAMAGE_BOOST));
    }

    [Fact]
    public void DamagedFileIsKeptAsBackupAndDefaultsUsed()
    {
        Session session = TestScene.NewSession();
        session.allyUnlockStatus[(int)A.GENTLEMAN_SNAKE] = S.KNOW_ALL;
        session.Save();
        // Overwriting the save with three bytes leaves a file too short to read as a full save.
        File.WriteAllBytes(Session.GetFileSavePath(), new byte[] { 7, 0, 0 });

        Session loaded = TestScene.ReloadSession();
        // The unreadable file is expected to be kept beside the save as its path plus "1.bak",
        // with first-start defaults used: the snake locked again and the player at UNLOCKED_BASIC.
        Assert.True(File.Exists(Session.GetFileSavePath() + "1.bak"));
        Assert.Equal(S.LOCKED, loaded.allyUnlockStatus[(int)A.GENTLEMAN_SNAKE]);
        Assert.Equal(S.UNLOCKED_BASIC, loaded.allyUnlockStatus[(int)A.PLAYER]);
    }

    /// <summary>
    /// A version 0 file: four ally statuses, the 5x5 progress corner, no ship parts, no run and
    /// only the first settings.
    /// </summary>
    [Fact]
    public void OldVersionFileKeepsDefaultsForNewerData()
    {
        TestScene.NewSession();
        // The version 0 layout is written by hand, so strings get BinaryWriter's length prefix and
        // each Write takes its width from the argument type: Write(0) is a four-byte int, 300UL an
        // eight-byte ulong.
        using (BinaryWriter writer = new BinaryWriter(new FileStream(Session.GetFileSavePath(), FileMode.Create), Encoding.UTF8))
        {
            writer.Write(0);
            writer.Write("en");
            writer.Write(false);
            writer.Write(true);
            writer.Write(0.5f);
            writer.Write(0.25f);
            writer.Write(1280);
            writer.Write(720);
            writer.Write(false);
            for (int i = 0; i < 4; i++)
            {
                writer.Write((short)S.KNOW_MORE);
            }
            for (int i = 0; i < 25; i++)
            {
                writer.Write((short)i);
            }
            writer.Write((byte)Session.DIFFICULTY_MODE.INSANE);
            writer.Write(300UL);
            writer.Write((byte)UnlockableDescriptor.UNLOCKABLE_TYPE.HEAVY_SHIP);
            // A new Leaderboard writes its default records as the last part of the file.
            new Leaderboard().Save(writer);
        }

        Session loaded = TestScene.ReloadSession();
        Assert.False(loaded.settings.soundOn);
        Assert.Equal(1280, loaded.settings.screenW);
        // dialogueDuration is not in version 0, so its default 1 is expected.
        Assert.Equal(1, loaded.settings.dialogueDuration);
        Assert.True(loaded.settings.dialogueSlowdown);
        // The veteran falls among the four written statuses and the samurai does not, so only the
        // veteran reads KNOW_MORE.
        Assert.Equal(S.KNOW_MORE, loaded.allyUnlockStatus[(int)A.HUMAN_VETERAN]);
        Assert.Equal(S.LOCKED, loaded.allyUnlockStatus[(int)A.OXELG_SAMURAI]);
        Assert.Equal(7, loaded.allyProgress[1][2]);
        Assert.Equal(0, loaded.allyProgress[5][0]);
        Assert.Equal(Session.DIFFICULTY_MODE.INSANE, loaded.difficultyMode);
        Assert.Equal(UnlockableDescriptor.UNLOCKABLE_TYPE.HEAVY_SHIP, loaded.currentUnlockableType);
        // Version 0 holds no run, so no game is in progress after loading.
        Assert.False(loaded.gameInProgress);
    }

    /// <summary>
    /// The priest has four plot conversations in all: three with the player, one with the snake.
    /// </summary>
    [Fact]
    public void RelationshipsRaiseUnlockStatusAtHalfAndAll()
    {
        Session session = TestScene.NewSession();
        session.allyUnlockStatus[(int)A.ALLIGATOR_PRIEST] = S.UNLOCKED_BASIC;
        session.advanceAllyRelationships(A.PLAYER, A.ALLIGATOR_PRIEST);
        // One of the priest's four conversations is 1/4, below half, so the status stays
        // UNLOCKED_BASIC.
        Assert.Equal(S.UNLOCKED_BASIC, session.allyUnlockStatus[(int)A.ALLIGATOR_PRIEST]);
        // The reversed pair counts toward the same progress: two of four gives the 0.5 below and
        // lifts the status to KNOW_MORE.
        session.advanceAllyRelationships(A.ALLIGATOR_PRIEST, A.PLAYER);
        Assert.Equal(0.5f, session.getCharacterUnlockPercentage(A.ALLIGATOR_PRIEST));
        Assert.Equal(S.KNOW_MORE, session.allyUnlockStatus[(int)A.ALLIGATOR_PRIEST]);
        session.advanceAllyRelationships(A.PLAYER, A.ALLIGATOR_PRIEST);
        // The third and fourth conversations, one of them with the snake, bring the priest to four
        // of four and KNOW_ALL.
        session.advanceAllyRelationships(A.GENTLEMAN_SNAKE, A.ALLIGATOR_PRIEST);
        Assert.Equal(S.KNOW_ALL, session.allyUnlockStatus[(int)A.ALLIGATOR_PRIEST]);

        // Half known does not unlock a locked ally; knowing all does.
        session.advanceAllyRelationships(A.PLAYER, A.GENTLEMAN_SNAKE);
        Assert.Equal(S.LOCKED, session.allyUnlockStatus[(int)A.GENTLEMAN_SNAKE]);
        Assert.False(session.isAllyUnlocked(A.GENTLEMAN_SNAKE));
        session.advanceAllyRelationships(A.PLAYER, A.GENTLEMAN_SNAKE);
        Assert.Equal(S.KNOW_ALL, session.allyUnlockStatus[(int)A.GENTLEMAN_SNAKE]);
        Assert.Equal(2, session.getUnlockedAllyAmount());
    }

    [Fact]
    public void DamageAndHealModifiers()
    {
        Session session = TestScene.NewSession();
        session.difficultyMode = Session.DIFFICULTY_MODE.NORMAL;
        // On NORMAL with no pickups or known allies, both modifiers are expected to stay at the
        // neutral 1.
        Assert.Equal(1f, session.getDamageModifiers(0, A.OXELG_SAMURAI));
        Assert.Equal(1f, session.GetHealBonus());

        session.difficultyMode = Session.DIFFICULTY_MODE.EASY;
        session.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.OXELG_DAMAGE_BOOST);
        session.players[0].SelectAlly(0, A.OXELG_SAMURAI);
        session.allyUnlockStatus[(int)A.OXELG_SAMURAI] = S.KNOW_ALL;
        // Compared to four decimal places because float sums are inexact; by the comment below,
        // the gap to the teammate's 1.75 (2.05 - 1.75 = 0.30) comes from the samurai-only pickup.
        Assert.Equal(2.05f, session.getDamageModifiers(0, A.OXELG_SAMURAI), 4);
        // The samurai's bonus reaches the whole team; the pickup only the samurai.
        Assert.Equal(1.75f, session.getDamageModifiers(0, A.HUMAN_VETERAN), 4);

        session.allyUnlockStatus[(int)A.GENTLEMAN_SNAKE] = S.KNOW_ALL;
        // A fully known snake raises the heal bonus from 1 to 1.25 under these settings.
        Assert.Equal(1.25f, session.GetHealBonus());
    }

    [Fact]
    public void LeaderboardInsertsBelowTiesAndDropsLowScores()
    {
        Leaderboard board = new Leaderboard();
        board.Add("tie", 5000);
        // The default board already holds a 5000 at index 5, so the new tie goes just below it at
        // 6 and lower records are expected one place further down.
        Assert.Equal("AAA", board.records[5].description);
        Assert.Equal("tie", board.records[6].description);
        Assert.Equal(4000UL, board.records[7].score);
        Assert.Equal(2000UL, board.records[9].score);

        // A score equal to the bottom 2000 would go below it, past index 9, so it is expected not
        // to enter the board.
        board.Add("low", 2000);
        Assert.DoesNotContain(board.records, r => r.description == "low");
    }

    [Fact]
    public void RestartKeepsPickupsAndDeadAlliesOnlyInEasyMode()
    {
        Session session = TestScene.NewSession();
        // Going by the test's name, the third argument marks a restart and the fourth is the
        // easy-mode switch that keeps pickups and dead allies.
        session.PrepareForGame(1, 1, false, true);
        session.players[0].SelectAlly(0, A.ALLIGATOR_PRIEST);
        session.players[0].SelectAlly(1, A.HUMAN_VETERAN);
        session.AddPickUp(0, PickupDescriptor.PICKUP_TYPE.JACK_DAMAGE_BOOST);
        session.RemoveAlly(0, A.HUMAN_VETERAN);
        // A removed ally leaves the team but is still counted as in use.
        Assert.True(session.isAllyInUse(A.HUMAN_VETERAN));
        Assert.False(session.isAllyInTeam(A.HUMAN_VETERAN));

        // A restart in easy mode rebuilds the team from the initial picks, keeps the veteran in
        // deadAllies and keeps the pickup.
        session.PrepareForGame(1, 1, true, true);
        Assert.Equal(new[] { A.ALLIGATOR_PRIEST, A.HUMAN_VETERAN }, session.players[0].currentAllies);
        Assert.Equal(new[] { A.HUMAN_VETERAN }, session.players[0].deadAllies);
        Assert.True(session.HasPickup(0, PickupDescriptor.PICKUP_TYPE.JACK_DAMAGE_BOOST));

        // A restart without the easy switch restores both allies but clears deadAllies and
        // pickups.
        session.PrepareForGame(1, 1, true, false);
        Assert.Equal(2, session.players[0].currentAllies.Count);
        Assert.Empty(session.players[0].deadAllies);
        Assert.False(session.HasPickup(0, PickupDescriptor.PICKUP_TYPE.JACK_DAMAGE_BOOST));

        // A fresh start with no restart empties both the team and the initial picks.
        session.PrepareForGame(1, 1, false, false);
        Assert.Empty(session.players[0].currentAllies);
        Assert.Empty(session.players[0].initiallySelectedAllies);
    }

    [Fact]
    public void FullyKnownGirlLeavesTheTeamWithoutDying()
    {
        Session session = TestScene.NewSession();
        session.players[0].SelectAlly(0, A.UNKILLABLE_GIRL);
        session.allyUnlockStatus[(int)A.UNKILLABLE_GIRL] = S.KNOW_ALL;
        // Unlike the veteran above, a fully known UNKILLABLE_GIRL is expected not to stay in use
        // after removal.
        session.RemoveAlly(0, A.UNKILLABLE_GIRL);
        Assert.False(session.isAllyInUse(A.UNKILLABLE_GIRL));
    }

    [Fact]
    public void UnlockScoreMovesToNextUnlockableAndDropsOverflow()
    {
        Session session = TestScene.NewSession();
        // 20000 points fall short of the first unlockable; 5000 more reach HEAVY_SHIP, and the
        // counter is expected back at 0.
        session.AddToUnlockScore(20000);
        Assert.Equal(UnlockableDescriptor.UNLOCKABLE_TYPE.NONE, session.currentUnlockableType);
        session.AddToUnlockScore(5000);
        Assert.Equal(UnlockableDescriptor.UNLOCKABLE_TYPE.HEAVY_SHIP, session.currentUnlockableType);
        Assert.Equal(0UL, session.accumulatedUnlockExp);
        // Two million more points run past the last unlockable to AMOUNT, after which further
        // points are not accumulated.
        session.AddToUnlockScore(1000000);
        session.AddToUnlockScore(1000000);
        session.AddToUnlockScore(5);
        Assert.Equal(UnlockableDescriptor.UNLOCKABLE_TYPE.AMOUNT, session.currentUnlockableType);
        Assert.Equal(0UL, session.accumulatedUnlockExp);
    }

    [Fact]
    public void LanguageSwitchLoadsTextsAndConversationsAndIsSaved()
    {
        Session session = TestScene.NewSession();
        // SetLanguage is expected to reload both the translation table and the conversation texts.
        session.SetLanguage(Settings.SupportedLanguage.RU);
        Assert.Equal("ru", TranslationHandler.getInstance().language);
        Assert.Equal("Сохранение...", TranslationHandler.Translate("saving"));
        Assert.Equal("Маленькая машина, ты молишься?", ConversationManager.getInstance().getCharProgressionConversation(A.PLAYER, A.ALLIGATOR_PRIEST, 0).lines[0].language_key);

        // The language survives a reload, so the choice was stored in the save file.
        TestScene.ReloadSession();
        Assert.Equal("ru", TranslationHandler.getInstance().language);
        Assert.Equal("Аллигатор-жрец", TranslationHandler.Translate("priest_name"));

        Session.getInstance().SetLanguage(Settings.SupportedLanguage.EN);
        Assert.Equal("Saving...", TranslationHandler.Translate("saving"));
        // An unknown key comes back unchanged.
        Assert.Equal("no_such_key", TranslationHandler.Translate("no_such_key"));
        // No Save call precedes this reload, so SetLanguage itself is expected to write the
        // setting.
        Assert.Equal(Settings.SupportedLanguage.EN, TestScene.ReloadSession().settings.currentLanguage);
    }

    [Fact]
    public void PlotConversationsByPairAndStage()
    {
        TestScene.NewSession();
        ConversationManager conversations = ConversationManager.getInstance();
        ConversationManager.Conversation third = conversations.getCharProgressionConversation(A.ALLIGATOR_PRIEST, A.PLAYER, 2);
        // Lookup ignores the order of the pair and returns the same object.
        Assert.Same(third, conversations.getCharProgressionConversation(A.PLAYER, A.ALLIGATOR_PRIEST, 2));
        Assert.Equal("priest_name", third.lines[1].header);
        Assert.Equal("priest_joy", third.lines[1].portrait_name);
        // Stages are zero-based: stage 3 of a pair with three conversations is null, matching a
        // max level of 3.
        Assert.Null(conversations.getCharProgressionConversation(A.PLAYER, A.ALLIGATOR_PRIEST, 3));
        Assert.Equal(3, conversations.getMaxConversationLevel(A.PLAYER, A.ALLIGATOR_PRIEST));
        // Pairs without conversations, including one with NONE, report level 0.
        Assert.Equal(0, conversations.getMaxConversationLevel(A.OWL_BRUTE, A.UNKILLABLE_GIRL));
        Assert.Equal(0, conversations.getMaxConversationLevel(A.NONE, A.PLAYER));
        Assert.Equal(4, conversations.getCharacterTotalPhraseAmount(A.ALLIGATOR_PRIEST));
    }

    [Fact]
    public void BanterIsLoadedAndEveryConversationCanBePicked()
    {
        TestScene.NewSession();
        HashSet<string> seen = new HashSet<string>();
        // Picks are random, so 200 draws are taken; if each draw were uniform over the three,
        // missing one would have probability below 3·(2/3)^200.
        for (int i = 0; i < 200; i++)
        {
            seen.Add(ConversationManager.getInstance().getCharacterBanter(A.ALLIGATOR_PRIEST, A.PLAYER).lines[0].language_key);
        }
        Assert.Equal(3, seen.Count);
        // A pair with no banter yields null.
        Assert.Null(ConversationManager.getInstance().getCharacterBanter(A.OWL_BRUTE, A.PLAYER));
    }

    [Fact]
    public void QuitSavesTheSession()
    {
        TestScene.NewSession().allyUnlockStatus[(int)A.OWL_BRUTE] = S.KNOW_ALL;
        // Quit is expected to save, since no Save call precedes the reload.
        Session.Quit();
        Assert.Equal(S.KNOW_ALL, TestScene.ReloadSession().allyUnlockStatus[(int)A.OWL_BRUTE]);
    }
}
