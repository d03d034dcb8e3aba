/*
 * Runs a ranged goblin enemy with three specials, tried in fixed priority on each special check.
 * The first is a blink to the far side of a nearby target when health is low, optionally followed
 * by a powershot. The second is an illusion cast that spreads copies along z and moves the goblin
 * into one of the slots. The third is a poisoned rage status that swaps regular shots for poison
 * arrows. Animation events drive each step after its start. The isDoingTeleport and illusionCast
 * flags gate stuns, hit interrupts, attacking and moving until the sequence ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoblinEnemyController : BasicRangeController
{

    /// <summary>
    /// Used both to load the illusion prefab and as the enemy id of the spawned pack member.
    /// </summary>
    public const string IllusionEnemyId = "GoblinIllusion";

    /// <summary>
    /// Hand bone that every arrow, poison arrow and powershot starts from. It is looked up in
    /// Start.
    /// </summary>
    UnityBone.Bone attachArrowBoneBegin;
    /// <summary>
    /// Seconds left until a blink is allowed. Start sets it to the full delay, so no blink happens
    /// in the first BlinkDelaySeconds.
    /// </summary>
    float BlinkDelay;
    bool isDoingTeleport;
    /// <summary>
    /// Captured when the blink starts and read later by the animation handlers, so the move and the
    /// shot use blink-time positions even if the target has moved since.
    /// </summary>
    Vector3 powershotTeleportPosition, powershotTargetPosition;

    float illusionCooldown;
    /// <summary>
    /// True from the illusion cast start until the spawn coroutine finishes. While it is set, the
    /// goblin cannot attack or move.
    /// </summary>
    bool illusionCast;

    /// <summary>
    /// Illusion slots lie on the goblin's x at evenly spaced z values between these bounds. Their
    /// absolute minimum is also the navmesh search radius.
    /// </summary>
    public float MinSpawnIllusionZ;
    public float MaxSpawnIllusionZ;

    /// <summary>
    /// Illusions from the latest cast. They are killed when a new cast spawns more and when the
    /// goblin dies.
    /// </summary>
    List<BaseUnitController> illusions = new List<BaseUnitController>();

    float PoisonedRageCooldown;

    GoblinStats goblinStats { get { return (GoblinStats)Stats; } }

    public GoblinEffects goblinEffects { get { return (GoblinEffects)UnitEffects; } }

    /// <summary>
    /// Reports invulnerable only when the base does and neither a blink nor an illusion cast is
    /// under way.
    /// </summary>
    public override bool isInvulnerable()
    {
        return base.isInvulnerable() && !isDoingTeleport && !illusionCast;
    }

    protected override bool InterruptByHit()
    {
        return base.InterruptByHit() && !isDoingTeleport && !illusionCast;
    }

    /// <summary>
    /// The direction check is still left to the base; this only adds the block during an illusion
    /// cast.
    /// </summary>
    protected override bool CanAttackTarget(bool checkDirection)
    {
        return base.CanAttackTarget(checkDirection) && !illusionCast;
    }

    protected override bool CanMove { get { return base.CanMove && !illusionCast; } }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new GoblinStats(level);
    }

    /// <summary>
    /// The specials rely on these subscriptions: Special1 start moves the goblin, Special1 end
    /// chains the powershot, Special2 fires it and Special3 spawns illusions.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        (((GoblinSkeletonAnimation)BodyAnimator)).AnimEventOnSpecial1Start += new System.Action(AnimEventOnSpecial1Start);
        ((GoblinSkeletonAnimation)BodyAnimator).Special1Finished += new System.Action(AnimEventOnSpecial1Finished);
        ((GoblinSkeletonAnimation)BodyAnimator).AnimEventOnSpecial2Start += new System.Action(AnimEventOnSpecial2);
        ((GoblinSkeletonAnimation)BodyAnimator).AnimEventOnSpecial3 += new System.Action(SpawnIllusions);
    }

    protected override void Start()
    {
        base.Start();

        attachArrowBoneBegin = BoneManager["roght_hand1"];

        attachArrowBoneBegin.Activate(true);

        BlinkDelay = goblinStats.BlinkDelaySeconds;
        illusionCooldown = goblinStats.IllusionCooldown;
        PoisonedRageCooldown = goblinStats.PoisonedRageCooldown;
    }

    /// <summary>
    /// Only a stun that starts during a blink is dropped. Un-stunning always reaches the base.
    /// </summary>
    protected override void onStunned(bool stunned)
    {
        if (stunned && isDoingTeleport)
        {
            return;
        }

        base.onStunned(stunned);
    }

    protected override bool CheckBoneForAttachArrow(UnityBone.Bone bone)
    {
        return UnityBone.BoneTranslator.BoneForArrowGoblin.Contains(bone.Name);
    }

    /// <summary>
    /// Each timer stops counting once it reaches zero or below. For example, 0.01 left with a 0.016
    /// frame gives -0.006, and the timer stays there until it is reset.
    /// </summary>
    protected override void UpdateCooldowns()
    {
        if (BlinkDelay > 0f)
        {
            BlinkDelay -= Time.deltaTime;
        }

        if (illusionCooldown > 0f)
        {
            illusionCooldown -= Time.deltaTime;
        }

        if (PoisonedRageCooldown > 0f)
        {
            PoisonedRageCooldown -= Time.deltaTime;
        }

        base.UpdateCooldowns();
    }

    /// <summary>
    /// Blink and illusion each take the whole check when they start. Poisoned rage only attaches a
    /// status, so the base special logic still runs after it.
    /// </summary>
    protected override bool StartSpecialIfNeed()
    {
        if (StartBlinkIfNeeded())
        {
            return true;
        }

        if (StartIllusionIfNeed())
        {
            return true;
        }

        StartPoisonedRageIfNeed();

        return base.StartSpecialIfNeed();
    }

    /// <summary>
    /// Damage is rolled here, and the arrow flies from the hand bone to the target's arrow pivot at
    /// AttackBulletSpeed.
    /// </summary>
    protected override void spawnBullet(bool isCritical)
    {
        float dmg = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));
        EffectsManager.PlayEffect( goblinEffects.Arrow,
                                      attachArrowBoneBegin.transform.position,
                                      new GoblinArrowEffect.EffectParams(dmg,
                                                                         isCritical,
                                                                         Target.getArrowsAttacksPivot(),
                                                                         AttackBulletSpeed,
                                                                         this
                                                                       )
                                      );
    }

    protected override void StartAttack()
    {
        base.StartAttack();
    }

    /// <summary>
    /// The cooldown test against float.Epsilon lets a timer that has just reached zero pass. The
    /// direction is not checked, so the status can start while the goblin faces away.
    /// </summary>
    void StartPoisonedRageIfNeed()
    {
        if (goblinStats.PoisonedRageEnabled && PoisonedRageCooldown < float.Epsilon && CanAttackTarget(false))
        {
            PoisonedRageCooldown = goblinStats.PoisonedRageCooldown;

            StatusesContainer.AttachStatus(
                new GoblinPoisonedRageStatus(goblinStats.PoisonedRageDuration, goblinEffects.PoisonedRage));
        }
    }

    /// <summary>
    /// Called by the poisoned rage status in place of a regular shot. Base damage is scaled by
    /// PoisonedRageBaseDamageFactor, and the critical flag is passed as false. The tick duration is
    /// the inverse of the tick rate; for example, 4 ticks per second gives 0.25 s.
    /// </summary>
    public void SpawnPoisonBullet(bool isCritical)
    {
        if (Target && !Target.IsDead())
        {
            float dmg = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) 
                        * goblinStats.PoisonedRageBaseDamageFactor;

            EffectsManager.PlayEffect(
                goblinEffects.PoisonArrow,
                attachArrowBoneBegin.transform.position,
                new GoblinPoisonArrowEffect.PoisonArrowParametrs(dmg, 
                        false,
                        Target.getArrowsAttacksPivot(),
                        AttackBulletSpeed, 
                        this, 
                        1.0f / goblinStats.PoisonedRageTicksPerSecond,
                        goblinStats.PoisonedRageTickDamage,
                        goblinStats.PoisonedRageTicksCount));
        } 
    }

    /// <summary>
    /// Starts a blink only when the delay has run out, blink is enabled, a live target exists, the
    /// health ratio is at most BlinkMaxHelthFactor, and the target is within BlinkMaxDistance.
    /// </summary>
    bool StartBlinkIfNeeded()
    {

        if ( BlinkDelay <= 0 && goblinStats.BlinkEnabled && Target != null && !Target.IsDead())
        {
            // используем hp
            float health = Health / MaxHealth;

            if (health <= goblinStats.BlinkMaxHelthFactor)
            {
                
                
                Vector3 dirToTarget = Target.Position - Position;
                float sqrDist = dirToTarget.sqrMagnitude;

                // Squared distances are compared, so no square root is needed.
                if (sqrDist <= goblinStats.BlinkMaxDistance * goblinStats.BlinkMaxDistance)
                {
                        UpdateTargetDirection(dirToTarget);
                        CancelMovement();
                        (((GoblinSkeletonAnimation)BodyAnimator)).Special1();
                        BlinkDelay = goblinStats.BlinkDelaySeconds;

                        powershotTargetPosition = Target.Position;

                        // The first try is the far side of the target on x. For example, with the
                        // goblin at x=0, the target at 5 and an offset of 2, it tries x=7, then
                        // x=3 on a miss. If both find no navmesh within the agent radius, the
                        // goblin blinks in place.
                        Vector3 boffset = new Vector3((dirToTarget.x > 0 ? goblinStats.BlinkTargetOffset : -goblinStats.BlinkTargetOffset),
                                                      0,
                                                      0);
                        Vector3 warpPos = powershotTargetPosition + boffset;

                        NavMeshHit hitInfo;
                        bool result = NavMesh.SamplePosition(warpPos, out hitInfo, navigator.radius, navigator.areaMask);

                        if (result)
                        {
                            powershotTeleportPosition = hitInfo.position;
                        }
                        else
                        {
                            warpPos = powershotTargetPosition + new Vector3((dirToTarget.x > 0 ? -goblinStats.BlinkTargetOffset : goblinStats.BlinkTargetOffset),
                                                                            0,
                                                                            0);
                            result = NavMesh.SamplePosition(warpPos, out hitInfo, navigator.radius, navigator.areaMask);

                            if (result)
                            {
                                powershotTeleportPosition = hitInfo.position;
                            }
                            else
                            {
                                powershotTeleportPosition = Position;
                            }
                        }

                        // Both ends play their effects now, but the goblin is only moved when the
                        // Special1 start event fires.
                        EffectsManager.PlayEffect(goblinEffects.TeleportFrom, transform.position, new OneShotEffect.EffectParams(true));
                        EffectsManager.PlayEffect(goblinEffects.TeleportTo, powershotTeleportPosition, new OneShotEffect.EffectParams(true));
                            
                        // Set until AnimEventOnSpecial2, or the blink end without powershot, clears it;
                        // while set, stuns and hit interrupts are ignored.
                        isDoingTeleport = true;
                        return true;
                    }
            }
        }

        return false;
    }


    /// <summary>
    /// The jump is a direct transform move to the chosen point, facing the target position stored
    /// at blink start. Every living hero is told about it.
    /// </summary>
    void AnimEventOnSpecial1Start()
    {
        transform.position = powershotTeleportPosition;
        UpdateTargetDirection(powershotTargetPosition - powershotTeleportPosition);

        BabbleController.Say(Gameplay.Scripts.Bubbles.CharacterBabble.Emotion1);
        foreach(var hero in GameLoader.Game.AllHeroes)
        {
            if(!hero.IsDead()) hero.OnEnemyTeleported(this);
        }
    }

    /// <summary>
    /// Without powershot, the blink ends here. Otherwise the teleport flag stays set until the shot
    /// fires.
    /// </summary>
    void AnimEventOnSpecial1Finished()
    {
        if (goblinStats.PowershotEnabled)
        {
            CancelMovement();
            (((GoblinSkeletonAnimation)BodyAnimator)).Special2();
        }
        else
        {
            isDoingTeleport = false;
        }
    }

    /// <summary>
    /// The shot goes along x toward the stored target side; a zero x difference counts as right.
    /// All statuses on the goblin are cleared before the teleport flag drops.
    /// </summary>
    void AnimEventOnSpecial2()
    {
        bool rightOriented = (powershotTargetPosition - powershotTeleportPosition).x >= 0;

        EffectsManager.PlayEffect(
            goblinEffects.PowershotArrow,
            attachArrowBoneBegin.transform.position,
            new GoblinPowershotArrowEffect.PowershotEffectParams(
                this,
                rightOriented,
                goblinStats.PowershotBulletSpeed, 
                goblinStats.PowershotDamageMin, goblinStats.PowershotDamageMax,
                goblinStats.PowershotBulletMaxDistance,
                goblinStats.PowershotBulletStunDuration));
        BabbleController.Say(Gameplay.Scripts.Bubbles.CharacterBabble.Emotion2);
        StatusesContainer.ClearAllStatuses();
        isDoingTeleport = false;
    }

    /// <summary>
    /// Only starts the cast animation and blocks movement. The cooldown is reset and the illusions
    /// appear only when the Special3 event runs the coroutine.
    /// </summary>
    bool StartIllusionIfNeed()
    {
        if (illusionCooldown <= 0f && goblinStats.IllusionEnabled && Target != null && !Target.IsDead() &&
            Vector3.Distance(Target.Position, Position) <= goblinStats.IllusionSpawnAlarmDistance
            )
        {
            (((GoblinSkeletonAnimation)BodyAnimator)).Special3();
            illusionCast = true;
            CancelMovement();
            return true;
        }

        return false;
    }

    void SpawnIllusions()
    {
        StartCoroutine(SpawnIllusionsProccess());
    }

    /// <summary>
    /// Fills IllusionCount + 1 slots, 0.1 s apart. For example, a z range of -3 to 3 with 2
    /// illusions gives step 3 and slots at -3, 0 and 3. Each slot moves the goblin there with
    /// chance 1/IllusionCount until it has moved once, and the last slot always does if none did.
    /// Every other slot gets an illusion.
    /// </summary>
    IEnumerator SpawnIllusionsProccess()
    {
        KillSpawnedIllusions();
        illusionCooldown = goblinStats.IllusionCooldown;

        float curSpawnIllusionZ = MinSpawnIllusionZ,
              step = (MaxSpawnIllusionZ - MinSpawnIllusionZ) / goblinStats.IllusionCount;

        bool ownerWasRelocated = false;

        for (int i = 0; i < (goblinStats.IllusionCount + 1); ++i)
        {
            Vector3 spawnPosition = new Vector3(Position.x, 0, curSpawnIllusionZ);
            NavMeshHit hit;
            NavMesh.SamplePosition(spawnPosition, out hit, Mathf.Abs(MinSpawnIllusionZ), GetWalkableMask());
            // Fallback order is the mirrored z, then z=0, each searched within |MinSpawnIllusionZ|
            // on walkable areas.
            if (!hit.hit)
            {
                // Симметричное положение
                spawnPosition = new Vector3(Position.x, 0, -curSpawnIllusionZ);
                NavMesh.SamplePosition(spawnPosition, out hit, Mathf.Abs(MinSpawnIllusionZ), GetWalkableMask());

                if (!hit.hit)
                {
                    spawnPosition = new Vector3(Position.x, 0, 0);
                    NavMesh.SamplePosition(spawnPosition, out hit, Mathf.Abs(MinSpawnIllusionZ), GetWalkableMask());
                }
            }

            // A slot with no navmesh hit is skipped entirely. If that is the last slot and the
            // goblin has not moved yet, it stays where it was.
            if (!hit.hit)
            {
                Debug.LogError("WTF!!??");
            }
            else
            {
                spawnPosition = hit.position;

                if (!ownerWasRelocated &&
                    (Random.Range(0f, 1f) < (1.0f / goblinStats.IllusionCount) || i == goblinStats.IllusionCount /*Last*/))
                {
                    ownerWasRelocated = true;
                    transform.position = spawnPosition;
                    CancelMovement();

                    if (Target != null && !Target.IsDead())
                    {
                        UpdateTargetDirection(Target.Position - Position);
                    }

                    // After facing the target, the current target is dropped.
                    DropTarget();
                }
                else
                {
                    EffectsManager.PlayEffect(goblinEffects.IllusionSpawn, spawnPosition, new OneShotEffect.EffectParams(true));

                    illusions.Add(SpawnIllusion(spawnPosition));
                }
            }

            curSpawnIllusionZ += step;

            yield return new WaitForSeconds(0.1f);
        }

        illusionCast = false;
    }

    /// <summary>
    /// The illusion's health fraction copies the goblin's, clamped to 0.1–1. For example, a goblin
    /// at 5% gives an illusion at 10% of its own max. It shares level, skin and bounds prefab and
    /// gives no rewards. If spawning fails, null is returned and later skipped by the liveness
    /// check.
    /// </summary>
    BaseEnemyController SpawnIllusion(Vector3 position)
    {
        float health = Mathf.Clamp(Health / MaxHealth, 0.1f, 1f);
        GameLoader.Instance.LoadEnemyPrefab(IllusionEnemyId);

        var pack = new MissionsDB.PackMember() { EnemyId = IllusionEnemyId, Level = goblinStats.Level, SpawnDelaySeconds = 0, SkinName = BodyAnimator.SkinName };

        BaseEnemyController newIllusion = GameLoader.Game.EnemySpawner.SpawnEnemy(pack, null, position);
        {
            if(newIllusion)
            {
                if (Target != null && !Target.IsDead())
                {
                    newIllusion.UpdateTargetDirection(Target.Position - position);
                }

                newIllusion.EnemyBoundsPrefab = EnemyBoundsPrefab;
                newIllusion.SetHealth(health * newIllusion.MaxHealth);
                newIllusion.ExcludedFromRewards = true;
            }
        }

        return newIllusion;
    }

    /// <summary>
    /// Illusions are killed before the base death handling runs.
    /// </summary>
    public override void onDie()
    {
        KillSpawnedIllusions();
        base.onDie();
    }

    /// <summary>
    /// Only illusions that still exist and are alive get onDie. The list is emptied either way.
    /// </summary>
    protected virtual void KillSpawnedIllusions()
    {
        if (illusions != null)
        {
            foreach (var illusion in illusions)
            {
                if (illusion && !illusion.IsDead())
                {
                    illusion.onDie();
                }
            }

            illusions.Clear();
        }
    }
}
