/*
 * Plays a playlist on the attached AudioSource with optional volume fades. Play, FadeIn and
 * FadeOut only store enumerators, and Update advances play, then fade-in, then fade-out once per
 * frame, so nothing happens until the next Update. The first step of each fade cancels the other
 * fade, and setting Volume cancels a fade-in. A fade-out that finishes calls Stop, which drops all
 * three processes and clears the clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common.States;

[RequireComponent(typeof(AudioSource))]
public class GRAudioSource : MonoBehaviourExt
{
    #region public members

    /// <summary>
    /// Громкость звука
    /// </summary>
    public float Volume
    {
        get { return Player.volume; }
        set
        {
            // Dropping the fade-in keeps it from overriding the value just set.
            fadeInProcess = null;
            Player.volume = value;
        }
    }

    /// <summary>
    /// Проигрывается ли сейчас музыка
    /// </summary>
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Текущая музыка из плейлиста
    /// </summary>
    public AudioClip CurrentMusic { get; private set; }

    public string Tag { get; private set; }

    /// <summary>
    /// Включает музыку с затуханием
    /// </summary>
    public void FadeIn(float startVolume, float endVolume, float duration, List<AudioClip> musicList, string tag)
    {
        Player.volume = startVolume;
        // The play step runs before the fade step in Update, so IsPlaying is already true when the
        // fade first checks it.
        Play(musicList, true, false, tag);
        fadeInProcess = new RecursiveEnumerator(FadeInProccess(startVolume, endVolume, duration)).Engine();
    }

    /// <summary>
    /// Выключает музыку с затуханием
    /// </summary>
    public void FadeOut(float startVolume, float endVolume, float duration)
    {
        fadeOutProcess = new RecursiveEnumerator(FadeOutProccess(startVolume, endVolume, duration)).Engine();
    }

    /// <summary>
    /// Включает музыку
    /// </summary>
    public void Play(List<AudioClip> musicList, bool shuffle, bool removeFadeProcess, string tag)
    {
        playProcess = new RecursiveEnumerator(PlayMusicProcess(musicList, shuffle, removeFadeProcess)).Engine();
        Tag = tag;
    }

    /// <summary>
    /// Выключает музыку
    /// </summary>
    public void Stop()
    {
        IsPlaying = false;
        playProcess = null;
        fadeOutProcess = null;
        fadeInProcess = null;
        Player.Stop();
        Player.clip = null;
        CurrentMusic = null;
    }
    #endregion

    #region private members

    /// <summary>
    /// Процесс затухания музыки при включении
    /// </summary>
    private IEnumerator FadeInProccess(float startVolume, float endVolume, float duration)
    {
        fadeOutProcess = null;
        float t = 0;
        Player.volume = startVolume;
        // Volume starts at startVolume, and t grows by frame time over duration, clamped to 1;
        // with a duration of 2 at 60 fps that is about 120 frames. The loop ends only when volume
        // reaches endVolume, and it stops early if playback stops.
        while (Player.volume < endVolume)
        {
            if (!IsPlaying)
                yield break;
            Player.volume = Mathf.Lerp(startVolume, endVolume, t);
            t = Mathf.Clamp01(t + Time.deltaTime / duration);
            yield return 0;
        }
    }

    /// <summary>
    /// Процесс затухания музыки при выключении
    /// </summary>
    private IEnumerator FadeOutProccess(float startVolume, float endVolume, float duration)
    {
        fadeInProcess = null;
        float t = 0;
        while (Player.volume > endVolume)
        {
            if (!IsPlaying)
                yield break;
            Player.volume = Mathf.Lerp(startVolume, endVolume, t);
            t = Mathf.Clamp01(t + Time.deltaTime / duration);
            yield return 0;
        }
        // Reaching the end level stops playback entirely.
        Stop();
    }

    /// <summary>
    /// Процесс проигрывания музыки
    /// </summary>
    private IEnumerator PlayMusicProcess(List<AudioClip> musicList, bool shuffle, bool removeFadeProcess)
    {
        if (removeFadeProcess)
        {
            fadeInProcess = null;
            fadeOutProcess = null;
        }
        IsPlaying = true;
        // An empty list leaves IsPlaying false, which also ends any fade that checks it.
        if (musicList.Count == 0)
        {
            IsPlaying = false;
            yield break;
        }
        // The order is shuffled once and then repeated unchanged on every pass of the playlist.
        List<AudioClip> currentList = shuffle ? Shuffle(musicList) : musicList;

        // плейлист
        while (true)
        {
            foreach (AudioClip clip in currentList)
            {
                Player.clip = clip;
                CurrentMusic = clip;
                Player.Play();
                // Each clip gets its own length before the next one starts. The outer loop never
                // ends, so only Stop or a new Play replaces this process.
                yield return WaitSecond.WaitIgnoreTimeScale(clip.length);
            }
        }
    }

    /// <summary>
    /// Moves random picks from a copy into the output until the copy is empty, so the caller's list
    /// is untouched and each clip appears once. Random.Range with ints excludes Count.
    /// </summary>
    private List<AudioClip> Shuffle(IEnumerable<AudioClip> list)
    {
        List<AudioClip> outList = new List<AudioClip>();
        List<AudioClip> inList = new List<AudioClip>();
        inList.AddRange(list);
        while (inList.Count > 0)
        {
            int index = Random.Range(0, inList.Count);
            outList.Add(inList[index]);
            inList.RemoveAt(index);
        }
        return outList;
    }

    #endregion

    #region process management
    IEnumerator playProcess;
    IEnumerator fadeInProcess;
    IEnumerator fadeOutProcess;
    protected void Update()
    {
        if (playProcess != null)
        {
            if (!playProcess.MoveNext())
                playProcess = null;
        }
        if (fadeInProcess != null)
        {
            if (!fadeInProcess.MoveNext())
                fadeInProcess = null;
        }
        if (fadeOutProcess != null)
        {
            if (!fadeOutProcess.MoveNext())
                fadeOutProcess = null;
        }
    }
    #endregion

    #region class property
    /// <summary>
    /// Fetched with GetComponent on every access; RequireComponent ensures one exists.
    /// </summary>
    private AudioSource Player { get { return GetComponent<AudioSource>(); } }
    #endregion
}
