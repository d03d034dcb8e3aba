/// <summary>
/// Holds the troll power-hit and hunting-net effects, calling AddToCache on both in Awake.
/// </summary>
public class TrollEffects : BaseEffectsHolder {

    public TrollPowerHitEffect PowerHit;
    public TrollHuntingNetBulletEffect HuntingNet;

    protected override void Awake() {
        base.Awake();

        PowerHit.AddToCache();
        HuntingNet.AddToCache();
    }

}
