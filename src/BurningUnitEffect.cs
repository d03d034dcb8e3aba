/*
 * Fire on a unit made of several flame objects attached to random bones. Initialize hides all
 * flames and schedules a random, distinct subset, each with its own start and end time within
 * Duration. Each fixed update advances the clock and moves every flame through Wait, Flaming,
 * Stopping and Stopped. Flames that have stopped are dropped, and the effect ends when none are
 * left. StopBurning ends the effect early, either gracefully or at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurningUnitEffect : EffectPlayerBase
{
	public BurningUnitEffectFlame[] Flames;
	public int MinFlames = 4;
    public int MaxFlames = 6;
	
	private enum FlameState
	{
		Wait,
		Flaming,
		Stopping,
		Stopped,
	};
	private class ActiveFlameInfo
	{
		public BurningUnitEffectFlame Flame;
		public UnityBone.Bone ParentBone;
		public float StartDelay;
		public float EndDelay;
		
		public FlameState State;
	};
	
	public class EffectParams : EffectParamsBase
	{
		public readonly BaseUnitController TargetUnit;
		public readonly float Duration;
		
		public EffectParams(BaseUnitController targetUnit, float duration)
		{
		    TargetUnit = targetUnit;
			Duration = duration;
		}
	}
	
	private List<ActiveFlameInfo> ActiveFlames;
	
	private EffectParams Parameters;
	private float TimeSinceEffectStart;
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
	    base.InitializeInternal (prms);
	    Parameters = prms as EffectParams;
		
	    foreach (var flame in Flames)
	        flame.gameObject.SetActive(false);
		
		SelectFlames();
		TimeSinceEffectStart = 0;
	}
	
	void SelectFlames()
	{
	    BaseUnitController targetUnit = Parameters.TargetUnit;
	    // Random.Range with ints excludes its upper bound, so the defaults 4 and 6 give 4 or 5.
	    // The result is then capped at Flames.Length, so with three flames at most three are used.
	    int flamesNumber = Mathf.Clamp(Random.Range(MinFlames, MaxFlames), 0, Flames.Length);
	    List<int> randomFlames = new List<int>(Flames.Length);
		for (int i=0, iLen = Flames.Length; i<iLen; ++i)
			randomFlames.Add(i);
		// Shuffled indices make the chosen flames distinct.
		Utility.Shuffle(randomFlames);
		
	    ActiveFlames = new List<ActiveFlameInfo>(flamesNumber);
		for (int i=0; i<flamesNumber; ++i)
		{
		    UnityBone.Bone bone = targetUnit.GetRandomBoneToAttach();
			// A missing bone skips that slot, so fewer flames may run. The skipped slot can be the
			// first or the last.
			if (!bone)
				continue;
			
			int activeFlameIndex = randomFlames[i];
			BurningUnitEffectFlame flame = Flames[activeFlameIndex];
			
			// The first flame starts at once and the last ends at Duration. The others start
			// within the first half and end within the second half. Example: Duration 4 gives
			// starts in 0..2 s and ends in 2..4 s.
			float startDelayK = (i == 0) ? 0 : Random.Range(0f, 0.5f);
			float endDelayK = (i == flamesNumber - 1) ? 1 : (1f - Random.Range(0f, 0.5f));
			
			ActiveFlames.Add(new ActiveFlameInfo{
                Flame = flame, 
				ParentBone = bone, 
				StartDelay = startDelayK * Parameters.Duration,
				EndDelay = endDelayK * Parameters.Duration,
		    });
		}
	}
	
	public void StopBurning(bool forced = false)
	{
	    // Moving the clock to Duration makes every start and end delay count as reached, since all
	    // of them are at most Duration.
	    TimeSinceEffectStart = Parameters.Duration; // disable delays
		foreach (ActiveFlameInfo flame in ActiveFlames)
		{
		    if (forced) // force to disable
			{
			    // Only Flaming and Stopping flames had their bone activated, so only those bones
			    // are deactivated.
			    if (flame.State == FlameState.Flaming || flame.State == FlameState.Stopping)
				    flame.ParentBone.Activate(false);
				
				flame.Flame.gameObject.SetActive(false);
			}
			else
			{
			    // A flame still waiting never started, so it goes straight to Stopped. A burning
			    // flame stops emitting and waits in Stopping until its particles die out.
			    if (flame.State == FlameState.Wait)
				    flame.State = FlameState.Stopped;
				else if (flame.State == FlameState.Flaming)
				{
				    flame.Flame.StopFlaming();
				    flame.State = FlameState.Stopping;
				}
			}
		}
		
		if (forced)
		{
		    ActiveFlames.Clear();
			onEffectDone();
		}
	}
	
	protected void FixedUpdate()
	{
		// When the target unit is destroyed, the whole effect is torn down at once.
		if (!Parameters.TargetUnit)
		{
		    StopBurning(true);
			return;
		}
		
		// The clock advances only until it passes Duration, so the crossing tick triggers one
		// graceful stop.
		if (TimeSinceEffectStart <= Parameters.Duration)
		{
		    TimeSinceEffectStart += Time.deltaTime;
			
			if (TimeSinceEffectStart > Parameters.Duration)
		        StopBurning(false);
		}
		
		foreach (ActiveFlameInfo flame in ActiveFlames)
		{
		    switch (flame.State)
			{
			    case FlameState.Wait:
				    if (TimeSinceEffectStart >= flame.StartDelay)
					{
					    // The bone is activated and the flame placed on it before particles start,
					    // so the first particles appear at the bone.
					    flame.ParentBone.Activate(true);
						flame.Flame.transform.position = flame.ParentBone.transform.position;
				        flame.Flame.gameObject.SetActive(true);
				        flame.Flame.StartFlaming();
						flame.State = FlameState.Flaming;
					}
					break;
				
				case FlameState.Flaming:
				    if (TimeSinceEffectStart >= flame.EndDelay)
					{
					    flame.Flame.StopFlaming();
						flame.State = FlameState.Stopping;
					}
					else
					    flame.Flame.transform.position = flame.ParentBone.transform.position;
					break;
				
				case FlameState.Stopping:
				    // Waits for every particle, including those of child systems, to die before
				    // the flame is hidden.
				    if (!flame.Flame.IsAlive)
					{
					    flame.ParentBone.Activate(false);
						flame.Flame.gameObject.SetActive(false);
						flame.State = FlameState.Stopped;
					}
					break;
			}
		}
		
		// If SelectFlames found no bones, the list is empty and the effect ends on the first fixed
		// update.
		ActiveFlames.RemoveAll(flame => flame.State == FlameState.Stopped);
		if (ActiveFlames.Count == 0)
		{
		    onEffectDone();
			return;
		}
	}
}
