namespace Miscellaneous.Effects.SpineEffects
{
    /// <summary>
    /// What a Spine effect plays: nothing yet (Idle), or its "end" animation once.
    /// </summary>
    public enum EffectAnimationState
    {
        Idle,
        End
    }
}
