/*
 * Runs the settings screen: a main menu container plus sound, graphics, gameplay and gamepad
 * sub-panels. Each Show method hides the container, locks the main menu and loads current values
 * from the shared Session settings into its widgets. Change and toggle handlers write widget
 * values straight back into those settings, and Close saves the session and calls the optional
 * close callback. Awake builds the resolution list once from the screen's reported modes, and the
 * graphics panel steps an index through it that changes the screen only on ApplyResolution. Full
 * reset and language change end by loading the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsPanel : MonoBehaviour {

    /// <summary>
    /// isOpen is set by Open and cleared by Close; isSubOpen is true while any sub-panel is
    /// showing.
    /// </summary>
    [HideInInspector] public bool isOpen = false;
    [HideInInspector] public bool isSubOpen = false;
    /// <summary>
    /// Cached in Awake; every setting read and write here goes through it.
    /// </summary>
    private Session session;
    /// <summary>
    /// RefreshDialogOptions indexes this by the dialogue duration setting, which therefore has to
    /// stay between 0 and 2.
    /// </summary>
    private static readonly string[] DIALOG_LINES = new string[]{"dialog_short", "dialog_medium", "dialog_long"};

    public Slider soundSlider;
    public Slider musicSlider;
    public Slider screenShakeSlider;

    
    public Slider resolutionSlider;

    public Text dialogDurationText;
    public Slider dialogDurationSlider;

    public Text vibration1Text;
    public Slider vibration1Slider;
    public Text vibration2Text;
    public Slider vibration2Slider;

    public Button resolutionButton;
    
    /// <summary>
    /// Called by Close after the session is saved, only when assigned.
    /// </summary>
    public delegate void OnClose();

    public OnClose closeCall;

    /// <summary>
    /// Distinct sizes derived from availableResolutions, the raw list reported by the screen;
    /// selectedResolutionIndex points into this array.
    /// </summary>
    private Resolution[] resolutions;
    private Resolution[] availableResolutions;
    public Text selectedResolutionText;
    public Text fullscreenText;
    /// <summary>
    /// Index into resolutions of the size shown in the graphics panel; the screen changes only when
    /// ApplyResolution uses it.
    /// </summary>
    [HideInInspector]
    public int selectedResolutionIndex;

    public Text screenshakeText;


    public GamepadMenu graphicSettingsPanel;
    public GamepadMenu soundSettingsPanel;
    public GamepadMenu mainSettingsPanel;
    public GamepadMenu gameplaySettingsPanel;
    public GamepadMenu gamepadSettingsPanel;
    public GameObject mainSettingsContainer;

    public GamepadMenu activeMenu;

    public Text settingsTitle;

    public Toggle p1Acceleration;
    public Toggle p1GamepadStickLimit;

    public Toggle p2Acceleration;
    public Toggle p2GamepadStickLimit;

    public Toggle toggleDialogSlowdown;
    public Toggle toggleDeathAnim;
    public Toggle toggleConversations;
    public Toggle toggleTutorial;
    
    private const int GRAPHICS_SETTING_INDEX = 2;
    /// <summary>
    /// Player number given to Open, forwarded to each sub-menu and to both reset confirmation
    /// dialogs.
    /// </summary>
    private int pnum = 0;


    /// <summary>
    /// Deactivates the panel at once so it stays hidden until Open, then builds the deduplicated
    /// resolution list.
    /// </summary>
    void Awake() {

        this.session = Session.getInstance();
                

        this.gameObject.SetActive(false);

        //Populate the resolution options
        this.availableResolutions = Screen.resolutions;
        // First pass counts entries whose size differs from the previous one, so only adjacent
        // duplicates drop out: 800x600, 800x600, 1024x768 counts 2. Starting at 1 for entry 0
        // means at least one reported mode is required.
        int count = 1;
        for(int i = 1; i < this.availableResolutions.Length; i++) {
            if(this.availableResolutions[i].width != this.availableResolutions[i-1].width || this.availableResolutions[i].height != this.availableResolutions[i-1].height) {
                count++;
            }
        }
        this.resolutions = new Resolution[count];
        this.resolutions[0] = availableResolutions[0];
        int j = 1;
        // Second pass keeps the first entry of each run of equal sizes, filling exactly the count
        // found above.
        for(int i = 1; i < this.availableResolutions.Length; i++) {
            if(this.availableResolutions[i].width != this.availableResolutions[i-1].width || this.availableResolutions[i].height != this.availableResolutions[i-1].height) {
                this.resolutions[j] = availableResolutions[i];
                j++;
            }
        }
    }

    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// Records the player number on every sub-menu and toggles the main menu's object off and on so
    /// its disable and enable callbacks run again. Afterwards only the main container is shown.
    /// </summary>
    public void Open(bool languageSettingsEnabled, int pNum) {
        this.pnum = pNum;
        this.mainSettingsPanel.pNum = this.pnum;
        this.mainSettingsPanel.gameObject.SetActive(false);
        this.mainSettingsPanel.gameObject.SetActive(true);
        this.graphicSettingsPanel.pNum = this.pnum;
        this.gameplaySettingsPanel.pNum = this.pnum;
        this.gamepadSettingsPanel.pNum = this.pnum;
        this.soundSettingsPanel.pNum = this.pnum;

        this.gameObject.SetActive(true);
        MusicHolder.instance.PlayButtonConfirm();

        this.soundSettingsPanel.gameObject.SetActive(false);
        this.mainSettingsContainer.gameObject.SetActive(true);
        this.graphicSettingsPanel.gameObject.SetActive(false);
        this.gameplaySettingsPanel.gameObject.SetActive(false);
        this.gamepadSettingsPanel.gameObject.SetActive(false);

        isOpen = true;

    }

    /// <summary>
    /// Clears both open flags and hides the panel, then saves before the callback runs, so settings
    /// are saved by the time it runs.
    /// </summary>
    public void Close() {
        isOpen = false;
        isSubOpen = false;

        this.gameObject.SetActive(false);

        Debug.Log(this.closeCall);
        Session.getInstance().Save(false);

        if(this.closeCall != null) {
            this.closeCall();
        }
    }

    /// <summary>
    /// Passed as the first action of both reset dialogs to make the gameplay panel usable again.
    /// </summary>
    private void ReEnableSettings() {
        this.gameplaySettingsPanel.interactable = true;
    }

    /// <summary>
    /// First of two confirmations: locks the gameplay panel and passes ReEnableSettings and
    /// ReallyConfirmReset as the two actions, in the same order as the no and yes labels.
    /// </summary>
    public void ConfirmFullDataReset() {
        this.gameplaySettingsPanel.interactable = false;
        ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("full_reset_confirmation"), TranslationHandler.Translate("reset_no"), TranslationHandler.Translate("reset_yes"), new ModalQuestionPanel.TooltipClickAction(this.ReEnableSettings), new ModalQuestionPanel.TooltipClickAction(this.ReallyConfirmReset), this.pnum, true);
    }

    public void ReallyConfirmReset() {
        // Second confirmation; its second action is DoFullReset, which is reachable only through
        // this dialog.
        ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("full_reset_confirmation_really"), TranslationHandler.Translate("reset_no_really"), TranslationHandler.Translate("reset_yes_really"), new ModalQuestionPanel.TooltipClickAction(this.ReEnableSettings), new ModalQuestionPanel.TooltipClickAction(this.DoFullReset), this.pnum, true);
    }

    /// <summary>
    /// Wipes and saves the session before loading the title scene, so the reset persists.
    /// </summary>
    private void DoFullReset() {
        Session.getInstance().fullReset();
        Session.getInstance().Save(false);

        //Back to title screen
        SceneManager.LoadScene("TitleScreen");
    }

    /// <summary>
    /// Flips the stored fullscreen flag and applies it to the screen immediately.
    /// </summary>
    public void ToggleFullscreen() {

        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.isFullscreen = !this.session.settings.isFullscreen;

        Screen.fullScreen = session.settings.isFullscreen;

    }

    /// <summary>
    /// Flips the setting and has MusicHandler refresh audio before the confirm sound plays.
    /// </summary>
    public void ToggleSound() {

        this.session.settings.soundOn = !this.session.settings.soundOn;

        MusicHandler.RefreshMusicSounds();

        MusicHolder.instance.PlayButtonConfirm();

    }

    public void ToggleMusic() {
        this.session.settings.musicOn = !this.session.settings.musicOn;

        MusicHandler.RefreshMusicSounds();

        MusicHolder.instance.PlayButtonConfirm();
    }

    /// <summary>
    /// Copies the slider value unchanged into the setting; the slider's own range bounds it.
    /// </summary>
    public void ChangeSoundVolume() {
        this.session.settings.soundVolume = this.soundSlider.value;

        MusicHandler.RefreshMusicSounds();

        MusicHolder.instance.PlayButtonConfirm();
    }

    public void ChangeMusicVolume() {
        this.session.settings.musicVolume = this.musicSlider.value;
        MusicHandler.RefreshMusicSounds();

        MusicHolder.instance.PlayButtonConfirm();
    }

    /// <summary>
    /// Steps to the previous size, wrapping from 0 to the last, e.g. with 4 sizes index 0 becomes
    /// 3. Only the shown text changes, and the apply button is re-enabled.
    /// </summary>
    public void LowerResolution() {
        this.resolutionButton.interactable = true;
        if(this.selectedResolutionIndex > 0) {
            this.selectedResolutionIndex--;
        } else {
            this.selectedResolutionIndex = this.resolutions.Length - 1;
        }

        this.RefreshResolutionOptions();
    }

    /// <summary>
    /// Takes the index from the slider, whose maximum ShowGraphicSettings sets to the last
    /// resolution index.
    /// </summary>
    public void ChangeResolution() {
        this.resolutionButton.interactable = true;
        this.selectedResolutionIndex = (int) this.resolutionSlider.value;
        this.RefreshResolutionOptions();
        MusicHolder.instance.PlayButtonConfirm();
    }

    /// <summary>
    /// The slider value is cast to short and later used as the index into DIALOG_LINES.
    /// </summary>
    public void ChangeDialogTime() {
        this.session.settings.dialogueDuration = (short) this.dialogDurationSlider.value;
        this.RefreshDialogOptions();
        MusicHolder.instance.PlayButtonConfirm();
    }

    /// <summary>
    /// Fills the dialog_time format with the translated name of the current duration.
    /// </summary>
    private void RefreshDialogOptions() {
        this.dialogDurationText.text = string.Format(TranslationHandler.Translate("dialog_time"), TranslationHandler.Translate(DIALOG_LINES[this.session.settings.dialogueDuration]));
    }

    /// <summary>
    /// Steps forward, wrapping past the last size back to 0.
    /// </summary>
    public void IncreaseResolution() {
        this.resolutionButton.interactable = true;
        this.selectedResolutionIndex++;
        if (this.selectedResolutionIndex >= this.resolutions.Length) {
            this.selectedResolutionIndex = 0;
        }

        this.RefreshResolutionOptions();
    }

    public void RefreshResolutionOptions() {
        this.selectedResolutionText.text = this.resolutions[this.selectedResolutionIndex].width + "x" + this.resolutions[this.selectedResolutionIndex].height;
    }

    /// <summary>
    /// Stores the chosen size and sets it with the current fullscreen flag; apply stays disabled
    /// until the selection changes again.
    /// </summary>
    public void ApplyResolution() {

        this.resolutionButton.interactable = false;
        this.session.settings.screenW = resolutions[selectedResolutionIndex].width;
        this.session.settings.screenH = resolutions[selectedResolutionIndex].height;

        Screen.SetResolution(this.session.settings.screenW, this.session.settings.screenH, this.session.settings.isFullscreen);

        MusicHolder.instance.PlayButtonConfirm();
    }

    /// <summary>
    /// Each Show method marks a sub-panel open, locks the main menu, hides the container and shows
    /// its panel. It then loads the current settings into the widgets and sets the title.
    /// </summary>
    public void ShowSoundSettings() {
        MusicHolder.instance.PlayButtonConfirm();
        this.isSubOpen = true;
        this.mainSettingsPanel.interactable = false;
        this.mainSettingsContainer.gameObject.SetActive(false);

        this.soundSettingsPanel.gameObject.SetActive(true);

        this.soundSlider.value = this.session.settings.soundVolume;
        this.musicSlider.value = this.session.settings.musicVolume;

        settingsTitle.text = TranslationHandler.Translate("sound_settings_panel");
    }

    public void ShowGraphicSettings() {
        MusicHolder.instance.PlayButtonConfirm();
        this.isSubOpen = true;

        this.mainSettingsPanel.interactable = false;
        this.soundSettingsPanel.gameObject.SetActive(false);

        this.graphicSettingsPanel.gameObject.SetActive(true);

        // Searches for the stored screen size; if none matches, index 0 stays selected.
        this.selectedResolutionIndex = 0;
        for (int i = 0; i < this.resolutions.Length; i++) {
            if (this.resolutions[i].width == this.session.settings.screenW && this.resolutions[i].height == this.session.settings.screenH) {
                this.selectedResolutionIndex = i;
                break;
            }
        }


        // The slider range covers every index, e.g. 5 sizes give 0 to 4.
        this.resolutionSlider.maxValue = this.resolutions.Length-1;
        this.resolutionSlider.value = this.selectedResolutionIndex;

        // Apply starts disabled because the shown size is the stored one.
        this.resolutionButton.interactable = false;
        this.mainSettingsContainer.gameObject.SetActive(false);
        this.RefreshResolutionOptions();

        settingsTitle.text = TranslationHandler.Translate("graphics_settings_panel");
    }

    /// <summary>
    /// Mirrors the per-player flags into the four toggles, index 0 for player 1 and index 1 for
    /// player 2.
    /// </summary>
    private void RefreshGamepadToggles() {
        if(this.session.settings.controlAcceleration[0]) {
            this.p1Acceleration.isOn = true;
        } else {
            this.p1Acceleration.isOn = false;
        }

        if(this.session.settings.gamepadStickLimitsMovement[0]) {
            this.p1GamepadStickLimit.isOn = true;
        } else {
            this.p1GamepadStickLimit.isOn = false;
        }

        if(this.session.settings.controlAcceleration[1]) {
            this.p2Acceleration.isOn = true;
        } else {
            this.p2Acceleration.isOn = false;
        }

        if(this.session.settings.gamepadStickLimitsMovement[1]) {
            this.p2GamepadStickLimit.isOn = true;
        } else {
            this.p2GamepadStickLimit.isOn = false;
        }
    }

    /// <summary>
    /// Each toggle shows its flag directly, e.g. the death-animation toggle is on when
    /// skipDeathAnim is true.
    /// </summary>
    private void RefreshGameplayToggles() {
        if(this.session.settings.playTutorial) {
            this.toggleTutorial.isOn = true;
        } else {
            this.toggleTutorial.isOn = false;
        }

        if(this.session.settings.skipDeathAnim) {
            this.toggleDeathAnim.isOn = true;
        } else {
            this.toggleDeathAnim.isOn = false;
        }

        if(this.session.settings.dialogueSlowdown) {
            this.toggleDialogSlowdown.isOn = true;
        } else {
            this.toggleDialogSlowdown.isOn = false;
        }


        if(this.session.settings.skipPlotConversations) {
            this.toggleConversations.isOn = true;
        } else {
            this.toggleConversations.isOn = false;
        }
    }

    public void ShowGameplaySettings() {
        MusicHolder.instance.PlayButtonConfirm();
        this.isSubOpen = true;

        this.mainSettingsPanel.interactable = false;
        this.mainSettingsContainer.gameObject.SetActive(false);

        this.gameplaySettingsPanel.gameObject.SetActive(true);

        this.RefreshGameplayToggles();

        // The slider is set from the stored amount before its label is formatted from that same
        // stored value.
        this.screenShakeSlider.value = this.session.settings.screenshakeAmount;
        this.formatScreenshakeText();

        this.dialogDurationSlider.value = this.session.settings.dialogueDuration;
        this.RefreshDialogOptions();

        settingsTitle.text = TranslationHandler.Translate("gameplay_settings_panel");

    }

    public void ShowGamepadSettings() {
        MusicHolder.instance.PlayButtonConfirm();
        this.isSubOpen = true;

        this.mainSettingsPanel.interactable = false;
        this.mainSettingsContainer.gameObject.SetActive(false);

        this.gamepadSettingsPanel.gameObject.SetActive(true);

        // Toggles and vibration sliders are loaded from the per-player settings before the title
        // changes.
        this.RefreshGamepadToggles();

        this.formatVibrationSliderText(this.vibration1Slider, this.vibration1Text, this.session.settings.vibrationAmount[0], "gamepad_vibration_p1");
        this.formatVibrationSliderText(this.vibration2Slider, this.vibration2Text, this.session.settings.vibrationAmount[1], "gamepad_vibration_p2");

        settingsTitle.text = TranslationHandler.Translate("gamepad_settings_panel");

    }

    /// <summary>
    /// Shows a whole percentage when above zero, otherwise the translated off label. The cast
    /// truncates: 0.75 and 0.755 both give 75%.
    /// </summary>
    private void formatScreenshakeText() {
        this.screenshakeText.text = string.Format(TranslationHandler.Translate("screen_shake"), this.session.settings.screenshakeAmount > 0.0f ? ((int) (this.session.settings.screenshakeAmount * 100)) + "%" : TranslationHandler.Translate(Settings.SCREEN_SHAKE_STR_OFF));
    }

    /// <summary>
    /// Sets the slider to the value and labels it; values at or below 0.05 show the off label, so
    /// 0.04 reads as off while the stored amount stays 0.04.
    /// </summary>
    private void formatVibrationSliderText(Slider slider, Text text, float val, string vibration_line) {
        slider.value = val;
        text.text = string.Format(TranslationHandler.Translate(vibration_line), val > 0.05f? ((int) (val * 100)) + "%" : TranslationHandler.Translate(Settings.SCREEN_SHAKE_STR_OFF));
    }

    /// <summary>
    /// Hides all four sub-panels, shows the container and turns the main menu back on.
    /// </summary>
    public void GoBackToMainSettingScreen() {

        MusicHolder.instance.PlayButtonConfirm();

        this.isSubOpen = false;

        this.soundSettingsPanel.gameObject.SetActive(false);
        this.graphicSettingsPanel.gameObject.SetActive(false);
        this.gameplaySettingsPanel.gameObject.SetActive(false);
        this.gamepadSettingsPanel.gameObject.SetActive(false);

        this.mainSettingsContainer.gameObject.SetActive(true);
        this.mainSettingsPanel.TurnOn();

        this.settingsTitle.text = TranslationHandler.Translate("settings_panel");
    }

    /// <summary>
    /// Values at or below 0.01 are stored as exactly 0 with shake disabled: 0.005 becomes 0, while
    /// 0.5 is kept and enables shake.
    /// </summary>
    public void ChangeScreenShakeAmount() {
        MusicHolder.instance.PlayButtonConfirm();

        if(this.screenShakeSlider.value > 0.01f) {
            this.session.settings.screenshakeEnabled = true;
            this.session.settings.screenshakeAmount = this.screenShakeSlider.value;
        } else {
            this.session.settings.screenshakeAmount = 0.0f;
            this.session.settings.screenshakeEnabled = false;
        }

        this.formatScreenshakeText();
    }

    /// <summary>
    /// Stores the raw slider value, then reformats; formatVibrationSliderText writes that same
    /// value back to the slider.
    /// </summary>
    public void ChangeP1VibrationAmount() {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.vibrationAmount[0] = this.vibration1Slider.value;
        this.formatVibrationSliderText(this.vibration1Slider, this.vibration1Text, this.session.settings.vibrationAmount[0], "gamepad_vibration_p1");
    }

    public void ChangeP2VibrationAmount() {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.vibrationAmount[1] = this.vibration2Slider.value;
        this.formatVibrationSliderText(this.vibration2Slider, this.vibration2Text, this.session.settings.vibrationAmount[1], "gamepad_vibration_p2");
    }

    /// <summary>
    /// Only 'en' and 'ru' set a language and reload the title scene; any other code returns after
    /// the confirm sound with nothing changed.
    /// </summary>
    public void ChangeLanguage(string language) {
        MusicHolder.instance.PlayButtonConfirm();
        switch(language) {
            case "en":
                Session.getInstance().SetLanguage(Settings.SupportedLanguage.EN);
                break;
            case "ru":
                Session.getInstance().SetLanguage(Settings.SupportedLanguage.RU);
                break;
            default:
                return;
        }
        
        //Load into title screen
        SceneManager.LoadScene("TitleScreen");
    }

    /// <summary>
    /// Toggle handlers write the new state straight into the matching setting; Close is what saves
    /// the session.
    /// </summary>
    public void toggleP1Acceleration(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.controlAcceleration[0] = isOn;
    }

    public void toggleP1GamepadLimit(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.gamepadStickLimitsMovement[0] = isOn;
    }

    public void toggleP2Acceleration(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.controlAcceleration[1] = isOn;
    }

    public void toggleP2GamepadLimit(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.gamepadStickLimitsMovement[1] = isOn;
    }

    public void enableTutorial(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.playTutorial = isOn;
    }

    /// <summary>
    /// The toggle value is stored as skipDeathAnim, so on means the animation is skipped.
    /// </summary>
    public void enableDeathAnim(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.skipDeathAnim = isOn;
    }

    public void enableDialogueSlowdown(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.dialogueSlowdown = isOn;
    }

    /// <summary>
    /// The toggle value is stored as skipPlotConversations, so on means plot conversations are
    /// skipped.
    /// </summary>
    public void enablePlotConversations(bool isOn) {
        MusicHolder.instance.PlayButtonConfirm();
        this.session.settings.skipPlotConversations = isOn;
    }
}
