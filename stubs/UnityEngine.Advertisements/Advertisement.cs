// Stands in for Unity Ads (UnityEngine.Advertisements): every ad is ready, and a shown ad finishes
// at once. The banner only keeps whether it is loaded and showing.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Finished);
        }

        /// <summary>
        /// Host only: no banner loaded.
        /// </summary>
        public static void Reset() { Banner.isLoaded = Banner.isShowing = false; }

        public static class Banner
        {
            public static bool isLoaded { get; internal set; }
            public static bool isShowing { get; internal set; }

            public static void Load(string placementId) { isLoaded = true; }
            public static void Show(string placementId) { isShowing = isLoaded; }

            public static void Hide(bool destroy = false)
            {
                isShowing = false;
                if (destroy)
                    isLoaded = false;
            }
        }
    }
}
