using UnityEngine;

/// <summary>
/// Holds the level's effect templates; the one in the loaded scene is the active director.
/// </summary>
public class EffectDirector : MonoBehaviour
{
    public static EffectDirector activeDirector = null;

    public GameObject explosionPrefab;

    void Awake()
    {
        activeDirector = this;
    }
}
