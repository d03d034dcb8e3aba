/*
 * Static registry of the one main-menu tutorial and the one gameplay tutorial. Connector fills and
 * clears these slots by exact runtime type, and TutorialBase calls it from Awake and OnDestroy.
 * The MainMenu and GamePlay getters log when read before registration but still return null;
 * MainMenuInit and GameplayInit test the same slots without logging. The class also holds story
 * mission ids used by the blockers and a PlayerPrefs flag for the first tutorial.
 */
using Connection;
using UnityEngine;

namespace Tutorial
{
    public class TutorialManager
    {
        public const string MissionForUnlockShop = "story0_7";
        public const string MissionForUnlockSellItem = "story0_5";
        public const string MissionForUnlockDissaembleItem = "story0_7";
        public const string MissionForUnlockReplayMission = "story0_8";
        public const int TrainerAndInventoryCheckerTipsMaxLevel = 9;

        public static bool MainMenuInit
        {
            get { return mainMenu != null; }
        }

        public static bool GameplayInit
        {
            get { return gamePlay != null; }
        }

        public static MainMenuTutorial MainMenu
        {
            get
            {
                if (mainMenu == null)
                {
                    Debug.Log("MainMenu Tutorial: Access before initialize");
                }

                return mainMenu;
            }
        }

        public static GamePlayTutorial GamePlay
        {
            get
            {
                if (gamePlay == null)
                {
                    Debug.Log("GamePlay Tutorial: Access before initialize");
                }

                return gamePlay;
            }
        }

        private static MainMenuTutorial mainMenu;
        private static GamePlayTutorial gamePlay;

        public static bool IsFistTutorialPassed()
        {
            // A missing key reads as 0, so the first tutorial counts as not passed until
            // SetFistTutorialPassed runs.
            return PlayerPrefs.GetInt("firstTutorPassed", 0) != 0;
        }

        public static void SetFistTutorialPassed()
        {
            PlayerPrefs.SetInt("firstTutorPassed", 1);
            // Saves at once rather than waiting for Unity to write preferences later.
            PlayerPrefs.Save();
        }

        public class Connector
        {
            public static void Register(TutorialBase referenceTutorial)
            {
                if (referenceTutorial == null)
                {
                    Debug.LogError("Connector.Register: argument is null");
                    return;
                }

                // Tries the main-menu slot and then the gameplay slot; a type matching neither is
                // logged and ignored. A second instance of the same type silently replaces the
                // first.
                if (!Register(referenceTutorial, ref TutorialManager.mainMenu)
                    && !Register(referenceTutorial, ref TutorialManager.gamePlay))
                {
                    Debug.LogError(string.Format("Connector.Register: not found suitable Registered Tutorial. Type: {0}", referenceTutorial.GetType()));
                }
            }

            private static bool Register<T>(TutorialBase referenceTutorial, ref T registeredTutorial)
                where T : TutorialBase
            {
                // Exact type equality, so a subclass of MainMenuTutorial or GamePlayTutorial fills
                // neither slot.
                if (typeof(T) == referenceTutorial.GetType())
                {
                    registeredTutorial = referenceTutorial as T;
                    Debug.Log(string.Format("Register {0} Tutorial", typeof(T)));
                    return true;
                }

                return false;
            }

            public static void Unregister(TutorialBase referenceTutorial)
            {
                if (referenceTutorial == null)
                {
                    Debug.LogError("Connector.Unregister: argument is null");
                    return;
                }

                if (!Unregister(referenceTutorial, ref TutorialManager.mainMenu)
                    && !Unregister(referenceTutorial, ref TutorialManager.gamePlay))
                {
                    Debug.LogError(string.Format("Connector.Unregister: not found suitable Registered Tutorial. Type: {0}", referenceTutorial.GetType()));
                }

            }

            private static bool Unregister<T>(TutorialBase referenceTutorial, ref T registeredTutorial)
                where T : TutorialBase
            {
                // An empty slot whose type matches counts as unregistered, so nothing is logged.
                if (registeredTutorial == null)
                {
                    return typeof(T) == referenceTutorial.GetType();
                }

                if (registeredTutorial.GetType() == referenceTutorial.GetType())
                {
                    // For example, unregistering instance B while instance A holds the main-menu
                    // slot gives this warning, then fails the gameplay check, and the caller also
                    // logs an error; A stays registered.
                    if (registeredTutorial != referenceTutorial)
                    {
                        Debug.LogWarning("Connector.Unregister: registered tutorial not equal refernce tutorial");
                        return false;
                    }

                    Debug.Log(string.Format("Unregister {0} Tuotrial", referenceTutorial.GetType()));
                    // Assigning through ref clears the static field itself.
                    registeredTutorial = null;
                    return true;
                }

                return false;
            }


        }
    }
}
