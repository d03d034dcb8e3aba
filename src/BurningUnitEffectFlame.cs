using UnityEngine;

public class BurningUnitEffectFlame : MonoBehaviour
{
    public ParticleSystem ParticlesRoot;
	
	public void StartFlaming()
	{
	    ParticlesRoot.Play(true);
	}
	public void StopFlaming()
	{
	    ParticlesRoot.Stop(true);
	}
	
	public bool IsAlive
	{
	    // Counts as alive only while playing and some particle still exists, including child
	    // systems.
	    get { return ParticlesRoot.isPlaying && ParticlesRoot.IsAlive(true); }
	}
}
