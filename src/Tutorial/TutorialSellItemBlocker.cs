/*
 * Unblocks once the active hero has accomplished MissionForUnlockSellItem, replacing the shop-item
 * check.
 */
namespace Tutorial
{
public class TutorialSellItemBlocker : TutorialShopBlocker
{
    #region Overrides

    protected override bool CheckRemoveBlockStatus()
    {
        return PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(TutorialManager.MissionForUnlockSellItem);
    }

    #endregion
}
}
