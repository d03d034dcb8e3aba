/// <summary>
/// Holds start, loop and end clips and a start length, which defaults to -1.
/// </summary>
public class LoopAudioClip : MonoBehaviourExt
{
    public GRAudioClip Start;
    public GRAudioClip Loop;
    public GRAudioClip End;
    public float StartLength = -1f;
}
