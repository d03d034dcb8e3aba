/// <summary>
/// Three boundary modes, implicitly numbered, with Clamp as zero and the default.
/// </summary>
public enum CurvyClamping
{
    Clamp,
    Loop,
    PingPong
}
