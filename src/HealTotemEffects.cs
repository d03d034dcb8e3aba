/// <summary>
/// Holds the totem's heal cast effect and calls its AddToCache during Awake.
/// </summary>
public class HealTotemEffects : BaseEffectsHolder {

    public HealTotemCastEffect TotemCast;

    protected override void Awake() {
        base.Awake();
        TotemCast.AddToCache();
    }

}
