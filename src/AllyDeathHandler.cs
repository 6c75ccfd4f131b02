using UnityEngine;

/// <summary>
/// Tells the level which ally flies this ship when it dies.
/// </summary>
public class AllyDeathHandler : MonoBehaviour
{
    public AllyDescriptor.AType allyType;
    public LevelEvents events;

    public void OnDeath(GameObject dead)
    {
        events.AllyDied(dead, allyType);
    }
}
