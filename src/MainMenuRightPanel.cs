/*
 * Drives a slide-out menu panel whose visibility follows a four-value state. Playing an Animator
 * clip sets a transitional value, and OnAnimationDone settles it when the clip ends.
 * UpdateNewIndicators reads quest, mail and friend-invite status plus mission progress to toggle
 * badge objects and lock icons. It also caches whether quests exist, so the quests button can
 * ignore clicks. Most button handlers log a menu event carrying whether their badge was showing,
 * hide the panel and open the matching screen through NavigationPanel. The achievements button
 * goes through Google Play Games instead.
 */
using UnityEngine;
using GooglePlayGames;

public class MainMenuRightPanel : MonoBehaviour
{
	public GameObject RightPanelNewIndicator;
	public GameObject AchievementsNewIndicator;
	public GameObject MailsNewIndicator;
	public GameObject DailyRewardsNewIndicator;
	public MenuButtonLocker DailyRewardsLockIcon;
	public GameObject QuestsNewIndicator;
	public MenuButtonLocker QuestsLockIcon;
	public GameObject FriendsNewIndicator;
	public MenuButtonLocker FriendsLockIcon;

	public GameObject AchievementsButton;

	private Animator MyAnimator;

	/// <summary>
	/// Show and Shown both count as visible. Starting at Hidden means the first toggle plays
	/// "Show".
	/// </summary>
	private State CurrentState = State.Hidden;
	/// <summary>
	/// Written by UpdateNewIndicators. Until that first runs it stays true, so the quests button
	/// responds before any refresh.
	/// </summary>
	private bool QuestsButtonEnabled = true;

	private void Start()
	{
	}

	public bool IsShown()
	{
		// Transitional states count too, so a toggle during the "Show" clip plays "Hide" instead
		// of restarting "Show".
		return CurrentState == State.Shown || CurrentState == State.Show;
	}

	public void Show()
	{
		if (!IsShown())
		{
			MyAnimator.Play("Show");
			CurrentState = State.Show;
		}
	}

	public void Hide()
	{
		if (IsShown())
		{
			MyAnimator.Play("Hide");
			CurrentState = State.Hide;
		}
	}

	public void UpdateNewIndicators()
	{
		bool hasFreeQuest;
		// HasQuests's return value (any quests at all) drives the lock icon. The hasFreeQuest out
		// value drives only the badge.
		QuestsButtonEnabled = NavigationPanel.Instance.DailyQuests.HasQuests(out hasFreeQuest);
		
		bool hasNewMail = NavigationPanel.Instance.Mail.HasNewMail();
		bool hasBtnDailyRewardsNotify = false;
		bool hasBtnFriendsNotify = PlayerInfo.ActiveHero.HasFriendInvitions();

		bool hasBtnAchievementsNotify = false;
		AchievementsNewIndicator.SetActive(hasBtnAchievementsNotify);

		MailsNewIndicator.SetActive(hasNewMail);
		DailyRewardsNewIndicator.SetActive(hasBtnDailyRewardsNotify);
		QuestsNewIndicator.SetActive(hasFreeQuest);
		FriendsNewIndicator.SetActive(hasBtnFriendsNotify);
		// The panel-level badge lights when any single badge is lit.
		RightPanelNewIndicator.SetActive(hasFreeQuest || hasNewMail || hasBtnDailyRewardsNotify || hasBtnFriendsNotify || hasBtnAchievementsNotify);

		// update banner lock icons
		DailyRewardsLockIcon.SetLocked(!PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(StatsDB.DailyRewardsMission));
		QuestsLockIcon.SetLocked(!QuestsButtonEnabled);
		FriendsLockIcon.SetLocked(!PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(StatsDB.UnlockFriendsMissionId));
	}

	protected void Awake()
	{
		// Show and Hide use MyAnimator, so they need Awake to have run first.
		MyAnimator = GetComponent<Animator>();
	}

	public void OnToggleButtonClick()
	{
		if (IsShown())
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	public void OnQuestsButtonClick()
	{
		if (QuestsButtonEnabled)
		{
			// The last argument is 1 if the quest badge was visible at the moment of the click,
			// otherwise 0.
			Connection.ConnectionManager.Instance.LogEvent("Menu", "MMQuestButtonPressed", string.Empty, QuestsNewIndicator.activeSelf ? 1 : 0);
			
			Hide();
			
			NavigationPanel.Instance.ShowQuests();
		}
	}

	public void OnMailsButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MMMailButtonPressed", string.Empty, MailsNewIndicator.activeSelf ? 1 : 0);
		
		Hide();
		
		NavigationPanel.Instance.ShowMail();
	}

	public void OnDailyRewardsButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MMDailyRewardsButtonPressed", string.Empty, DailyRewardsNewIndicator.activeSelf ? 1 : 0);
		
		Hide();
		
		NavigationPanel.Instance.ShowDailyRewards();
	}

	public void OnAchievementsButtonClick()
	{
		// When not signed in, authentication runs first. On success, achievements are refreshed
		// before the UI opens. On failure nothing is shown.
		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		else
		{
			PlayGamesPlatform.Instance.Authenticate(delegate(bool success)
			{
				if (success)
				{
					PlayerInfo.Instance.UpdateAchievements();
					PlayGamesPlatform.Instance.ShowAchievementsUI();
				}
			});
		}
		// Runs straight after the calls above, without waiting for authentication to finish.
		Hide();
	}

	public void OnFriendsButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Menu", "MMFriendsButtonPressed", string.Empty, FriendsNewIndicator.activeSelf ? 1 : 0);
		
		Hide();
		
		NavigationPanel.Instance.ShowFriends();
	}

	/// <summary>
	/// Expected at the end of each clip. Show becomes Shown and Hide becomes Hidden; any other
	/// state is left as it is.
	/// </summary>
	private void OnAnimationDone()
	{
		if (CurrentState == State.Show)
		{
			CurrentState = State.Shown;
		}
		else if (CurrentState == State.Hide)
		{
			CurrentState = State.Hidden;
		}
	}

	private enum State
	{
		Hidden,
		Show,
		Shown,
		Hide
	}
}
