// Stand-in for Unity Ads: UnityEngine.Advertisements.Advertisement (no ad service: no ad is ready or watched).
namespace UnityEngine.Advertisements
{
    /// <summary>No placement is ever ready and a show request ends as Failed.</summary>
    public static class Advertisement
    {
        /// <summary>This machine is neither of the phone platforms the service runs on.</summary>
        public static bool isSupported
        {
            get { return false; }
        }

        public static bool IsReady(string placementId)
        {
            return false;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Failed);
        }
    }
}
