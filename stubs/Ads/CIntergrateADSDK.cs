// Stand-in for the rewarded-video ad SDK: the ad "plays" at once and the callback gets true on the next frame.
using System;
using System.Collections;
using UnityEngine;

public static class CIntergrateADSDK
{
    private static AdSDKRunner Runner;

    public static void PlayRewardVideoAd(Action<bool> callback)
    {
        Debug.Log("ad played");
        if (Runner == null)
        {
            GameObject go = new GameObject("[AdSDK]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            Runner = go.AddComponent<AdSDKRunner>();
        }
        Runner.StartCoroutine(Reward(callback));
    }

    private static IEnumerator Reward(Action<bool> callback)
    {
        yield return null;
        if (callback != null)
        {
            callback(true);
        }
    }
}

/// <summary>The hidden behaviour that runs the ad callbacks' coroutines.</summary>
internal class AdSDKRunner : MonoBehaviour
{
}
