// Stand-in for Unity Ads: UnityEngine.Advertisements.Advertisement (no ad service; no ad is watched unless a test says so).
namespace UnityEngine.Advertisements
{
    /// <summary>
    /// No placement is ever ready and a show request ends as Failed. Only TestSetNextShowResult,
    /// which tests alone call, makes the next show deliver another result.
    /// </summary>
    public static class Advertisement
    {
        static ShowResult? nextShowResult;

        /// <summary>
        /// Called only by tests: every placement is ready until the next Show, which reports
        /// result. Null takes it back (the only state outside tests).
        /// </summary>
        public static void TestSetNextShowResult(ShowResult? result)
        {
            nextShowResult = result;
        }

        /// <summary>This machine is neither of the phone platforms the service runs on.</summary>
        public static bool isSupported
        {
            get { return false; }
        }

        public static bool IsReady(string placementId)
        {
            return nextShowResult.HasValue;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextShowResult ?? ShowResult.Failed;
            nextShowResult = null;
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
