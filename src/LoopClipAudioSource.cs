/*
 * Plays one looping sound at a time on the attached AudioSource: an optional opening clip, a loop
 * held until Stop is called, then an optional closing clip. Play refuses while IsBusy or without a
 * loop clip; otherwise it stores a process that Update advances each frame. Stop only raises a
 * flag that the process waits on. IsBusy clears once the closing clip starts, so Play can run
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using Common.States;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LoopClipAudioSource : MonoBehaviourExt
{
    #region public members

    private int tagIndex = -1;
    private static int idIncrement = 0;

    public string Id
    {
        get
        {
            // Ids come from a shared counter on first read, so the first player to read its Id
            // gets LoopPlayer#1, and players that are never read take no number.
            if (tagIndex == -1)
            {
                idIncrement++;
                tagIndex = idIncrement;
            }
            return "LoopPlayer#" + tagIndex;
        }
    }

    /// <summary>
    /// Проигрователь занят. Дождитесят окончания звука
    /// </summary>
    public bool IsBusy { get; private set; }

    /// <summary>
    /// Громкость
    /// </summary>
    public float Volume
    {
        get { return Player.volume; }
        set { Player.volume = value; }
    }
    #endregion

    #region private members
    protected void Update()
    {
        if (playProcess != null)
        {
            if (!playProcess.MoveNext())
                playProcess = null;
        }
    }

    protected IEnumerator PlayProcess(AudioClip startClip, AudioClip loopClip, AudioClip endClip, float startLengthS)
    {
        if (startClip != null)
        {
            Player.PlayOneShot(startClip);
            // A negative start length falls back to the opening clip's own length, so the default
            // of -1 waits for that clip to finish.
            yield return WaitSecond.Wait(startLengthS < 0 ? startClip.length : startLengthS);
        }
        Player.clip = loopClip;
        Player.Play();
        yield return WaitCondition.While(() => !isSkip);
        Player.Stop();
        if (endClip != null)
            Player.PlayOneShot(endClip);
        IsBusy = false;
    }

    IEnumerator playProcess;
    bool isSkip;

    /// <summary>
    /// Проигрывает бесконечный звук
    /// </summary>
    public void Play(AudioClip clip)
    {
        Play(null, clip, null, -1f);
    }

    /// <summary>
    /// Проигрывает зацикленный звук: начальный (необязательный), повторяющийся и конечный (необязательный)
    /// </summary>
    public void Play(AudioClip startClip, AudioClip loopClip, AudioClip endClip, float startLengthS)
    {
        if (IsBusy)
        {
            Warning("Play loop clip on busy player");
            return;
        }
        if (loopClip == null)
        {
            Warning("Play loop null clip");
            return;
        }

        IsBusy = true;
        // isSkip is reset so that a Stop from an earlier run doesn't end this loop at once.
        isSkip = false;

        playProcess = new RecursiveEnumerator(PlayProcess(startClip, loopClip, endClip, startLengthS)).Engine();
    }

    /// <summary>
    /// Останавливает зацикленный звук и проигрывает конечный
    /// </summary>
    public void Stop()
    {
        isSkip = true;
    }

    #endregion

    #region class property
    private AudioSource Player { get { return GetComponent<AudioSource>(); } }
    #endregion
}
