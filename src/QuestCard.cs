/*
 * One card in the daily-quest list, bound to a quest ID in the active hero's Quests dictionary.
 * SetQuest fills reward slots, name, description and progress from the quest and its first task,
 * then UpdateButtons picks which of the play button, claim button and completed mark to show from
 * the quest state. Play navigates to where the first unfinished task can be done; Claim sends a
 * finish-quest request whose callback refreshes the buttons.
 */
using System;
using CymeVik;
using UnityEngine;

public class QuestCard : MonoBehaviour
{
	public MainMenu.ItemsEnumerable.RewardInfoSlot[] QuestRewardsSlots;

	public GameObject PlayButton;
	public GameObject ClaimButton;

	public UILabel QuestName;
	public UILabel QuestDescription;
	public UILabel QuestProgress;

	public GameObject CompletedMark;

	/// <summary>
	/// Key into PlayerInfo.ActiveHero.Quests; set by SetQuest and read by every other method, so
	/// SetQuest must run first.
	/// </summary>
	private string QuestId;

    public GameObject Cheat_CompleteButton;

	void Start()
	{
		// The cheat button is shown only when cheats are enabled.
		Cheat_CompleteButton.SetActive(Utility.CheatsEnabled());
	}

	/// <summary>
	/// Binds the card to a quest and fills every visible field; the ID must exist in the active
	/// hero's Quests or the lookup throws.
	/// </summary>
	public void SetQuest(string questId)
	{
		QuestId = questId;
		Quest quest = PlayerInfo.ActiveHero.Quests[QuestId];

		int i = 0;
		foreach (var reward in quest.Rewards)
		{
			// Rewards beyond the number of slots are not shown.
			if (i >= QuestRewardsSlots.Length)
				break;
			QuestRewardsSlots[i++].Init(new MainMenu.ItemsEnumerable.RewardInfoSlotAdapter(reward));
		}

		// Hides each slot from the first unused one to the end; e.g. 3 slots and 1 reward leave
		// slot 0 filled and hide slots 1 and 2.
		for (int idx = QuestRewardsSlots.Length; idx > i; ++i)
			QuestRewardsSlots[i].gameObject.SetActive(false);


		// Only the first task matters: the break at the end of the loop body stops after it, so
		// text and progress come from that task alone.
		foreach (var task in quest.Tasks)
		{
			switch (task.Type)
			{
				case QuestBaseTask.TaskType.item:
				{
                    QuestDescription.text = string.Format(CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_DESCRIPTION_ITEM"), CymeVik.Localization.LocalizedItemName(task.Key));
                    QuestName.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_NAME_ITEM");

					break;
				}
				case QuestBaseTask.TaskType.mission:
				{
                    // A mission task keyed "Survival" uses its own texts instead of naming a
                    // specific mission.
                    if (task.Key == "Survival")
                    {
                        QuestDescription.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_DESCRIPTION_SURVIVAL");
                        QuestName.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_NAME_SURVIVAL");
                    }
                    else
                    {
                        QuestDescription.text = string.Format(CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_DESCRIPTION_MISSION"), CymeVik.Localization.LocalizedMissionName(task.MissionId));
                        QuestName.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_NAME_MISSION");
                    }
					break;
				}
				case QuestBaseTask.TaskType.bs:
				{
                    QuestDescription.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_DESCRIPTION_BS");
                    QuestName.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_NAME_BS");

					break;
				}
				case QuestBaseTask.TaskType.kill:
				{
                        QuestDescription.text = string.Format(CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_DESCRIPTION_KILL"), CymeVik.Localization.LocalizedEnemyName(task.Key));
                        QuestName.text = CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_QUEST_NAME_KILL");

                    break;
				}
			}
		
			// Shows the task's current progress against its required count using the localized
			// format string.
			QuestProgress.text = string.Format(CymeVik.Localization.LocalizedString("UI_DAILY_QUESTS_POPUP_CURRENT_PROGRESS"), task.GetProgress(), task.Count);
			break;
		}

		UpdateButtons();
	}

	/// <summary>
	/// Active and not completed shows Play, active and completed shows Claim, finished shows only
	/// the completed mark; the progress label is visible only while active. Any other state hides
	/// all of them.
	/// </summary>
	private void UpdateButtons()
	{
		Quest quest = PlayerInfo.ActiveHero.Quests[QuestId];

		QuestProgress.gameObject.SetActive(quest.State == Quest.QuestState.active);
		PlayButton.SetActive(quest.State == Quest.QuestState.active && !quest.IsCompleted());
		ClaimButton.SetActive(quest.State == Quest.QuestState.active && quest.IsCompleted());
		CompletedMark.SetActive(quest.State == Quest.QuestState.finished);
	}

	/// <summary>
	/// Refreshes buttons whether or not the request succeeded, since the outcome is read back from
	/// the quest state.
	/// </summary>
	private void ClaimQuestDone(Connection.ConnectionHandlerContext ctx)
    {
		UpdateButtons();
    }

    public void Cheat_OnCompleteButtonClick()
    {
    }

    /// <summary>
    /// Navigates for the first incomplete task only, and hides the quests panel before navigating.
    /// Item and kill tasks go to the task's mission; a "Survival" mission task goes to the
    /// campaign's last survival mission.
    /// </summary>
    public void OnPlayButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "QuestTapPlay", QuestId);
      	Quest quest = PlayerInfo.ActiveHero.Quests[QuestId];
		if (quest.State == Quest.QuestState.active && !quest.IsCompleted())
		{
				foreach (var task in quest.Tasks)
				{
						if (!task.IsCompleted())
						{
								NavigationPanel.Instance.HideQuests();
								switch (task.Type)
								{
										case QuestBaseTask.TaskType.item:
												NavigationPanel.Instance.GoToMission(task.MissionId);
												break;
										case QuestBaseTask.TaskType.mission:
                                            if (task.Key == "Survival")
                                            {
                                                NavigationPanel.Instance.GoToMission(PlayerInfo.ActiveHero.CampaignInfo.GetLastSurvivalMission());
                                            }
                                            else
                                            {
                                                NavigationPanel.Instance.GoToMission(task.MissionId);
                                            }
												break;
										case QuestBaseTask.TaskType.bs:
												NavigationPanel.Instance.ShowBlacksmithOnUpgrade();
												break;
										case QuestBaseTask.TaskType.kill:
												NavigationPanel.Instance.GoToMission(task.MissionId);
												break;
								}
								break;
						}
				}
		}
    }
	
	public void OnClaimButtonClick()
	{
        Connection.ConnectionManager.Instance.LogEvent("Menu", "QuestTapClaim", QuestId);
		Quest quest = PlayerInfo.ActiveHero.Quests[QuestId];
	    // The request is sent only when the quest is active and completed, matching when
	    // UpdateButtons shows the Claim button.
	    if (quest.State == Quest.QuestState.active && quest.IsCompleted())
	    {
		  Connection.ConnectionManager.Instance.FinishQuest(
				  new Connection.FinishQuestContext(quest.QuestId, ClaimQuestDone));
	    }
	}
}
