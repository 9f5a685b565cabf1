/*
 * Runs an action after a delay, using a lazily created host object that is kept across scene
 * loads.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager instance;

    public static void PerformWithDelay(Action action, float seconds)
    {
        // Unity's == also treats a destroyed host as null, so a new one is made in that case.
        if (instance == null)
        {
            GameObject obj = new GameObject("CoroutineManager");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<CoroutineManager>();
        }
        instance.StartCoroutine(Perform(action, seconds));
    }

    private static IEnumerator Perform(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
