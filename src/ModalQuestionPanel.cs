using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes-or-no question over the current menu; each answer closes it and runs its action.
/// </summary>
public class ModalQuestionPanel : MonoBehaviour
{
    public delegate void TooltipClickAction();

    public static ModalQuestionPanel currentBox = null;

    public Text questionText;
    public Text noText;
    public Text yesText;
    public Button noButton;
    public Button yesButton;
    public int pNum;

    private TooltipClickAction onNo;
    private TooltipClickAction onYes;

    void Awake()
    {
        currentBox = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Player _pNum answers; selectNo gives the no answer the focus first.
    /// </summary>
    public void Show(string question, string no, string yes, TooltipClickAction _onNo, TooltipClickAction _onYes, int _pNum, bool selectNo)
    {
        this.gameObject.SetActive(true);
        questionText.text = question;
        noText.text = no;
        yesText.text = yes;
        onNo = _onNo;
        onYes = _onYes;
        pNum = _pNum;
        (selectNo ? noButton : yesButton).Select();
    }

    public void AnswerNo()
    {
        Answer(onNo);
    }

    public void AnswerYes()
    {
        Answer(onYes);
    }

    /// <summary>
    /// The panel closes before the action runs, so the action may ask a new question.
    /// </summary>
    private void Answer(TooltipClickAction action)
    {
        this.gameObject.SetActive(false);
        if (action != null)
        {
            action();
        }
    }
}
