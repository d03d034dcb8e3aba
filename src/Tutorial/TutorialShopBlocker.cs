/*
 * Unblocks once ItemsDB returns at least one shop item; IsBlocked is static and works without an
 * instance.
 */
namespace Tutorial
{
public class TutorialShopBlocker : MainMenuButtonBlocker
{
    #region Overrides

    protected override bool CheckRemoveBlockStatus()
    {
        return !IsBlocked();
    }

    #endregion

    public static bool IsBlocked()
    {
        var shopItems = ItemsDB.GetAllShopItems();

        return shopItems.Count == 0;
    }
}
}
