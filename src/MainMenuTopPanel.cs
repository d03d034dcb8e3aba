/*
 * Top bar of the main menu that mirrors the player's crystals, gold and survival tokens in labels
 * and opens the shop or settings. It subscribes to the static PlayerInfo.ResourcesChanged event in
 * Start and unsubscribes in OnDestroy, so every resource change rewrites all labels. Shop buttons
 * log an analytics event before navigating.
 */
using UnityEngine;

public class MainMenuTopPanel : MainMenuPanelBase
{
    public UILabel CristallsAmount;
    public UILabel GoldAmount;

    public GameObject TokensPanel;
    public UILabel SurvivalTokensLabel;

    protected void OnDestroy()
    {
        // The event is static, so without this removal a destroyed panel would still receive calls
        // and touch destroyed labels.
        PlayerInfo.ResourcesChanged -= OnResourcesChanged;
    }

    protected void Start()
    {
        PlayerInfo.ResourcesChanged += OnResourcesChanged;
        // If player data is not loaded yet, the labels stay as they are until the first
        // ResourcesChanged event.
        if (PlayerInfo.Instance != null)
        {
	  updateAmounts(); 
	}
    }

    private void OnResourcesChanged()
    {
	updateAmounts();
    }

    private void updateAmounts()
    {
	CristallsAmount.text = PlayerInfo.Instance.Crystals.ToString();
	GoldAmount.text = PlayerInfo.Instance.Gold.ToString();
	int tokens = PlayerInfo.ActiveHero.SurvivalTokens;
	int max = PlayerInfo.ActiveHero.MaxSurvivalTokens;
	// NGUI color markup tints the token count red once it reaches the cap, e.g. 3 of 3 shows a red
	// 3 followed by /3, while 2 of 3 shows plain 2/3.
	SurvivalTokensLabel.text = System.String.Format(tokens >= max ? "[c][FF0000]{0}[-]/{1}" : "{0}/{1}",tokens,max);
    }

    public void ShowTokensPanel(bool show)
    {
        TokensPanel.SetActive(show);
    }

    public void OnShopButtonClick()
    {
      	Connection.ConnectionManager.Instance.LogEvent("MainMenu", "BuyCurrencyPressed", "common");
	// The generic shop button opens the crystals category, the same as the crystals button, but
	// logs "common" instead of "crystals".
	NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals);
    }
    public void OnShopGoldButtonClick()
    {
	Connection.ConnectionManager.Instance.LogEvent("MainMenu", "BuyCurrencyPressed", "gold");
	NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Gold);
    }
   public void OnShopCrystalsButtonClick()
    {
	Connection.ConnectionManager.Instance.LogEvent("MainMenu", "BuyCurrencyPressed", "crystals");
	NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals);
    }
    public void OnSettingsButtonClick()
    {
	NavigationPanel.Instance.ShowSettings();
    }
}
