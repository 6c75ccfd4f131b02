/*
 * One panel registers itself as activeToastPanel in Awake and hides at once; Show turns it on with
 * a deadline on the unscaled clock, and Update hides it once the deadline passes, even while the
 * game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short notice that hides itself after a few real seconds.
/// </summary>
public class ToastPanel : MonoBehaviour
{
    public static ToastPanel activeToastPanel = null;

    public Text toastText;

    private float hideTime;

    void Awake()
    {
        activeToastPanel = this;
        this.gameObject.SetActive(false);
    }

    public void Show(string text, bool longer, bool playSound)
    {
        this.gameObject.SetActive(true);
        toastText.text = text;
        // A later Show replaces the deadline rather than adding to it.
        hideTime = Time.realtimeSinceStartup + (longer ? 4f : 2f);
        if (playSound)
        {
            MusicHolder.instance.PlayButtonConfirm();
        }
    }

    void Update()
    {
        if (Time.realtimeSinceStartup >= hideTime)
        {
            this.gameObject.SetActive(false);
        }
    }
}
