// Stand-in for the Facebook SDK: AccessToken (there is never a signed-in user, so never a current token).
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string TokenString { get; private set; }
    }
}
