/*
 * Drives the required NavMeshAgent: it starts standing still with Layer4 in its area mask, walks
 * to points given to MoveTo, and gains or loses mask bits; each physics step samples the navmesh
 * area under it and traces when that area changes.
 */
using NavmeshTest;
using UnityEngine;

namespace NavmeshTest
{
	[RequireComponent(typeof (UnityEngine.NavMeshAgent))]
	public class Character : MonoBehaviourExt
	{
		private NavMeshAgent agent;

		public int Layers
		{
			get { return agent.areaMask; }
		}

		private int lastMeshLayer;

		protected void Awake ()
		{
			agent = GetComponent<NavMeshAgent>();
			agent.SetDestination(transform.position);
			
			AddLayer(Layer.Layer4);
		}

		protected void FixedUpdate ()
		{
			NavMeshHit hit;
			agent.SamplePathPosition(-1, 0.01f, out hit);
			if (hit.mask != lastMeshLayer)
			{
				Trace (string.Format("Character transiotion to Layer: {0}", (Layer) hit.mask));
				lastMeshLayer = hit.mask;
			}
		}

		public void MoveTo (Vector3 position)
		{
			agent.SetDestination(position);
		}

		public void AddLayer (Layer layer)
		{
			agent.areaMask |= (int) layer;
			Trace (string.Format("add to mask: {0}", agent.areaMask));
		}

		public void RemoveLayer (Layer layer)
		{
			// XOR clears the bit only when it is set; a bit not already in the mask gets set
			// instead.
			agent.areaMask ^= (int) layer;
			Trace(string.Format("remove from mask: {0}", agent.areaMask));
		}
	}
}
