/*
 * Plays a one-shot area attack that strikes in timed waves around the effect's position, each wave
 * damaging and stunning units within its radius, and shows a ground decal once. InitializeInternal
 * casts the params, works out how many waves will fire and resets the per-play state, which Update
 * then advances with a timer. When the timer passes the next wave's time, MakeExplosion finds
 * units by sphere overlap, keeps enemies or heroes depending on BlastOnEnemies, and skips any unit
 * already hit, so each unit is damaged by at most one wave per play.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SwordOfVengeanceEffect : OneShotEffect
{
    public class SwordOfVengeanceEffectParams : EffectParams
    {
        public readonly BaseUnitController Sender;
        public readonly bool BlastOnEnemies;
        public readonly float[] WaveDamages;
        public readonly float[] WaveStunsTime;
        public readonly bool IsSuper;


        public SwordOfVengeanceEffectParams(BaseUnitController sender, bool blastOnEnemies, bool rightDirection, IEnumerable<float> waveDamages, float[] waveStunsTime, bool isSuper) : base(rightDirection)
        {
            Sender = sender;
            BlastOnEnemies = blastOnEnemies;
            WaveStunsTime = waveStunsTime;
            IsSuper = isSuper;
            // WaveDamages is copied into a new array, while WaveStunsTime keeps the array passed
            // in; both are indexed per wave, alongside DamageWavesTime and DamageWavesRadius.
            WaveDamages = waveDamages.ToArray();
        }
    }

    public AnvilGroundDecal BigGroundDecalHitEffect;
    public HitGroundDecal NormalGroundDecalHitEffect;

    public GameObject[] WavesEffect;
    /// <summary>
    /// Per-wave trigger times in seconds from the start of play, read in order, with the matching
    /// sphere radii below.
    /// </summary>
    public float[] DamageWavesTime;
    public float[] DamageWavesRadius;
    public float DecalTime;

    private SwordOfVengeanceEffectParams effectParams;
    private int waveCount;

    private float timer;
    private int damageDealedIndex;
    private bool damageEnd;
    private bool decalDelaed;
    private readonly List<BaseUnitController> damagedTargets = new List<BaseUnitController>();

    public override void AddToCache()
    {
        base.AddToCache();
        BigGroundDecalHitEffect.AddToCache();
        NormalGroundDecalHitEffect.AddToCache();
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);

        effectParams = (SwordOfVengeanceEffectParams)prms;

        timer = 0;
        // The wave count starts at the number of damages and shrinks to the number of wave visuals
        // if there are fewer, or to the index of the first wave whose damage and stun are both
        // under 0.001. Damages {50, 30, 0} with stuns {1, 0, 0} and four visuals give 2 waves.
        waveCount = effectParams.WaveDamages.Length;
        for (int i = 0; i < effectParams.WaveDamages.Length; i++)
        {
            if (WavesEffect.Length <= i)
            {
                waveCount = WavesEffect.Length;
                break;
            }

            if (effectParams.WaveDamages[i] < 1E-3 && effectParams.WaveStunsTime[i] < 1E-3)
            {
                waveCount = i;
                break;
            }
        }

        // Only the visuals of the waves that will fire are enabled.
        for (int i = 0; i < WavesEffect.Length; i++)
            WavesEffect[i].SetActive(i < waveCount);

        damageDealedIndex = 0;
        damageEnd = false;
        decalDelaed = false;
        // Clearing the hit list lets units be hit again the next time this effect plays.
        damagedTargets.Clear();
    }

    protected override void Update()
    {
        base.Update();

        timer += Time.deltaTime;
        // At most one wave fires per frame, so two wave times passed within a single frame fire on
        // consecutive frames.
        if (!damageEnd && timer > DamageWavesTime[damageDealedIndex])
        {
            MakeExplosion(effectParams.WaveDamages[damageDealedIndex], DamageWavesRadius[damageDealedIndex], effectParams.WaveStunsTime[damageDealedIndex]);
            damageDealedIndex++;
            if (damageDealedIndex >= waveCount)
                damageEnd = true;
        }

        // The decal does not depend on the waves and shows once, when the timer reaches DecalTime.
        if (!decalDelaed && timer >= DecalTime)
        {
            decalDelaed = true;
            ShowGroundDecal();
        }
    }

    protected virtual void MakeExplosion(float waveDamage, float damageRadius, float stunTime)
    {
        List<BaseUnitController> targets = GetCorrectTargets(GetRawTargetsOnExplosion(damageRadius));
        // Except removes units hit by earlier waves and also drops duplicates, so a unit with
        // several colliders is hit only once.
        targets = targets.Except(damagedTargets).ToList();
        foreach (BaseUnitController target in targets)
        {
            damagedTargets.Add(target);
            ApplyDamage(target, waveDamage, stunTime);
        }
    }

    protected virtual List<GameObject> GetRawTargetsOnExplosion(float damageRadius)
    {
        List<GameObject> rawTargets = new List<GameObject>();
        // A radius of zero or less yields no targets.
        if (damageRadius > 0)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, damageRadius);

            // Keeps the object of every collider that carries a BaseUnitController;
            // GetCorrectTargets then narrows these to enemies or heroes.
            foreach (Collider col in colliders)
                if (col.GetComponent<BaseUnitController>() != null)
                    rawTargets.Add(col.gameObject);
        }

        return rawTargets;
    }

    protected List<BaseUnitController> GetCorrectTargets(List<GameObject> rawTargets)
    {
        List<BaseUnitController> targets = new List<BaseUnitController>();
        foreach (GameObject target in rawTargets)
        {
            BaseUnitController targetController = effectParams.BlastOnEnemies ? (BaseUnitController)target.gameObject.GetComponent<BaseEnemyController>() : target.gameObject.GetComponent<BaseHeroController>();

            if (targetController != null)
                targets.Add(targetController);
        }

        return targets;
    }

    protected float ApplyDamage(BaseUnitController target, float damage, float stunTime)
    {
        if (target && !target.IsDead())
        {
            // The stun is attached before the damage is dealt; a dead or destroyed target gets
            // neither, and the method returns 0 instead of the damage that ReceiveDamage reports.
            target.StatusesContainer.AttachStatus(new StunStatus(stunTime));
            var dmg = target.ReceiveDamage(BaseUnitController.DamageType.Physical, damage, false, effectParams.Sender, BaseUnitController.DamageAttackType.Special2Attack);
            return  dmg;
        }

        return 0;
    }

    protected virtual void ShowGroundDecal()
    {
        // IsSuper picks the big decal, otherwise the normal one; it plays at this effect's
        // position, facing the stored direction.
        EffectPlayerBase groundDecal = effectParams.IsSuper ? (EffectPlayerBase)BigGroundDecalHitEffect : NormalGroundDecalHitEffect;
        EffectsManager.PlayEffect(groundDecal, transform.position, new OneShotEffect.EffectParams(effectParams.RightDirection));
    }

    protected override void SetDirection(bool rightDirection)
    {
        // Left empty, so calls that set the direction change nothing on this effect.
        return;
    }
}
