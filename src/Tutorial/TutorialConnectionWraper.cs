/*
 * Caches whether each menu tutorial, game tutorial and mission is complete, so repeated checks
 * need not read the player data each time. Each cache entry remembers the active hero version it
 * last read and re-reads its value only when that version changes. While there is no active hero,
 * an entry keeps returning its last value. Menu and game entries are made for every enum value up
 * front, while mission entries are created on first request.
 */
using System;
using System.Collections.Generic;

namespace Tutorial
{
    public class TutorialConnectionWraper
    {
        private static readonly Dictionary<string, CompleteMissionHash> MissionComplete;
        private static readonly Dictionary<MenuTotorials, CompleteMenuTutorialHash> MenuFlags;
        private static readonly Dictionary<GameTutorial, CompleteGameTutorialHash> GameFlags;

        /// <summary>
        /// Because every declared enum value is filled, TryGetValue in the CheckComplete overloads
        /// fails only for a value outside the declared names, which then reads as not complete.
        /// </summary>
        static TutorialConnectionWraper()
        {
            MissionComplete = new Dictionary<string, CompleteMissionHash>();

            MenuFlags = new Dictionary<MenuTotorials, CompleteMenuTutorialHash>();
            foreach (MenuTotorials flag in Enum.GetValues(typeof(MenuTotorials)))
            {
                MenuFlags.Add(flag, new CompleteMenuTutorialHash(flag));
            }

            GameFlags = new Dictionary<GameTutorial, CompleteGameTutorialHash>();
            foreach (GameTutorial gameTutorial in Enum.GetValues(typeof(GameTutorial)))
            {
                GameFlags.Add(gameTutorial, new CompleteGameTutorialHash(gameTutorial));
            }
        }

        public static bool CheckComplete(MenuTotorials tutorial)
        {
            CompleteMenuTutorialHash pair;
            if (!MenuFlags.TryGetValue(tutorial, out pair))
            {
                return false;
            }

            return pair.IsComplete;
        }

        public static bool CheckComplete(GameTutorial tutorial)
        {
            CompleteGameTutorialHash pair;
            if (!GameFlags.TryGetValue(tutorial, out pair))
            {
                return false;
            }

            return pair.IsComplete;
        }

        /// <summary>
        /// Example: the first call for a mission id adds a new entry, which refreshes on its first
        /// read once a hero exists; later calls reuse that entry.
        /// </summary>
        public static bool MissionIsComplete(string missionId)
        {
            CompleteMissionHash pair;
            if (!MissionComplete.TryGetValue(missionId, out pair))
            {
                pair = new CompleteMissionHash(missionId);
                MissionComplete.Add(missionId, pair);
            }


            return pair.IsComplete;
        }

        private abstract class BaseTutorialHash
        {
            /// <summary>
            /// Starts at -1, so the first read with an active hero refreshes whenever the current
            /// version differs from -1.
            /// </summary>
            private int playerVersion = -1;

            /// <summary>
            /// Refreshes only when an active hero exists and its version differs from the stored
            /// one; otherwise the cached value stays as it is.
            /// </summary>
            protected void CheckUpdate()
            {
                if (PlayerInfo.ActiveHero != null && playerVersion != PlayerInfo.Instance.GetActiveHeroVersion())
                {
                    playerVersion = PlayerInfo.Instance.GetActiveHeroVersion();
                    Refresh();
                }
            }

            protected abstract void Refresh();
        }

        private class CompleteMenuTutorialHash : BaseTutorialHash
        {
            private readonly MenuTotorials tutorial;
            private bool hashCompleted;

            public CompleteMenuTutorialHash(MenuTotorials tutorial)
            {
                this.tutorial = tutorial;
            }

            /// <summary>
            /// Reads false until the first refresh has run.
            /// </summary>
            public bool IsComplete
            {
                get
                {
                    CheckUpdate();
                    return hashCompleted;
                }
            }

            /// <summary>
            /// Reads the flag under the same Menu_-prefixed key MainMenuTutorial uses when marking
            /// the tutorial passed.
            /// </summary>
            protected override void Refresh()
            {
                hashCompleted = PlayerInfo.Instance.IsTutorialPassed(MainMenuTutorial.TutorialTypeToString(tutorial));
            }
        }

        private class CompleteGameTutorialHash : BaseTutorialHash
        {
            private readonly GameTutorial tutorial;
            private bool hashCompleted;

            public CompleteGameTutorialHash(GameTutorial tutorial)
            {
                this.tutorial = tutorial;
            }

            public bool IsComplete
            {
                get
                {
                    CheckUpdate();
                    return hashCompleted;
                }
            }

            protected override void Refresh()
            {
                hashCompleted = PlayerInfo.Instance.IsTutorialPassed(GamePlayTutorial.TutorialTypeToString(tutorial));
            }
        }

        private class CompleteMissionHash : BaseTutorialHash
        {
            private readonly string missionId;
            private bool hashCompleted;

            public CompleteMissionHash(string missionID)
            {
                this.missionId = missionID;
            }

            public bool IsComplete
            {
                get
                {
                    CheckUpdate();
                    return hashCompleted;
                }
            }

            /// <summary>
            /// Reads from the active hero's campaign, so a hero change that changes the version
            /// re-reads the mission state.
            /// </summary>
            protected override void Refresh()
            {
                hashCompleted = PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(missionId); ;
            }
        }
    }
}
