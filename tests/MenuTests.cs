/*
 * Tests the settings panel, the recordings window and the thanks screen without a scene file.
 * Wired builds each panel by reflection, giving every public field that holds a GameObject or a
 * component its own child object, and the Open helpers add the shared pieces each panel uses:
 * session, music, question or toast panel, and dialog box. Tests then call panel methods directly,
 * as button and slider events would, and check widget values, session settings, audio sources,
 * SceneManager.loadedScene and the save file. Shared pieces are read back through static instances
 * such as MusicHandler.currentHandler and ModalQuestionPanel.currentBox.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using A = AllyDescriptor.AType;
using S = AllyDescriptor.AllyUnlockStatus;

public class MenuTests
{
    /// <summary>
    /// The panel on an inactive object, each public widget field given a child object of its own,
    /// as the scene file wires it.
    /// </summary>
    private static T Wired<T>() where T : MonoBehaviour, new()
    {
        // The panel is created on an inactive object, and callers activate it only after wiring,
        // so it becomes active with every field already set.
        GameObject item = Level1Scene.Inactive(typeof(T).Name);
        T panel = item.AddComponent<T>();
        // DeclaredOnly leaves fields inherited from a base class unwired. Only public instance
        // fields of T itself are filled.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // Each field gets a child named after it, including fields of other types such as
            // floats; those children simply stay unused.
            GameObject part = new GameObject(field.Name);
            part.transform.parent = item.transform;
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(panel, part);
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType))
            {
                // AddComponent is generic, so reflection closes it over the field's own type. Each
                // component field therefore receives a new component of exactly that type on its
                // child.
                field.SetValue(panel, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(part, null));
            }
        }
        return panel;
    }

    private static SettingsPanel OpenSettings()
    {
        // Order matters here: a new session, then music, then an active question panel, and only
        // then the settings panel. Open(false, 1) is what the first test checks gives both
        // player-specific sub-panels pNum 1.
        TestScene.NewSession();
        Level1Scene.BuildMusic();
        Wired<ModalQuestionPanel>().gameObject.SetActive(true);
        SettingsPanel panel = Wired<SettingsPanel>();
        panel.gameObject.SetActive(true);
        panel.Open(false, 1);
        return panel;
    }

    [Fact]
    public void SettingsOpenForAPlayerAndCloseWithASave()
    {
        SettingsPanel panel = OpenSettings();
        bool closed = false;
        // closeCall is set after Open. Close invokes it, deactivates the panel and writes the save
        // file.
        panel.closeCall = delegate { closed = true; };
        Assert.True(panel.isOpen && panel.gameObject.activeSelf);
        Assert.Equal(1, panel.gamepadSettingsPanel.pNum);
        Assert.Equal(1, panel.gameplaySettingsPanel.pNum);
        Assert.True(panel.mainSettingsContainer.activeSelf);
        Assert.False(panel.soundSettingsPanel.gameObject.activeSelf);

        panel.Close();
        Assert.True(closed);
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(File.Exists(Session.GetFileSavePath()));
    }

    [Fact]
    public void SettingsReopenedAfterASubPanelTakeInputAgain()
    {
        SettingsPanel panel = OpenSettings();
        // A sub-panel is left open when the panel closes. Reopening must still make the main
        // settings panel take input again.
        panel.ShowSoundSettings();
        panel.Close();
        panel.Open(false, 0);
        Assert.True(panel.mainSettingsPanel.interactable);
    }

    [Fact]
    public void SubPanelsShowTheStoredValues()
    {
        SettingsPanel panel = OpenSettings();
        Session session = Session.getInstance();
        // The value is stored in the session before the sub-panel is shown, and showing it copies
        // the value into the slider.
        session.settings.musicVolume = 0.25f;
        panel.ShowSoundSettings();
        Assert.Equal(0.25f, panel.musicSlider.value);
        Assert.Equal("Sound", panel.settingsTitle.text);

        // The setters only store values, and ShowGameplaySettings reads them back into the
        // toggles. Dialog slowdown is on although nothing set it, and screen shake starts at 100%.
        panel.enableDeathAnim(true);
        panel.enablePlotConversations(true);
        panel.enableTutorial(false);
        panel.ShowGameplaySettings();
        Assert.True(panel.toggleDeathAnim.isOn && panel.toggleConversations.isOn && panel.toggleDialogSlowdown.isOn);
        Assert.False(panel.toggleTutorial.isOn);
        Assert.Equal("Screen shake: 100%", panel.screenshakeText.text);
        Assert.Equal("Dialog time: medium", panel.dialogDurationText.text);
        // A slider value of 2 reads as "long", where the starting value read as "medium".
        panel.dialogDurationSlider.value = 2;
        panel.ChangeDialogTime();
        Assert.Equal("Dialog time: long", panel.dialogDurationText.text);

        // Player 1's acceleration is on without being set, and player 2's stick limit is off
        // without being set. Only the two calls here change the other two values.
        panel.toggleP2Acceleration(false);
        panel.toggleP1GamepadLimit(true);
        panel.ShowGamepadSettings();
        Assert.True(panel.p1Acceleration.isOn && panel.p1GamepadStickLimit.isOn);
        Assert.False(panel.p2Acceleration.isOn || panel.p2GamepadStickLimit.isOn);
        Assert.Equal("Player 2 vibration: 100%", panel.vibration2Text.text);

        // Going back restores the "Settings" title, hides the gamepad sub-panel and shows the main
        // container.
        panel.GoBackToMainSettingScreen();
        Assert.Equal("Settings", panel.settingsTitle.text);
        Assert.False(panel.gamepadSettingsPanel.gameObject.activeSelf);
        Assert.True(panel.mainSettingsContainer.activeSelf);
    }

    [Fact]
    public void SoundAndMusicSettingsReachTheAudioSources()
    {
        SettingsPanel panel = OpenSettings();
        Session session = Session.getInstance();
        // From the starting state, one toggle each mutes both sources. The second music toggle
        // unmutes the music, and the slider value is passed on to musicSource.volume.
        panel.ToggleSound();
        panel.ToggleMusic();
        Assert.True(MusicHandler.currentHandler.soundSource.mute && MusicHandler.currentHandler.musicSource.mute);
        panel.ToggleMusic();
        panel.musicSlider.value = 0.4f;
        panel.ChangeMusicVolume();
        Assert.False(MusicHandler.currentHandler.musicSource.mute);
        Assert.Equal(0.4f, MusicHandler.currentHandler.musicSource.volume);
        panel.soundSlider.value = 0.3f;
        panel.ChangeSoundVolume();
        Assert.Equal(0.3f, session.settings.soundVolume);
    }

    /// <summary>
    /// The display lists 1280x720 and 1920x1080 twice each, at two refresh rates.
    /// </summary>
    [Fact]
    public void ResolutionsCollapseWrapAndApply()
    {
        // The duplicate modes collapse into three sizes in ascending order, so maxValue is 2. The
        // current 1920x1080 (index 2) starts selected with apply disabled; Increase wraps 2 to 0
        // (1280x720), and two Lowers go 0 to 2 and then 2 to 1 (1600x900).
        SettingsPanel panel = OpenSettings();
        Session session = Session.getInstance();
        panel.ShowGraphicSettings();
        Assert.Equal(2f, panel.resolutionSlider.maxValue);
        Assert.Equal("1920x1080", panel.selectedResolutionText.text);
        Assert.False(panel.resolutionButton.interactable);
        panel.IncreaseResolution();
        Assert.Equal("1280x720", panel.selectedResolutionText.text);
        panel.LowerResolution();
        panel.LowerResolution();
        Assert.Equal("1600x900", panel.selectedResolutionText.text);
        // Setting the slider to 0 selects 1280x720, which differs from the current mode, so apply
        // becomes available and then stores the size in the session.
        panel.resolutionSlider.value = 0;
        panel.ChangeResolution();
        Assert.True(panel.resolutionButton.interactable);
        panel.ApplyResolution();
        Assert.Equal(1280, session.settings.screenW);
        Assert.Equal(720, session.settings.screenH);

        // The first toggle turns off fullscreen in both the session and Screen, and the second
        // toggle turns it back on.
        panel.ToggleFullscreen();
        Assert.False(session.settings.isFullscreen || Screen.fullScreen);
        panel.ToggleFullscreen();
    }

    [Fact]
    public void ScreenShakeAndVibrationTurnOffAtTheirThresholds()
    {
        SettingsPanel panel = OpenSettings();
        Session session = Session.getInstance();
        // A slider value of 0.01 switches shake off entirely, setting the stored amount to 0,
        // while 0.5 switches it on again at 50%.
        panel.screenShakeSlider.value = 0.01f;
        panel.ChangeScreenShakeAmount();
        Assert.False(session.settings.screenshakeEnabled);
        Assert.Equal(0f, session.settings.screenshakeAmount);
        Assert.Equal("Screen shake: off", panel.screenshakeText.text);
        panel.screenShakeSlider.value = 0.5f;
        panel.ChangeScreenShakeAmount();
        Assert.True(session.settings.screenshakeEnabled);
        Assert.Equal("Screen shake: 50%", panel.screenshakeText.text);

        // The same cut-off rule holds for vibration: 0.05 reads as "off" and 0.5 as "50%".
        panel.vibration1Slider.value = 0.05f;
        panel.ChangeP1VibrationAmount();
        Assert.Equal("Player 1 vibration: off", panel.vibration1Text.text);
        panel.vibration2Slider.value = 0.5f;
        panel.ChangeP2VibrationAmount();
        Assert.Equal("Player 2 vibration: 50%", panel.vibration2Text.text);
    }

    [Fact]
    public void LanguageChangeGoesBackToTheTitleScreen()
    {
        SettingsPanel panel = OpenSettings();
        // loadedScene is cleared so the test can tell whether a load happened. "de" loads nothing,
        // while "ru" reloads the title screen, saves the language and switches the translations.
        SceneManager.loadedScene = null;
        panel.ChangeLanguage("de");
        Assert.Null(SceneManager.loadedScene);
        panel.ChangeLanguage("ru");
        Assert.Equal("TitleScreen", SceneManager.loadedScene);
        Assert.Equal(Settings.SupportedLanguage.RU, TestScene.ReloadSession().settings.currentLanguage);
        Assert.Equal("Настройки", TranslationHandler.Translate("settings_panel"));
        // Switching back to "en" restores the English texts.
        panel.ChangeLanguage("en");
        Assert.Equal("Settings", TranslationHandler.Translate("settings_panel"));
    }

    [Fact]
    public void FullResetNeedsTwoConfirmations()
    {
        SettingsPanel panel = OpenSettings();
        Session session = Session.getInstance();
        session.allyUnlockStatus[(int)A.OWL_BRUTE] = S.KNOW_ALL;
        // This is the question box wired in OpenSettings, read through its static instance.
        ModalQuestionPanel question = ModalQuestionPanel.currentBox;

        // While the question is open, the gameplay sub-panel takes no input, and answering No
        // gives input back.
        panel.ConfirmFullDataReset();
        Assert.False(panel.gameplaySettingsPanel.interactable);
        Assert.Equal("Erase all progress and settings?", question.questionText.text);
        question.AnswerNo();
        Assert.True(panel.gameplaySettingsPanel.interactable);

        panel.ConfirmFullDataReset();
        // Yes to the first question only asks a second one. No at that point aborts, and the owl's
        // status is unchanged.
        question.AnswerYes();
        Assert.Equal("Really? This cannot be undone.", question.questionText.text);
        question.AnswerNo();
        Assert.True(panel.gameplaySettingsPanel.interactable);
        Assert.Equal(S.KNOW_ALL, session.allyUnlockStatus[(int)A.OWL_BRUTE]);

        SceneManager.loadedScene = null;
        panel.ConfirmFullDataReset();
        // Two Yes answers hide the box, load the title screen and write a save in which the owl is
        // back to LOCKED.
        question.AnswerYes();
        question.AnswerYes();
        Assert.False(question.gameObject.activeSelf);
        Assert.Equal("TitleScreen", SceneManager.loadedScene);
        Assert.Equal(S.LOCKED, TestScene.ReloadSession().allyUnlockStatus[(int)A.OWL_BRUTE]);
    }

    /// <summary>
    /// The recordings window with seven ally buttons, children of the top menu, and six partner
    /// buttons.
    /// </summary>
    private static RecordingWindow OpenRecordings()
    {
        // Button i gets indexX i, with Image and Bar/Fill children fetched by name for its
        // selection component. From the tests, index 0 is the player, 1 the priest, 2 the snake
        // and 5 the owl. The window is activated only after its menu rows and six partner buttons
        // are in place.
        Level1Scene.BuildMusic();
        Wired<ToastPanel>().gameObject.SetActive(true);
        RecordingWindow window = Wired<RecordingWindow>();
        window.db = Level1Scene.BuildDialogBox();
        GamepadMultiRowMenu.Row row = new GamepadMultiRowMenu.Row();
        row.buttons = new GamepadMultirowMenuButton[7];
        window.topCharMenu.rows = new GamepadMultiRowMenu.Row[] { row };
        for (int i = 0; i < row.buttons.Length; i++)
        {
            GameObject item = new GameObject("Ally" + i);
            item.transform.parent = window.topCharMenu.transform;
            row.buttons[i] = item.AddComponent<GamepadMultirowMenuButton>();
            row.buttons[i].indexX = i;
            row.buttons[i].parentMenu = window.topCharMenu;
            RecordingCharacterSelectionButton selection = item.AddComponent<RecordingCharacterSelectionButton>();
            selection.mainImage = Level1Scene.Child<Image>(item, "Image");
            selection.progressBar = Level1Scene.Child<Image>(Level1Scene.Child<Transform>(item, "Bar").gameObject, "Fill");
        }
        window.characterButtons = new CharacterRelationButton[6];
        for (int i = 0; i < window.characterButtons.Length; i++)
        {
            window.characterButtons[i] = Wired<CharacterRelationButton>();
        }
        window.gameObject.SetActive(true);
        return window;
    }

    [Fact]
    public void RecordingsRefuseLockedAlliesAndListPartnersOfUnlockedOnes()
    {
        Session session = TestScene.NewSession();
        // The priest is KNOW_MORE with one relationship stage shared with the player. On opening,
        // the first ally button has the focus.
        session.allyUnlockStatus[(int)A.ALLIGATOR_PRIEST] = S.KNOW_MORE;
        session.advanceAllyRelationships(A.ALLIGATOR_PRIEST, A.PLAYER);
        RecordingWindow window = OpenRecordings();
        Assert.Equal("Choose a crew member to hear their recordings.", window.descriptionText.text);
        Assert.Same(window.topCharMenu.rows[0].buttons[0], Button.selected);

        // Selecting only changes the description. Choosing the locked snake is refused with a
        // toast, and the partner menu stays hidden.
        window.SelectFirstAlly(1);
        Assert.EndsWith("\n\nA priest of the swamp moons. Lost his temple to the Oxelg fleet.", window.descriptionText.text);
        window.SelectFirstAlly(2);
        Assert.EndsWith("has not joined you yet.", window.descriptionText.text);
        window.ChooseFirstAlly(2);
        Assert.Equal("This character has not joined you yet.", ToastPanel.activeToastPanel.toastText.text);
        Assert.False(window.rightCharMenu.gameObject.activeSelf);

        // Choosing the priest opens the partner menu and takes input from the top menu. Partners
        // skip the chosen ally, so slot 0 is Robo and slot 1 is the snake, and one stage of three
        // gives the bar 1/3.
        window.ChooseFirstAlly(1);
        Assert.True(window.rightCharMenu.gameObject.activeSelf);
        Assert.False(window.topCharMenu.interactable);
        Assert.Equal("robo_normal", window.characterButtons[0].portraitImage.sprite.name);
        Assert.Equal(1f / 3f, window.characterButtons[0].progressBar.fillAmount);
        Assert.Equal("snake_normal", window.characterButtons[1].portraitImage.sprite.name);
        window.characterButtons[0].OnClick();
        // With the priest only at KNOW_MORE, the total shows as "?", and the text ends with a hint
        // to fly together.
        Assert.StartsWith("<color=red>1/?:</color>\nAlligator Priest:Little machine, do you pray?\n", window.descriptionText.text);
        Assert.EndsWith("\nFly together to hear more.\n", window.descriptionText.text);

        window.characterButtons[1].OnClick();
        Assert.Equal("No recordings yet. Fly together to talk more.\n\nYou know every conversation of these two.\n", window.descriptionText.text);
    }

    [Fact]
    public void RecordingsPageByTwoAndShowTheTotalOnceAllAreKnown()
    {
        Session session = TestScene.NewSession();
        // KNOW_ALL makes the total visible as 3, and three stages unlock all three recordings.
        session.allyUnlockStatus[(int)A.ALLIGATOR_PRIEST] = S.KNOW_ALL;
        for (int i = 0; i < 3; i++)
        {
            session.advanceAllyRelationships(A.PLAYER, A.ALLIGATOR_PRIEST);
        }
        RecordingWindow window = OpenRecordings();
        window.ChooseFirstAlly(0);
        window.characterButtons[0].OnClick();
        // Two recordings fit on a page, so page 1 holds 1/3 and 2/3. NextPage shows 3/3 with the
        // completion line, and the next call wraps back to 1/3.
        Assert.Contains("<color=red>2/3:</color>\nAlligator Priest:The Oxelg burned my temple.", window.descriptionText.text);
        Assert.EndsWith("<color=red>Page 1 of 2: press to scroll</color>", window.descriptionText.text);
        window.NextPage();
        Assert.StartsWith("<color=red>3/3:</color>\nRobo:Will you build it again?", window.descriptionText.text);
        Assert.Contains("\nYou know every conversation of these two.\n", window.descriptionText.text);
        window.NextPage();
        Assert.StartsWith("<color=red>1/3:</color>", window.descriptionText.text);

        // A line that holds a language key, as the level's own lines do, shows its text.
        ConversationManager.getInstance().plotConversations[0][1].conversations[0].Add(new ConversationManager.ConversationLine("robo_name", "robo_joy", "robo_boss_finisher_1"));
        window.characterButtons[0].OnClick();
        Assert.Contains("\nRobo:Target destroyed. On to the next one.\n", window.descriptionText.text);
    }

    [Fact]
    public void AllyButtonsShowUnlockProgressAndEnlargeOneAtATime()
    {
        Session session = TestScene.NewSession();
        // The snake at UNLOCKED_BASIC with one stage fills a third of its bar. The locked owl's
        // image is black and its bar's parent is hidden.
        session.allyUnlockStatus[(int)A.GENTLEMAN_SNAKE] = S.UNLOCKED_BASIC;
        session.advanceAllyRelationships(A.PLAYER, A.GENTLEMAN_SNAKE);
        RecordingWindow window = OpenRecordings();
        RecordingCharacterSelectionButton snake = window.topCharMenu.rows[0].buttons[2].GetComponent<RecordingCharacterSelectionButton>();
        RecordingCharacterSelectionButton owl = window.topCharMenu.rows[0].buttons[5].GetComponent<RecordingCharacterSelectionButton>();
        Assert.Equal(1f / 3f, snake.progressBar.fillAmount);
        Assert.Equal(Color.black, owl.mainImage.color);
        Assert.False(owl.progressBar.transform.parent.gameObject.activeSelf);

        // Selecting a button scales it to 1.2 and returns the previously enlarged button to 1.
        snake.OnSelect();
        owl.OnSelect();
        Assert.Equal(Vector3.one * 1.2f, owl.transform.localScale);
        Assert.Equal(Vector3.one, snake.transform.localScale);

        // A menu that takes no input keeps the enlarged button; a pointer press does not wait.
        window.topCharMenu.TurnOff();
        // OnSelect on a menu that is turned off changes nothing. OnPointerDown enlarges the snake
        // right away and returns the owl to normal size.
        snake.OnSelect();
        Assert.Equal(Vector3.one, snake.transform.localScale);
        snake.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
        Assert.Equal(Vector3.one * 1.2f, snake.transform.localScale);
        Assert.Equal(Vector3.one, owl.transform.localScale);
    }

    [Fact]
    public void BackToTheAllyChoiceEnlargesTheChosenAlly()
    {
        TestScene.NewSession().allyUnlockStatus[(int)A.ALLIGATOR_PRIEST] = S.KNOW_MORE;
        RecordingWindow window = OpenRecordings();
        GamepadMultirowMenuButton[] buttons = window.topCharMenu.rows[0].buttons;
        // The first ally button starts enlarged. Going back after choosing ally 1 enlarges that
        // button and returns button 0 to normal size.
        Assert.Equal(Vector3.one * 1.2f, buttons[0].transform.localScale);
        window.ChooseFirstAlly(1);
        window.GoToAllyChoice();
        Assert.Equal(Vector3.one * 1.2f, buttons[1].transform.localScale);
        Assert.Equal(Vector3.one, buttons[0].transform.localScale);
    }

    [Fact]
    public void ThanksScreenGoesBackOpensTheStorePageAndQuitsWithASave()
    {
        TestScene.NewSession();
        ThanksForPlayingScreen screen = TestScene.Make<ThanksForPlayingScreen>();
        screen.GoBackToMain();
        Assert.Equal("TitleScreen", SceneManager.loadedScene);

        // The console is redirected to capture the lines Application prints for opening the page
        // and quitting. It is restored before the asserts, so later output goes to the real
        // console again.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        screen.VisitRebelStoryPage();
        screen.QuitGame();
        Console.SetOut(console);
        Assert.Contains("[Application] open https://", output.ToString());
        Assert.Contains("[Application] quit", output.ToString());
        // Quitting writes the save file.
        Assert.True(File.Exists(Session.GetFileSavePath()));
    }
}
