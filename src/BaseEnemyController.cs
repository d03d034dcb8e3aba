/*
 * Drives a basic enemy each frame: the spawn walk onto the room navmesh, knockback, target
 * selection, approach and attack, all gated by the body animator's current state. Update runs
 * these in a fixed order and returns early at each stage that must block the rest, so a spawning,
 * zombie-walking or knocked-back unit runs no AI. Attacks come in two phases: StartAttack records
 * the start time and plays an animation, and the animator's attack event later calls MakeAttack,
 * which subclasses override to deal damage and which resets the cooldown relative to that start.
 * Binding a hero as the target registers this enemy in that hero's squad, and DropTarget undoes
 * it. Death stops everything and defers removal from the game to the end of the frame after the
 * death animation finishes.
 */
using System;
using UnityEngine;
using Gameplay.Scripts.DamageIndicator;

[RequireComponent(typeof(EnemySoundsList))]
public abstract class BaseEnemyController : BaseUnitController 
{
    /// <summary>
    /// Even a living target is re-evaluated at least this often, so enemies can switch to a closer
    /// or less crowded hero.
    /// </summary>
    private const float ForceUpdateTargetTimeoutSeconds = 2f;
    /// <summary>
    /// Distance from the desired spot below which the unit stops walking; Update compares it
    /// squared, so 0.2 means 0.04.
    /// </summary>
    protected float DesiredTargetDistance = 0.2f;
    public HealthIndicator HealthIndicator;
    public PlayersTeammate.SquadType SquadType;
    public GameObject EnemyBoundsPrefab;
    public EnemyDamageIndicator DamageIndicator;
    /// <summary>
    /// Called from onDie right after the death animation starts, well before DeathFinished removes
    /// the enemy.
    /// </summary>
    public Action<BaseEnemyController> OnUnitDieHandler;

    // Временно добавил для отладки перед релизом. Чтобы можно было выключить ИИ у врагов.
    public bool IsAIEnabled;

    protected BaseHeroController Target;
    protected EnemySoundsList Sounds;

    /// <summary>
    /// Facing used by the direction check in CanAttackTarget; UpdateTargetDirection keeps it in
    /// step with the model rotation.
    /// </summary>
    protected bool TurnedRight = true;

    private Vector3 knockbackTargetPosition = Vector3.zero;
    /// <summary>
    /// Remaining knockback seconds; above zero it blocks new knockbacks and skips the AI in Update.
    /// </summary>
    private float  knockbackTime = 0.0f;
    /// <summary>
    /// Seconds left before the next attack may start; counted down in UpdateCooldowns.
    /// </summary>
    private float  attackDelay = 0.0f;
    
    /// <summary>
    /// float.MinValue marks that no attack has started yet.
    /// </summary>
    protected float attackStartTime = float.MinValue;

    /// <summary>
    /// Counts down in UpdateAITarget; zero or below forces a new target search.
    /// </summary>
    private float forceUpdateTargetTimeout = 0.0f;

    protected MinibossSummonController MinibossSummonController;
    /// <summary>
    /// Stays null unless InitializeEnemy received an id, and it gates summoning in
    /// OnUnitSpawnAnimationDone.
    /// </summary>
    private string MinibossId;

    protected abstract UnitStats CreateUnitStats(int level);

    /// <summary>
    /// Определяет, являеться ли юнит боссом группы врагов,
    /// для которых показываем отдельный экран.
    /// </summary>
    protected virtual bool IsMiniBoss
    {
        get { return false; }
    }

    /// <summary>
    /// Устанавливает стартовый поворот моделии врага при создании.
    /// Если True - враг стартует смотря вправо, False - влево.
    /// </summary>
    protected virtual bool DefaultDirectionRight
    {
        get { return true; }
    }

    protected override void Awake()
    {
        base.Awake();
        CheckProperty(BabbleController, "BabbleController");
        CheckProperty(BodyAnimator, "BodyAnimator");

        Sounds = GetComponent<EnemySoundsList>();
        MinibossSummonController = GetComponent<MinibossSummonController>();

        // These animator events drive death cleanup, hit frames and step sounds; without them
        // attacks would never deal damage.
        BodyAnimator.DeathFinished += DeathFinished;
        BodyAnimator.AnimEventOnAttack += AnimEventOnAttack;
        BodyAnimator.AnimEventOnCriticalAttack += AnimEventOnCriticalAttack;
        BodyAnimator.AnimEventOnStep += AnimEventOnStep;
    }
    
    public GameObject EnemyBounds { get; private set; }

    public bool ExcludedFromRewards { get; set; }

    public void SetSkin(string skinName)
    {
        BodyAnimator.SetSkin(skinName);
    }

    public override Transform GetPivotPopoverEffects()
    {
        // Falls back to the unit's own transform when no health indicator is assigned.
        return HealthIndicator ? HealthIndicator.transform : transform;
    }

    public virtual void KnockbackTo(BaseUnitController sender, Vector3 targetPosition, float targetTime)
    {
        // A dead unit, or one already being knocked back, ignores new knockbacks. The unit turns
        // to face the sender, and Update then moves it to targetPosition over targetTime.
        if (knockbackTime <= 0.0f && !IsDead())
        {
            Vector3 offset = sender.Position - Position;
            UpdateTargetDirection(offset);
            knockbackTargetPosition = targetPosition;
            knockbackTime = targetTime;
            CancelMovement();

            BodyAnimator.KnockBack();
        }
    }

    public void InitializeEnemy(int level, string minibossId)
    {
        Initialize(CreateUnitStats(level));

        // A miniboss id needs a summon controller. Without one the method logs and returns before
        // the bounds are created and before IsAIEnabled is set.
        if (!String.IsNullOrEmpty(minibossId))
        {
            if (!MinibossSummonController)
            {
                Debug.LogError("Unit '" + gameObject.name + "' has no BossSummonController component!");
                return;
            }

            MinibossId = minibossId;
            MinibossSummonController.Preload(minibossId);
        }

        if (EnemyBoundsPrefab != null)
        {
            EnemyBounds = Instantiate(EnemyBoundsPrefab, Position, EnemyBoundsPrefab.transform.rotation) as GameObject;
            // Parented so the bounds follow the enemy and are destroyed with it.
            EnemyBounds.transform.parent = gameObject.transform;
        }

        IsAIEnabled = true;
    }

    public virtual void OnMinibossSummonSpawned()
    {
    }

    protected EnemyStats enemyStats
    {
        get
        {
            // Throws InvalidCastException if CreateUnitStats produced a different stats type.
            return (EnemyStats) Stats;
        }
    }

    /// <summary>
    /// True from creation until Update finds the unit on the room navmesh; while it is true the
    /// unit counts as invulnerable.
    /// </summary>
    private bool spawnedWalk = true;

    public bool IsSpawnedWalk()
    {
        return BodyAnimator.CurrentState == CharacterAnimationState.Spawn || spawnedWalk;
    }

    public override bool isInvulnerable()
    {
        return BodyAnimator.CurrentState == CharacterAnimationState.Spawn || spawnedWalk || base.isInvulnerable();
    }

    protected virtual bool InterruptByHit()
    {
        // A new hit does not restart the hit animation while it is already playing.
        return BodyAnimator.CurrentState != CharacterAnimationState.Hit;
    }

    protected virtual bool CanAttackTarget(bool checkDirection)
    {
        return CanAttackTarget(checkDirection, false);
    }

    protected virtual bool CanAttackTarget(bool checkDirection, bool ignoreAttackTime)
    {
        // The cooldown is skipped only when ignoreAttackTime is set; the target must exist, be
        // alive and not be invulnerable.
        if (ignoreAttackTime || (attackDelay <= 0.0f)) 
        {
            if (Target && !Target.isInvulnerable() && !Target.IsDead())
            {
                Vector3 offset = Target.Position - Position;
                // Squared distances avoid a square root, so an AttackDistance of 1.5 accepts
                // squared offsets up to 2.25. With checkDirection the target must also be on the
                // side the unit faces, and an x of zero counts as the right side.
                return (offset.sqrMagnitude <= enemyStats.AttackDistance * enemyStats.AttackDistance) &&
                       (!checkDirection || (offset.x >= 0.0f) == TurnedRight);
            }
        }

        return false;
    }

    protected virtual bool CanMove
    {
        get { return !BlockMove; }
    }

    public bool BlockMove { get; set; }

    protected virtual void StartAttack()
    {
        if (!IsDead())
        {
            CancelMovement();

            // MakeAttack measures the cooldown from this moment.
            attackStartTime = Time.timeSinceLevelLoad;

            if (rollChanceStat(StatsDB.StatId.CritChance, 1f))
            {
                BodyAnimator.CriticalAttack();
                PlaySoundEffect(Sounds.GetCriticalAttack());
            }
            else
            {
                BodyAnimator.Attack();
                PlaySoundEffect(Sounds.GetAttack());
            }
        }
    }

    protected virtual void UpdateCooldowns()
    {
        if (attackDelay > 0.0f)
        {
            attackDelay = Mathf.Max(0.0f, attackDelay - Time.deltaTime);
        }
    }

    /// <summary>
    /// The delay is counted from the attack start, not from the hit frame. Example: AttackDelay
    /// 1.5, started 0.4 s ago, diff is 0.4, so the new delay is 1.1, which leaves 1.5 s from the
    /// start.
    /// </summary>
    protected virtual void MakeAttack(bool isCritical)
    {
        // When the attack event arrives without StartAttack, the attack is treated as starting
        // now, so the full delay applies.
        if (attackStartTime == float.MinValue)
        {
            Debug.LogWarning("BaseEnemyController.MakeAttack - attackStartTime is not set!");
            attackStartTime = Time.timeSinceLevelLoad;
        }
        
        float diff = Time.timeSinceLevelLoad - attackStartTime;
        ResetAttackDelay(diff);
    }

    protected void ResetAttackDelay(float time = 0.0f)
    {
        // Clamped at zero, so an attack that took longer than AttackDelay lets the next one start
        // at once.
        attackDelay = Mathf.Max(0.0f, enemyStats.AttackDelay - time);
    }

    protected virtual bool StartSpecialIfNeed()
    {
        return false;
    }

    public virtual void CancelMovement()
    {
        if (navigator.hasPath)
        {
            navigator.ResetPath();
        }

        BodyAnimator.Walking = false;
        // Also ends a zombie walk, so Update stops treating the move as scripted.
        isZombie = false;
    }

    protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType)
    {
        base.onDamageReceived(damage, sender, attackType);

        if (DamageIndicator != null)
        {
            DamageIndicator.ShowDamage((int)damage);
        }

        // Damage-over-time ticks never interrupt. Other damage stops movement and plays the hit
        // animation unless InterruptByHit refuses.
        if (((attackType & DamageAttackType.DotDamage) == 0) && InterruptByHit() && !IsDead())
        {
            CancelMovement();
            BodyAnimator.Hit();
            PlaySoundEffect(Sounds.Hit);
        }

        if (IsDead())
        {
            // A killing blow turns the body to face whoever dealt it.
            Vector3 offset = sender.Position - Position;
            UpdateTargetDirection(offset);
        }

        if (Target != sender)
        {
            // Damage from anyone but the current target zeroes the timeout, so the next AI update
            // searches again; FindNewTarget still picks by distance, not by attacker.
            forceUpdateTargetTimeout = 0.0f;
        }
    }
    
    protected override void onDamageDodged()
    {
        BabbleController.Say(Gameplay.Scripts.Bubbles.CharacterBabble.Dodge);
        base.onDamageDodged();
    }

    protected override void onDamageImmuned()
    {
        BabbleController.Say(Gameplay.Scripts.Bubbles.CharacterBabble.Immune);
        base.onDamageImmuned();
    }

    protected override void onStunned(bool stunned)
    {
        if (stunned)
        {
            CancelMovement();
            BodyAnimator.Stun();
        }
        else
        {
            BodyAnimator.StopStun();
        }
    }

    protected override void onImmobilized(bool immobilized)
    {
        if (immobilized)
        {
            CancelMovement();
        }
    }

    public override float Healing(float healValue)
    {
        var healed = base.Healing(healValue);
        // The heal effect plays only when some health was actually restored.
        if (healed > float.Epsilon)
        {
            EffectsManager.PlayEffect(
                EffectsManager.Instance.CommonEffects.HealEnemy,
                Position,
                new OneShotEffect.EffectParams(TurnedRight));
        }

        return healed;
    }

    public override void onDie()
    {
        // Order matters: the squad slot is released and navigation stopped before the death
        // animation, and the navigator is disabled so nothing moves the body. Removal from the
        // game waits for DeathFinished.
        base.onDie();
        Health = 0.0f;
        DropTarget();
        CancelMovement();
        PlayDieAnimation();
        PlaySoundEffect(Sounds.Death);
        navigator.enabled = false;
        OnUnitDie();
    }

    public virtual void PlayDieAnimation()
    {
        BodyAnimator.Die();
    }

    private bool isZombie = false;

    public void ZombieWalk(Vector3 desiredPosition)
    {
        // Sets a scripted destination outside the AI; during the spawn walk, Update keeps only the
        // navigator speed current while this flag is set. The destination is set even when CanMove
        // is false; only the walking animation is skipped.
        isZombie = true;
        navigator.SetDestination(desiredPosition);

        Vector3 dir = desiredPosition - Position;
        UpdateTargetDirection(dir);

        if (CanMove)
        {
            BodyAnimator.Walking = true;
        }
    }

    protected virtual Vector3 GetDesiredPosition()
    {
        // With no target the unit's own position is returned, so it stays where it is.
        return Target ? Target.GetDesiredPosition(this) : Position;
    }

    protected virtual void OnUnitSpawnAnimationDone()
    {
        if (MinibossSummonController && !String.IsNullOrEmpty(MinibossId))
        {
            MinibossSummonController.StartSpawning(this);
        }
    }

    protected void UpdateAITarget()
    {
        forceUpdateTargetTimeout -= Time.deltaTime;

        // если цель исчезла или мертва, выбираем новую
        if (Target == null || Target.IsDead() || forceUpdateTargetTimeout <= 0.0f)
        {
            // The timeout restarts whether or not a hero is found, and a null target still
            // triggers a search every frame.
            forceUpdateTargetTimeout = ForceUpdateTargetTimeoutSeconds;

            if (!FindNewTarget())
            {
                CancelMovement();
                return;
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        if (IsDead() || GameLoader.Game == null || GameLoader.Game.IsPaused())
        {
            return;
        }

        // The animator gets its speed as the ratio of the current move speed to BaseMoveSpeed.
        BodyAnimator.MoveSpeed = Stats.StatValue(StatsDB.StatId.MoveSpeed) / BaseMoveSpeed;
        BodyAnimator.AttackSpeed = Stats.StatValue(StatsDB.StatId.AttackSpeed);

        // Nothing else runs during the spawn animation.
        if (BodyAnimator.CurrentState == CharacterAnimationState.Spawn)
        {
            return;
        }

        if (spawnedWalk)
        {
            NavMeshHit hit;
            // A zero search distance succeeds only when the unit stands on the room layer.
            // Navigation is then restricted to that layer, the spawn walk ends, and a miniboss
            // summon may start.
            if (NavMesh.SamplePosition(Position, out hit, 0.0f, GameLoader.Game.RoomLayer))
            {
                navigator.areaMask = GameLoader.Game.RoomLayer;
                isZombie = false;
                spawnedWalk = false;
                OnUnitSpawnAnimationDone();
            }

            // While the unit still walks in on a scripted path, cooldowns and AI are skipped.
            if (isZombie)
            {
                navigator.speed = Stats.StatValue(StatsDB.StatId.MoveSpeed);
                return;
            }
        }

        UpdateCooldowns();

        if (knockbackTime > 0.0f)
        {
            // Speed is the remaining offset divided by the remaining time, so the last step lands
            // exactly: with 1 unit left in 0.5 s, a 0.1 s frame moves 0.2 units, leaving 0.8 units
            // in 0.4 s. Translate moves the transform directly, bypassing the navmesh agent.
            Vector3 speed = (knockbackTargetPosition - Position) / knockbackTime;
            float moveTime = Mathf.Min(Time.deltaTime, knockbackTime);
            transform.Translate(speed * moveTime, Space.World);
            knockbackTime -= moveTime;
            return;
        }

        // AI runs only in Idle or Move; in any other animator state, such as Hit or an attack,
        // that animation finishes first.
        if (IsAIEnabled && !IsInAttakingState())
        {
            UpdateAITarget();
            if (!IsValidTarget(Target))
            {
                return; // дождемся поиска цели
            }

            // если достаточно близко - атакуем
            if (StartSpecialIfNeed())
            {
                return;
            }

            Vector3 vectorToTarget = Target.Position - Position;
            if (CanAttackTarget(false))
            {
                UpdateTargetDirection(vectorToTarget);
                StartAttack();
                // else - мы атакуем именно ЭТУ цель, останавливаемся!
            }
            else
            {
                // стоим перед целью не по центру, т.к. там может быть другой юнит, которого мы будем убивать
                Vector3 desiredPosition = GetDesiredPosition();

                // бежим к месту перед целью
                Vector3 vectorToDestination = desiredPosition - Position;
                float sqrDist = vectorToDestination.sqrMagnitude;
                // Walks only if allowed and farther away than DesiredTargetDistance; otherwise it
                // faces the target and stops.
                if (CanMove && sqrDist > DesiredTargetDistance * DesiredTargetDistance)
                {
                    vectorToDestination.Normalize();
                    UpdateTargetDirection(vectorToDestination);
                    navigator.SetDestination(desiredPosition);
                    navigator.speed = Stats.StatValue(StatsDB.StatId.MoveSpeed);
                    BodyAnimator.Walking = true;
                }
                else
                {
                    // (или мы уже достаточно близки к цели и не можем двигаться)
                    UpdateTargetDirection(vectorToTarget);
                    CancelMovement();
                }
            }
        }
    }

    public virtual void UpdateTargetDirection(Vector3 targetDirection)
    {
        // The model stays unrotated when the new facing matches DefaultDirectionRight and is
        // turned 180 degrees around Y otherwise. An x of exactly zero counts as left, so a
        // default-right model turns around.
        BodyAnimator.transform.localRotation = targetDirection.x > 0.0f == DefaultDirectionRight
            ? Quaternion.Euler(0.0f, 0.0f, 0.0f)
            : Quaternion.Euler(0.0f, 180.0f, 0.0f);

        TurnedRight = (targetDirection.x > 0.0f);
    }

    protected override void UpdateHealthIndicator()
    {
        if (this.HealthIndicator != null)
        {
            if (!IsDead())
            {
                this.HealthIndicator.gameObject.SetActive(true);
                this.HealthIndicator.UpdateHealth(Health / MaxHealth);
            }
            else
            {
                this.HealthIndicator.gameObject.SetActive(false);
            }
        }
    }

    protected void DropTarget()
    {
        if (Target)
        {
            // Unregisters from the hero's squad so the slot frees up for other enemies.
            Target.RemoveSquadMember(this);
            Target = null;
        }
    }

    protected bool IsValidTarget(BaseUnitController target)
    {
        return target && !target.IsDead();
    }

    protected bool FindNewTarget()
    {
        float bestidst = 0.0f;
        BaseHeroController closestHero = null;
        foreach (var hero in GameLoader.Game.AllHeroes)
        {
            if (!hero.IsDead())
            {
                // Distances stay squared. A hero whose squad already has more members than slots
                // gets ten times the squared distance, about 3.2 times the real one. Example: an
                // overfull hero 2 away scores 40 and loses to a free hero 5 away, who scores 25.
                float dist = (hero.Position - Position).sqrMagnitude;
                // added almost huge penalty for targets with too much squard members                       
                if (hero.GetMembersCount(SquadType) > hero.GetSlotsCount(SquadType))
                {
                    dist *= 10;
                }
                // The strict comparison keeps the first hero on a tie.
                if (closestHero == null ||
                    bestidst > dist)
                {
                    closestHero = hero;
                    bestidst = dist;
                }
            }
        }

        // связываемся с новой целью
        if (Target != closestHero)
        {
            // от старой целии отвязываемся
            DropTarget();

            // Rebinding happens only when the choice changes, so the same hero is not registered
            // twice. If no living hero exists, Target ends up null and the method returns false.
            Target = closestHero;
            if (Target)
            {
                Target.AddSquadMember(this, SquadType);
            }
        }

        return Target != null;
    }

    protected virtual bool IsInAttakingState()
    {
        return BodyAnimator.CurrentState != CharacterAnimationState.Idle &&
               BodyAnimator.CurrentState != CharacterAnimationState.Move;
    }

    private void MakeAttackInternal(bool isCritical)
    {
        // Statuses may cancel a regular attack before it lands; then no damage is dealt and the
        // cooldown is not reset.
        if (StatusesContainer.BeforeRegularAttack(isCritical))
        {
            MakeAttack(isCritical);
        }
    }

    private void AnimEventOnAttack()
    {
        MakeAttackInternal(false);
    }

    private void AnimEventOnCriticalAttack()
    {
        MakeAttackInternal(true);
    }

    private void AnimEventOnStep()
    {
        PlaySoundEffect(Sounds.GetWalking());
    }

    protected virtual void DeathFinished()
    {
        // The call that removes the enemy from the game waits for WaitForEndOfFrame, after this
        // frame's updates have run.
        StartCoroutine(DieAtEndOfFrame());
    }

    private System.Collections.IEnumerator DieAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        GameLoader.Game.onEnemyDied(this);
    }

    protected void OnUnitDie()
    {
        // The local copy means the handler cannot be cleared between the check and the call.
        var handler = OnUnitDieHandler;
        if (handler != null)
            handler(this);
    }
}
