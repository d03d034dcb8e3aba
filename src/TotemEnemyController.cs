/*
 * Stationary enemy that never attacks. Each time its heal cooldown runs out, it pulses a heal to
 * every living enemy in range, and the amount grows by a fixed factor per pulse. After
 * HealTickCount pulses it dies.
 */
using UnityEngine;
using UnityBone;

public class TotemEnemyController : BaseEnemyController {

    #region Params
    /// <summary>
    /// Starts at zero, so the first pulse fires on the first StartSpecialIfNeed call when healing
    /// is enabled.
    /// </summary>
    float healCooldown;
    int healCount;

    #endregion

    #region MonoBehaviour
    protected override bool CanMove { get { return false; } }

    protected override void Start() {
        healCount = 0;
        base.Start();
    }

    protected override bool CanAttackTarget(bool checkDirection) {
        return false;
    }

    protected override bool CheckBoneForAttachArrow(Bone bone) {
        return false;
    }

    protected override UnitStats CreateUnitStats(int level) {
        return new TotemStats(level);
    }

    private TotemStats TotemStats { get { return (TotemStats)Stats; } }

    /// <summary>
    /// Update cooldowns.
    /// </summary>
    protected override void UpdateCooldowns() {
        if (healCooldown > 0) {
            healCooldown -= Time.deltaTime;
        }
        base.UpdateCooldowns();
    }

    /// <summary>
    /// Activate the ability.
    /// </summary>
    protected override bool StartSpecialIfNeed() {
        if (healCooldown <= 0 && TotemStats.HealEnabled) {
            HealEnemy();
            return true;
        }
        return base.StartSpecialIfNeed();
    }

    #endregion

    #region Interface
    public override float Healing(float healValue) {
        // Always refuses healing and reports 0 healed.
        return 0;
    }
    #endregion

    #region Implementation
    void HealEnemy() {
        EffectsManager.PlayEffect(((HealTotemEffects)UnitEffects).TotemCast, Position, new OneShotEffect.EffectParams(TurnedRight));
        foreach (BaseEnemyController enemy in GameLoader.Game.AllEnemies) {
            // Only enemies strictly inside HealRadius are healed.
            if (!enemy.IsDead() && Vector3.Distance(enemy.Position, Position) < TotemStats.HealRadius) {
                // The amount grows geometrically: value 10 with multiplier 1.5 heals 10, then 15,
                // then 22.5.
                enemy.Healing(TotemStats.HealTickValue * Mathf.Pow(TotemStats.HealTickValueMultiplier, healCount));
            }
        }
        ++healCount;
        // With HealTickCount 3, the totem dies right after its third pulse; before that it waits
        // HealTickDuration between pulses.
        if (healCount >= TotemStats.HealTickCount) {
            onDie();
        } else {
            healCooldown = TotemStats.HealTickDuration;
        }
    }
    #endregion
}
