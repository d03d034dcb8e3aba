/*
 * Profile popup that, each time it is shown, fills its labels from the active hero and the
 * connection manager's player ID using localized format strings, and draws the hero's avatar icon.
 * The avatar button opens a separate avatar-choice popup; UpdateHeroIcon is public so the icon can
 * be redrawn afterwards.
 */
using UnityEngine;

public class ProfilePopup : MainMenuPanelBase
{
    public ChooseAvatarPopup AvatarEdit;
    public HeroIconContainer HeroIcon;

    public UILabel PlayerId;

    public UILabel HeroName;
    public UILabel HeroNameShadow;

    public UILabel InfoClass;
    public UILabel InfoLevel;
    public UILabel InfoCP;

    public override void Show()
    {
        // Activated first, then the labels are filled, so they reflect the data at show time, not
        // at scene load.
        base.Show();
        
        HeroName.text = PlayerInfo.ActiveHero.HeroName;
        HeroNameShadow.text = PlayerInfo.ActiveHero.HeroName;
        PlayerId.text = string.Format(CymeVik.Localization.LocalizedString("UI_PLAYER_ID"), Connection.ConnectionManager.Instance.GetPlayerId());

        InfoClass.text = CymeVik.Localization.GetHeroClassName(PlayerInfo.ActiveHero.HeroId);
        // Shows the stored level plus one, so a stored level of 0 displays as 1.
        InfoLevel.text = string.Format(CymeVik.Localization.LocalizedString("UI_CHAR_SELECT_HERO_LEVEL"), PlayerInfo.ActiveHero.Level + 1);
        InfoCP.text = string.Format(CymeVik.Localization.LocalizedString("UI_FRIENDS_CP_INFO"), PlayerInfo.ActiveHero.CombatPoints);

        UpdateHeroIcon();
    }

    public void UpdateHeroIcon()
    {
        HeroIcon.ShowIcon(PlayerInfo.ActiveHero.HeroId, PlayerInfo.ActiveHero.IconId);
    }

    public void OnChangeAvatarBtn()
    {
        AvatarEdit.Show();
    }
}
