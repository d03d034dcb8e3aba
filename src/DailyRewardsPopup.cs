/*
 * Daily rewards popup: Show logs a menu event, shows the panel and then either asks the server to
 * claim a reward or fills the table directly. The claim is sent only when at least one hero has
 * accomplished StatsDB.DailyRewardsMission. In that case the table is filled only from the
 * QueryDone callback, and only when the reply reports success.
 */
using UnityEngine;
using MainMenu.ItemsEnumerable;

public class DailyRewardsPopup : MainMenuPanelBase, MainMenu.ItemsEnumerable.IDataProvider
{
    public ItemSlot Template;
    public DailyRewards Table;
    public GameObject CheatResetDailyRewardsBtn;
    public int ItemsCount
    {
        get
        {
            return 28;
        }
    }
    public object GetItem(int index)
    {
        return null;
    }

    public override void Show()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DailyRewardsPopupShow", string.Empty, 0);
        base.Show();
        Initialize();
    }

    void Initialize()
    {
        // The cheat reset button is visible only when cheats are enabled. Table.Prepare runs
        // before either path, so it always comes before Table.Init.
        CheatResetDailyRewardsBtn.SetActive(Utility.CheatsEnabled());
        Table.Prepare();
        bool reward = false;
        foreach (HeroStats hero in PlayerInfo.Instance.Heroes)
        {
            if (hero.CampaignInfo.IsMissionAccomplished(StatsDB.DailyRewardsMission))
            {
                reward = true;
                break;
            }
        }
        if (reward)
            Connection.ConnectionManager.Instance.ClaimDailyReward(new Connection.ClaimDailyRewardContext(QueryDone));
        else
            Table.Init(this, Template);
    }

    void QueryDone(Connection.ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
            Table.Init(this, Template);
    }

    public GameObject MailButton;

    public void MailButtonPressed()
    {
        Hide();
        NavigationPanel.Instance.ShowMail();
    }

    public void CheatResetDailyRewardsTimer()
    {
    }
}
