using System.Collections;
using UnityEngine;

/// <summary>
/// Effect made of a particle system: it starts RootSystem when played, and StopParticles lets the
/// particles die down for a while before the effect frees itself.
/// </summary>
public abstract class ParticlesEffectBase : EffectPlayerBase
{
    public ParticleSystem RootSystem;

    protected bool StopParticlesStart { get; private set; }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        StopParticlesStart = false;
        if (RootSystem != null)
            RootSystem.Play();
    }

    /// <summary>
    /// Stops emitting at once and frees the effect after delay seconds; later calls are ignored.
    /// </summary>
    protected void StopParticles(float delay)
    {
        if (StopParticlesStart)
            return;

        StopParticlesStart = true;
        if (RootSystem != null)
            RootSystem.Stop();
        StartCoroutine(DoneAfter(delay));
    }

    private IEnumerator DoneAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        onEffectDone();
    }
}
