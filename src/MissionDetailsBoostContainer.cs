/*
 * Sets up one mission boost row. Setup shows whether the boost is bought, which resource its
 * upgrade costs and its description. The upgrade button reports BoostType through OnUpgradeAction.
 */
using UnityEngine;
using Connection;
using LitJson;
using System;

public class MissionDetailsBoostContainer : MonoBehaviour
{
    public enum UpgradeResource
    {
        Scroll,
        Gold,
        Cristalls,
        Free

    }

    public UISprite BoostIcon;
    public UIButton UpgradeButton;
    public UISprite UpgradeScrollIcon;
    public UISprite UpgradeGoldIcon;
    public UISprite UpgradeCristallsIcon;
    public UILabel UpgradeLabel;
    public UILabel DescriptionLabel;
    public UISprite BuyedIcon;

    public HeroStats.ScrollType BoostType;

    public System.Action<HeroStats.ScrollType> OnUpgradeAction;

    public void SetSelected(bool selected)
    {
    }

    public void Setup(bool buyed, UpgradeResource res, int count, float boostValue)
    {
        BuyedIcon.gameObject.SetActive(buyed);

        // The hero's free boost hides every cost icon and shows Free! whatever res is. Otherwise
        // one icon matches res (none for Free), and scroll costs show as x3 while other costs show
        // a plain 3.
        if (PlayerInfo.ActiveHero.FreeBoost == BoostType)
        {
            UpgradeScrollIcon.gameObject.SetActive(false);
            UpgradeGoldIcon.gameObject.SetActive(false);
            UpgradeCristallsIcon.gameObject.SetActive(false);

            UpgradeLabel.text = "Free!";
        }
        else
        {
            UpgradeScrollIcon.gameObject.SetActive(res == UpgradeResource.Scroll);
            UpgradeGoldIcon.gameObject.SetActive(res == UpgradeResource.Gold);
            UpgradeCristallsIcon.gameObject.SetActive(res == UpgradeResource.Cristalls);

            UpgradeLabel.text = res == UpgradeResource.Scroll ? "x" + count : count.ToString();
        }
        

        // The description gets the boost's percentage distance from 1: both 1.25 and 0.75 give 25.
        DescriptionLabel.text = string.Format(MissionDetailsBoosts.LOCALIZED_STRINGS_BOOST_DESCRIPTIONS[BoostType],
            Mathf.Abs((1f - boostValue) * 100f));
    }

    public void OnUpgradeClick()
    {
        OnUpgradeAction(BoostType);
    }
}
