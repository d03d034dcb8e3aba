/*
 * Shows the avatar icons available to the active hero, marks the one in use, and sends a changed
 * choice to the server. Show turns the popup on and fills the toggles from AllIcons.
 * OnChangeAvatar finds the first toggle that is on and maps its index back to the same AllIcons
 * array. It then either requests the change or simply closes. OnSetResult closes the popup when
 * the server accepts the change, or keeps it open and shows a failure message.
 */
using MainMenu.Inventory;
using UnityEngine;
using System.Collections.Generic;
using CymeVik;
using Connection;

public class ChooseAvatarPopup: MonoBehaviour
{
    public HeroIconContainer[] Icons;    

    //Dictionary for keep avaliable heros Icons
    public static Dictionary<PlayerInfo.HeroId, string[]> AllIcons = new Dictionary<PlayerInfo.HeroId, string[]>
    {
            {PlayerInfo.HeroId.Viking, new string[]{"0","1","2","3","4"}},
            {PlayerInfo.HeroId.Archer, new string[]{"0","1","2","3","4"}},
    };

    public void Show()
    {
        gameObject.SetActive(true);
        Init();
    }

    //Init icons for choose
    private void Init()
    {
        HeroStats activeHero = PlayerInfo.ActiveHero;
        // Throws KeyNotFoundException if AllIcons has no entry for the active hero's id.
        string[] arrayIcons = AllIcons[activeHero.HeroId];

        for (int i = 0, count = this.Icons.Length; i < count; i++)
        {
            if (i >= arrayIcons.Length)
            {
                this.Icons[i].gameObject.SetActive(false);
                break;
            }

            this.Icons[i].gameObject.SetActive(true);
            HeroStats.LoadIcon(activeHero.HeroId, arrayIcons[i], this.Icons[i].IconRoot);
            UIToggle toggle = this.Icons[i].GetComponent<UIToggle>();
            // Only the icon whose id equals the hero's current IconId starts switched on.
            toggle.value = arrayIcons[i] == activeHero.IconId;
        }

    }

    public void Hide()
    {
        ProfilePopup profile = NavigationPanel.Instance.Profile;
        // Refreshing the profile's hero icon here means an accepted change appears there once the
        // popup closes.
        profile.UpdateHeroIcon();
        gameObject.SetActive(false);
    }

    public void OnChangeAvatar()
    {
       
        string iconId = null;
        for (int i = 0, count = this.Icons.Length; i < count; i++)
        {
            UIToggle toggle = this.Icons[i].GetComponent<UIToggle>();
            if (toggle.value)
            {
                // Toggle index i maps to the icon id at the same index, which is the layout Init
                // used.
                iconId = AllIcons[PlayerInfo.ActiveHero.HeroId][i];
                break;
            }
        }

        // If no toggle is on, or the choice equals the current icon, nothing is sent and the popup
        // just closes.
        if (!string.IsNullOrEmpty(iconId) && iconId != PlayerInfo.ActiveHero.IconId)
        {
            ConnectionManager.Instance.SetHeroIcon(new SetHeroIconContext(iconId, OnSetResult));
        }
        else
        {
            this.Hide();
        }
    }

    public void OnSetResult(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {            
            this.Hide();
        }
        else
        {
            // On failure the popup stays open, so the user can retry or close it.
            PopupWindowManager.Instance.InfoPopup.Show(
                new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_HEADER"), Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"), null)
            );
        }
    }
}
