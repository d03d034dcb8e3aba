// Stand-in for the Spine runtime's Unity layer: SkeletonAnimation (its AnimationState advances by Time.deltaTime * timeScale each Update and raises its callbacks).
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
    public float timeScale = 1f;

    public Spine.AnimationState state;

    /// <summary>A fresh state for this component: an instantiated copy does not share the original's.</summary>
    protected override void Awake()
    {
        state = null;
        base.Awake();
    }

    /// <summary>
    /// Rebuilds the skeleton; the state, its tracks and its subscribers stay, unless the asset's data
    /// has changed under it (then the state is a new one).
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        if (skeleton == null) return;
        var stateData = skeletonDataAsset.GetAnimationStateData();
        if (state == null || state.Data != stateData) state = new Spine.AnimationState(stateData);
    }

    protected virtual void Update()
    {
        if (skeleton == null || state == null) return;
        state.Update(Time.deltaTime * timeScale);
    }
}
