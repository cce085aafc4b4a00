// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements), an ad service that can't be had
// here: every placement is ready once initialised, and a shown video finishes on the next frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        internal static bool initialized;

        public static void Initialize(string gameId) => initialized = true;

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!IsReady(placementId))
                return;
            Debug.Log("Unity Ads rewarded video played (" + placementId + ")");
            Engine.Later(() => showOptions.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
