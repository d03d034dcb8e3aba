// Stand-in for Google Play Games: PlayGamesPlatform (never signed in; achievements and events are dropped).
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    /// <summary>There is no Play Games service here: sign-in always fails and nothing is recorded.</summary>
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        readonly EventsClient events = new EventsClient();

        PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        public EventsClient Events
        {
            get { return events; }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void ShowAchievementsUI()
        {
        }

        /// <summary>Null: no achievement is known without a signed-in player.</summary>
        public Achievement GetAchievement(string achievementId)
        {
            return null;
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}
