/*
 * Block effect shown on a unit. It faces the side the damage came from, follows the unit's popover
 * pivot each frame and ends when its animation finishes.
 */
using UnityEngine;

public class BlockEffectPlayer : EffectPlayerBase
{
    public SpriteRenderer blockSprite;
    public GRAudioClip Sound;

    public class EffectParams : EffectParamsBase
    {
        public BaseUnitController Owner;
        public Vector3 DamageOrigin;

        public EffectParams(BaseUnitController owner, Vector3 _damageOrigin)
        {
            Owner = owner;
            DamageOrigin = _damageOrigin;
        }
    }

    private EffectParams effectParams;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        effectParams = prms as EffectParams;
        // The sign of the damage origin's x minus the owner's x picks the side. Example: origin x
        // 3 and owner x 5 give -1, which mirrors the parent. Equal x gives 1, because
        // Mathf.Sign(0) is 1.
        int side = Mathf.FloorToInt(Mathf.Sign(effectParams.DamageOrigin.x - effectParams.Owner.Position.x));
        blockSprite.transform.parent.localScale = new Vector3(side, 1, 1);
        playSoundEffect(Sound);
    }

    void Update()
    {
        // Keeps following the owner only while it and its game object still exist.
        if (effectParams.Owner != null && effectParams.Owner.gameObject != null)
            transform.position = effectParams.Owner.GetPivotPopoverEffects().position;
    }

    void onAnimationFinished()
    {
        onEffectDone();
    }
}
