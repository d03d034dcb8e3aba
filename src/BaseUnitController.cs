/*
 * Base behaviour for combat units. It owns health, counted invulnerability, stun and immobilize
 * states, status updates and the damage pipeline, and uses a NavMeshAgent for movement and
 * collision. Initialize must run before Update, because MaxHealth and status application both read
 * Stats. Hits enter through ReceiveDamage, which filters out invulnerability, dodge and block,
 * then applies defence and crit, lowers health and notifies the sender and then the receiver.
 * Update detects death by comparing health with the dead flag, so onDie runs once. Subclasses
 * supply the stun, immobilize, health-indicator and arrow-bone hooks.
 */
using System;
using Gameplay.Scripts.Bubbles;
using UnityBone;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof (NavMeshAgent))]
public abstract class BaseUnitController : MonoBehaviourExt
{
    /// <summary>
    /// Each value is a single bit, so attack kinds can be combined. RegularAttacks and
    /// SpecialAttacks are masks for testing whether a value belongs to a family.
    /// </summary>
    [Flags]
    public enum DamageAttackType
    {
        None                = 0,
        BaseAttack          = 1 << 0,
        ComboFinishAttack   = 1 << 1,
        Special1Attack      = 1 << 2,
        Special2Attack      = 1 << 3,
        Special3Attack      = 1 << 4,
        SpecialExAttack     = 1 << 5,
        DotDamage           = 1 << 6,
        Other               = 1 << 31,
        RegularAttacks      = BaseAttack | ComboFinishAttack,
        SpecialAttacks      = Special1Attack | Special2Attack | Special3Attack | SpecialExAttack
    };

    public enum DamageType
    {
        Physical = 0,
        Magic = 1,
        Poison = 2,
    };

    public CharacterBabblesController BabbleController;
    public float BaseMoveSpeed = 5f;
    public BoneManager BoneManager;
    public ArrowAttacher ArrowAttacher;
    public BaseCharacterSkeletonAnimation BodyAnimator;
    public CharacterStatusContainer StatusesContainer;
    public NavMeshAgent navigator { get; private set; }
    public float Health { get; protected set; }
    protected UnitStats Stats { get; private set; }
    public float MaxHealth { get { return Stats.StatValue(StatsDB.StatId.Health); } }
    public string UnitName { get { return Stats.UnitName; } }
    public BaseEffectsHolder UnitEffects { get; private set; }
    /// <summary>
    /// A counter rather than a bool: each source of invulnerability adds one, and the unit stays
    /// invulnerable until every source has released it.
    /// </summary>
    private int InvulnerableCount = 0;
    /// <summary>
    /// Set by onDie and cleared by onResurrected. Update checks it so onDie fires only once per
    /// death, and SetColliderEnabled checks it to ignore calls while dead.
    /// </summary>
    private bool dead;
    /// <summary>
    /// Counted like InvulnerableCount, so overlapping stuns or roots need the same number of
    /// releases.
    /// </summary>
    private int stunnedCount;
    private int immobilizedCount;

    public virtual void Initialize(UnitStats stats)
    {
        Stats = stats;
        // MaxHealth reads the Health stat, so Stats must be assigned before this call.
        SetHealth(MaxHealth);
    }

    public bool IsDead()
    {
        // Written as !(Health > 0) so that a NaN health also counts as dead.
        return !(Health > 0.0f);
    }

    public void SetInvulnerable(bool invulnerable)
    {
        if (invulnerable)
        {
            InvulnerableCount++;
        }
        else
        {
            // An unmatched release is only logged, and the counter never goes below zero.
            if (InvulnerableCount > 0) InvulnerableCount--;
            else Debug.LogError("SetInvulnerable(false) but InvulnerableCount == 0!");
        }
    }

    public virtual bool isInvulnerable()
    {
        return InvulnerableCount > 0;
    }

    public Vector3 Position
    {
        get { return transform.position; }
        protected set { transform.position = value; }
    }

    public virtual Vector3 GetStunEffectPosition()
    {
        return new Vector3(0.0f, 1.3f, 0.0f);
    }

    public abstract Transform GetPivotPopoverEffects();

    protected void StopSoundEffect(string clipId)
    {
        if (AudioManager.Instance)
        {
            AudioManager.Instance.StopLoopClip(clipId);
        }
    }

    public virtual float ReceiveDamage(DamageType damageType,
                                       float damage,
                                       bool isCritical,
                                       BaseUnitController sender,
                                       DamageAttackType attackType)
    {
        return receiveDamageInternal(damageType, damage, isCritical, sender, attackType);
    }

    public bool IsStunned()
    {
        return stunnedCount > 0;
    }

    public void SetStunned(bool stunned)
    {
        // The state is compared before and after the count changes, so onStunned fires only on a
        // transition. A second stun (1 to 2) raises nothing, and the final release (1 to 0) raises
        // onStunned(false).
        var prevState = stunnedCount > 0;
        if (stunned)
        {
            stunnedCount++;
        }
        else
        {
            if (stunnedCount > 0) stunnedCount--;
            else Debug.LogWarning("SetStunned(false) but unit is not stunned!");
        }
        var newState = stunnedCount > 0;
        if (prevState != newState) onStunned(newState);
    }

    public void SetImmobilized(bool immobilized)
    {
        // IsImmobilized also returns true while stunned, so changing immobilizedCount during a
        // stun does not flip the state and onImmobilized is not raised.
        var prevState = IsImmobilized();
        if (immobilized)
        {
            immobilizedCount++;
        }
        else
        {
            if (immobilizedCount > 0) immobilizedCount--;
            else Debug.LogWarning("SetImmobilized(false) but unit is not immobilized!");
        }
        var newState = IsImmobilized();
        if (prevState != newState) onImmobilized(newState);
    }

    public bool IsImmobilized()
    {
        return immobilizedCount > 0 || IsStunned();
    }

    public Bone GetRandomBoneToAttach()
    {
        // The subclass's CheckBoneForAttachArrow decides which bones qualify as arrow targets.
        return BoneManager.GetRandomBone(CheckBoneForAttachArrow);
    }

    public Bone GetBoneToAttachArrow(Vector3 position)
    {
        return BoneManager.GetNearestBone(position, CheckBoneForAttachArrow);
    }

    public void AttachArrow(Common.Operations.OperationControl arrowController,
                            ArrowAttacher.ArrowGroup group)
    {
        ArrowAttacher.Attach(arrowController, group);
    }

    protected virtual void Awake()
    {
        // Created in Awake so it exists before the first Update. Stats arrives later, through
        // Initialize.
        StatusesContainer = new CharacterStatusContainer(this);
        navigator = GetComponent<NavMeshAgent>();
        UnitEffects = GetComponent<BaseEffectsHolder>();
    }

    protected virtual void Start()
    {
        CheckProperty(Stats, "Stats");
    }

    protected virtual void Update()
    {
        // Health can reach zero only through receiveDamageInternal, and this is where that is
        // turned into a single onDie call.
        if (IsDead())
        {
            if (!dead)
            {
                onDie();
            }
        }
        else
        {
            // Statuses are ticked and then folded into Stats only while the unit is alive.
            StatusesContainer.UpdateStatuses();
            Stats.ApplyStatuses(StatusesContainer);
        }
    }

    public virtual Transform GetPivotForStatusEffect()
    {
        return transform;
    }

    public bool IsCollisionEnabled()
    {
        // Collision is expressed through the agent's obstacle-avoidance mode, and a dead unit
        // never reports collision as enabled.
        return !dead && navigator.obstacleAvoidanceType != ObstacleAvoidanceType.NoObstacleAvoidance;
    }
    public void SetColliderEnabled(bool enabled)
    {
        // Ignored after death, which is why onDie disables the collider before setting dead and
        // onResurrected clears dead before re-enabling it.
        if (!dead)
        {
            navigator.obstacleAvoidanceType = enabled
                                 ? ObstacleAvoidanceType.HighQualityObstacleAvoidance
                                 : ObstacleAvoidanceType.NoObstacleAvoidance;
        }
    }

    protected abstract void onStunned(bool stunned);
    protected abstract void onImmobilized(bool immobilized);

    protected virtual void onDamageBlocked(Vector3 damageOrigin)
    {
        EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.BlockHit, Position,
                                  new BlockEffectPlayer.EffectParams(this, damageOrigin));
        BabbleController.Say(CharacterBabble.Block);
    }

    protected abstract void UpdateHealthIndicator();

    public virtual void SetHealth(float healthValue)
    {
        // The lower bound of 1 means SetHealth alone never kills: SetHealth(-20) leaves 1 health.
        // Death comes only from ReceiveDamage subtracting from Health directly.
        Health = Mathf.Clamp(healthValue, 1.0f, MaxHealth);
        UpdateHealthIndicator();
    }
    public virtual float Healing(float healValue)
    {
        // Returns the health actually gained after clamping. For example, Health 90, MaxHealth 100
        // and a heal of 25 returns 10.
        if (IsDead()) return 0.0f;
        var prevHealth = Health;
        SetHealth(Health + healValue);
        return Health - prevHealth;
    }

    protected virtual void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType)
    {
        UpdateHealthIndicator();
    }
    protected virtual void onDamageDodged()
    {
    }
    protected virtual void onDamageImmuned()
    {
    }
    protected virtual void onDamageDealed(BaseUnitController target, float damageDealed, bool crit, DamageAttackType attackType)
    {
    }
    public virtual void onDie()
    {
        // Must come before dead is set, because SetColliderEnabled does nothing once dead is true.
        SetColliderEnabled(false);
        StatusesContainer.ClearStatusesOnDeath();
        dead = true;
    }

    protected virtual void onResurrected()
    {
        // Cleared first so that the following SetColliderEnabled(true) is not ignored.
        dead = false;
        SetColliderEnabled(true);
        navigator.enabled = true;
        GameLoader.Game.OnHeroRevived();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private float receiveDamageInternal(DamageType damageType,
                                        float damage,
                                        bool isCritical,
                                        BaseUnitController sender,
                                        DamageAttackType attackType)
    {
        // Stays 0 when the target is already dead, so hitting a corpse deals and reports nothing.
        var deltaHealth = 0.0f;
        if (!IsDead())
        {
            // Checks run in a fixed order: invulnerability, then dodge, then block. Dodge and
            // block apply only to physical damage.
            if (isInvulnerable())
            {
                onDamageImmuned();
                return 0.0f;
            }
            if (damageType == DamageType.Physical && rollChanceStat(StatsDB.StatId.DodgeChance, 1f))
            {
                onDamageDodged();
                return 0.0f;
            }
            if (damageType == DamageType.Physical && rollChanceStat(StatsDB.StatId.BlockChance, 1f))
            {
                // When there is no sender, the block effect uses the unit's own position as the
                // hit origin.
                onDamageBlocked(sender ? sender.Position : Position);
                var block = Stats.StatValue(StatsDB.StatId.BlockAmount);
                // A block subtracts BlockAmount from the damage. For example, 30 damage against a
                // block of 10 leaves 20, while 8 damage is absorbed fully and returns 0.
                if (damage <= block)
                {
                    return 0.0f;
                }
                damage -= block;
            }
            // Physical and poison damage use Defence, and magic uses MagicDefence. Defence pierce
            // reduces only physical defence, and the result is clamped to 0..1.
            var defense = damageType == DamageType.Physical || damageType == DamageType.Poison ? Stats.StatFactor(StatsDB.StatId.Defence) : Stats.StatFactor(StatsDB.StatId.MagicDefence);
            var defensePierce = damageType == DamageType.Physical ? Stats.StatValue(StatsDB.StatId.DefencePierce) : 0.0f;
            var resultDefense = Mathf.Clamp(defense - defensePierce, 0.0f, 1.0f);
            // A critical hit reads the sender's CritRate, so isCritical needs a non-null sender.
            var critMlt = isCritical ? sender.Stats.StatValue(StatsDB.StatId.CritRate) : 1.0f;
            // For example, defence 0.4 minus pierce 0.1 gives 0.3. Then 20 damage with a 1.5 crit
            // gives 0.7 × 20 × 1.5 = 21. The floor of 1 means any hit that gets past the checks
            // removes at least 1 health.
            deltaHealth = Mathf.Max(1.0f, (1.0f - resultDefense) * damage * critMlt);
             Health -= deltaHealth;

            if (sender)
            {
                // The sender is notified before the receiver's own onDamageReceived.
                sender.onDamageDealed(this, deltaHealth, isCritical, attackType);
            }
            onDamageReceived(deltaHealth, sender, attackType);
        }
        return deltaHealth;
    }

    protected bool rollChanceStat(StatsDB.StatId statId, float baseValue)
    {
        // The success probability is baseValue × (1 − stat): at or below float.Epsilon it never
        // succeeds, at 1 or more it always succeeds without drawing, and otherwise Random.value is
        // compared with it. Base 1 with a stat of 0.25 gives a probability of 0.75.
        float prob = baseValue * (1.0f - Stats.StatValue(statId));
        return prob >= float.Epsilon ? (prob < 1.0f ? Random.value <= prob : true) : (false);
    }

    protected float rollDamage(float damageValue, float damageBonus)
    {
        float minDamageValue = damageValue;
        float maxDamageValue = damageValue + damageBonus;
        // Draws between damageValue and damageValue + damageBonus, so 10 and 5 give 10 to 15. A
        // bonus of zero or less returns the base unchanged.
        return minDamageValue < maxDamageValue ? Random.Range(minDamageValue, maxDamageValue) : minDamageValue;
    }

    protected void ForceUpdateStatuses()
    {
        // Performs the same tick-and-apply as Update's living branch, for callers that need
        // statuses refreshed immediately.
        StatusesContainer.UpdateStatuses();
        Stats.ApplyStatuses(StatusesContainer);
    }

    public int GetWalkableMask()
    {
        return navigator.areaMask;
    }

    public void SetWalkableLayers(int mask)
    {
        navigator.areaMask = mask;
    }

    public void AddWalkableLayers(int mask)
    {
        // Sets bits in the area mask: a mask of 0b0110 plus 0b0001 becomes 0b0111.
        navigator.areaMask |= mask;
    }

    public void RemoveWalkableLayers(int mask)
    {
        // Clears bits in the area mask: 0b0111 minus 0b0010 becomes 0b0101.
        navigator.areaMask &= ~mask;
    }

    protected abstract bool CheckBoneForAttachArrow(Bone bone);
}
