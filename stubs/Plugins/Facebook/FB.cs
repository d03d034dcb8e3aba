// Stand-in for the Facebook SDK: Facebook.Unity.FB (initialises; never signs in).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    /// <summary>
    /// Initialises at once. There is no Facebook to reach, so a login always answers with an
    /// error and IsLoggedIn stays false.
    /// </summary>
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
                callback(new LoginResult("Facebook sign-in is not available."));
        }

        public static void LogOut()
        {
        }

        class LoginResult : ILoginResult
        {
            public LoginResult(string error)
            {
                Error = error;
            }

            public string Error { get; private set; }
        }
    }
}
