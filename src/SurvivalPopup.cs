/*
 * Shows the details of a survival mission with up to three difficulty variants, each with its own
 * mission ID and minimum level. ShowPopup stores the mission, then refreshes name, description,
 * difficulty toggles, recommended combat points and season-reward progress. Toggle callbacks set
 * SelectedDifficulty, which GetMissionId maps to the variant ID used both for the CP label and for
 * starting play. Playing is gated in order: full inventory, then no survival tokens, then no
 * difficulty chosen, then level too low, then start hints before GameLoader.StartMission. The
 * token path confirms a crystal price, checks the balance and buys a fixed small pack through
 * ConnectionManager.
 */
using System;
using CymeVik;
using MainMenu.ItemsEnumerable;
using UnityEngine;

public class SurvivalPopup : MonoBehaviour
{
	/// <summary>
	/// Values are cast to and from indices of the toggle and label arrays. Easy, Normal and Hard
	/// must therefore stay 0, 1 and 2, in the same order as those arrays. None (3) means nothing
	/// selected and maps to a null mission ID.
	/// </summary>
	private enum DifficultyLevel
	{
		Easy,
		Normal,
		Hard,
		None
	}
	
	private const string ShopSurvTokenSmallPackItemId = "shop_survivalticket_small_pack";
	
	/// <summary>
	/// Reads SelectedMission, so it must not be used before ShowPopup has set a mission.
	/// </summary>
	public string SelectedMissionId
	{
		get
		{
			return SelectedMission.MissionId;
		}
	}
	
	public bool Shown { get; private set; }
	
	public UILabel MissionNameLabel = null;
	public UILabel MissionDescriptionLabel = null;
	public UILabel RecomendedCpLabel = null;
	public UILabel YourCpLabel = null;
	public UIToggle[] SurvivalDifficultyToggles = null;
	public GameObject[] SurvivalDifficultyLabels = null;
	public UILabel[] SurvivalLockedLabels = null;
	public UILabel SurvivalPointsLabel = null;
	
	public GameObject NextSeasonReward = null;
	public RewardInfoSlot NextSeasonRewardSlot = null;
	public UILabel NextSeasonRewardPointsLabel = null;
	public GameObject SeasonRewardsReceivedLabel = null;
	
	public GameObject CheatCompleteButton = null;

	public SurvivalRewardsPopup RewardsPopup = null;

	private SurvivalMission SelectedMission = null;
	
	/// <summary>
	/// Kept across ShowPopup calls. InitDifficultyTogglers resets it to None only when the hero's
	/// level no longer meets that difficulty.
	/// </summary>
	private DifficultyLevel SelectedDifficulty = DifficultyLevel.None;
	
	private void Show()
	{
		Shown = true;
		
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		Shown = false;
		
		gameObject.SetActive(false);
	}
	
	public void ShowPopup(SurvivalMission mission)
	{
		// SelectedMission is assigned after Show; the log call and UpdateMissionInfo then read the
		// new mission.
		Show();
		
		this.SelectedMission = mission;
		
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoShow", SelectedMission.MissionId, 0L);
		
		UpdateMissionInfo();
	}
	
	protected void Start()
	{
		CheatCompleteButton.SetActive(Utility.CheatsEnabled());
	}

	private void HidePopup()
	{
		Hide();
		
		NavigationPanel.Instance.PanelTierMap.OnMissionPopupClosed();
	}

	private void UpdateMissionInfo()
	{
		// Only checked for existence here. The per-difficulty lookups happen in
		// InitDifficultyTogglers and UpdateRecomendedCP.
		MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(SelectedMission.MissionId);
		if (missionInfo == null)
		{
			Debug.LogError("MissionId '" + SelectedMission.MissionId + "' not found!");
			return;
		}
		
		MissionNameLabel.text = Localization.LocalizedMissionName(SelectedMission.MissionId);
		
		MissionDescriptionLabel.text = Localization.LocalizedMissionDescription(SelectedMission.MissionId);

		// Must run before UpdateRecomendedCP, because it may clear SelectedDifficulty, which that
		// method reads.
		InitDifficultyTogglers();
		
		UpdateRecomendedCP();
		
		UpdateSeasonInfo();
	}

	private void UpdateRecomendedCP()
	{
		// update recomended CP and your CP
		MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(GetMissionId(SelectedDifficulty));
		// With no difficulty selected, GetMissionId gives null. When no info is found, -1 makes
		// the label show "???".
		int recommendedCp = (missionInfo != null) ? missionInfo.RecommendedCp : -1;
		RecomendedCpLabel.text = string.Format(Localization.LocalizedString("UI_MISSION_RECOMENDED_CP"), (recommendedCp > 0) ? recommendedCp.ToString() : "???");
		int yourCp = PlayerInfo.ActiveHero.CombatPoints;
		// Example: recommended 1200 and hero 1000 picks UI_MISSION_YOUR_CP_LESS, while hero 1200
		// picks UI_MISSION_YOUR_CP. With recommended at -1, any CP of 0 or more takes the normal
		// wording.
		YourCpLabel.text = string.Format((yourCp >= recommendedCp) ? Localization.LocalizedString("UI_MISSION_YOUR_CP") : Localization.LocalizedString("UI_MISSION_YOUR_CP_LESS"), yourCp.ToString());
	}
	
	private void UpdateSeasonInfo()
	{
		int points = PlayerInfo.ActiveHero.SurvivalPoints;
		SurvivalPointsLabel.text = points.ToString();

		// A null result is treated as all season rewards collected. Example: at 150 points with
		// the next reward at 200, the label shows 50 still needed.
		MissionsDB.SurvivalRewardInfo nextReward = MissionsDB.Instance.GetNextSurvivalReward(PlayerInfo.ActiveHero.SurvivalPoints);
		if (nextReward != null)
		{
			NextSeasonReward.SetActive(true);
			NextSeasonRewardPointsLabel.text = string.Format(Localization.LocalizedString("UI_SURVIVAL_POPUP_SEASON_NEXT_REWARD_NEED_POINTS_1"), nextReward.SurvivalPoints - points);
			NextSeasonRewardSlot.Init(new RewardInfoSlotAdapter(nextReward.Reward));
			SeasonRewardsReceivedLabel.SetActive(false);
		}
		else
		{
			NextSeasonReward.SetActive(false);
			SeasonRewardsReceivedLabel.SetActive(true);
		}
	}

	private void InitDifficultyTogglers()
	{
		// The loop length comes from SurvivalDifficultyLabels, and the same index is used on the
		// toggle and locked-label arrays, so all three must be at least that long. Each
		// difficulty's mission must exist in MissionsDB, since the GetMissionInfo result is
		// dereferenced directly.
		for (int difficultyLevel = 0; difficultyLevel < SurvivalDifficultyLabels.Length; difficultyLevel++)
		{
			string missionId = GetMissionId((DifficultyLevel)difficultyLevel);
			int missionMinLevel = MissionsDB.Instance.GetMissionInfo(missionId).MinLevel;
			bool enabled = PlayerInfo.ActiveHero.Level >= missionMinLevel;
			// A selection that is now locked, for example after a hero change, is dropped so it
			// cannot be played.
			if ((int)SelectedDifficulty == difficultyLevel && !enabled)
				SelectedDifficulty = DifficultyLevel.None;
			
			// A locked difficulty gets its button disabled and its toggle component turned off,
			// and shows the locked label in place of the name.
			SurvivalDifficultyToggles[difficultyLevel].GetComponent<UIButton>().isEnabled = enabled;
			SurvivalDifficultyToggles[difficultyLevel].value = ((int)SelectedDifficulty == difficultyLevel);
			SurvivalDifficultyToggles[difficultyLevel].enabled = enabled;
			
			SurvivalDifficultyLabels[difficultyLevel].SetActive(enabled);
			SurvivalLockedLabels[difficultyLevel].gameObject.SetActive(!enabled);
			SurvivalLockedLabels[difficultyLevel].text = string.Format(Localization.LocalizedString("UI_SURVIVAL_POPUP_DIFFICULTY_LOCKED_BY_LEVEL"), (missionMinLevel + 1));
		}
	}
	
	private string GetMissionId(DifficultyLevel difficulty)
	{
		SurvivalMission mission = SelectedMission;
		
		// Easy uses the base mission ID; None and any other value give null.
		return difficulty == DifficultyLevel.Easy ? mission.MissionId : difficulty == DifficultyLevel.Normal ? mission.NormalMissionId : difficulty == DifficultyLevel.Hard ? mission.HardMissionId : null;
	}
	
	/// <summary>
	/// Static so it can be called without a popup instance; popupCallback receives the player's
	/// yes/no answer. If any shop-item check fails, it logs an error and shows nothing.
	/// </summary>
	public static void AskToBuySurvivalTicket(System.Action<bool> popupCallback)
	{
		ItemsDB.ShopItemInfo shopItem = ItemsDB.GetShopItem(ShopSurvTokenSmallPackItemId);
		// The pack must hold exactly one reward entry, and that entry must be an item that grants
		// survival tokens.
		if (shopItem == null || shopItem.Rewards == null || shopItem.Rewards.Count != 1)
		{
			Debug.LogError("Not found shop item 'shop_survivalticket_small_pack'");
			return;
		}
		
		RewardItemData rewardItemData = ItemsDB.GetItemData(shopItem.Rewards[0].ItemId) as RewardItemData;
		if (rewardItemData == null || !rewardItemData.RewardItemId.Equals(ItemsDB.SurvivalTokenItemId))
		{
			Debug.LogError("Shop item reward is not a survival token item! (shopItemId= 'shop_survivalticket_small_pack', rewardItemId='" + shopItem.Rewards[0].ItemId + "')");
			return;
		}
		
		// A fixed count is required so the message can quote an exact token amount.
		if (rewardItemData.MinCount != rewardItemData.MaxCount)
		{
			Debug.LogError("Shop item reward has different MIN/MAX count values! (shopItemId= 'shop_survivalticket_small_pack', rewardItemId='" + rewardItemData.ItemId + "')");
			return;
		}
		
		int shopCost = shopItem.CrystalsCost;
		// Tokens quoted are the reward entry's count times the item's fixed count. For example,
		// count 2 of an item granting 5 tokens quotes 10 tokens.
		int rewardCost = shopItem.Rewards[0].Count * rewardItemData.MinCount;
		PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), string.Format(Localization.LocalizedString("UI_NOT_ENOUGH_SURVIVAL_TOKENS_MESSAGE"), rewardCost, shopCost), popupCallback));
	}

	private void OnBuyMoreSurvivalTokensConfirmation(bool result)
	{
		if (result)
		{
			// check crystals
			ItemsDB.ShopItemInfo shopItem = ItemsDB.GetShopItem(ShopSurvTokenSmallPackItemId);
			// Not null-checked here, since this callback is only reachable after
			// AskToBuySurvivalTicket validated the same item.
			int shopCost = shopItem.CrystalsCost;
			// The balance is checked locally before buying. When it is short, a second
			// confirmation can open the shop on the Crystals category.
			if (PlayerInfo.Instance.Crystals < shopCost)
			{
				Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSurvTokenNotEnoughCrystals", SelectedMissionId, 0L);
				
				// ask if want open shop and buy crystals
				PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"), delegate(bool result2)
				{
					if (result2)
					{
						Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSurvTokenNotEnoughCrystalsShop", SelectedMissionId, 0L);
						
						NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals);
					}
					else
					{
						Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSurvTokenNotEnoughCrystalsCancel", SelectedMissionId, 0L);
					}
				}));
			}
			else
			{
				Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSurvTokenBuy", SelectedMissionId, 0L);
				
				// The server performs the purchase. OnBuySurvivalTokensComplete only reports
				// success or failure in an info popup and leaves this popup's labels as they were.
				Connection.ConnectionManager.Instance.BuyItem(new Connection.BuyItemContext(ShopSurvTokenSmallPackItemId, OnBuySurvivalTokensComplete));
			}
		}
		else
		{
			Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSurvTokenCancel", SelectedMissionId, 0L);
		}
	}
	
	private void OnBuySurvivalTokensComplete(Connection.ConnectionHandlerContext context)
	{
		if (!context.Success)
		{
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"), null));
			return;
		}
		
		PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_SHOP_BUY_SUCCESS_POPUP_HEADER"), Localization.LocalizedString("UI_SHOP_BUY_SUCCESS_POPUP_MESSAGE"), null));
	}

	public void OnBackButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoBack", SelectedMissionId, 0L);
		
		HidePopup();
	}

	public void OnPlayButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoPlay", SelectedMissionId, 0L);
		
		// Only the first failing check shows a popup, in this order: inventory, tokens,
		// difficulty, level.
		if (PlayerInfo.Inventory.IsInventoryFull)
		{
			Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsShow", SelectedMissionId, 0L);
			PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_HEADER"), Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_MESSAGE"), Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_CONFIRM_BUTTON"), Localization.LocalizedString("UI_BTN_CANCEL"), OnInventoryIsFullConfirmation));
		}
		else
		{
			// Zero or fewer tokens lead to the purchase offer instead of a start.
			if (PlayerInfo.ActiveHero.SurvivalTokens <= 0)
			{
				Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSurvTokenShow", SelectedMissionId, 0L);
				AskToBuySurvivalTicket(OnBuyMoreSurvivalTokensConfirmation);
			}
			else
			{
				string missionIdToStart = GetMissionId(SelectedDifficulty);
				if (string.IsNullOrEmpty(missionIdToStart))
				{
					PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_SURVIVAL_POPUP_MESSAGE_CAPTION"), Localization.LocalizedString("UI_SURVIVAL_POPUP_MESSAGE_DIFFICULTY_NOT_SELECTED"), null));
				}
				else
				{
					MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(missionIdToStart);
					// When no mission info is found, the level check is skipped and the start goes
					// ahead.
					if (missionInfo != null && PlayerInfo.ActiveHero.Level < missionInfo.MinLevel)
					{
						PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_SURVIVAL_POPUP_MESSAGE_CAPTION"), string.Format(Localization.LocalizedString("UI_START_MISSION_NOT_ENOUGH_LEVEL"), missionInfo.MinLevel), null));
					}
					else
					{
						// On a true result the mission starts by ID; on false the popup closes and
						// the tier map is told through HidePopup.
						MissionDetailsPopup.CheckStartMissionHints(delegate(bool result)
						{
							if (result)
							{
								GameLoader.StartMission(missionIdToStart);
							}
							else
							{
								HidePopup();
							}
						}, true);
					}
				}
			}
		}
	}

	public void OnShowRewardsButtonClick()
	{
		RewardsPopup.Show();
	}
	
	public void OnHackCompleteButtonClick()
	{
	}

	/// <summary>
	/// Called when a toggle changes. It takes the first toggle whose value is on, or None if none
	/// is on. The logged value is the difficulty index, which is 3 for None.
	/// </summary>
	public void OnSurvivalModeDificultySelected()
	{
		SelectedDifficulty = DifficultyLevel.None;
		for (int i = 0, cnt = SurvivalDifficultyToggles.Length; i < cnt; i++)
		{
			if (SurvivalDifficultyToggles[i].value)
			{
				SelectedDifficulty = (DifficultyLevel)i;
				break;
			}
		}
		
		UpdateRecomendedCP();
		
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoDifficulty", SelectedMissionId, (int)SelectedDifficulty);
	}
	
	private void OnInventoryIsFullConfirmation(bool result)
	{
		if (result)
		{
			Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsFree", SelectedMissionId, 0L);
			
			// Uses Hide rather than HidePopup, so the tier map is not notified before the
			// inventory opens.
			Hide();
			
			NavigationPanel.Instance.ShowInventory();
		}
		else
		{
			Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsCancel", SelectedMissionId, 0L);
		}
	}
}
