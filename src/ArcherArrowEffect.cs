/*
 * Flies a non-explosive physical arrow as a line shell and plays a muzzle flash where it starts.
 * On each displayed point hit, it sticks a copy of the arrow onto the target's nearest bone. The
 * stuck arrow effect and the target's arrow attacher get the same operation handle from
 * OperationsManager, which ties the two together.
 */
using Common.Operations;
using UnityEngine;

public class ArcherArrowEffect : LineShellEffect
{
    public ShotMuzzleflash ArrowStart;
    public ArrowInHeroEffect AttachedArrow;

    public override void AddToCache()
    {
        base.AddToCache();
        ArrowStart.AddToCache();
        AttachedArrow.AddToCache();
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        EffectsManager.PlayEffect(
            ArrowStart, transform.position, new OneShotEffect.EffectParams(effectParams.RightDirection));
    }

    protected override bool Explosively
    {
        get { return false; }
    }

    protected override void DisplayPointDamage(BaseUnitController target, float damageDealed)
    {
        base.DisplayPointDamage(target, damageDealed);
        var bone = target.GetBoneToAttachArrow(transform.position);
        // If the target has no bone near the hit point, no arrow is attached, but the base damage
        // display has already run.
        if (bone)
        {
            var arrowOperation = OperationsManager.GetNew();
            EffectsManager.PlayEffect(AttachedArrow, 
                bone.transform.position, 
                new AttachedArrowEffect.EffectParams(bone, transform.rotation, effectParams.RightDirection ? 1 : -1, arrowOperation));
            target.AttachArrow(arrowOperation, ArrowAttacher.ArrowGroup.Usual);
        }
    }

    protected override BaseUnitController.DamageType GetTypeDamage()
    {
        return BaseUnitController.DamageType.Physical;
    }
}
