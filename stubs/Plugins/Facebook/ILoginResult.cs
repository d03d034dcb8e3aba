// Stand-in for the Facebook SDK: ILoginResult, the answer to a login request.
namespace Facebook.Unity
{
    public interface ILoginResult
    {
        /// <summary>Null or empty when the login went through.</summary>
        string Error { get; }
    }
}
