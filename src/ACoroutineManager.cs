using System.Collections;
using UnityEngine;

/// <summary>
/// 协程管理器: runs coroutines for classes that are not MonoBehaviours, on one hidden object made on
/// first use and kept across scene loads.
/// </summary>
public class ACoroutineManager : MonoBehaviour
{
    private static ACoroutineManager instance;

    public static Coroutine StartCoroutineTask(IEnumerator routine)
    {
        // A destroyed manager compares equal to null, so it is made again.
        if (instance == null)
        {
            instance = new GameObject("ACoroutineManager").AddComponent<ACoroutineManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance.StartCoroutine(routine);
    }
}
