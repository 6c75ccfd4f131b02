using System.Collections.Generic;
using UnityEngine;

public class UIUtil
{
    /// <summary>
    /// A turn about the screen's axis, for effects that should not all face one way.
    /// </summary>
    public static Quaternion RandomAngle()
    {
        return Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Fisher-Yates, in place.
    /// </summary>
    public static void ShuffleList<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }
}
