/*
 * Panel with buttons that ask the connection manager to credit fixed cheat amounts of crystals or
 * gold, plus a back button. Both requests share one callback, which logs the server error code on
 * failure and does nothing on success.
 */
using UnityEngine;

public class MainMenuPremiumPanel : MainMenuPanelBase
{
    /// <summary>
    /// Amount sent with the add-crystals request; editable in the inspector.
    /// </summary>
    public int AddCristallAmount = 5000;
    public int AddGoldAmount = 100000;

    public void OnAddEnergyButtonClick()
    {
    }

    /// <summary>
    /// Shared completion callback for both cheat requests; a successful result needs no UI work
    /// here.
    /// </summary>
    public void onTransactionDone(Connection.ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            Debug.LogError("Transaction failed, server returned error: '" + context.ErrorCode + "'");
            return;
        }
    }

    public void OnAddCristallButtonClick()
    {
        Connection.ConnectionManager.Instance.CheatAddCristalls(new Connection.CheatAddCrystalsContext(AddCristallAmount, onTransactionDone));
    }

    public void OnAddGoldButtonClick()
    {
        Connection.ConnectionManager.Instance.CheatAddGold(new Connection.CheatAddGoldContext(AddGoldAmount, onTransactionDone));
    }

    public void onBackButtonClick()
    {
	// Returns to whichever panel the navigation panel recorded before this one.
	NavigationPanel.Instance.ShowPrevPanel();
    }
}
