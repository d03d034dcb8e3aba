/*
 * Starts and tracks gameplay tutorials keyed by GameTutorial. Play launches one tutorial state
 * object per type, CheckNeedTutorial decides from passed flags and game conditions whether a
 * tutorial should run, and MakeTutorialCompleted records completion, locally for the first-start
 * tutorial and through the connection manager otherwise. The state objects call back into this
 * class, for example MovePotionSlotMask to place the highlight mask over a potion button.
 */
using UnityEngine;
using System.Collections;

using Tutorial;
using Tutorial.Gameplay;

using Common.States;
using Connection;
using Common;
using System;
using CymeVik;
using System.Collections.Generic;

namespace Tutorial
{
	public class GamePlayTutorial : TutorialBase<GameTutorial>
	{
		public const string GameTutorialsPrefix = "Game_";

		protected TutorialMessagePopup HerBubble = null;


		#region Manual interface

		public GameObject MovePoint;
		public GameObject MaskForTrollPrefab;
		public GameObject ControlHitnBubble;

		public float PotionTutorHealthLevel = 0.1f;

		public int CountMobsForJugger
		{
			get { return 6; }
		}

		#endregion

		public override bool Play(GameTutorial type)
		{
			// Only one tutorial runs at a time; while one is running, Play returns false before
			// any cleanup.
			if (this.IsWork) return false;
			Cleanup();

			switch (type)
			{
				case GameTutorial.FirstStart:
					EnableStateMachine(new FirstStartTutorial2(this));
					return true;
				case GameTutorial.Potion:
					EnableStateMachine(new PotionTutorialPart2(this));
					return true;
				case GameTutorial.EnemySpecialAttack:
					EnableStateMachine(new EnemySpecialAttackTutorial(this));
					return true;
				case GameTutorial.SpecialAbility:
					EnableStateMachine(new HeroSpecialAbilityTutorial(this));
					return true;
				case GameTutorial.AutoBattle:
					EnableStateMachine(new AutoBattleTutorial(this));
					return true;
			}
			Warning("Unknown type tutorial");
			return false;
		}

		public override bool CheckNeedTutorial(GameTutorial type, object parametrs)
		{
			if (!base.CheckNeedTutorial(type, parametrs)) return false;
			switch (type)
			{
				case GameTutorial.FirstStart:
					return !TutorialManager.IsFistTutorialPassed();
				case GameTutorial.Potion:
					return CheckPotionTutorCondition();
				case GameTutorial.EnemySpecialAttack:
					return CheckEnemySpecialAttackTutorCondition();
				case GameTutorial.SpecialAbility:
					return CheckHeroSpecialAbilityTutorCondition();
				case GameTutorial.AutoBattle:
					return CheckAutoBattleTutorCondition();
				default:
					// Other types fall back to the player's stored passed flag under the prefixed
					// name.
					return !PlayerInfo.Instance.IsTutorialPassed(TutorialTypeToString(type));
			}
		}

		private bool CheckPotionTutorCondition()
		{
			if (GameLoader.Game.SpawnedPlayer == null)
				return false;

			// slotIndex counts empty slots too, so healthPotionSlot matches the potion button index.
			// It stays -1 with no health potion equipped.
			int healthPotionSlot = -1;
			int slotIndex = -1;

			foreach (var potion in GameLoader.Game.SpawnedPlayer.EquippedPotions)
			{
				++slotIndex;

				if (potion != null && potion.PotionData.Type == PotionItemData.PotionType.Health)
				{
					healthPotionSlot = slotIndex;
					break;
				}
			}

			// Example: Health 5 of MaxHealth 100 gives 0.05, below the default 0.1, so the
			// tutorial is needed if a health potion is equipped and the tutorial is not yet
			// passed.
			return !CheckTutorialPassed(GameTutorial.Potion) &&
			       GameLoader.Game.SpawnedPlayer.Health/GameLoader.Game.SpawnedPlayer.MaxHealth < PotionTutorHealthLevel && 
			       healthPotionSlot != -1;
		}

		private bool CheckEnemySpecialAttackTutorCondition()
		{
			// Always false, so CheckNeedTutorial never requests this tutorial; the special ability
			// check below behaves the same way.
			return false;
		}

		private bool CheckHeroSpecialAbilityTutorCondition()
		{
			return false;
		}

		private bool CheckAutoBattleTutorCondition()
		{
			// Needs the current mission to be reported complete by TutorialConnectionWraper, as
			// well as the tutorial not yet being passed.
			return !CheckTutorialPassed(GameTutorial.AutoBattle) && TutorialConnectionWraper.MissionIsComplete(GameLoader.CurrentMissionData.MissionId);
		}


		public override void MakeTutorialCompleted(GameTutorial tutorialType, Action callback)
		{
			// A tutorial that is already complete runs the callback at once; with a null callback
			// the coroutine path is taken even then.
			if (TutorialConnectionWraper.CheckComplete(tutorialType) && callback != null)
			{
				callback();
			}
			else
			{
				StartCoroutine(SetTutorPassed(tutorialType, callback));
			}
		}

		IEnumerator SetTutorPassed(GameTutorial tutorialType, Action callback)
		{
			// Waits until no connection request is in progress before marking the tutorial passed.
			yield return WaitCondition.While(() => ConnectionManager.Instance.IsInProgress);

			switch (tutorialType)
			{
				case GameTutorial.FirstStart:
					// The first-start tutorial is marked passed locally and is never sent through
					// SetTutorialPassed.
					ChangeCompleteFirstStart();

					if (callback != null) callback();
					yield break;
			}

			// Other types are sent under their prefixed name, with the callback and
			// TutorailPassedHandler handed to the context.
			ConnectionManager.Instance.SetTutorialPassed(new SetTutorialPassedContext(TutorialTypeToString(tutorialType)
				                                   , callback, TutorailPassedHandler));
		}

		public override bool CheckTutorialPassed(GameTutorial type)
		{
			if (base.CheckTutorialPassed(type))
				return true;

			bool result;
			switch(type)
			{
				case GameTutorial.FirstStart:
					result = CheckActiveState(typeof(FirstStartTutorial));
					break;
				case GameTutorial.Potion:
					result = CheckActiveState(typeof(PotionTutorialPart2));
					break;
				case GameTutorial.EnemySpecialAttack:
					result = CheckActiveState(typeof(EnemySpecialAttackTutorial));
					break;
				case GameTutorial.SpecialAbility:
					result = CheckActiveState(typeof(HeroSpecialAbilityTutorial));
					break;
				case GameTutorial.AutoBattle:
					result = CheckActiveState(typeof (AutoBattleTutorial));
					break;
				default:
					throw new ArgumentOutOfRangeException("type");
			}

			// A tutorial counts as passed while its state is active, so the Potion and AutoBattle
			// conditions reject a tutorial that is already running; unknown types throw above.
			return result || TutorialConnectionWraper.CheckComplete(type);
		}

		private void ChangeCompleteFirstStart()
		{
			TutorialManager.SetFistTutorialPassed();
		}


		protected override string Name 
		{ get { return "GamePlayTutorial"; } }

		#region Static

		public static string TutorialTypeToString(GameTutorial type)
		{
			// For example, GameTutorial.Potion becomes "Game_Potion".
			return GameTutorialsPrefix + type;
		}

		#endregion

		#region State machine methods

		public Transform MovePotionSlotMask(int slotIndex)
		{
			var mask = GameLoader.Game.UI.HUD.Gamepad.PotionSlotFadeOutMask;
			if (mask == null)
			{
				Error("PotionSlotFadeOutMask == null");
				return null;
			}
			// The index must fall within the potion button array, so the -1 left by a missing
			// health potion is rejected here.
			if (slotIndex < 0 || GameLoader.Game.UI.HUD.Gamepad.PotionButtons.Length <= slotIndex)
			{
				Error("MovePotionSlotMask: slot index wrong!");
				return null;
			}

			var targetTransform = GameLoader.Game.UI.HUD.Gamepad.PotionButtons[slotIndex].transform;
			// Reparents the fade mask onto the button and centres it there; on either error above,
			// it logs and returns null instead.
			mask.transform.parent = targetTransform;

			mask.transform.localPosition = Vector3.zero;


			return targetTransform;
		}

		#endregion
	}
}
