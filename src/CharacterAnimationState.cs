/// <summary>
/// Names each animation state a character can take; values are implicit, so Idle is zero and the
/// default, and inserting a member renumbers every member after it.
/// </summary>
public enum CharacterAnimationState
{
    Idle, Move, Run, Hit, Attack, Knockback, Death, Special1, Special2, Special3, Attack2, Attack3, Attack4, AttackCritical, AttackCritical2,ComboFinal, Stun, PhaseTransition,
    Special1Start, Special1Stop, Special1End, Tired, Win, Appear, Disappear, Special4, Special4Start, Special4Stop, Jump, Landing, HealShoot, StartStand, LoopStand, EndStand,
    StartPumpingStand, LoopPumpingStand, EndPumpingStand, Volley, Special2_1, Special2_2, Resurrection, Death2, Death3, Spawn, Talk, Custom
}
