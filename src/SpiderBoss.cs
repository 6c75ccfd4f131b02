using UnityEngine;

/// <summary>
/// Level 1's boss. It falls in an explosive wave and then hands its death on.
/// </summary>
public class SpiderBoss : MonoBehaviour
{
    public void Init(LevelEvents events, Damageable.DeathCallback onDeath)
    {
        GetComponent<Damageable>().onDeath = delegate(GameObject dead)
        {
            events.StartCoroutine(events.ExplosiveWave(dead, false));
            onDeath(dead);
        };
    }
}
