/*
 * Base class for behaviours. It caches the Transform and Renderer lookups, adds log helpers that
 * prefix each message with the type and object name, and wraps AudioManager calls for one-shot and
 * looping sound effects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour extension data structure.
/// Adding transform property as a ptimization feature.
/// </summary>
public class MonoBehaviourExt : MonoBehaviour
{
    private Transform objectTransform;
    private Renderer objectRenderer;

    public new Transform transform
    {
        get
        {
            // Unity's overloaded == makes a destroyed cached component compare as null, so the
            // lookup is repeated in that case.
            if (objectTransform == null)
            {
                if (base.transform == null)
                {
                    return null;
                }
                objectTransform = base.transform;
            }
            return objectTransform;
        }
    }

    public new Renderer renderer     {
        get
        {
            if (objectRenderer == null)
            {
                // A missing Renderer is not cached, so each access on an object without one calls
                // GetComponent again.
                if (GetComponent<Renderer>() == null)
                {
                    return null;
                }
                objectRenderer = GetComponent<Renderer>();
            }
            return objectRenderer;
        }
    }

    protected bool CheckProperty(object monoBehaviour, string propertyName)
    {
        if (monoBehaviour == null)
        {
            Error(string.Format("{0} not specified ", propertyName));
            return false;
        }
        return true;
    }

    protected void Trace(string message)
    {
        // For example, type Player on object Hero with message Start logs "Player(obj:Hero) :
        // Start ".
        Debug.Log(string.Format("{0}(obj:{1}) : {2} ", GetType().Name, name, message));
    }
    
    protected void Error(string message)
    {
        Debug.LogError(string.Format("{0}(obj:{1}) : {2} ", GetType().Name, name, message));
    }

    protected void Warning(string message)
    {
        Debug.LogWarning(string.Format("{0}(obj:{1}) : {2} ", GetType().Name, name, message));
    }

    protected void PlaySoundEffect(IGRAudioClip clip)
    {
        if (AudioManager.Instance == null)
        {
            Warning("Audio Manager instance is null");
            return;
        }
        if (clip == null)
        {
            Warning("Clips is null");
            return;
        }
        AudioManager.Instance.PlayEffect(clip);
    }

    protected string PlaySoundEffectLoop(LoopAudioClip clip)
    {
        // The looping variants return "-1" when there is nothing to play, and otherwise return the
        // string from AudioManager.
        if (clip == null)
        {
            Warning("Clips is null");
            return "-1";
        }

        return AudioManager.Instance.PlayEffectLoop(clip);
    }

    protected string PlaySoundEffectLoop(AudioClip clip)
    {
        if (clip == null)
        {
            Warning("Clips is null");
            return "-1";
        }

        return AudioManager.Instance.PlayEffectLoop(clip);
    }

    protected string PlaySoundEffectLoop(GRAudioClip clip)
    {
        if (clip == null)
        {
            Warning("Clips is null");
            return "-1";
        }
        List<AudioClip> clips = clip.GetAudioClips();
        if (clips.Count == 0)
        {
            return "-1";
        }
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        // - 1.
        return AudioManager.Instance.PlayEffectLoop(clips[UnityEngine.Random.Range(0, clips.Count)]);
    }

    /// <summary>
    /// Empty virtual hook, so derived classes can override OnDestroy and call base.
    /// </summary>
    protected virtual void OnDestroy()
    {
    }
}
