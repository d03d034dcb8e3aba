/*
 * Lists the survival season rewards against the hero's points and counts down to the weekly season
 * reset. Show fills one slot per reward and marks a reward claimed once its point threshold is
 * reached. Update refreshes the countdown every frame from the server clock and MissionsDB's reset
 * day and time.
 */
using System;
using System.Collections.Generic;
using CymeVik;
using MainMenu.ItemsEnumerable;
using UnityEngine;

public class SurvivalRewardsPopup : MonoBehaviour 
{
	[Serializable]
	public class SeasonReward
	{
		public UILabel PointsLabel;
		public RewardInfoSlot RewardSlot;
		public GameObject ClaimedIndicator;
	}
	
	public List<SeasonReward> AllSlots;

	public UILabel SeasonResetDays = null;
	public UILabel SeasonResetHours = null;
	public UILabel SeasonResetMinutes = null;
	public UILabel SeasonResetSeconds = null;

	public void Show()
	{
		int points = PlayerInfo.ActiveHero.SurvivalPoints;
		List<MissionsDB.SurvivalRewardInfo> survivalRewards = MissionsDB.Instance.GetSurvivalRewards();
		// A mismatch is only logged. Extra rewards are skipped, and extra slots keep whatever they
		// showed before.
		if (survivalRewards.Count != AllSlots.Count)
			Debug.LogError("Survival rewards count in csv (" + survivalRewards.Count + ") differs with slots count in SurvivalRewardsPopup (" + AllSlots.Count + ")!");
		
		for (int i = 0, cnt = survivalRewards.Count; i < cnt; i++)
		{
			if (i >= AllSlots.Count)
				break;
			
			AllSlots[i].PointsLabel.text = string.Format(Localization.LocalizedString("UI_SURVIVAL_SEASON_POPUP_POINTS_TO_REWARD"), survivalRewards[i].SurvivalPoints);
			AllSlots[i].RewardSlot.Init(new RewardInfoSlotAdapter(survivalRewards[i].Reward));
			AllSlots[i].ClaimedIndicator.SetActive(points >= survivalRewards[i].SurvivalPoints);
		}
		
		UpdateSeasonResetTime();

		gameObject.SetActive(true);
	}

	private void HidePopup()
	{
		gameObject.SetActive(false);
	}

	protected void Update()
	{
		UpdateSeasonResetTime();
	}
	
	public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
	{
		// Adding 7 before the modulo keeps the result in 0..6. Example: from Friday (5) to Monday
		// (1) is (1-5+7)%7 = 3 days. The same weekday gives 0, meaning today.
		int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
		return start.AddDays((double)daysToAdd);
	}
	
	private void UpdateSeasonResetTime()
	{
		DateTime serverTime = Connection.ConnectionManager.Instance.GetServerTime();
		
		// Date drops the time of day before the reset time is added. If that moment has already
		// passed today, a week is added. Example: with a Monday 12:00 reset, at Monday 15:00 the
		// target becomes the next Monday 12:00.
		DateTime nextSeasonEndDate = GetNextWeekday(serverTime, MissionsDB.Instance.SurvivalResetDay).Date;
		nextSeasonEndDate += MissionsDB.Instance.SurvivalResetTime;
		if (nextSeasonEndDate < serverTime)
			nextSeasonEndDate = nextSeasonEndDate.AddDays(7d);
		
		TimeSpan delta = nextSeasonEndDate - serverTime;
		// These are TimeSpan components rather than totals, so hours run 0–23 and minutes and
		// seconds 0–59.
		SeasonResetDays.text = delta.Days.ToString();
		SeasonResetHours.text = delta.Hours.ToString();
		SeasonResetMinutes.text = delta.Minutes.ToString();
		SeasonResetSeconds.text = delta.Seconds.ToString();
	}
	
	public void OnBackButtonClick()
	{
		HidePopup();
	}
}
