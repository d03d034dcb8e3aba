/// <summary>
/// Spine Skeleton animation controller for golem
/// </summary>
public class GolemSkeletonAnimation : BaseCharacterSkeletonAnimation 
{
    #region PUBLIC_API

    public bool IsElectricForm()
    {
        return SkinName == "skin2";
    }

    /// <summary>
    /// With skin "skin2" the death clip is Death2, played as a one-shot, and IsDead is set here
    /// directly; any other skin uses the base Die.
    /// </summary>
    public override void Die ()
    {
        if (IsElectricForm())
        {
            ChangeToOneShootState (CharacterAnimationState.Death2);
            IsDead = true;
       }
       else
       {
            base.Die();
       }
    }

    #endregion
}
