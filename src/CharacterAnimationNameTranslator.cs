/*
 * Converts between a character's animation state plus facing and the Spine clip names used on the
 * skeleton, in both directions. GetName picks a base name such as "attack_left" by state and
 * direction, then hands it to ApplyAnimationPhase, which may append "_phase" and a phase string.
 * GetState and GetDirection run the reverse: each first calls RemovePostfix to strip that suffix,
 * then matches the bare name against the same constants. The public event-name constants are
 * compared by skeleton controllers, such as the goblin one, against the names of Spine events
 * fired during clips. The class holds no state, so every method is a plain lookup on its
 * arguments.
 */
using UnityEngine;

/// <summary>
/// Class translates human readabe string body states to regular animaton names
/// </summary>
public static class CharacterAnimationNameTranslator
{
	#region NAMES

	/// <summary>
	/// The idle left name.
	/// </summary>
	private const string IdleLeftName = "idle_left";

	/// <summary>
	/// The idle right name.
	/// </summary>
	private const string IdleRightName = "idle_right";

	/// <summary>
	/// The move left name.
	/// </summary>
	private const string MoveLeftName = "move_left";

	/// <summary>
	/// The move right name.
	/// </summary>
	private const string MoveRightName = "move_right";

    /// <summary>
    /// The run left name.
    /// </summary>
	private const string RunLeftName = "run_left";

	/// <summary>
	/// The run right name.
	/// </summary>
	private const string RunRightName = "run_right";

    /// <summary>
    /// The hit left name.
    /// </summary>
	private const string HitLeftName = "hit_left";

	/// <summary>
	/// The hit right name.
	/// </summary>
	private const string HitRightName = "hit_right";

    /// <summary>
    /// The attack left name.
    /// </summary>
	private const string AttackLeftName = "attack_left";

	/// <summary>
	/// The attack right name.
	/// </summary>
	private const string AttackRightName = "attack_right";

    /// <summary>
    /// The death left name.
    /// </summary>
	private const string DeathLeftName = "death_left";

	/// <summary>
	/// The death right name.
	/// </summary>
	private const string DeathRightName = "death_right";

    /// <summary>
    /// The death2 left name.
    /// </summary>
	private const string Death2LeftName = "death2_left";

    /// <summary>
    /// The death2 right name.
    /// </summary>
	private const string Death2RightName = "death2_right";

    /// <summary>
    /// The death3 left name.
    /// </summary>
    private const string Death3LeftName = "death3_left";

    /// <summary>
    /// The death3 right name.
    /// </summary>
    private const string Death3RightName = "death3_right";

    /// <summary>
    /// The knockback left name
    /// </summary>
    private const string KnockbackLeftName = "knockback_left";

    /// <summary>
    /// The knockback right name
    /// </summary>
    private const string KnockbackRightName = "knockback_right";

    /// <summary>
    /// The attack2 left name.
    /// </summary>
	private const string Attack2LeftName = "attack2_left";

	/// <summary>
	/// The attack2 right name.
	/// </summary>
	private const string Attack2RightName = "attack2_right";

    /// <summary>
    /// The attack3 left name.
    /// </summary>
	private const string Attack3LeftName = "attack3_left";

	/// <summary>
	/// The attack3 right name.
	/// </summary>
	private const string Attack3RightName = "attack3_right"; 

    /// <summary>
    /// The attack4 left name.
    /// </summary>
	private const string Attack4LeftName = "attack4_left";

	/// <summary>
	/// The attack4 right name.
	/// </summary>
	private const string Attack4RightName = "attack4_right";

	/// <summary>
	/// The critical left name.
	/// </summary>
	private const string AttackCriticalLeftName = "attackCritical_left";

	/// <summary>
	/// The critical right name.
	/// </summary>
	private const string AttackCriticalRightName = "attackCritical_right";

	/// <summary>
	/// The critical 2 left name.
	/// </summary>
	private const string AttackCritical2LeftName = "attackCritical2_left";

	/// <summary>
	/// The critical 2 right name.
	/// </summary>
	private const string AttackCritical2RightName = "attackCritical2_right";

	/// <summary>
	/// The final combo left name.
	/// </summary>
	private const string FinalComboLeftName = "finalCombo_left";

	/// <summary>
	/// The final combo right name.
	/// </summary>
	private const string FinalComboRightName = "finalCombo_right";

    /// <summary>
    /// The spec1 left name.
    /// </summary>
	private const string Special1LeftName = "special1_left";

    /// <summary>
    /// The spec1 right name.
    /// </summary>
	private const string Special1RightName = "special1_right";

    /// <summary>
    /// The spec1 start left name.
    /// </summary>
    private const string Special1StartLeftName = "special1Start_left";

    /// <summary>
    /// The spec1 start right name.
    /// </summary>
    private const string Special1StartRightName = "special1Start_right";

    /// <summary>
    /// The spec1 stop left name.
    /// </summary>
    private const string Special1StopLeftName = "special1Stop_left";

    /// <summary>
    /// The spec1 stop right name.
    /// </summary>
    private const string Special1StopRightName = "special1Stop_right";

    /// <summary>
    /// The spec1 end left name.
    /// </summary>
    private const string Special1EndLeftName = "special1End_left";

    /// <summary>
    /// The spec1 end right name.
    /// </summary>
    private const string Special1EndRightName = "special1End_right";

    /// <summary>
    /// The spec2 left name.
    /// </summary>
	private const string Special2LeftName = "special2_left";

    /// <summary>
    /// The spec2 right name.
    /// </summary>
	private const string Special2RightName = "special2_right";

    /// <summary>
    /// The spec2.1 left name.
    /// </summary>
    private const string Special21LeftName = "special2a_left";

    /// <summary>
    /// The spec2.1 right name.
    /// </summary>
    private const string Special21RightName = "special2a_right";

    /// <summary>
    /// The spec2.2 left name.
    /// </summary>
    private const string Special22LeftName = "special2b_left";

    /// <summary>
    /// The spec2.2 right name.
    /// </summary>
    private const string Special22RightName = "special2b_right";

    /// <summary>
    /// The spec3 left name.
    /// </summary>
	private const string Special3LeftName = "special3_left";

    /// <summary>
    /// The spec3 right name.
    /// </summary>
	private const string Special3RightName = "special3_right";

    /// <summary>
    /// The spec4 left name.
    /// </summary>
	private const string Special4LeftName = "special4_left";

    /// <summary>
    /// The spec4 right name.
    /// </summary>
	private const string Special4RightName = "special4_right";

    /// <summary>
    /// The spec4 start left name.
    /// </summary>
    private const string Special4StartLeftName = "special4Start_left";

    /// <summary>
    /// The spec4 start right name.
    /// </summary>
    private const string Special4StartRightName = "special4Start_right";

    /// <summary>
    /// The spec4 stop left name.
    /// </summary>
    private const string Special4StopLeftName = "special4Stop_left";

    /// <summary>
    /// The spec4 stop right name.
    /// </summary>
    private const string Special4StopRightName = "special4Stop_right";

    /// <summary>
    /// The stun left name.
    /// </summary>
	private const string StunLeftName = "stun_left";

	/// <summary>
	/// The stun right name.
	/// </summary>
	private const string StunRightName = "stun_right";
	
    /// <summary>
    /// The PhaseTransition right name.
    /// </summary>
    private const string PhaseTransitionRightName = "phaseTransition_right";

	/// <summary>
	/// The PhaseTransition left name.
	/// </summary>
	private const string PhaseTransitionLeftName = "phaseTransition_left";

    /// <summary>
    /// Every clip name here and above is a base word plus a "_left" or "_right" suffix. GetName,
    /// GetState and GetDirection each switch on these constants, so a new pair of clip names has to
    /// be added to all three switches to round-trip. C# rejects two case labels with the same
    /// value, so every constant must stay distinct.
    /// </summary>
    private const string TiredRightName = "tired_right";
    private const string TiredLeftName = "tired_left";
    private const string WinRightName = "win_right";
    private const string WinLeftName = "win_left";
	private const string DisappearanceRightName = "disappear_right";
	private const string DisappearanceLeftName = "disappear_left";
	private const string AppearanceRightName = "appear_right";
	private const string AppearanceLeftName = "appear_left";
	private const string JumpRightName = "jump_right";
	private const string JumpLeftName = "jump_left";
	private const string LandingRightName = "landing_right";
	private const string LandingLeftName = "landing_left";
	private const string HealShootRightName = "healShoot_right";
	private const string HealShootLeftName = "healShoot_left";
	// Stand animation
	private const string StartStandRightName = "startStand_right";
	private const string StartStandLeftName = "startStand_left";
	/// <summary>
	/// The stand sequence is split into start, loop and end names, each mapped to its own state
	/// (StartStand, LoopStand, EndStand) rather than to one state with phases.
	/// </summary>
	private const string LoopStandRightName = "loopStand_right";
	private const string LoopStandLeftName = "loopStand_left";
	private const string EndStandRightName = "endStand_right";
	private const string EndStandLeftName = "endStand_left";
	// Pumping anumation
	private const string StartPumpingStandRightName = "startPumping_right";
	private const string StartPumpingStandLeftName = "startPumping_left";
	/// <summary>
	/// The strings say "Pumping" while the constants and states say PumpingStand; it is the string
	/// values that have to exist as clip names in the skeleton data.
	/// </summary>
	private const string LoopPumpingStandRightName = "loopPumping_right";
	private const string LoopPumpingStandLeftName = "loopPumping_left";
	private const string EndPumpingStandRightName = "endPumping_right";
	private const string EndPumpingStandLeftName = "endPumping_left";

	private const string VolleyRightName = "volley_right";
	private const string VolleyLeftName = "volley_left";
	/// <summary>
	/// Resurrection has only a right-facing name, so GetName returns it for either direction and
	/// GetState has a single label for it.
	/// </summary>
	private const string ResurrectionRightName = "resurrection_right";
	private const string TalkRightName = "talk_right";
	private const string TalkLeftName = "talk_left";

	#endregion

    #region EvensNames

    /// <summary>
    /// These are public so controllers can compare the name of each fired Spine event against them
    /// in a switch. That comparison is exact and case-sensitive, so each string must equal the
    /// event name authored in the skeleton data character for character.
    /// </summary>
    public const string AnimationEventOnAttack = "animEventDoAttack";
    public const string AnimationEventOnAttack2 = "animEventDoAttack2";
    public const string AnimationEventOnAttack3 = "animEventDoAttack3";
    public const string AnimationEventOnAttack4 = "animEventDoAttack4";
    public const string AnimationEventOnAttackTransition = "animEventDoAttackTransition";
	public const string AnimationEventOnCriticalAttack = "animEventDoCriticalAttack";
	public const string AnimationEventOnCriticalAttack2 = "animEventDoCriticalAttack2";
	public const string AnimationEventOnFinishCombo = "animEventDoFinishCombo";
	public const string AnimationEventOnSpecialAttack1 = "animEventDoSpecialAttack1";
	public const string AnimationEventOnSpecialAttack2 = "animEventDoSpecialAttack2";
	public const string AnimationEventOnSpecialAttack3 = "animEventDoSpecialAttack3";
	public const string AnimationEventOnSpecialAttack4 = "animEventDoSpecialAttack4";

	/// <summary>
	/// The Start variants are separate event names from the plain special-attack ones above;
	/// GoblinSkeletonAnimation raises its own C# events for the first two.
	/// </summary>
	public const string AnimationEventOnSpecialAttack1Start = "animEventDoSpecialAttack1Start";
	public const string AnimationEventOnSpecialAttack2Start = "animEventDoSpecialAttack2Start";
	public const string AnimationEventOnSpecialAttack3Start = "animEventDoSpecialAttack3Start";
	public const string AnimationEventOnSpecialAttack4Start = "animEventDoSpecialAttack4Start";


	public const string AnimationEventOnStep = "animEventDoStep";
	/// <summary>
	/// The last three do not share the "animEventDo" prefix of the others; only the exact string
	/// matters when they are matched.
	/// </summary>
	public const string AnimationEventLandingBlast = "animEventLandingBlast";
    public const string AnimationEventJump = "animEventJump";
    public const string AnimationEventDeathFall = "animEventDeathFall";

    #endregion

    /// <summary>
    /// The phase postfix template.
    /// </summary>
    public const string PhasePostfixTemplate = "_phase";

    #region PUBLIC_API

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="state">State.</param>
    /// <param name="direction">Direction.</param>
    /// <param name="phase">Phase.</param>
    public static string GetName(CharacterAnimationState state, CharacterDirection direction, string phase)
	{
        // animName is assigned on every path through the switch, default included, which C#
        // requires before it is passed to ApplyAnimationPhase.
        string animName;
		// Most cases pick the _left constant only when direction equals CharacterDirection.Left,
		// and any other direction value yields the _right name. Example: state Attack3 with
		// direction Right gives "attack3_right".
		switch (state) 
		{
			case CharacterAnimationState.Idle:
			animName = direction == CharacterDirection.Left ? IdleLeftName : IdleRightName;
			break;
			case CharacterAnimationState.Move:
			animName = direction == CharacterDirection.Left ? MoveLeftName : MoveRightName;
			break;
			case CharacterAnimationState.Run:
                animName = direction == CharacterDirection.Left ? RunLeftName : RunRightName;
			break;
			case CharacterAnimationState.Hit:
                animName = direction == CharacterDirection.Left ? HitLeftName : HitRightName;
			break;
			case CharacterAnimationState.Death:
                animName = direction == CharacterDirection.Left ? DeathLeftName : DeathRightName;
			break;
			case CharacterAnimationState.Death2:
                animName = direction == CharacterDirection.Left ? Death2LeftName : Death2RightName;
			break;
		    case CharacterAnimationState.Death3:
				animName = direction == CharacterDirection.Left ? Death3LeftName : Death3RightName;
			break;
			case CharacterAnimationState.Attack:
                animName = direction == CharacterDirection.Left ? AttackLeftName : AttackRightName;
			break;
			case CharacterAnimationState.Attack2:
				animName = direction == CharacterDirection.Left ? Attack2LeftName : Attack2RightName;
			break;
			case CharacterAnimationState.Attack3:
				animName = direction == CharacterDirection.Left ? Attack3LeftName : Attack3RightName;
			break;
			case CharacterAnimationState.Attack4:
				animName = direction == CharacterDirection.Left ? Attack4LeftName : Attack4RightName;
			break;
			case CharacterAnimationState.AttackCritical:
				animName = direction == CharacterDirection.Left ? AttackCriticalLeftName : AttackCriticalRightName;
			break;
			case CharacterAnimationState.AttackCritical2:
				animName = direction == CharacterDirection.Left ? AttackCritical2LeftName : AttackCritical2RightName;
			break;
			case CharacterAnimationState.ComboFinal:
				animName = direction == CharacterDirection.Left ? FinalComboLeftName : FinalComboRightName;
			break;
			case CharacterAnimationState.Special1:
				animName = direction == CharacterDirection.Left ?  Special1LeftName : Special1RightName;
			break;
			case CharacterAnimationState.Special2:
                animName = direction == CharacterDirection.Left ? Special2LeftName : Special2RightName;
			break;
		    case CharacterAnimationState.Special2_1:
				// Special2_1 and Special2_2 map to clip names ending in "2a" and "2b", so the
				// string values, not the state or constant names, are what the skeleton must
				// contain.
				animName = direction == CharacterDirection.Left ? Special21LeftName : Special21RightName;
			break;
			case CharacterAnimationState.Special2_2:
				animName = direction == CharacterDirection.Left ? Special22LeftName : Special22RightName;
			break;
			case CharacterAnimationState.Special3:
				animName = direction == CharacterDirection.Left ? Special3LeftName : Special3RightName;
			break;
			case CharacterAnimationState.Special4:
				animName = direction == CharacterDirection.Left ? Special4LeftName : Special4RightName;
			break;
		    case CharacterAnimationState.Special1Start:
				animName = direction == CharacterDirection.Left ? Special1StartLeftName : Special1StartRightName;
			break;
		    case CharacterAnimationState.Special1Stop:
				animName = direction == CharacterDirection.Left ? Special1StopLeftName : Special1StopRightName;
			break;
		    case CharacterAnimationState.Special1End:
				animName = direction == CharacterDirection.Left ? Special1EndLeftName : Special1EndRightName;
			break;
            case CharacterAnimationState.Special4Start:
                animName = direction == CharacterDirection.Left ? Special4StartLeftName : Special4StartRightName;
                break;
            case CharacterAnimationState.Special4Stop:
                animName = direction == CharacterDirection.Left ? Special4StopLeftName : Special4StopRightName;
                break;
			case CharacterAnimationState.Stun:
				animName = direction == CharacterDirection.Left ? StunLeftName : StunRightName;
			break;
		    case CharacterAnimationState.Knockback:
				animName = direction == CharacterDirection.Left ? KnockbackLeftName : KnockbackRightName;
			break;
			case CharacterAnimationState.PhaseTransition:
				animName = direction == CharacterDirection.Left ? PhaseTransitionLeftName : PhaseTransitionRightName;
			break;
		    case CharacterAnimationState.Tired:
                animName = direction == CharacterDirection.Left ? TiredLeftName : TiredRightName;
		    break;
            case CharacterAnimationState.Win:
                animName = direction == CharacterDirection.Left ? WinLeftName : WinRightName;
            break;
		    case CharacterAnimationState.Disappear:
				animName = direction == CharacterDirection.Left ? DisappearanceLeftName : DisappearanceRightName;
		    break;
            case CharacterAnimationState.Appear:
				animName = direction == CharacterDirection.Left ? AppearanceLeftName : AppearanceRightName;
		    break;
            case CharacterAnimationState.Jump:
				animName = direction == CharacterDirection.Left ? JumpLeftName : JumpRightName;
			break;
		    case CharacterAnimationState.Landing:
				animName = direction == CharacterDirection.Left ? LandingLeftName : LandingRightName;
			break;
			case CharacterAnimationState.HealShoot:
				animName = direction == CharacterDirection.Left ? HealShootLeftName : HealShootRightName;
			break;
			case CharacterAnimationState.StartStand:
				animName = direction == CharacterDirection.Left ? StartStandLeftName : StartStandRightName;
			break;
			case CharacterAnimationState.LoopStand:
				animName = direction == CharacterDirection.Left ? LoopStandLeftName : LoopStandRightName;
			break;
			case CharacterAnimationState.EndStand:
				animName = direction == CharacterDirection.Left ? EndStandLeftName : EndStandRightName;
			break;
			case CharacterAnimationState.StartPumpingStand:
				animName = direction == CharacterDirection.Left ? StartPumpingStandLeftName : StartPumpingStandRightName;
			break;
			case CharacterAnimationState.LoopPumpingStand:
				animName = direction == CharacterDirection.Left ? LoopPumpingStandLeftName : LoopPumpingStandRightName;
			break;
			case CharacterAnimationState.EndPumpingStand:
				animName = direction == CharacterDirection.Left ? EndPumpingStandLeftName : EndPumpingStandRightName;
			break;
			case CharacterAnimationState.Volley:
				animName = direction == CharacterDirection.Left ? VolleyLeftName : VolleyRightName;
			break;
			case CharacterAnimationState.Resurrection:
				// Direction is ignored here: both facings get "resurrection_right".
				animName = ResurrectionRightName;
			break;
			case CharacterAnimationState.Talk:
				animName = direction == CharacterDirection.Left ? TalkLeftName : TalkRightName;
			break;
			// A state without a case of its own lands here and gets an idle clip name instead of
			// an exception, so an unmapped state still plays something.
			default:
                // idle
                animName = direction == CharacterDirection.Left ? IdleRightName : IdleLeftName;
            break;
		}

        // The phase is applied after the switch, so every name, the fallback included, can carry
        // it. Example: GetName(Attack2, Left, "2") first gives "attack2_left" and then
        // "attack2_left_phase2"; with phase null or "" the result stays "attack2_left".
        return ApplyAnimationPhase(animName, phase);
	}


    /// <summary>
    /// Applies the animation phase.
    /// </summary>
    /// <returns>The animation phase.</returns>
    /// <param name="animName">Animation name.</param>
    /// <param name="phase">Phase.</param>
    public static string ApplyAnimationPhase(string animName, string phase)
    {
        // Null and empty phases are treated the same and leave the name untouched, so callers
        // without a phase can pass either.
        if (!string.IsNullOrEmpty(phase))
        {
            // The suffix is "_phase" followed by the phase text exactly as given, with no
            // separator or check. RemovePostfix later cuts at the last "_phase", so a phase whose
            // own text contains "_phase" is not fully removed again.
            animName += PhasePostfixTemplate + phase;
        }

        return animName;
    }

	/// <summary>
	/// Gets the state.
	/// </summary>
	/// <returns>The state.</returns>
	/// <param name="stateName">State name.</param>
	public static CharacterAnimationState GetState(string stateName)
	{
        // remove phase postfix
        stateName = RemovePostfix(stateName);

		// Left and right names fall through to the same state, so the facing is dropped here and
		// has to be read with GetDirection from the same string. Matching is exact and
		// case-sensitive, so "Idle_Left" would reach default.
		switch (stateName)
		{
			case IdleLeftName:
			case IdleRightName:
				return CharacterAnimationState.Idle;
			case MoveLeftName:
			case MoveRightName:
				return CharacterAnimationState.Move;
		    case RunLeftName:
		    case RunRightName:
		            return CharacterAnimationState.Run;
			case HitLeftName:
			case HitRightName:
				return CharacterAnimationState.Hit;
            case KnockbackLeftName:
            case KnockbackRightName:
				return CharacterAnimationState.Knockback;
			case DeathLeftName:
			case DeathRightName:
				return CharacterAnimationState.Death;
		    case Death2LeftName:
		    case Death2RightName:
				return CharacterAnimationState.Death2;
		    case Death3LeftName:
		    case Death3RightName:
				return CharacterAnimationState.Death3;
			case AttackLeftName:
			case AttackRightName:
				return CharacterAnimationState.Attack;
			case Attack2LeftName:
			case Attack2RightName:
				return CharacterAnimationState.Attack2;
			case Attack3LeftName:
			case Attack3RightName:
				return CharacterAnimationState.Attack3;
			case Attack4LeftName:
			case Attack4RightName:
				return CharacterAnimationState.Attack4;
			case AttackCriticalLeftName:
			case AttackCriticalRightName:
				return CharacterAnimationState.AttackCritical;
			case AttackCritical2LeftName:
			case AttackCritical2RightName:
				return CharacterAnimationState.AttackCritical2;
			case FinalComboLeftName:
			case FinalComboRightName:
				return CharacterAnimationState.ComboFinal;
			case Special1LeftName:
		    case Special1RightName:
				return CharacterAnimationState.Special1;
			case Special2LeftName:
            case Special2RightName:
				return CharacterAnimationState.Special2;
		    case Special21LeftName:
		    case Special21RightName:
				return CharacterAnimationState.Special2_1;
		    case Special22LeftName:
		    case Special22RightName:
				return CharacterAnimationState.Special2_2;
			case Special3LeftName:
		    case Special3RightName:
				return CharacterAnimationState.Special3;
			case Special4LeftName:
		    case Special4RightName:
				return CharacterAnimationState.Special4;
		    case Special1StartLeftName:
		    case Special1StartRightName:
				return CharacterAnimationState.Special1Start;
		    case Special1StopLeftName:
		    case Special1StopRightName:
				return CharacterAnimationState.Special1Stop;
		    case Special1EndLeftName:
		    case Special1EndRightName:
				return CharacterAnimationState.Special1End;
            case Special4StartLeftName:
            case Special4StartRightName:
                return CharacterAnimationState.Special4Start;
            case Special4StopLeftName:
            case Special4StopRightName:
                return CharacterAnimationState.Special4Stop;
            case StunLeftName:
			case StunRightName:
				return CharacterAnimationState.Stun;
		    case TiredLeftName:
		    case TiredRightName:
				return CharacterAnimationState.Tired;
			case PhaseTransitionLeftName:
			case PhaseTransitionRightName:
				return CharacterAnimationState.PhaseTransition;
		    // victory
		    case WinLeftName:
		    case WinRightName:
				return CharacterAnimationState.Win;

            case DisappearanceLeftName:
            case DisappearanceRightName:
				return CharacterAnimationState.Disappear;
		    case AppearanceLeftName:
		    case AppearanceRightName:
				return CharacterAnimationState.Appear;
			case JumpLeftName:
            case JumpRightName:
				return CharacterAnimationState.Jump;
		    case LandingLeftName:
		    case LandingRightName:
				return CharacterAnimationState.Landing;
			case HealShootLeftName:
			case HealShootRightName:
				return CharacterAnimationState.HealShoot;
			case StartStandLeftName:
			case StartStandRightName:
				return CharacterAnimationState.StartStand;
			case LoopStandLeftName:
			case LoopStandRightName:
				return CharacterAnimationState.LoopStand;
			case EndStandLeftName:
			case EndStandRightName:
				return CharacterAnimationState.EndStand;
			case StartPumpingStandLeftName:
			case StartPumpingStandRightName:
				return CharacterAnimationState.StartPumpingStand;
			case LoopPumpingStandLeftName:
			case LoopPumpingStandRightName:
				return CharacterAnimationState.LoopPumpingStand;
			case EndPumpingStandLeftName:
			case EndPumpingStandRightName:
				return CharacterAnimationState.EndPumpingStand;
			case VolleyLeftName:
			case VolleyRightName:
				return CharacterAnimationState.Volley;
			case ResurrectionRightName:
				return CharacterAnimationState.Resurrection;
			case TalkRightName:
			case TalkLeftName:
				return CharacterAnimationState.Talk;
			// Unknown names, the empty string included, are not treated as an error: a warning
			// with the already stripped name is logged and Idle is returned, so the result alone
			// cannot tell a real idle clip from an unrecognised one. A null name never gets here,
			// because RemovePostfix throws on it first.
			default:
				Debug.LogWarning("Unknown animation state '" + stateName + "' (ignored)");
				return CharacterAnimationState.Idle;
		}
	}

    /// <summary>
    /// Removes the postfix.
    /// </summary>
    /// <returns>The postfix.</returns>
    /// <param name="stateName">State name.</param>
    public static string RemovePostfix(string stateName)
    {
        // The ordinal search compares characters exactly, without culture or case rules, and
        // LastIndexOf finds the final occurrence. Example: for "attack2_left_phase2" the match is
        // at index 12, and Remove(12) returns "attack2_left". A null stateName throws
        // NullReferenceException on this call.
        var postfixIndex = stateName.LastIndexOf(PhasePostfixTemplate,System.StringComparison.Ordinal);
        // The test is greater than zero, so a string that starts with "_phase" (match at index 0)
        // is returned unchanged, as is a name with no match (index -1).
        if (postfixIndex > 0)
        {
            // Remove with one argument drops everything from the index to the end, so the phase
            // text after the suffix goes with it.
            return stateName.Remove(postfixIndex);
        }

        return stateName;
    }

    /// <summary>
    /// Gets the direction.
    /// </summary>
    /// <returns>The direction.</returns>
    /// <param name="stateName">State name.</param>
    public static CharacterDirection GetDirection(string stateName)
	{
        // remove phase postfix
		stateName = RemovePostfix(stateName);

		// Only the facing is decided here: names are grouped by suffix, not by state. A name that
		// matches none of the listed labels, unknown strings included, falls to the default.
		switch (stateName)
		{
			case IdleLeftName:
			case MoveLeftName:
                case RunLeftName:
			case HitLeftName:
			case DeathLeftName:
			case Death2LeftName:
			case Death3LeftName:
            case KnockbackLeftName:
			case AttackLeftName:
			case Attack2LeftName:
			case Attack3LeftName:
			case Attack4LeftName:
			case AttackCriticalLeftName:
			case AttackCritical2LeftName:
			case FinalComboLeftName:
			case Special1LeftName:
			case Special2LeftName:
		    case Special21LeftName:
		    case Special22LeftName:
			case Special3LeftName:
			case Special4LeftName:
		    case Special1StartLeftName:
		    case Special1StopLeftName:
            case Special4StartLeftName:
            case Special4StopLeftName:
            case StunLeftName:
			case PhaseTransitionLeftName:
		    case TiredLeftName:
                    case WinLeftName:
		    case DisappearanceLeftName:
		    case AppearanceLeftName:
                    case JumpLeftName:
		    case LandingLeftName:
			case HealShootLeftName:
			case StartStandLeftName:
			case LoopStandLeftName:
			case EndStandLeftName:
			case StartPumpingStandLeftName:
			case LoopPumpingStandLeftName:
			case EndPumpingStandLeftName:
			case VolleyLeftName:
			case TalkLeftName:
				return CharacterDirection.Left;
			// This group is the only path that returns Right, so a right-facing name missing from
			// it is reported as Left.
			case IdleRightName:
			case MoveRightName:
                    case RunRightName:
			case HitRightName:
			case DeathRightName:
			case Death2RightName:
			case Death3RightName:
			case KnockbackRightName:
			case AttackRightName:
			case Attack2RightName:
			case Attack3RightName:
			case Attack4RightName:
			case AttackCriticalRightName:
			case AttackCritical2RightName:
			case FinalComboRightName:
			case Special1RightName:
			case Special2RightName:
		    case Special21RightName:
		    case Special22RightName:
			case Special3RightName:
			case Special4RightName:
		    case Special1StartRightName:
		    case Special1StopRightName:
		    case Special1EndRightName:
            case Special4StartRightName:
            case Special4StopRightName:
            case StunRightName:
			case PhaseTransitionRightName:
		    case TiredRightName:
            case WinRightName:
		    case DisappearanceRightName:
		    case AppearanceRightName:
            case JumpRightName:
		    case LandingRightName:
			case HealShootRightName:
			case StartStandRightName:
			case LoopStandRightName:
			case EndStandRightName:
			case StartPumpingStandRightName:
			case LoopPumpingStandRightName:
			case EndPumpingStandRightName:
			case VolleyRightName:
			case TalkRightName:
				return CharacterDirection.Right;

			// Unlike GetState, the fallback logs nothing and reports Left.
			default:
				return CharacterDirection.Left;
		}
	}

    #endregion
}
