/*
 * Draws one character slot in one of three states. An existing hero shows its icon, name and
 * level. An empty unlocked slot shows the create-new icon. A locked slot shows the buy icon with
 * the slot price.
 */
using UnityEngine;
using Localization = CymeVik.Localization;

public class MainMenuCharacterSelectHeroContainer : MonoBehaviour
{
    public UI2DSprite IconContainer;
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel BuySlotPriceLabel;
    public GameObject CreateNewIcon;
    public GameObject BuySlotIcon;
    public GameObject SelectionIndicator;

    public void Setup(HeroStats heroStats, bool isSelected, bool isLocked)
    {
        CreateNewIcon.SetActive(heroStats == null && !isLocked);
        IconContainer.gameObject.SetActive(heroStats != null);
        LevelLabel.gameObject.SetActive(heroStats != null);
        NameLabel.gameObject.SetActive(heroStats != null);
        SelectionIndicator.SetActive(isSelected);
        BuySlotIcon.SetActive(isLocked);
        if ( isLocked )
        {
            BuySlotPriceLabel.text = StatsDB.HeroSlotCost.ToString();
        }
        if (heroStats != null)
        {
            loadHeroIcon(heroStats.HeroId, heroStats.IconId);
            // The stored level is zero-based, so level 0 displays as 1.
            LevelLabel.text = string.Format(Localization.LocalizedString("UI_CHAR_SELECT_SLOT_HERO_LEVEL"), heroStats.Level + 1);
            NameLabel.text = heroStats.HeroName;
        }
    }

    private void loadHeroIcon(PlayerInfo.HeroId heroId, string iconId)
    {
        HeroStats.LoadIcon(heroId, iconId, this.IconContainer);
    }
}
