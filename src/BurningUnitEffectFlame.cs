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
	    // Counts as alive while emitting or while some particle still exists, including child
	    // systems.
	    get { return ParticlesRoot.IsAlive(true); }
	}
}
