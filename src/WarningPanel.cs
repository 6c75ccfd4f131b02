/*
 * Counts down in scaled time, so it stays up while time is stopped; each Show resets the countdown
 * and the translated text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The flashing warning that a boss is coming.
/// </summary>
public class WarningPanel : MonoBehaviour
{
    public Text warningText;

    private float timeLeft;

    public void Show(float seconds)
    {
        timeLeft = seconds;
        this.gameObject.SetActive(true);
        warningText.text = TranslationHandler.Translate("boss_warning");
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            this.gameObject.SetActive(false);
        }
    }
}
