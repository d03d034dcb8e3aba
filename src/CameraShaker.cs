/*
 * Plays a shake animation on this object's Animation component, picking one of two assigned clips
 * by enum or taking a clip directly; each clip is registered under its own name on first use, then
 * played by name.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviourExt
{
    public AnimationClip CommonShake = null;
    public AnimationClip LittleHit = null;

    public enum CameraShakeType
    {
        Common,
        LittleHit
    }

    public void Shake(CameraShakeType shakeType)
    {
        switch (shakeType)
        {
            case CameraShakeType.Common:
                Shake(CommonShake);
                break;
            case CameraShakeType.LittleHit:
                Shake(LittleHit);
                break;
            default:
                // Reached only by an enum value cast from an integer that names neither member.
                Error("Shake type not found");
                break;
        }
    }

    public void Shake(AnimationClip clip)
    {
        if (clip == null)
        {
            Warning("clip == null");
            return;
        }

        var existingClip = GetComponent<Animation>().GetClip(clip.name);

        if (existingClip == null)
        {
            GetComponent<Animation>().AddClip(clip, clip.name);
        }

        GetComponent<Animation>().enabled = true;
        GetComponent<Animation>().Play(clip.name);
    }
}
