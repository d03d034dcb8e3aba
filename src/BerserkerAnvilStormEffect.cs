/*
 * Runs an anvil storm as a single coroutine. It starts an aura at the given position and a cloud
 * at the current room's center, waits for the cloud to finish, then drops AnvilAmount anvils at
 * random points, spaced evenly over AnvilsFallDuration. After the last anvil it ends the aura,
 * waits one second, calls the optional completion handler and reports the effect done. Each anvil
 * is a BerserkerAnvilInTheSkyEffect that hits enemies, with equal minimum and maximum damage.
 * Operation handles from OperationsManager let the coroutine watch the cloud and stop the aura.
 */
using System;
using System.Collections;
using Common.Operations;
using UnityEngine;

public class BerserkerAnvilStormEffect : EffectPlayerBase
{
    public BerserkerAnvilStormAuraEffect AuraEffect;
    public BerserkerAnvilStormCloudEffect CloudEffect;
    public BerserkerAnvilInTheSkyEffect InTheSkyEffect;
    /// <summary>
    /// Half-width of the X range around the storm position in which anvils land.
    /// </summary>
    public float FallRadiusX = 5;
    /// <summary>
    /// Half-width of the Z range around SceneDepth in which anvils land.
    /// </summary>
    public float FallRadiusY = 10;
    /// <summary>
    /// Z center of the landing area.
    /// </summary>
    public float SceneDepth;

    private AnvilStormParametrs parametrs;


    public override void AddToCache()
    {
        base.AddToCache();
        AuraEffect.AddToCache();
        CloudEffect.AddToCache();
        InTheSkyEffect.AddToCache();
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        parametrs = (AnvilStormParametrs) prms;

        StartCoroutine(DoEffect());
    }

    protected IEnumerator DoEffect()
    {
        var auraEventControl = OperationsManager.GetNew();
        EffectsManager.PlayEffect(
            AuraEffect, 
            parametrs.Position, 
            new OneShotEffect.EffectParams(true, auraEventControl));

        var eventControl = OperationsManager.GetNew();
        EffectsManager.PlayEffect(
            CloudEffect, 
            GameLoader.Game.CurrentRoom.RoomCenter.position, 
            new OneShotEffect.EffectParams(true, eventControl));
        // Polls once per frame until the cloud reports its operation finished, so no anvil falls
        // before that.
        while (!eventControl.Finished)
        {
            yield return 0;
        }
        // Starts at zero, so the first anvil falls on the same frame the cloud is seen finished.
        var attackDelay = 0f;
        for (int i = 0; i < parametrs.AnvilAmount; i++)
        {
            while (attackDelay > 0f)
            {
                attackDelay -= Time.deltaTime;
                yield return 0;
            }
           EffectsManager.PlayEffect(InTheSkyEffect, GetAnvilPosition(), 
                new BerserkerAnvilInTheSkyEffect.BerserkerAnvilInTheSkyEffectParam(parametrs.Sender, 
                                                                                  true,
                                                                                  parametrs.ExplosionRaidus,
                                                                                  parametrs.AnvilDamage, 
                                                                                  parametrs.AnvilDamage, 
                                                                                  true, 
                                                                                  parametrs.Position,
                                                                                  parametrs.FallingSound,
                                                                                  parametrs.BlastSound,
                                                                                  parametrs.StunTime));
            // Example: 5 anvils over 2 seconds gives 0.4 seconds between drops. An AnvilAmount of
            // zero skips the loop, so this division never runs with it.
            attackDelay = parametrs.AnvilsFallDuration/parametrs.AnvilAmount;
        }

        // Ends the aura once the last anvil has been spawned.
        auraEventControl.Skip();
        yield return new WaitForSeconds(1.0f);
        if (parametrs.EventHandler != null)
        {
            parametrs.EventHandler();
        }
        onEffectDone();
    }

    private Vector3 GetAnvilPosition()
    {
        var newX = UnityEngine.Random.Range(parametrs.Position.x - FallRadiusX, parametrs.Position.x + FallRadiusX);
        // Z is picked around SceneDepth, not the storm position, and Y is always 0. Example:
        // Position.x 3 with FallRadiusX 5 gives an x between -2 and 8.
        var newZ = UnityEngine.Random.Range(SceneDepth - FallRadiusY, SceneDepth + FallRadiusY);
        return new Vector3(newX, 0, newZ);
    }

    public class AnvilStormParametrs : EffectParamsBase
    {
        public readonly BaseUnitController Sender;
        /// <summary>
        /// May be null; the coroutine then skips the call.
        /// </summary>
        public readonly Action EventHandler;
        public readonly Vector3 Position;
        public readonly int AnvilAmount;
        public readonly float AnvilsFallDuration;
        public readonly float AnvilDamage;
        public readonly float StunTime;
        public readonly float ExplosionRaidus;
        public readonly IGRAudioClip FallingSound;
        public readonly IGRAudioClip BlastSound;

        public AnvilStormParametrs(BaseUnitController sender, Action eventHandler, Vector3 position, int anvilAmount,
                                   float anvilsFallDuration,
                                   float anvilDamage, float explosionRaidus, float stunTime, IGRAudioClip fallingSound, IGRAudioClip blastSound)
        {
            Sender = sender;
            EventHandler = eventHandler;
            Position = position;
            AnvilAmount = anvilAmount;
            AnvilsFallDuration = anvilsFallDuration;
            AnvilDamage = anvilDamage;
            ExplosionRaidus = explosionRaidus;
            StunTime = stunTime;
            FallingSound = fallingSound;
            BlastSound = blastSound;
        }
    }
}
