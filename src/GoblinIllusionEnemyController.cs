/*
 * Goblin illusion with its own stats and a limited lifetime. The lifetime counts down with the
 * cooldowns, and once it runs out the illusion dies on its next special check. StartSpecialIfNeed
 * never calls the goblin version, so illusions never blink, cast illusions, rage or run base
 * specials. They spawn nothing, so they have nothing to clean up on death.
 */
using UnityEngine;

public class GoblinIllusionEnemyController : GoblinEnemyController
{
    public GoblinIllusionEnemyController()
    {

    }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new GoblinIllusionStats(level);
    }

    protected GoblinIllusionStats IllusionStats { get { return (GoblinIllusionStats)Stats;} }

    float lifeTimer;

    protected override void Start()
    {
        lifeTimer = IllusionStats.LifeTime;
        base.Start();
    }

    protected override void UpdateCooldowns()
    {
        if (lifeTimer > 0)
        {
            lifeTimer -= Time.deltaTime;
        }

        base.UpdateCooldowns();
    }

    protected override bool StartSpecialIfNeed()
    {
        if(lifeTimer <= 0)
        {
            onDie();
            return true;
        }

        return false;
    }

    public override void onDie()
    {
        // The spawn effect is reused as the vanish effect at the illusion's position.
        EffectsManager.PlayEffect(goblinEffects.IllusionSpawn, Position, new OneShotEffect.EffectParams(true));
        base.onDie();
    }

    protected override void KillSpawnedIllusions()
    {

    }
}
