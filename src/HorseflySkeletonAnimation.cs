/// <summary>
/// Skeleton animation controller for horsefly
/// </summary>
public class HorseflySkeletonAnimation : BaseCharacterSkeletonAnimation 
{
    #region PUBLIC_PROPERTIES

    /// <summary>
    /// While this is set, the continuous animation is held on a looping Special2 in place of the
    /// base behaviour.
    /// </summary>
    public bool Special2Active;
    #endregion

    #region PROTECTED

    protected override void ProcessingContinuesAnimation()
    {
        if (Special2Active)
        {
            // if animation already playing
            if (PlayingState == CharacterAnimationState.Special2 &&
                CurDirection == Direction)
                return;

            ApplyState(CharacterAnimationState.Special2, true);
        }
        else
        {
            base.ProcessingContinuesAnimation();
        }
    }

    #endregion

    #region PUBLIC_API

    /// <summary>
    /// Critical attack plays the regular attack
    /// </summary>
	public override void CriticalAttack ()
	{
		Attack();
	}

    #endregion
}
