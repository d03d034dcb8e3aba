/// <summary>
/// Sound set whose walking clip depends on Phase. Phase 0 returns the base Walking clip and any
/// other value returns WalkingPhase2, and the controller sets Phase to 1 when it switches phase.
/// </summary>
public class AzmadeaSoundList : EnemySoundsList
{
	public GRAudioClip WalkingPhase2;
	public GRAudioClip Jump;
	public GRAudioClip Landing;
	public GRAudioClip Shoot;
	public GRAudioClip ShootBlast;
	public GRAudioClip SludgeArrive;
	public GRAudioClip SludgeArriveLoop;
	public GRAudioClip CrazyLought;
	public GRAudioClip Transition;
	public LoopAudioClip PumpingStand;
    public GRAudioClip SludgeHealing;
    public GRAudioClip SludgeHealingSpawn;

    public int Phase { get; set; }

	public override GRAudioClipBase GetWalking()
	{
		if(Phase == 0)
			return Walking;
		return WalkingPhase2;
	}
}
