/// <summary>
/// Clips every enemy plays; BaseEnemyController requires this component. Subclasses add the clips
/// of their specials and may pick the clip per call (e.g. by phase).
/// </summary>
public class EnemySoundsList : MonoBehaviourExt
{
    public GRAudioClipBase Walking;
    public GRAudioClipBase Attack;
    public GRAudioClipBase CriticalAttack;
    public GRAudioClipBase Hit;
    public GRAudioClipBase Death;

    public virtual GRAudioClipBase GetWalking()
    {
        return Walking;
    }

    public virtual GRAudioClipBase GetAttack()
    {
        return Attack;
    }

    /// <summary>
    /// Falls back to the regular attack clip when no critical one is set.
    /// </summary>
    public virtual GRAudioClipBase GetCriticalAttack()
    {
        return CriticalAttack != null ? CriticalAttack : Attack;
    }
}
