/*
 * Opens a panel with a friend's full hero stats, name, class, avatar and equipment. Each equipment
 * slot is given the friend's stats before Refresh, so it draws that hero's gear.
 */
using UnityEngine;
using MainMenu.Inventory;

public class FriendDetailsPopup : MonoBehaviour
{
    public FullHeroStatsSimple FullStats;
    public InventoryHeroSkeletonAnimation HeroAvatar;

    public EquipmentSlotSimple[] slots;

    public UILabel HeroName;
    public UILabel HeroNameShadow;
    public UILabel ClassName;

    public void Show(FriendProfile profile)
    {
        gameObject.SetActive(true);

        HeroName.text = profile.stats.HeroName;
        HeroNameShadow.text = profile.stats.HeroName;
        ClassName.text = CymeVik.Localization.GetHeroClassName(profile.stats.HeroId);

        // The avatar gets a non-updating stats provider built from the profile's stats.
        HeroAvatar.SetHeroModel(new NotUpdatableHerosStatsProvider(profile.stats));

        FullStats.UpdateInfo(profile.stats);

        foreach (EquipmentSlotSimple equip in slots)
        {
            equip.Stats = profile.stats;
            equip.Refresh();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
