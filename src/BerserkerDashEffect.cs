/*
 * Plays a dash effect whose visual tier is picked from the LevelEffectType objects by EffectLevel.
 * Every tier object is deactivated first. Only the chosen one is then activated and its particle
 * system played.
 */
using UnityEngine;

public class BerserkerDashEffect : OneShotEffect
{
    private BerserkerDushEffectParams effectParametrs;

    public GameObject[] LevelEffectType;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        effectParametrs = (BerserkerDushEffectParams) prms;
        foreach (GameObject levelEffect in LevelEffectType)
        {
            levelEffect.SetActive(false);
        }

        // Levels above 2 use index 3, level 2 uses index 2, level 1 uses index 1, and 0 or below
        // use index 0. Level 3 and up therefore need at least four entries in LevelEffectType.
        GameObject Type = null;
        if (effectParametrs.EffectLevel > 2)
        {
            Type = LevelEffectType[3];
        }
        else if (effectParametrs.EffectLevel > 1)
        {
            Type = LevelEffectType[2];
        }
        else if (effectParametrs.EffectLevel > 0)
        {
            Type = LevelEffectType[1];
        }
        else if (effectParametrs.EffectLevel <= 0)
        {
            Type = LevelEffectType[0];
        }

        // A tier object without a ParticleSystem stays inactive.
        if (Type != null && Type.GetComponent<ParticleSystem>() != null)
        {
            Type.SetActive(true);
            Type.GetComponent<ParticleSystem>().Play();
        }



    }

    protected override void Update()
    {
        base.Update();
    }

    public class BerserkerDushEffectParams : EffectParams
    {
        public readonly int EffectLevel;
        public readonly Transform Anchor;

        public BerserkerDushEffectParams(bool rightDirection, int effectLevel, Transform anchor)
            : base(rightDirection)
        {
            EffectLevel = effectLevel;
            Anchor = anchor;
        }
    }
}
