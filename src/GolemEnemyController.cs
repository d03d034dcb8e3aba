/*
 * A melee golem with two optional features. If Special1 is enabled, it adds a defence aura on
 * Start and destroys it on death. In electric form it plays an ArcLightning between two horn
 * bones, updates the arc's endpoints from the horns every frame, and plays a death effect on the
 * DeathFx bone when it dies. The death effect's operation control is kept so that OnDestroy can
 * skip the effect if it is still running.
 */
using UnityEngine;

public class GolemEnemyController : BasicMeleeController
{
    private GolemStats golemStats { get { return (GolemStats)Stats; } }
    private GolemDefenceAura defenceAura;
    private UnityBone.Bone rightHorn;
    private UnityBone.Bone leftHorn;

    public ArcLightning Ligthing;

    public GolemEffects golemEffects { get { return (GolemEffects)UnitEffects; } }

    protected override void Start()
    {
        // The aura is configured before base.Start runs, using the Special1 radius and defence
        // factor. RefreshEffect is called after the radius and multiplier are set.
        if (golemStats.Special1Enabled)
        {
            defenceAura = gameObject.AddComponent<GolemDefenceAura>();
            if (defenceAura)
            {
                defenceAura.Radius = golemStats.Special1Radius;
                defenceAura.Mul = golemStats.Special1DefenceFactor;
                defenceAura.RefreshEffect();
            }
        }
        // Electric form needs Ligthing to be assigned. The horn bones found here are the ones
        // Update reads, so Update relies on Start having run first.
        if (((GolemSkeletonAnimation)BodyAnimator).IsElectricForm())
        {
            Ligthing.Play();
            rightHorn = BoneManager[UnityBone.BoneTranslator.GolemRightLightingHorn];
            rightHorn.Activate();
            leftHorn = BoneManager[UnityBone.BoneTranslator.GolemLeftLightingHorn];
            leftHorn.Activate();
        }

        base.Start();
    }

    protected override void Update()
    {
        if (((GolemSkeletonAnimation)BodyAnimator).IsElectricForm())
        {
            // The end point follows the right horn and the start point follows the left horn, both
            // in world space.
            Ligthing.EndPoint.transform.position = rightHorn.transform.position;
            Ligthing.StartPoint.transform.position = leftHorn.transform.position;
        }

        base.Update();
    }

    public override Vector3 GetStunEffectPosition()
    {
        return new Vector3(0.14F, 1.897f, 0f);
    }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new GolemStats(level);
    }

    protected override bool CheckBoneForAttachArrow(UnityBone.Bone bone)
    {
        return UnityBone.BoneTranslator.BoneForArrowGolem.Contains(bone.Name);
    }


    /// <summary>
    /// The aura component is removed before the base death logic runs, so units stop receiving the
    /// Defence modifier.
    /// </summary>
    public override void onDie()
    {
        if (defenceAura)
        {
            Destroy(defenceAura);
        }
        base.onDie();
    }

    private Common.Operations.OperationControl DeathEffectController;

    public override void PlayDieAnimation()
    {
        if (((GolemSkeletonAnimation)BodyAnimator).IsElectricForm())
        {
            var DeathFxBone = BoneManager[UnityBone.BoneTranslator.DeathFx];
            DeathFxBone.Activate();

            // This control is kept in a field so that OnDestroy can skip the effect if the golem
            // is destroyed while the effect plays.
            DeathEffectController = Common.Operations.OperationsManager.GetNew();
            EffectsManager.PlayEffect(golemEffects.ElectricDeath, DeathFxBone.transform.position, new GolemElectricDeathEffect.EffectParams(DeathEffectController, DeathFxBone.transform));
        }

        base.PlayDieAnimation();
    }

    protected override void OnDestroy()
    {
        if (DeathEffectController != null)
        {
            DeathEffectController.Skip();
        }
        base.OnDestroy();
    }
}
