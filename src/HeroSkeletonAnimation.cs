/*
 * Extends the shared character skeleton animation with hero-only states (second and third attacks,
 * combo finisher, Ex special, victory), turns named Spine animation events into C# events, and
 * dresses the skeleton from the hero's equipment. RefreshHeroModel applies the armor skin, then
 * the weapon phase and attachment, then applies the current state again. Weapon settings come from
 * a prefab per item id loaded from Resources, with the hero's default weapon as the fallback.
 */
using System;
using UnityEngine;
using Spine;
using Event = Spine.Event;

public abstract class HeroSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    /// <summary>
    /// Raised when DoAnimationEvent matches the Spine event names; BaseHeroController subscribes to
    /// the Ex and transition events.
    /// </summary>
    public event Action AnimEventOnFinishCombo;
    public event Action AnimEventOnSpecialEx;
	public event Action AnimEventDoAttackTransition;

    public void Attack2()
    {
        ChangeToOneShootState(CharacterAnimationState.Attack2);
    }

    public void Attack3()
    {
        ChangeToOneShootState(CharacterAnimationState.Attack3);
    }

    public void FinalCombo()
    {
        ChangeToOneShootState(CharacterAnimationState.ComboFinal);
    }

    /// <summary>
    /// The Ex special plays the Special4 state; virtual so a hero can map it to another state.
    /// </summary>
    public virtual void SpecialEx()
    {
        ChangeToOneShootState(CharacterAnimationState.Special4);
    }

    public void Win()
    {
        ChangeToOneShootState(CharacterAnimationState.Win);
    }

    /// <summary>
    /// When Win ends, Skeleton is disabled and the base end handling is skipped for that state.
    /// </summary>
    protected override void AnimatedStateEnd(CharacterAnimationState finishedState, global::CharacterDirection finishedDirection)
    {
        if (finishedState == CharacterAnimationState.Win)
        {
            Skeleton.enabled = false;
        }
        else
        {
            base.AnimatedStateEnd(finishedState, finishedDirection);
        }
    }

    /// <summary>
    /// Base handling runs first, then three event names map to the hero events; any other name is
    /// ignored here.
    /// </summary>
    protected override void DoAnimationEvent(CharacterAnimationState eventState, global::CharacterDirection eventDirection, Event eventContext)
    {
        base.DoAnimationEvent(eventState, eventDirection, eventContext);
        switch (eventContext.Data.Name)
        {
            case "animEventDoFinishCombo":
                OnAnimEventOnFinishCombo();
                break;
            case "animEventDoSpecialAttack4":
                OnAnimEventOnSpecialEx();
                break;
			case "animEventDoAttackTransition":
				OnAnimEventDoAttackTransition();
				break;
        }
    }

    /// <summary>
    /// Armor comes before weapon, and the current state is applied again afterwards so it uses the
    /// new skin and attachments.
    /// </summary>
    public void RefreshHeroModel(HeroStats hero)
    {
        RefreshArmor(hero);
        RefreshWeapon(hero);
        ApplyState(CurrentState, true);
    }

    /// <summary>
    /// Settings come from the equipped Arms item's prefab, then from the hero's default weapon
    /// prefab; if neither has EquipmentItemGameplaySettings, it logs and returns without touching
    /// the phase or the attachments.
    /// </summary>
    private void RefreshWeapon(HeroStats hero)
    {
        string weaponItemId = null;
        EquipmentItemGameplaySettings weaponSettings = null;
        
        EquipmentItem weaponItem = hero.EquippedItem(EquipmentSlot.SlotType.Arms);
        if (weaponItem != null)
        {
            weaponItemId = weaponItem.Data.ItemId;
        }
        
        if (!String.IsNullOrEmpty(weaponItemId))
        {
            string itemPrefabName = string.Format("{0}{1}", "Equipment/GamePrefabs/Items/", weaponItemId);
            GameObject weaponPrefab = Resources.Load<GameObject>(itemPrefabName);
            if (weaponPrefab != null)
            {
                weaponSettings = weaponPrefab.GetComponent<EquipmentItemGameplaySettings>();
                if (weaponSettings == null)
                {
                    Debug.LogWarning("Weapon settings for item '" + weaponItemId + "' does not contain 'EquipmentItemGameplaySettings' component! (default settins will be used instead)");
                }
            }
            else
            {
                Debug.LogWarning("Weapon settings not found for item '" + weaponItemId + "'! (default settins will be used instead)");
            }
        }
        
        if (weaponSettings == null)
        {
            string defaultItemPrefabName = string.Format("{0}{1}", "Equipment/GamePrefabs/Items/", SkeletonAnimationResources.GetDefaultWeapon(hero.HeroId));
            GameObject weaponPrefab = Resources.Load<GameObject>(defaultItemPrefabName);
            weaponSettings = weaponPrefab ? weaponPrefab.GetComponent<EquipmentItemGameplaySettings>() : null;
        }

        if (weaponSettings == null)
        {
            Debug.LogError("Failed to load weapon item settings for item '" + (weaponItem == null ? "{none}" : weaponItem.Data.ItemId) + "' (default settins missed too)!");
            return;
        }

        // An empty phase name becomes null, so "no phase" compares equal to a null CurrentPhase.
        string newWeaponPhase = !string.IsNullOrEmpty(weaponSettings.WeaponPhaseName)
                                    ? weaponSettings.WeaponPhaseName
                                    : null;

        if (CurrentPhase != newWeaponPhase)
        {
            CurrentPhase = newWeaponPhase;
        }

        // Slots return to the setup pose before the new weapon is attached, so attachments set by
        // the previous weapon are reset.
        Skeleton.skeleton.SetSlotsToSetupPose();

        ChangeAttachment(weaponSettings, WeaponBone);
    }

    public abstract string WeaponBone { get; }

    /// <summary>
    /// Uses the Body item's skin, or the hero's default armor when nothing is equipped or the skin
    /// is empty.
    /// </summary>
    public static string GetSkinName(HeroStats hero)
    {
        string armorItemId = null;
        EquipmentItem armorItem = hero.EquippedItem(EquipmentSlot.SlotType.Body);
        if (armorItem != null)
        {
            armorItemId = armorItem.EquipmentData.Skin;
        }

        if (String.IsNullOrEmpty(armorItemId))
        {
            armorItemId = SkeletonAnimationResources.GetDefaultArmor(hero.HeroId);
        }

        return armorItemId;
    }

    /// <summary>
    /// The current skin stays as it is when no name resolves.
    /// </summary>
    public void RefreshArmor(HeroStats hero)
    {
        string newSkin = GetSkinName(hero);
        if (!String.IsNullOrEmpty(newSkin))
        {
            SetSkin(newSkin);
        }
    }

    /// <summary>
    /// Each raiser fires its event only when something is subscribed; virtual so subclasses can add
    /// to or replace the raising.
    /// </summary>
    protected virtual void OnAnimEventOnFinishCombo()
    {
        if (AnimEventOnFinishCombo != null) AnimEventOnFinishCombo();
    }

    protected virtual void OnAnimEventOnSpecialEx()
    {
        if (AnimEventOnSpecialEx != null) AnimEventOnSpecialEx();
    }

	protected virtual void OnAnimEventDoAttackTransition()
	{
		if (AnimEventDoAttackTransition != null)
		{
			AnimEventDoAttackTransition();
		}
	}
}
