/*
 * Daily-quest popup. The first quest in the active hero's Quests with the daily policy flag is the
 * root; its first child is the main quest, whose children are shown as QuestCard instances in a
 * vertical scroll list. Each frame Update refreshes the remaining-time labels and the main quest's
 * progress or claim-all button. The GUID of the last seen main quest is stored in PlayerPrefs so
 * HasQuests can report new or claimable quests for indicators. Showing rebuilds the list and
 * records the GUID; hiding asks the navigation panel to refresh its indicators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestsPopup : MainMenuPanelBase
{
	/// <summary>
	/// PlayerPrefs key for the GUID of the last main quest shown.
	/// </summary>
	private const string PlayerPrefsLastSeenQuestGuidKey = "LastSeenQuestGuid";

	public GameObject ItemsContainer;
	public GameObject ItemPrefab;
	public float ItemMargin;
	public UIScrollBar ScrollBar;
	public UIScrollView ScrollView;

	public MainMenu.ItemsEnumerable.RewardInfoSlot CompleteAllReward;

	public UILabel Hours;
	public UILabel Minutes;
	public UILabel Seconds;

    public UILabel Progress;

    public GameObject CompletedMark;

	public GameObject Button;

	/// <summary>
	/// Card objects created by the last Initialize; destroyed and replaced on the next one.
	/// </summary>
	public List<GameObject> Cards;

	/// <summary>
	/// ID of the daily root quest, set by Initialize; the timer and progress do nothing while it is
	/// null.
	/// </summary>
	private string QuestId;

	/// <summary>
	/// Running vertical offset for the next card, reset to 0 for each rebuild.
	/// </summary>
	private float Offset;

    public GameObject CheatResetAllButton;
    public GameObject CheatCompleteAllButton;

	public override void Show()
	{
        Connection.ConnectionManager.Instance.LogEvent("Menu", "QuestPopopShow");
		base.Show();
		Initialize();
		// Recorded after building, so HasQuests no longer reports this main quest as new by GUID,
		// only by claimable state.
		SaveShownQuests();
	}

	public override void Hide()
	{
		base.Hide();
		// Refreshes the menu's new-quest indicators, which depend on what this popup recorded as
		// seen.
		NavigationPanel.Instance.UpdateNewIndicators();
	}

	/// <summary>
	/// Returns whether a daily root quest exists. hasNew is true if its main quest's GUID exceeds
	/// the stored one (default -1, so any non-negative GUID counts as new the first time), or the
	/// main quest is active and completed, or any child is active and completed. Only the first
	/// daily root is examined.
	/// </summary>
	public bool HasQuests(out bool hasNew)
	{
		hasNew = false;
		bool hasQuests = false;
		foreach (var quest in PlayerInfo.ActiveHero.Quests.Values)
		{
			if ((quest.Policy & Quest.QuestPolicyFlags.daily) != 0)
			{
				hasQuests = true;
				Quest mainQuest = PlayerInfo.ActiveHero.Quests[quest.Quests[0]];
				int lastShown = PlayerPrefs.GetInt(PlayerPrefsLastSeenQuestGuidKey, -1);
				if (mainQuest.Guid > lastShown)
				{
					hasNew = true;
				}
				else if (mainQuest.State == Quest.QuestState.active)
				{
					if (mainQuest.IsCompleted())
					{
						hasNew = true;
					}
					else
					{
						foreach (string key in mainQuest.Quests)
						{
							if (PlayerInfo.ActiveHero.Quests[key].State == Quest.QuestState.active && PlayerInfo.ActiveHero.Quests[key].IsCompleted())
							{
								hasNew = true;
								break;
							}
						}
					}
				}
				break;
			}
		}
		return hasQuests;
	}

	/// <summary>
	/// Stores the main quest GUID of the first daily root, matching what HasQuests compares
	/// against.
	/// </summary>
	private void SaveShownQuests()
	{
		foreach (var quest in PlayerInfo.ActiveHero.Quests.Values)
		{
			if ((quest.Policy & Quest.QuestPolicyFlags.daily) != 0)
			{
				Quest mainQuest = PlayerInfo.ActiveHero.Quests[quest.Quests[0]];
				PlayerPrefs.SetInt(PlayerPrefsLastSeenQuestGuidKey, mainQuest.Guid);
				PlayerPrefs.Save();
				break;
			}
		}
	}

	private void CreateQuestCard(string child)
	{
		// Creates a card below the previous one and binds it to the child quest ID; cards are
		// stacked in call order.
		GameObject card = (GameObject)Instantiate(ItemPrefab);
		Vector3 localScale = card.transform.localScale;

		//assign parent
		card.transform.parent = ItemsContainer.transform;
		card.transform.localScale = localScale;
		card.transform.localPosition = new Vector3(0, -Offset, 0);
		
		

		card.transform.localRotation = Quaternion.identity;
		//Offset is widget height + item margin
		Offset += card.GetComponent<UIWidget>().height + ItemMargin;

		

		// Includes inactive children so every drag area on the card scrolls this popup's scroll
		// view.
		UIDragScrollView[] dsvList = card.GetComponentsInChildren<UIDragScrollView>(true);
		foreach (var dsv in dsvList)
		{
			dsv.scrollView = ScrollView;
		}
					
		QuestCard container = card.GetComponent<QuestCard>();
		container.SetQuest(child);
        Cards.Add(card);
	}

	/// <summary>
	/// Rebuilds the list: destroys old cards, then for the first daily root lists the main quest's
	/// children as claimable, then in progress, then finished. Children in any other state get no
	/// card.
	/// </summary>
	private void Initialize()
	{


        if (Cards != null)
        {
            foreach (GameObject go in Cards)
            {
                Destroy(go);
            }
        }

	    Cards = new List<GameObject>();
		foreach (var quest in PlayerInfo.ActiveHero.Quests.Values)
		{
			if ((quest.Policy & Quest.QuestPolicyFlags.daily) != 0)
			{
				QuestId = quest.QuestId;
                Quest mainquest = PlayerInfo.ActiveHero.Quests[quest.Quests[0]];
			   
			    Offset = 0;
                //handle active quests
                foreach (var ch in mainquest.Quests)
                {
					if (PlayerInfo.ActiveHero.Quests[ch].State == Quest.QuestState.active && PlayerInfo.ActiveHero.Quests[ch].IsCompleted())
					{
						CreateQuestCard(ch);
					}
				}

                foreach (var ch in mainquest.Quests)
                {
					if (PlayerInfo.ActiveHero.Quests[ch].State == Quest.QuestState.active && !PlayerInfo.ActiveHero.Quests[ch].IsCompleted())
					{
						CreateQuestCard(ch);
					}
				}
				
				//handle finished quests
                foreach (var ch in mainquest.Quests)
				{
					if (PlayerInfo.ActiveHero.Quests[ch].State == Quest.QuestState.finished)
					{
						CreateQuestCard(ch);
					}
				}

                // Only the first reward of the main quest is shown in the complete-all slot.
                if (mainquest.Rewards.Count > 0)
				{
					CompleteAllReward.gameObject.SetActive(true);
					CompleteAllReward.Init(new MainMenu.ItemsEnumerable.RewardInfoSlotAdapter(mainquest.Rewards[0]));
				}
				else 
				{
					CompleteAllReward.gameObject.SetActive(false);
				}

				// Called directly so timer and progress are correct in this frame instead of
				// waiting for Unity's next Update.
				Update();

				break;
			}
		}

        // Scrolls back to the top after the content changed.
        ScrollView.ResetPosition();
	}

    void Start()
    {
        CheatResetAllButton.SetActive(Utility.CheatsEnabled());
        CheatCompleteAllButton.SetActive(Utility.CheatsEnabled());
    }

	/// <summary>
	/// Writes remaining time until the root quest expires, using server time and truncating to
	/// whole seconds. Hours come from TotalHours, so they can exceed 23: 90061 seconds shows 25, 1,
	/// 1.
	/// </summary>
	public void UpdateTimer()
	{
		if (QuestId != null && PlayerInfo.Instance != null && PlayerInfo.ActiveHero != null)
		{
			Quest quest = PlayerInfo.ActiveHero.Quests[QuestId];
			var endTime = quest.Expire;
			var diff = endTime-Connection.ConnectionManager.Instance.GetServerTime();
			int diffInt = (int) diff.TotalSeconds;
			TimeSpan time = TimeSpan.FromSeconds(diffInt);

			Hours.text = ((int) time.TotalHours).ToString();
			Minutes.text = time.Minutes.ToString();
			Seconds.text = time.Seconds.ToString();
		}
	}

    /// <summary>
    /// Shows the claim-all button when the main quest is active and completed, otherwise a
    /// finished-children count such as 2 of 5; a finished main quest shows only the completed mark.
    /// </summary>
    public void UpdateProgress()
    {
        if (QuestId != null && PlayerInfo.Instance != null && PlayerInfo.ActiveHero != null)
        {
            Quest rootQuest = PlayerInfo.ActiveHero.Quests[QuestId];

            Quest mainQuest = PlayerInfo.ActiveHero.Quests[rootQuest.Quests[0]];
            if (mainQuest.State == Quest.QuestState.active)
            {
                CompletedMark.SetActive(false);
                if (mainQuest.IsCompleted())
                {
                    Progress.gameObject.SetActive(false);
                    Button.SetActive(true);
                }
                else
                {
                    Button.SetActive(false);
                    Progress.gameObject.SetActive(true);
				
                    int k = 0;
                    foreach (var ch in mainQuest.Quests)
                    {
                        if (PlayerInfo.ActiveHero.Quests[ch].State == Quest.QuestState.finished)
                        {
                            k++;
                        }
                    }
                    Progress.text = string.Format(CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_CURRENT_PROGRESS"), k, mainQuest.Quests.Count);
                }
            }
            else if (mainQuest.State == Quest.QuestState.finished)
            {
                Progress.gameObject.SetActive(false);
                Button.SetActive(false);
                CompletedMark.SetActive(true);
            }
        }
    }

    public void CloseButtonClick()
    {
        Hide();
    }

	void Update()
	{
		UpdateTimer();
        UpdateProgress();
	}

	/// <summary>
	/// On success the claim button is swapped for the completed mark at once.
	/// </summary>
	private void ClaimQuestDone(Connection.ConnectionHandlerContext ctx)
	{
	  if (ctx.Success)
	  {
		Button.SetActive(false);
		CompletedMark.SetActive(true);
	  }
	}

    /// <summary>
    /// Claims the main quest only when it is active and completed, the same condition that shows
    /// the button.
    /// </summary>
    public void ButtonPressed()
    {
		Quest rootQuest = PlayerInfo.ActiveHero.Quests[QuestId];
		
		Quest mainQuest = PlayerInfo.ActiveHero.Quests[rootQuest.Quests[0]];
		if (mainQuest.State == Quest.QuestState.active && mainQuest.IsCompleted())
		{
            Connection.ConnectionManager.Instance.LogEvent("Menu", "QuestClaimAll");
			Connection.ConnectionManager.Instance.FinishQuest(
					new Connection.FinishQuestContext(mainQuest.QuestId, ClaimQuestDone));
		}
		
    }

    public void Cheat_OnCompleteAllButtonClick()
    {
    }

    public void Cheat_OnResetAllButtonClick()
    {
    }

    /// <summary>
    /// Rebuilds the list after a reset request completes.
    /// </summary>
    private void ResetQuestDone(Connection.ConnectionHandlerContext ctx)
    {
        Initialize();
    }

}
