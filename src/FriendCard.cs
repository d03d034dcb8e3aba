/*
 * Fills a friend card's labels and hero icon from a FriendProfile, then attaches a behaviour
 * component chosen by the caller, so one card prefab can serve different lists. The attached
 * component reads the card's Profile in its own Start.
 */
using UnityEngine;

public class FriendCard : MonoBehaviour
{
    public FriendProfile Profile;
    public UILabel PlayerId;
    public UILabel HeroName;
    public UILabel CP;
    public UILabel ClassName;
    public UILabel LevelInfo;
    public UIButton AddButton;
    public UIButton EnergyButton;
    public HeroIconContainer HeroIcon;
    public GameObject HenchTimer;
    public UILabel HenchTimerLabel;
    public UIButton HenchButton;
    public GameObject Selected;
    public GameObject FriendNotAcceptedIcon;
    public GameObject GiftSentIcon;

    /// <summary>
    /// T is the behaviour added after the labels are filled, and Profile is assigned before that,
    /// so the component finds it set. The level label shows the stored level plus one: a stored 4
    /// shows as 5.
    /// </summary>
    public void SetFriend<T>(FriendProfile fp) where T : Component
    {
        Profile = fp;

        PlayerId.text = string.Format(CymeVik.Localization.LocalizedString("UI_PLAYER_ID"), Profile.player_id);
        HeroName.text = Profile.stats.HeroName;
        CP.text = string.Format(CymeVik.Localization.LocalizedString("UI_FRIENDS_CP_INFO"), Profile.stats.CombatPoints);
        ClassName.text = CymeVik.Localization.GetHeroClassName(Profile.stats.HeroId);
        LevelInfo.text = string.Format(CymeVik.Localization.LocalizedString("UI_FRIENDS_LVL_INFO"), Profile.stats.Level + 1);
        HeroIcon.ShowIcon(Profile.stats.HeroId, Profile.stats.IconId);

        gameObject.AddComponent<T>();
    }
}
