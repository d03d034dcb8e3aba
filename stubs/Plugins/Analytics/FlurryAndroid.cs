// Stand-in for Flurry: Analytics.FlurryAndroid (accepts and drops the session).
namespace Analytics
{
    public static class FlurryAndroid
    {
        public static void Init(string apiKey)
        {
        }

        public static void OnStartSession()
        {
        }
    }
}
