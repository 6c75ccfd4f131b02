using UnityEngine;

/// <summary>
/// Hit points of a ship or an enemy; the one who puts it in the level names its death handler.
/// </summary>
public class Damageable : MonoBehaviour
{
    public delegate void DeathCallback(GameObject dead);

    public float maxHp = 100f;
    public float hp;
    public DeathCallback onDeath;

    void Awake()
    {
        hp = maxHp;
    }

    /// <summary>
    /// The hit that brings the points to zero calls the death handler; later hits do nothing.
    /// </summary>
    public void TakeDamage(float amount)
    {
        if (hp <= 0f)
        {
            return;
        }
        hp = Mathf.Max(0f, hp - amount);
        if (hp <= 0f && onDeath != null)
        {
            onDeath(gameObject);
        }
    }

    public float getHpPercentage()
    {
        return hp / maxHp;
    }
}
