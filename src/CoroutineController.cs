using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, on one object kept for the whole run.
/// </summary>
public static class CoroutineController
{
    class runner : MonoBehaviour
    {
    }

    static runner host;

    public static Coroutine Start(IEnumerator routine)
    {
        if (host == null)
        {
            GameObject go = new GameObject("CoroutineController");
            Object.DontDestroyOnLoad(go);
            host = go.AddComponent<runner>();
        }
        return host.StartCoroutine(routine);
    }
}
