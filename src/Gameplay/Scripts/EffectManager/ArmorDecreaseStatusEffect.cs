namespace Gameplay.Scripts.EffectManager
{
    /// <summary>
    /// Looping effect shown on a unit whose armor is decreased (ArmorDecreaseStatus).
    /// </summary>
    public class ArmorDecreaseStatusEffect : LoopEffect
    {
    }
}
