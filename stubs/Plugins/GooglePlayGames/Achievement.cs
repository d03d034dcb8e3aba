// Stand-in for Google Play Games: BasicApi.Achievement, one achievement's state.
namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public bool IsUnlocked { get; private set; }
    }
}
