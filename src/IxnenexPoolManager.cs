/*
 * Keeps one list per template and hands out the first inactive instance in it. If every instance
 * is in use, it instantiates and records a new one. An instance becomes reusable simply by being
 * deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses the inactive instances of a template before it makes new ones.
/// </summary>
public class IxnenexPoolManager
{
    private static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject Create(GameObject template, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(template, out pool))
        {
            pool = new List<GameObject>();
            pools[template] = pool;
        }
        // Position and rotation are set before SetActive(true), so enable-time code sees the new
        // place; with 3 instances all active, a fourth is made.
        foreach (GameObject instance in pool)
        {
            if (!instance.activeSelf)
            {
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                instance.SetActive(true);
                return instance;
            }
        }
        GameObject created = Object.Instantiate(template, position, rotation);
        pool.Add(created);
        return created;
    }
}
