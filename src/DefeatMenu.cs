using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the last player falls: how far the run got, and its score written down.
/// </summary>
public class DefeatMenu : MonoBehaviour
{
    public Image portraitImage;
    public Image progressBar;
    public Text progressText;

    /// <summary>
    /// progress is the share of the waves, or of the boss's health once the boss came, that the
    /// run got through.
    /// </summary>
    public void Show(bool bossReached, Sprite portrait, float progress)
    {
        this.gameObject.SetActive(true);
        portraitImage.sprite = portrait;
        progressBar.fillAmount = progress;
        progressText.text = string.Format(TranslationHandler.Translate(bossReached ? "defeat_boss_progress" : "defeat_wave_progress"), (int)(progress * 100));
        Session.getInstance().WriteDownScore();
    }
}
