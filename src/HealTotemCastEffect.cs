/// <summary>
/// One-shot visual played by the totem each time it pulses a heal.
/// </summary>
public class HealTotemCastEffect : OneShotEffect {
}
