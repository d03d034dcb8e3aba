/*
 * Holds the scene references the main-menu tutorial states use and decides which of those states
 * to run. Callers check CheckNeedTutorial, which combines the base check with a per-type condition
 * on the active hero, its inventory or its completed missions. They then call Play, which creates
 * the matching state and hands it to the state machine. CheckTutorialPassed treats a tutorial as
 * passed when the base says so, when its state is currently running, or when the cached completion
 * flag is set. Completion is sent through the connection manager by SetTutorPassed once no other
 * request is in progress.
 */
using System;
using System.Collections;
using Common.States;
using Connection;
using MainMenu.Maps.Buttons;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    public class MainMenuTutorial : TutorialBase<MenuTotorials>
    {
        /// <summary>
        /// Prefix of the string keys used when marking and reading menu tutorials as passed.
        /// </summary>
        public const string MenuTutorialsPrefix = "Menu_";

        /// <summary>
        /// Public scene references the states use as hint anchors, popups and slides; none of them
        /// is assigned in this class.
        /// </summary>
        public Transform QuestButton;
        public Transform FirstMissionButton;
        public Transform StartMissionButton;
        public Transform ClaimRewardButton;
        public Transform TrainerButton;
        public Transform TrainForGoldButton;
        public Transform TrainForCrystalButton;
        public Transform InventoryButton;
        public Transform ItemInfoButton;
        public Transform EquipButton;
        public Transform FightButton;
        public Transform SecondTalantIcon;
        public TutorialMessagePopup TutorialAvatar;
        public TutorialSlide StartFirstMissionSlide;
        public TutorialSlide InventorySlide2;
        public Transform BlacksmithButton;
        public TutorialSlide UpgradeItemSlide1;
        public TutorialSlide UpgradeItemSlide2;
        public TutorialSlide UpgradeItemSlide3;
        public TutorialSlide UpgradeItemSlide4;
        public Transform UpgradeWithGoldButton;
        public TutorialSlide TrainerSlide1;
        public TutorialSlide TrainerSlide2;
        public TutorialSlide PressBackButtonSlide;

        protected override string Name
        {
            get { return "MainMenuTutorial"; }
        }

        public MainMenuTutorial()
        {
        }

        /// <summary>
        /// Refuses while a tutorial is running. Otherwise it clears any previous state and starts
        /// the state for the type. Types with no state here, such as BlackSmithDissasemble or
        /// QuestPart2, log a warning and return false.
        /// </summary>
        public override bool Play(MenuTotorials type)
        {
            if (IsWork)
            {
                return false;
            }

            Cleanup();
            switch (type)
            {
                case MenuTotorials.FirstMission:
                    EnableStateMachine(new FirstMissionTutorial(this));
                    return true;
                case MenuTotorials.Trainer:
                    EnableStateMachine(new TrainerTutorial(this));
                    return true;
                case MenuTotorials.Inventory:
                    EnableStateMachine(new InventoryTutorial(this));
                    return true;
                case MenuTotorials.Potion:
                    EnableStateMachine(new PotionTutorialPart1(this));
                    return true;
                case MenuTotorials.BlackSmithUpgrade:
                    EnableStateMachine(new UpgradeItemTutorial(this));
                    return true;
                case MenuTotorials.QuestPart1:
                    EnableStateMachine(new QuestsTutorials(this));
                    return true;
                case MenuTotorials.ReplayMission:
                    EnableStateMachine(new ReplayMissionTutorial(this));
                    return true;
                default:
                    Warning("Unknown type tutorial");
                    return false;
            }
        }

        /// <summary>
        /// The base check must pass first. Each listed type then has its own condition, and any
        /// other type is needed only while it is not passed.
        /// </summary>
        public override bool CheckNeedTutorial(MenuTotorials type, object parametrs)
        {
            if (!base.CheckNeedTutorial(type, parametrs))
            {
                return false;
            }

            switch (type)
            {
                case MenuTotorials.Trainer:
                    return CheckTrainerTutorCondition();
                case MenuTotorials.Inventory:
                    return CheckInventoryTutorCondition();
                case MenuTotorials.Potion:
                    return CheckPotionTutorCondition();
                case MenuTotorials.FirstMission:
                    return CheckFirstMissionTutorCondition();
                case MenuTotorials.BlackSmithUpgrade:
                    return CheckBlackSmithUpgradeTutorCondition();
                case MenuTotorials.BlackSmithDissasemble:
                    return CheckBlackSmithDissasembleTutorCondition();
                case MenuTotorials.QuestPart1:
                    return CheckQuestTutorCondition();
                case MenuTotorials.ReplayMission:
                    return ReplayMissionTutorCondition();
                default:
                    return !CheckTutorialPassed(type);
            }
        }

        /// <summary>
        /// Needed while not passed and while the hero can upgrade the first passive talent.
        /// </summary>
        private bool CheckTrainerTutorCondition()
        {
            return !CheckTutorialPassed(MenuTotorials.Trainer) &&
                   PlayerInfo.ActiveHero.CanUpgradeTalant(HeroStats.TalantId.Passive1);
        }

        /// <summary>
        /// Needed only when the hero has no weapon equipped and the inventory holds a weapon the
        /// hero can equip, the same item InventoryTutorial will point at.
        /// </summary>
        private bool CheckInventoryTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.Inventory) ||
                PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Arms) != null)
            {
                return false;
            }

            if (InventoryTutorial.GetTargetItem() == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needed when any available inventory slot or any equipped potion slot holds a potion.
        /// Example: an empty inventory with one equipped potion returns true.
        /// </summary>
        private bool CheckPotionTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.Potion))
            {
                return false;
            }

            for (int i = 0, iMax = PlayerInfo.Inventory.AvailableItemsCount; i < iMax; i++)
            {
                var item = PlayerInfo.Inventory[i] as PotionItem;
                if (item != null)
                {
                    return true;
                }
            }

            foreach (var potion in PlayerInfo.ActiveHero.GetEquippedPotions())
            {
                if (potion != null)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckFirstMissionTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.FirstMission))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires the unlocking mission to be complete and at least one non-common equipment item
        /// among the available inventory items. targetItem is reset to null on each miss, so it is
        /// non-null after the loop only on a match.
        /// </summary>
        private bool CheckBlackSmithDissasembleTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.BlackSmithDissasemble))
            {
                return false;
            }

            if (!TutorialConnectionWraper.MissionIsComplete(TutorialManager.MissionForUnlockDissaembleItem))
            {
                return false;
            }

            EquipmentItem targetItem = null;
            for (int i = 0, iMax = PlayerInfo.Inventory.AvailableItemsCount; i < iMax; i++)
            {
                targetItem = PlayerInfo.Inventory[i] as EquipmentItem;
                if (targetItem != null && targetItem.Rarity != ItemsDB.Rarity.Common)
                {
                    break;
                }

                targetItem = null;
            }

            if (targetItem == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needed only for a hero who can use the blacksmith, whose equipped weapon is still at
        /// level 0 and passes the blacksmith upgrade check.
        /// </summary>
        private bool CheckBlackSmithUpgradeTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.BlackSmithUpgrade))
            {
                return false;
            }

            if (!PlayerInfo.ActiveHero.CanUseBlacksmith())
            {
                return false;
            }

            var weapon = PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Arms);
            if (weapon == null || weapon.Level != 0)
            {
                return false;
            }

            return BlacksmithUpgrade.CheckCanUpgradeItem(weapon, false, true);
        }

        /// <summary>
        /// True when at least one of the hero's quests carries the Momental policy flag.
        /// </summary>
        private bool CheckQuestTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.QuestPart1))
            {
                return false;
            }

            var hasUnclaimedComplete = false;
            foreach (var quest in PlayerInfo.ActiveHero.Quests.Values)
            {
                if ((quest.Policy & Quest.QuestPolicyFlags.Momental) != 0)
                {
                    hasUnclaimedComplete = true;
                }
            }

            return hasUnclaimedComplete;
        }

        /// <summary>
        /// Needed once the mission that unlocks replaying is complete.
        /// </summary>
        private bool ReplayMissionTutorCondition()
        {
            if (CheckTutorialPassed(MenuTotorials.ReplayMission))
            {
                return false;
            }
            
            return TutorialConnectionWraper.MissionIsComplete(TutorialManager.MissionForUnlockReplayMission);
        }

        /// <summary>
        /// A running state counts as passed, so a check made while that tutorial runs does not ask
        /// for it again. QuestPart2, Scrolls, SurvivalTicket and Shop have no state and rely on the
        /// cached flag alone. Any other unlisted value throws ArgumentOutOfRangeException unless
        /// the base check already returned true.
        /// </summary>
        public override bool CheckTutorialPassed(MenuTotorials type)
        {
            if (base.CheckTutorialPassed(type))
            {
                return true;
            }

            var isTutorialStateActive = false;
            switch (type)
            {
                case MenuTotorials.FirstMission:
                    isTutorialStateActive = CheckActiveState(typeof(FirstMissionTutorial));
                    break;
                case MenuTotorials.Trainer:
                    isTutorialStateActive = CheckActiveState(typeof(TrainerTutorial));
                    break;
                case MenuTotorials.Inventory:
                    isTutorialStateActive = CheckActiveState(typeof(InventoryTutorial));
                    break;
                case MenuTotorials.Potion:
                    isTutorialStateActive = CheckActiveState(typeof(PotionTutorialPart1));
                    break;
                case MenuTotorials.BlackSmithUpgrade:
                    isTutorialStateActive = CheckActiveState(typeof(UpgradeItemTutorial));
                    break;
                case MenuTotorials.QuestPart1:
                    isTutorialStateActive = CheckActiveState(typeof(QuestsTutorials));
                    break;
                case MenuTotorials.ReplayMission:
                    isTutorialStateActive = CheckActiveState(typeof(ReplayMissionTutorial));
                    break;
                case MenuTotorials.QuestPart2:
                case MenuTotorials.Scrolls:
                case MenuTotorials.SurvivalTicket:
                case MenuTotorials.Shop:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            return isTutorialStateActive || TutorialConnectionWraper.CheckComplete(type);
        }

        /// <summary>
        /// Calls back at once only when the flag is already set and a callback exists. In every
        /// other case, including a set flag with no callback, it starts the request coroutine.
        /// </summary>
        public override void MakeTutorialCompleted(MenuTotorials tutorialType, Action callback)
        {
            if (TutorialConnectionWraper.CheckComplete(tutorialType) && callback != null)
            {
                callback();
                return;
            }

            StartCoroutine(SetTutorPassed(tutorialType, callback));
        }

        /// <summary>
        /// Waits until no connection request is in progress, then sends the string key, the
        /// caller's callback and the shared handler.
        /// </summary>
        private IEnumerator SetTutorPassed(MenuTotorials tutorialType, Action callback)
        {
            yield return WaitCondition.While(() => ConnectionManager.Instance.IsInProgress);

            ConnectionManager.Instance.SetTutorialPassed(new SetTutorialPassedContext(
                TutorialTypeToString(tutorialType),
                callback,
                TutorailPassedHandler));
        }

        /// <summary>
        /// Example: MenuTotorials.Trainer gives "Menu_Trainer". TutorialConnectionWraper reads
        /// completion with the same key.
        /// </summary>
        public static string TutorialTypeToString(MenuTotorials type)
        {
            return MenuTutorialsPrefix + type;
        }

        /// <summary>
        /// Shows the avatar popup with an optional text, on the side chosen by inRightPosition;
        /// HideAvatar closes it.
        /// </summary>
        public void ShowAvatar(bool inRightPosition, string text = "")
        {
            TutorialAvatar.Show(
                new TutorialMessagePopup.TutorialMessageContext(string.Empty, text, null, inRightPosition));
        }

        public void HideAvatar()
        {
            TutorialAvatar.Close();
        }
    }
}
