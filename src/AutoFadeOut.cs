using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen cover that fades to opaque as soon as it is turned on, in real time so a stopped game
/// still fades.
/// </summary>
public class AutoFadeOut : MonoBehaviour
{
    public Image cover;
    public float fadeSeconds = 1.5f;

    void OnEnable()
    {
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        float start = Time.realtimeSinceStartup;
        float t = 0f;
        while (t < 1f)
        {
            t = (Time.realtimeSinceStartup - start) / fadeSeconds;
            cover.color = new Color(cover.color.r, cover.color.g, cover.color.b, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
    }
}
