/*
 * Flies an explosive line shell that deals magic damage. When its explosion is displayed, it plays
 * the sender archer's heavy shot explosion, looked up by name, at the shell's position.
 */
using UnityEngine;

public class ArcherHeavyShotBullet : LineShellEffect
{
    protected override bool Explosively
    {
        get { return true; }
    }

    protected override BaseUnitController.DamageType GetTypeDamage()
    {
        return BaseUnitController.DamageType.Magic;
    }

    protected override void DisplayExplosionDamage(Vector3 worldPosition)
    {
          EffectsManager.PlayEffect((effectParams.Sender as ArcherHeroController).archerEffects.HeavyShotExplosion.EffectName,
            transform.position,
            new OneShotEffect.EffectParams(effectParams.RightDirection));
    }
}
