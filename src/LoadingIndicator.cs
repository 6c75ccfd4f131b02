using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The corner label shown while the game saves; a scene without one shows nothing.
/// </summary>
public class LoadingIndicator : MonoBehaviour
{
    private static LoadingIndicator activeIndicator = null;

    public Text label;

    void Awake()
    {
        activeIndicator = this;
        this.gameObject.SetActive(false);
    }

    public static void Show(string text)
    {
        if (activeIndicator != null)
        {
            activeIndicator.gameObject.SetActive(true);
            activeIndicator.label.text = text;
        }
    }

    public static void Hide()
    {
        if (activeIndicator != null)
        {
            activeIndicator.gameObject.SetActive(false);
        }
    }
}
