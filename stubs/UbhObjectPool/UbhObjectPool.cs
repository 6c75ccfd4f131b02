// Stub of the bullet-pool asset's pool (outside code, not this project's): only the switch that
// the level turns off when the run ends. It makes itself on first use.
using UnityEngine;

public class UbhObjectPool : MonoBehaviour
{
    private static UbhObjectPool pool;

    public bool turnedOn = true;

    public static UbhObjectPool instance
    {
        get
        {
            if (pool == null)
            {
                pool = new GameObject("UbhObjectPool").AddComponent<UbhObjectPool>();
            }
            return pool;
        }
    }
}
