/*
 * Drives a two-step browser of conversations recorded between pairs of allies. Enabling shows the
 * top ally menu. Choosing an unlocked ally hides that menu, shows the right menu and fills its
 * relation buttons with every other ally, each with a progress fraction. Choosing the second ally
 * resets paging and renders that pair's unlocked conversations two per page into the description
 * text, and NextPage cycles through the pages. The two chosen indices live in fields shared by the
 * drawing and paging methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordingWindow : MonoBehaviour {

    public GamepadMultiRowMenu topCharMenu;
    public GamepadMultiRowMenu rightCharMenu;
    public Text descriptionText;
    public CharacterRelationButton[] characterButtons;
    public DialogBox db;

    private int firstAlly;
    private int secondAlly;

    /// <summary>
    /// Portrait key per ally type, looked up when filling the relation buttons; an ally type
    /// missing here makes that lookup throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<AllyDescriptor.AType, string> DEFAULT_PORTRAITS = new Dictionary<AllyDescriptor.AType, string>{
        {AllyDescriptor.AType.PLAYER, "robo_normal"},
        {AllyDescriptor.AType.ALLIGATOR_PRIEST, "priest_normal"},
        {AllyDescriptor.AType.GENTLEMAN_SNAKE, "snake_normal"},
        {AllyDescriptor.AType.HUMAN_VETERAN, "veteran_normal"},
        {AllyDescriptor.AType.OXELG_SAMURAI, "samurai_normal"},
        {AllyDescriptor.AType.OWL_BRUTE, "owl_normal"},
        {AllyDescriptor.AType.UNKILLABLE_GIRL, "girl_normal"}
    };

    private int page;
    /// <summary>
    /// Conversations shown per page; also the divisor for the page count in DrawCurrentPage and
    /// NextPage.
    /// </summary>
    public const int LINES_PER_PAGE = 2;

    public void OnEnable() {
        this.GoToAllyChoice();
    }

    /// <summary>
    /// Resets every top-row button to normal scale, then selects the previously chosen first ally
    /// (column 0 before any choice, since the field starts at 0).
    /// </summary>
    public void GoToAllyChoice() {
        rightCharMenu.TurnOff();
        rightCharMenu.gameObject.SetActive(false);
        topCharMenu.TurnOn();
        for( int i = 0; i < topCharMenu.rows[0].buttons.Length; i++ ) {
            topCharMenu.rows[0].buttons[i].transform.localScale = Vector3.one;
        }
        topCharMenu.rows[0].buttons[firstAlly].Select();
        descriptionText.text = TranslationHandler.Translate("choose_ally_recordings");
    }

    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// Only updates the description text, adding the ally's description for its unlock status or an
    /// unavailable notice; nothing is stored.
    /// </summary>
    public void SelectFirstAlly(int idx) {
        if(Session.getInstance().isAllyUnlocked((AllyDescriptor.AType) idx)) {
            descriptionText.text = TranslationHandler.Translate("choose_ally_recordings") 
                                    + "\n\n" + TranslationHandler.TranslateRichText(AllyDescriptor.GetRelevantDescription((AllyDescriptor.AType) idx, Session.getInstance().allyUnlockStatus[idx]));
        } else {
            descriptionText.text = TranslationHandler.Translate("choose_ally_recordings") + "\n\n" + TranslationHandler.Translate("character_unavailable");
        }
    }

    public void ChooseFirstAlly(int idx) {
        // This check reads allyUnlockStatus directly, while SelectFirstAlly asks isAllyUnlocked.
        if(Session.getInstance().allyUnlockStatus[idx] == AllyDescriptor.AllyUnlockStatus.LOCKED) {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("character_unavailable"), false, false);
        } else {
            topCharMenu.TurnOff();
            rightCharMenu.gameObject.SetActive(true);
            rightCharMenu.TurnOn();

            descriptionText.text = string.Empty;

            firstAlly = idx;
            // i walks buttons while j walks ally types, and j skips idx so the chosen ally gets no
            // button. Example: idx 2 with five buttons gives them allies 0, 1, 3, 4, 5.
            for(int i = 0, j = 0; i < characterButtons.Length; i++) {
                if(j == idx) {
                    j++;
                }
                int maxProgress = ConversationManager.getInstance().getMaxConversationLevel((AllyDescriptor.AType) firstAlly, (AllyDescriptor.AType) j);
                // Fill fraction is this pair's progress divided by the pair's maximum conversation
                // level, e.g. 3 of 6 gives 0.5.
                characterButtons[i].SetAlly((AllyDescriptor.AType)j, this.db, DEFAULT_PORTRAITS[(AllyDescriptor.AType) j], new CharacterRelationButton.OnAllySelect(this.ChooseSecondAlly), 
                                            ((float) Session.getInstance().allyProgress[idx][j])/ 
                                            maxProgress);
                j++;
            }
        }
    }

    public void ChooseSecondAlly(int idx) {
        page = 0;
        secondAlly = idx;
        // This progress count is replaced at once by DrawCurrentPage's output.
        descriptionText.text = Session.getInstance().allyProgress[firstAlly][secondAlly].ToString();
        DrawCurrentPage();
    }

    public void AllySelect() {

    }

    /// <summary>
    /// Builds one page: for each slot, a numbered header and the conversation's translated lines if
    /// that conversation is unlocked, otherwise a hint.
    /// </summary>
    private void DrawCurrentPage() {
        string result = string.Empty;
        int maxProgress = ConversationManager.getInstance().getMaxConversationLevel((AllyDescriptor.AType) firstAlly, (AllyDescriptor.AType) secondAlly);

        for(int i = 0; i < RecordingWindow.LINES_PER_PAGE; i++) {
            // Conversation index page*2+i is unlocked while it is below the pair's progress count.
            if(page * RecordingWindow.LINES_PER_PAGE + i < Session.getInstance().allyProgress[firstAlly][secondAlly]) {
                // The header shows the total only once progress equals the maximum, otherwise '?'.
                // Example: progress 3 of max 5 on page 1 gives '3/?' for slot 0 and a talk-more
                // hint for slot 1.
                result += ("<color=red>" + (page * RecordingWindow.LINES_PER_PAGE + i + 1) + "/" + (maxProgress == Session.getInstance().allyProgress[firstAlly][secondAlly] ? maxProgress.ToString() : "?" ) + ":</color>\n");
                ConversationManager.Conversation conversation = ConversationManager.getInstance().getCharProgressionConversation((AllyDescriptor.AType) firstAlly, (AllyDescriptor.AType) secondAlly, page * RecordingWindow.LINES_PER_PAGE + i);
                foreach(ConversationManager.ConversationLine line in conversation.lines) {
                    // Each line becomes translated speaker name, a colon, then the translated text
                    // with every '$' removed.
                    result += TranslationHandler.Translate(AllyDescriptor.getNameFromPortrait(line.portrait_name)) + ":" + TranslationHandler.Translate(line.language_key).Replace("$",string.Empty) + "\n";
                }
            } else if(i == 0) {
                // An empty first slot replaces everything with one notice; this happens only at
                // progress 0, since every reachable page starts at an unlocked index.
                result = TranslationHandler.Translate("no_conversations_talk_more");
            } else if(page * RecordingWindow.LINES_PER_PAGE + i >= maxProgress) {
                result += "\n" + TranslationHandler.Translate("all_known");
            } else {
                result += "\n" + TranslationHandler.Translate("talk_more");
            }
            result += "\n";
        }

        // The scroll hint appears only with more than one page; page count is progress over two
        // rounded up, at least 1, e.g. progress 5 gives 3.
        if(Session.getInstance().allyProgress[firstAlly][secondAlly] > RecordingWindow.LINES_PER_PAGE) {
            result += "\n<color=red>" + string.Format(TranslationHandler.Translate("press_key_to_scroll"), (page+1), Mathf.Max((Session.getInstance().allyProgress[firstAlly][secondAlly] + RecordingWindow.LINES_PER_PAGE - 1) / RecordingWindow.LINES_PER_PAGE, 1))+"</color>";
        }
        descriptionText.text = result;
    }

    /// <summary>
    /// Advances and wraps to page 0 after the last, using the same rounded-up count; with progress
    /// 5 pages go 0, 1, 2, 0.
    /// </summary>
    public void NextPage() {
        page++;
        int numPages = Mathf.Max((Session.getInstance().allyProgress[firstAlly][secondAlly] + RecordingWindow.LINES_PER_PAGE - 1) / RecordingWindow.LINES_PER_PAGE, 1); 
        if(page >= numPages) {
            page = 0;
        }
        DrawCurrentPage();
    }
}
