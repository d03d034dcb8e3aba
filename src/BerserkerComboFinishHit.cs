/*
 * Plays a combo finishing hit and, DecalTime seconds after initialization, spawns a small ground
 * decal once at the position held in its parameters. Update counts the timer down each frame, and
 * a flag stops the decal from repeating. InitializeInternal resets both, so a reused instance
 * shows its decal again.
 */
using UnityEngine;

public class BerserkerComboFinishHit : OneShotEffect
{
    public SmallHitGroundDecal GroundHitDecal;
    public float DecalTime;
    private float decalTimer;
    private bool decalShown;
    private BerserkerComboFinishHitParams effectParams;

    public class BerserkerComboFinishHitParams : OneShotEffect.EffectParams
    {
        public readonly Vector3 Position;

        public BerserkerComboFinishHitParams(bool rightDirection, Vector3 position) : base(rightDirection)
        {
            Position = position;
        }
    }

    public override void AddToCache()
    {
        base.AddToCache();
        GroundHitDecal.AddToCache();
    }

    protected override void Update()
    {
        base.Update();
        decalTimer -= Time.deltaTime;
        if (!decalShown && decalTimer <= 0)
        {
            decalShown = true;
            ShowDecal();
        }
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        effectParams = (BerserkerComboFinishHitParams)prms;

        decalShown = false;
        // A DecalTime of zero or less shows the decal on the first Update.
        decalTimer = DecalTime;
    }

    private void ShowDecal()
    {
        EffectsManager.PlayEffect(GroundHitDecal, effectParams.Position, new OneShotEffect.EffectParams(effectParams.RightDirection));
    }
}
