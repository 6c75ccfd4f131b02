using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The speech window: a portrait, a name and a line, closing by itself after the time the
/// settings ask for. A line shown while another is open waits its turn.
/// </summary>
public class DialogBox : MonoBehaviour
{
    public enum ActiveBgType
    {
        None,
        Dying
    }

    public delegate void DialogClosed();

    /// <summary>
    /// Seconds a line stays, indexed by settings.dialogueDuration.
    /// </summary>
    private static readonly float[] DURATIONS = { 2f, 3.5f, 5f };
    private const float SLOWDOWN_TIME_SCALE = 0.3f;

    public Image portraitImage;
    public Text nameText;
    public Text dialogText;
    public Image background;
    public GameObject dyingBackground;
    public Sprite[] portraits;

    private bool isOpen;
    private bool slowedDown;
    private float closeTime;
    private DialogClosed onClosed;
    private Queue<DialogClosed> waiting = new Queue<DialogClosed>();

    /// <summary>
    /// The line closes after its time in real seconds, divided by speed; slowDown slows the game
    /// while it shows.
    /// </summary>
    public void Show(string portrait, string nameKey, string textKey, DialogClosed _onClosed, bool slowDown, float speed, ActiveBgType bgType, bool semiTransparent)
    {
        if (isOpen)
        {
            waiting.Enqueue(delegate
            {
                Show(portrait, nameKey, textKey, _onClosed, slowDown, speed, bgType, semiTransparent);
            });
            return;
        }
        isOpen = true;
        onClosed = _onClosed;
        this.gameObject.SetActive(true);
        portraitImage.sprite = getPortrait(portrait);
        nameText.text = TranslationHandler.Translate(nameKey);
        dialogText.text = TranslationHandler.Translate(textKey);
        dyingBackground.SetActive(bgType == ActiveBgType.Dying);
        background.color = new Color(0f, 0f, 0f, semiTransparent ? 0.5f : 1f);
        // A slowed line never speeds up a game that is already slower or frozen.
        slowedDown = slowDown && Time.timeScale > SLOWDOWN_TIME_SCALE;
        if (slowedDown)
        {
            Time.timeScale = SLOWDOWN_TIME_SCALE;
        }
        closeTime = Time.realtimeSinceStartup + DURATIONS[Session.getInstance().settings.dialogueDuration] / speed;
    }

    void Update()
    {
        if (isOpen && Time.realtimeSinceStartup >= closeTime)
        {
            Close();
        }
    }

    /// <summary>
    /// The closed line's callback runs first, so a conversation's next line comes before a
    /// waiting one.
    /// </summary>
    private void Close()
    {
        isOpen = false;
        // A freeze that came while the line showed stays.
        if (slowedDown && Time.timeScale == SLOWDOWN_TIME_SCALE)
        {
            Time.timeScale = 1f;
        }
        this.gameObject.SetActive(false);
        DialogClosed closed = onClosed;
        onClosed = null;
        if (closed != null)
        {
            closed();
        }
        if (!isOpen && waiting.Count > 0)
        {
            waiting.Dequeue()();
        }
    }

    /// <summary>
    /// Drops the waiting lines and closes the open one now; its callback still runs.
    /// </summary>
    public void CloseWindowInstantly()
    {
        waiting.Clear();
        if (isOpen)
        {
            Close();
        }
    }

    public Sprite getPortrait(string portraitName)
    {
        foreach (Sprite portrait in portraits)
        {
            if (portrait.name == portraitName)
            {
                return portrait;
            }
        }
        return null;
    }
}
