/*
 * Fills the end-of-mission popup for victory or defeat. ShowPopup stores the result and mission
 * info first, and every later step reads them: campaign rewards, survival scoring, revive buttons
 * and the retry button. Campaign reward items are shown five at a time, and the next-rewards
 * button pages through them with a wrapping offset. Button handlers then branch to server
 * purchases, revives, video ads, a restart or a return to the menu. A successful revive hides the
 * popup and hands control to the start popup's tap-to-continue, whose tap calls the game's revive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MainMenu.ItemsEnumerable;

public class GameResultsPopup : MonoBehaviourExt
{
	public GameObject VictoryHeader;
	public GameObject DefeatHeader;

	public GameObject CampaignContainer;
	public GameObject CampaignVictory;
	public GameObject CampaignDefeat;
	public GameObject CampaignRewardsContainer;
	public ExpBarController CampaignVictoryExpBar;
	public UITexture CampaignVictoryHeroIcon;
	public GameObject CampaignNoRewardsLabel;
	public GameObject CampaignRewardItemCellPrefab;
	public GameObject CampaignRewardUnknownItemIcon;
	public GameObject CampaignRetryButton;
	public UILabel CampaignRetryEnergyCostLabel;
	/// <summary>
	/// Spacing between neighbouring reward cells on the x axis, in the container's local units.
	/// </summary>
	private const int RewardItemSize = 124;
	/// <summary>
	/// Largest number of reward cells shown at once, and the step the page offset advances by.
	/// </summary>
	private const int RewardItemsMaxCount = 5;

	public GameObject SurvivalContainer;
	public GameObject SurvivalVictory;
	public GameObject SurvivalDefeat;
	public UILabel SurvivalUnitsKilledPointsLabel;
	public UILabel SurvivalBossesKilledPointsLabel;
	public UILabel SurvivalSurviveBonusPointsLabel;
	public UILabel SurvivalOverallPointsLabel;
	public UILabel SurvivalUnitsKilledGoldLabel;
	public UILabel SurvivalBossesKilledGoldLabel;
	public UILabel SurvivalSurviveBonusGoldLabel;
	public UILabel SurvivalOverallGoldLabel;
	public GameObject SurvivalSeasonNextReward;
	public MainMenu.ItemsEnumerable.RewardInfoSlot SurvivalSeasonNextRewardSlot;
	public UILabel SurvivalSeasonNextRewardLabel;
	public GameObject SurvivalSeasonReward;
	public MainMenu.ItemsEnumerable.RewardInfoSlot SurvivalSeasonRewardSlot;
	public GameObject SurvivalSeasonNoMoreRewards;

	public UIButton ReviveVideoAdButton;
	public UIButton ReviveCrystalsButton;
	public UIButton ReviveSingleButton;
	public UILabel BuyReviveCostLabel;
	public UILabel BuyReviveCostSingleLabel;

	public GameObject ButtonClaim;
	public GameObject ButtonGiveup;
	public GameObject ButtonShowReplay;

	private MissionsDB.MissionInfo CurrentMissionInfo;
	private GameResult gameResult;
	private GameLoader.MissionRewards Rewards;
	/// <summary>
	/// Index of the first reward item on the current page; it wraps modulo the item count.
	/// </summary>
	private int RewardsItemsOffset;
	
	public void OnShowReplayButtonClick()
	{
		StartCoroutine(ReplayManager.DisplayRecordedContent());
	}

	public void ShowPopup(GameResult result, GameLoader.MissionRewards rewardsInfo)
	{
		gameResult = result;
		CurrentMissionInfo = GameLoader.CurrentMissionInfo;
		playShowDialogAnimation (true);
		VictoryHeader.SetActive( result == GameResult.victory );
		DefeatHeader.SetActive( result != GameResult.victory );

		// Replay manager
		if (result == GameResult.victory)
		{
			PlaySoundEffect( AudioManager.Instance.UISoundList.MissionWin );
			// The replay button appears only when all recorded content has been prepared; on
			// defeat the recording is discarded instead.
			bool allRecordsUploaded = ReplayManager.PrepareRecordedContent();
			ButtonShowReplay.SetActive(allRecordsUploaded);
		}
		else
		{
			PlaySoundEffect( AudioManager.Instance.UISoundList.MissionLose );
			ReplayManager.DiscardRecordedContent();
			ButtonShowReplay.SetActive(false);
		}
		
		AudioManager.Instance.StopMusic();
		
		// Every non-Campaign type, Dungeon included, uses the survival layout.
		if (CurrentMissionInfo.GameType == MissionsDB.GameType.Campaign)
		{
			CampaignContainer.SetActive(true);
			SurvivalContainer.SetActive(false);
			
			CampaignVictory.SetActive( result == GameResult.victory );
			CampaignDefeat.SetActive( result != GameResult.victory );
			ShowCampaignRewards(rewardsInfo);
		}
		else
		{
			CampaignContainer.SetActive(false);
			SurvivalContainer.SetActive(true);
			
			SurvivalVictory.SetActive( result == GameResult.victory );
			SurvivalDefeat.SetActive( result != GameResult.victory );
			ShowSurvivalRewards(rewardsInfo);
		}
		
		if (result == GameResult.victory)
		{
			HeroStats.LoadIcon(PlayerInfo.ActiveHero.HeroId, PlayerInfo.ActiveHero.IconId, CampaignVictoryHeroIcon);
		}
		
		// Must run after gameResult and CurrentMissionInfo are assigned above, because it reads
		// both.
		SetupReviveButtons ();
		
		ButtonClaim.SetActive( result == GameResult.victory );
		ButtonGiveup.SetActive( result != GameResult.victory );
		
		// Campaign and any other type except Survival and Dungeon offer a retry, with the
		// mission's energy cost shown on the button.
		if (CurrentMissionInfo.GameType != MissionsDB.GameType.Survival && 
			CurrentMissionInfo.GameType != MissionsDB.GameType.Dungeon)
		{
			CampaignRetryButton.SetActive(true);
			CampaignRetryEnergyCostLabel.text = CurrentMissionInfo.EnergyCost.ToString();
		}
		else
		{
			CampaignRetryButton.SetActive(false);
		}
	}

	private void SetupReviveButtons()
	{
		// The third condition keeps the ReviveCost lookup below in range. For example, with three
		// costs listed and RevivesCount at 3, no revive button is shown.
		if ( gameResult == GameResult.defeated 
		    && CurrentMissionInfo.GameType != MissionsDB.GameType.Survival
		    && StatsDB.ReviveCost.Count > GameLoader.Game.RevivesCount )
		{
			// The first revive offers either a video ad or crystals; later revives offer only the
			// single crystal button.
			ReviveSingleButton.gameObject.SetActive(GameLoader.Game.RevivesCount > 0);
			ReviveVideoAdButton.gameObject.SetActive(GameLoader.Game.RevivesCount == 0);
			ReviveCrystalsButton.gameObject.SetActive(GameLoader.Game.RevivesCount == 0);
			// Both cost labels show the same price, indexed by how many revives were already used.
			BuyReviveCostSingleLabel.text = BuyReviveCostLabel.text = StatsDB.ReviveCost[GameLoader.Game.RevivesCount].ToString();
		}
		else
		{
			ReviveSingleButton.gameObject.SetActive(false);
			ReviveVideoAdButton.gameObject.SetActive(false);
			ReviveCrystalsButton.gameObject.SetActive(false);
		}
	}

	public void HidePopup()
	{
		playShowDialogAnimation (false);
		ReplayManager.DiscardRecordedContent();
	}
	
	/// <summary>
	/// Moves to the next page of five; the modulo in UpdateRewards wraps past the end of the list.
	/// </summary>
	public void OnShowNextRewardsButtonClick()
	{
		RewardsItemsOffset += RewardItemsMaxCount;
		UpdateRewards();
	}

	private void ShowCampaignRewards(GameLoader.MissionRewards rewards)
	{
		Rewards = rewards;
		UpdateRewards();
	}

	private void UpdateRewards()
	{
		// Destroy is deferred until the end of the frame, so the old cells are gone before the
		// next render, not immediately.
		foreach (Transform child in CampaignRewardsContainer.transform)
		{
			if (child && child.gameObject)
			{
				Destroy(child.gameObject);
			}
		}
		
		// The count is capped at five, so at most one page of cells is built.
		int rewardItemsCount = Mathf.Min(Rewards.Items.Count, RewardItemsMaxCount);
		
		// When every item fits on one page, any earlier paging is reset.
		if (rewardItemsCount < RewardItemsMaxCount)
		{
			RewardsItemsOffset = 0;
		}
		
		if (rewardItemsCount == 0)
		{
			CampaignNoRewardsLabel.SetActive(true);
		}
		else
		{
			CampaignNoRewardsLabel.SetActive(false);
			for (int i = 0; i < rewardItemsCount; ++i)
			{
				//else show next batch of items
				int nextItem = (i + RewardsItemsOffset) % Rewards.Items.Count;
				ItemsDB.RewardItemInfo item = Rewards.Items[nextItem];
				GameObject rewardItemCell = (GameObject)GameObject.Instantiate(CampaignRewardItemCellPrefab);
				RewardInfoSlot slotScript = rewardItemCell.GetComponent<RewardInfoSlot>();
				slotScript.Init(new RewardInfoSlotAdapter(item), 0);
				// Setting transform.parent keeps world transforms, so the prefab's local scale is
				// saved here and restored after reparenting.
				Vector3 origScale = rewardItemCell.transform.localScale;
				// Centres the row on zero. With 5 items and size 124, i=0 gives (0-4)*124/2 = -248
				// and i=4 gives 248. With 2 items the cells sit at -62 and 62.
				int posX = (2 * i - (rewardItemsCount - 1)) * RewardItemSize / 2;
				rewardItemCell.transform.parent = CampaignRewardsContainer.transform;
				rewardItemCell.transform.localPosition = new Vector3(posX, 0, 0);
				rewardItemCell.transform.localRotation = Quaternion.identity;
				rewardItemCell.transform.localScale = origScale;
			}
		}
		
		// Runs on every page change too, so the experience bar animation restarts each time the
		// player pages.
		if (gameResult == GameResult.victory)
		{
			int gainedExperience = Rewards.Experience;
			int expBarEndValue = PlayerInfo.ActiveHero.Experience;
			// The hero's experience already includes this gain. For example, 150 current and 200
			// gained starts the bar at 0 rather than -50.
			int expBarStartValue = Mathf.Max(0, expBarEndValue - gainedExperience);
			CampaignVictoryExpBar.StartAnimate(expBarStartValue, expBarEndValue);
		}
	}

	/// <summary>
	/// On defeat nothing here runs, so the survival labels keep whatever they held before.
	/// </summary>
	private void ShowSurvivalRewards(GameLoader.MissionRewards rewardsInfo)
	{
		if (gameResult == GameResult.victory)
		{
			int unitsKilled = 0;
			int minibossesKilled = 0;
			// Kill stats are keyed by enemy id; every type other than regular is counted with
			// minibosses.
			foreach (KeyValuePair<string, int> kvp in GameLoader.Game.KillStats)
			{
				MissionsDB.EnemyType type = MissionsDB.Instance.GetEnemyType(kvp.Key);
				if (type == MissionsDB.EnemyType.regular)
				{
					unitsKilled += kvp.Value;
				}
				else
				{
					minibossesKilled += kvp.Value;
				}
			}
			
			int unitsKilledPoints = unitsKilled * CurrentMissionInfo.RegularKillSurvivalPoints;
			int minibossesKilledPoints = minibossesKilled * CurrentMissionInfo.MinibossKillSurvivalPoints;
			
			SurvivalUnitsKilledPointsLabel.text = unitsKilledPoints.ToString();
			SurvivalBossesKilledPointsLabel.text = minibossesKilledPoints.ToString();
			SurvivalSurviveBonusPointsLabel.text = CurrentMissionInfo.SurvivalPoints.ToString();
			SurvivalOverallPointsLabel.text = (unitsKilledPoints + minibossesKilledPoints + CurrentMissionInfo.SurvivalPoints).ToString();;
			
			int unitsKilledGold = unitsKilled * CurrentMissionInfo.RegularKillGoldReward;
			int minibossesKilledGold = minibossesKilled * CurrentMissionInfo.MinibossKillGoldReward;
			
			SurvivalUnitsKilledGoldLabel.text = unitsKilledGold.ToString();
			SurvivalBossesKilledGoldLabel.text = minibossesKilledGold.ToString();
			// The survive bonus gold comes from the current mission data, while the per-kill rates
			// come from the mission info.
			SurvivalSurviveBonusGoldLabel.text = GameLoader.CurrentMissionData.RewardGold.ToString();
			SurvivalOverallGoldLabel.text = (unitsKilledGold + minibossesKilledGold + GameLoader.CurrentMissionData.RewardGold).ToString();

			int missingPointsAmount = 0;
			MissionsDB.SurvivalRewardInfo missingReward = null;

			int overallPoints = PlayerInfo.ActiveHero.SurvivalPoints;
			// The hero's total already includes this mission's points, so the pre-mission total is
			// recovered by subtracting them.
			int oldPoints = overallPoints - rewardsInfo.SurvivalPoints;
			
			MissionsDB.SurvivalRewardInfo nextRewardBeforeCompletion = MissionsDB.Instance.GetNextSurvivalReward(oldPoints);
			MissionsDB.SurvivalRewardInfo nextRewardAfterCompletion = MissionsDB.Instance.GetNextSurvivalReward(overallPoints);
			
			// If the next reward changes between the old and new totals, this mission crossed a
			// threshold, so that earlier reward is shown as granted. A null before-reward makes
			// missingReward null, which means no rewards remain.
			if (nextRewardBeforeCompletion == null || nextRewardBeforeCompletion != nextRewardAfterCompletion)
			{
				missingPointsAmount = 0;
				missingReward = nextRewardBeforeCompletion;
			}
			else
			{
				// Example: a reward needing 500 points with 420 overall leaves 80 missing. If the
				// totals are exactly equal, the result is 0 and the reward is shown as granted.
				missingPointsAmount = nextRewardAfterCompletion.SurvivalPoints - overallPoints;
				missingReward = nextRewardAfterCompletion;
			}

			if (missingReward == null) //max reward achieved
			{
				SurvivalSeasonNoMoreRewards.SetActive(true);
				SurvivalSeasonNextReward.SetActive(false);
				SurvivalSeasonReward.SetActive(false);
			}
			else if (missingPointsAmount == 0) // reward granted
			{
				SurvivalSeasonReward.SetActive(true);
				SurvivalSeasonRewardSlot.Init(new RewardInfoSlotAdapter(missingReward.Reward), 0);
				SurvivalSeasonNoMoreRewards.SetActive(false);
				SurvivalSeasonNextReward.SetActive(false);
			}
			else //some reward points are still missing
			{
				SurvivalSeasonNextReward.SetActive(true);
				SurvivalSeasonNextRewardSlot.Init( new RewardInfoSlotAdapter(missingReward.Reward), 0);
				// The localized text is formatted with the missing point count as its argument.
				SurvivalSeasonNextRewardLabel.text = string.Format(CymeVik.Localization.LocalizedString("UI_GAMEPLAY_GAME_RESULTS_SURVIVAL_NEXT_SEASON_REVARD_POINTS"), missingPointsAmount);
				SurvivalSeasonNoMoreRewards.SetActive(false);
				SurvivalSeasonReward.SetActive(false);
			}
		}

	}
	
	/// <summary>
	/// Uses the dialog animation component when present; otherwise it just toggles the object's
	/// active state.
	/// </summary>
	private void playShowDialogAnimation(bool show)
	{
		DialogShowHideAnimation script = GetComponent<DialogShowHideAnimation>();
		if (script)
		{
			script.Show(show);
		}
		else
		{
			gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// Called with the player's answer to the buy-tokens prompt. The token is bought only if
	/// crystals cover the shop item's price; otherwise a second prompt offers the crystal shop.
	/// Each branch logs its own event.
	/// </summary>
	private void OnBuyMoreSurvivalTokensConfirmation(bool result)
	{
		if (result)
		{
			ItemsDB.ShopItemInfo ticketsShopItem = ItemsDB.GetShopItem(ItemsDB.BuySurvivalTokenShopItemId);
			int crystalsPrice = ticketsShopItem.CrystalsCost;
			
			if ( PlayerInfo.Instance.Crystals < crystalsPrice )
			{
				Connection.ConnectionManager.Instance.LogEvent("Mission", "MRNeedMoreSurvTokenNotEnoughCrystals", CurrentMissionInfo.MissionId);
				
				PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
					CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"),
					CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"),
					
					delegate(bool goToShop)
					{
						if (goToShop)
						{
							Connection.ConnectionManager.Instance.LogEvent("Mission", "MRNeedMoreSurvTokenNotEnoughCrystalsShop", CurrentMissionInfo.MissionId);
							
							NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals, true);
						}
						else
						{
							Connection.ConnectionManager.Instance.LogEvent("Mission", "MRNeedMoreSurvTokenNotEnoughCrystalsCancel", CurrentMissionInfo.MissionId);
						}
					}
				));
				
				return;
			}
			else
			{
				Connection.ConnectionManager.Instance.LogEvent("Mission", "MRNeedMoreSurvTokenBuy", CurrentMissionInfo.MissionId);
				// The purchase is asynchronous, and its outcome arrives in
				// OnBuySurvivalTokensComplete.
				Connection.ConnectionManager.Instance.BuyItem(new Connection.BuyItemContext(ItemsDB.BuySurvivalTokenShopItemId, OnBuySurvivalTokensComplete));
			}
		}
		else
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MRNeedMoreSurvTokenCancel", CurrentMissionInfo.MissionId);
		}
	}
	
	/// <summary>
	/// Only reports the purchase outcome in an info popup; it does not restart the mission.
	/// </summary>
	private void OnBuySurvivalTokensComplete(Connection.ConnectionHandlerContext context)
	{
		if ( !context.Success )
		{
			//show message
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(
				CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
				CymeVik.Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"),
				null));
		}
		else
		{
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(
				CymeVik.Localization.LocalizedString("UI_SHOP_BUY_SUCCESS_POPUP_HEADER"),
				CymeVik.Localization.LocalizedString("UI_SHOP_BUY_SUCCESS_POPUP_MESSAGE"),
				null));
		}
	}

	/// <summary>
	/// Checks run in order: full inventory, then campaign energy, then survival tokens. Only when
	/// none applies is the game restarted.
	/// </summary>
	public void OnReplayButtonClick()
	{
		if (PlayerInfo.Inventory.IsInventoryFull)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsRetryInventoryFull", CurrentMissionInfo.MissionId);
			
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(
				CymeVik.Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_HEADER"),
				CymeVik.Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_MESSAGE_GAMEPLAY"),
				delegate
				{
					// Dismissing the full-inventory popup leaves the mission for the main menu.
					GoBackToMainMenu();
				}));
		}
		else if (CurrentMissionInfo.GameType == MissionsDB.GameType.Campaign && CurrentMissionInfo.EnergyCost > PlayerInfo.ActiveHero.EnergyPoints)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsRetryNoEnergy", CurrentMissionInfo.MissionId);
			
			PopupWindowManager.Instance.EnergyPopup.Show(new EnergyPopup.PopupContext());
		}
		else if (CurrentMissionInfo.GameType == MissionsDB.GameType.Survival && PlayerInfo.ActiveHero.SurvivalTokens == 0)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MRNeedMoreSurvTokenShow", CurrentMissionInfo.MissionId);
			SurvivalPopup.AskToBuySurvivalTicket(OnBuyMoreSurvivalTokensConfirmation);
		}
		else
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsRetry", GameLoader.CurrentMissionData.MissionId);
			GameLoader.Game.RestartGame();
		}
	}

	private void GoBackToMainMenu()
	{
		GameLoader.Game.BackToMenu();
		AudioManager.Instance.StopMusic();
	}

	public void OnClaimButtonClick()
	{
		// An unfinished dungeon continues to its next room instead of returning to the menu.
		if (CurrentMissionInfo.GameType != MissionsDB.GameType.Dungeon || GameLoader.IsDungeonFinished)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsClaim", GameLoader.CurrentMissionData.MissionId);
			GoBackToMainMenu();
		}
		else
		{
			GameLoader.Instance.StartDungeonNextRoom();
		}
	}

	public void OnReviveForVideoAdButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsReviveForVideo");
		// The loader stays up until OnUnityAdsReviveDone hides it.
		Connection.ConnectionManager.Instance.ShowLoader();
		Advertisements.ShowVideo( OnUnityAdsReviveDone, Advertisements.RewardType.Energy );
	}

	/// <summary>
	/// Any result other than the three handled here only hides the loader and leaves the popup as
	/// it is.
	/// </summary>
	private void OnUnityAdsReviveDone(Advertisements.Result result)
	{
		Connection.ConnectionManager.Instance.HideLoader();
		if (result == Advertisements.Result.Finished)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsRevivedForVideo", CurrentMissionInfo.MissionId);
			HidePopup();
			GameLoader.Game.UI.startPopup.ShowTapToContinue();
		}
		else if (result == Advertisements.Result.Failed)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsRevivedForVideoFailed", CurrentMissionInfo.MissionId);
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
				CymeVik.Localization.LocalizedString("UI_CONNECTION_GET_VIDEO_ADS_ERROR_MESSAGE"), null));
		}
		else if (result == Advertisements.Result.Unavailable)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsRevivedForVideoUnavailable", CurrentMissionInfo.MissionId);
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
				CymeVik.Localization.LocalizedString("UI_CONNECTION_NO_VIDEO_ADS_AVAILABLE_MESSAGE"), null));
		}
	}

	public void OnReviveButtonClick()
	{
		// Indexes ReviveCost directly; it relies on SetupReviveButtons having shown this button
		// only while RevivesCount is within range.
		int revivesCost = StatsDB.ReviveCost[GameLoader.Game.RevivesCount];
		if (PlayerInfo.Instance.Crystals < revivesCost)
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsReviveNoCrystals", GameLoader.CurrentMissionData.MissionId);
			
			PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
				CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"),
				CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"),
				
				delegate(bool result)
				{
					if (result)
					{
						Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsReviveNoCrystalsYes", GameLoader.CurrentMissionData.MissionId);
						PopupWindowManager.Instance.ShowShop(ItemsDB.ShopCategory.Crystals, true, null);
					}
					else
					{
						Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsReviveNoCrystalsNo", GameLoader.CurrentMissionData.MissionId);
					}
				}
				));
		}
		else
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionResultsReviveCrystals", GameLoader.CurrentMissionData.MissionId);
			// The revive is requested from the server; RevivedCallback receives the reply.
			Connection.ConnectionManager.Instance.Revive( new Connection.ConnectionHandlerContext(RevivedCallback));
		}
	}

	/// <summary>
	/// On failure nothing is shown and the popup stays open. On success the start popup's tap leads
	/// to GameLoader.Game.Revive.
	/// </summary>
	public void RevivedCallback(Connection.ConnectionHandlerContext context)
	{
		if( context.Success )
		{
			Connection.ConnectionManager.Instance.LogEvent("Mission", "Revived", GameLoader.CurrentMissionData.MissionId);
			HidePopup();
			GameLoader.Game.UI.startPopup.ShowTapToContinue();
		}
	}
}
