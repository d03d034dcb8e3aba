using UnityEngine;

/// <summary>
/// Drives a hero without a player: a henchman, or the player's avatar in auto battle. Each frame it
/// keeps a target (the nearest living enemy, or the one or the point given by SetTarget), lets the
/// hero's subclass choose a spot and specials, and otherwise attacks the target when in reach or
/// walks to the spot.
/// </summary>
[RequireComponent(typeof(NavMeshAgent)), RequireComponent(typeof(BaseHeroController))]
public abstract class BaseHenchmanAI : HeroInputController
{
    /// <summary>
    /// An automatically chosen target is re-chosen this often, so the AI turns to a closer enemy.
    /// </summary>
    private const float ForceUpdateTargetTimeoutSeconds = 1f;
    /// <summary>
    /// The walk stops this close to the desired position.
    /// </summary>
    private const float DesiredPositionAccuracy = 0.3f;
    /// <summary>
    /// With no enemy a henchman walks back to the avatar once farther away than this.
    /// </summary>
    private const float FollowAvatarDistance = 3f;

    protected BaseHeroController Hero { get; private set; }
    protected HudController HUD { get; private set; }
    protected BaseEnemyController TargetEnemy { get; private set; }
    /// <summary>
    /// Where the hero should stand this frame; UpdateDesiredPosition may move it relative to the
    /// target.
    /// </summary>
    protected Vector3 DesiredPosition;

    protected bool IsPlayerAvatar
    {
        get { return Hero.IsPlayerAvatar; }
    }

    private NavMeshAgent navigator;
    private bool forcedTarget;
    private bool hasTargetPosition;
    private Vector3 targetPosition;
    private float forceUpdateTargetTimeout;

    /// <summary>
    /// Chooses DesiredPosition for a valid TargetEnemy.
    /// </summary>
    protected abstract void UpdateDesiredPosition();

    /// <summary>
    /// Starts at most one special; true when one was started.
    /// </summary>
    protected abstract bool UpdateUseSkills();

    protected virtual void Awake()
    {
        Hero = GetComponent<BaseHeroController>();
        navigator = GetComponent<NavMeshAgent>();
        HUD = GameLoader.Game.UI.HUD;
        IsActive = true;
    }

    protected bool IsValidTarget(BaseEnemyController enemy)
    {
        return enemy && !enemy.IsDead();
    }

    protected void Update()
    {
        if (!IsActive || Hero.IsDead() || !GameLoader.Game || !GameLoader.Game.IsGameInProgress)
            return;

        UpdateTarget();

        // Nothing new starts while an attack or special plays, except in the combo window.
        if (Hero.IsInAttackingState() && !Hero.IsAttackTransition)
            return;

        DesiredPosition = GetDefaultPosition();
        UpdateDesiredPosition();

        if (UpdateUseSkills())
            return;

        if (IsValidTarget(TargetEnemy))
        {
            Hero.SetDesiredDirection(TargetEnemy.Position - Hero.Position);
            if (Hero.CanAttackTarget(TargetEnemy))
            {
                Hero.StartAttack();
                return;
            }
        }

        if (!Hero.IsImmobilized())
        {
            UpdateMove();
        }
    }

    private Vector3 GetDefaultPosition()
    {
        if (hasTargetPosition)
            return targetPosition;

        // A henchman with nothing to fight stays by the player's avatar.
        var avatar = GameLoader.Game.SpawnedPlayer;
        if (!IsPlayerAvatar && avatar && !avatar.IsDead() && !IsValidTarget(TargetEnemy) &&
            (avatar.Position - Hero.Position).sqrMagnitude > FollowAvatarDistance * FollowAvatarDistance)
        {
            return avatar.Position;
        }
        return Hero.Position;
    }

    private void UpdateMove()
    {
        var direction = DesiredPosition - Hero.Position;
        if (direction.sqrMagnitude > DesiredPositionAccuracy * DesiredPositionAccuracy)
        {
            navigator.speed = Hero.GetMoveSpeed();
            navigator.SetDestination(DesiredPosition);

            direction.Normalize();
            Hero.SetDesiredDirection(direction);
            Hero.SetCurrentVelocity(navigator.speed * direction);
            Hero.StartWalking();
        }
        else
        {
            // The point given by SetTarget or GotoNextRoom is reached.
            hasTargetPosition = false;
            Hero.CancelMovement();
        }
    }

    private void UpdateTarget()
    {
        if (TargetEnemy != null && !IsValidTarget(TargetEnemy))
        {
            ResetTarget();
        }

        // A target or point given from outside is kept; an own choice is reviewed every second.
        if (forcedTarget || hasTargetPosition)
            return;

        forceUpdateTargetTimeout -= Time.deltaTime;
        if (TargetEnemy != null && forceUpdateTargetTimeout > 0f)
            return;

        forceUpdateTargetTimeout = ForceUpdateTargetTimeoutSeconds;
        TargetEnemy = FindNearestEnemy();
    }

    /// <summary>
    /// Invulnerable enemies count five times farther, enemies still walking in from their spawn
    /// are skipped.
    /// </summary>
    private BaseEnemyController FindNearestEnemy()
    {
        BaseEnemyController best = null;
        var bestDistance = 0f;
        foreach (var enemy in GameLoader.Game.AllEnemies)
        {
            if (!IsValidTarget(enemy) || enemy.IsSpawnedWalk())
                continue;

            var distance = (enemy.Position - Hero.Position).sqrMagnitude;
            if (enemy.isInvulnerable())
                distance *= 5;

            if (best == null || distance < bestDistance)
            {
                best = enemy;
                bestDistance = distance;
            }
        }
        return best;
    }

    public override void SetTarget(BaseEnemyController target, Vector3 position)
    {
        TargetEnemy = target;
        forcedTarget = target != null;
        // With no enemy the point itself is the goal.
        hasTargetPosition = target == null;
        targetPosition = position;
    }

    public override void ResetTarget()
    {
        TargetEnemy = null;
        forcedTarget = false;
        forceUpdateTargetTimeout = 0f;
    }

    public override void OnEnemyTeleported(BaseEnemyController enemy)
    {
        if (TargetEnemy == enemy)
        {
            ResetTarget();
        }
    }

    public override void OnDamageReceived(float damage, BaseUnitController sender, BaseUnitController.DamageAttackType attackType)
    {
    }

    public override void GotoNextRoom()
    {
        if (GameLoader.Game.CurrentRoom.enabled)
        {
            SetTarget(null, GameLoader.Game.CurrentRoom.RoomTrigger.bounds.center);
        }
    }
}
