/*
 * Runs one saw attack along a line. Init picks the right- or left-moving saw, mirrors the line's
 * offset and facing to match, and stores damage, speed and timing. Launch then starts a coroutine
 * with three phases: draw the trail, fly the saw until it stops, and erase the trail. Each phase
 * plays a looping sound that is stopped when its wait ends, and IsWork stays true from Launch
 * until the trail has fully hidden. Init must run before Launch, because the coroutine relies on
 * currentSaw and the stored values.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class SawLine : MonoBehaviourExt
{
    private float timeTrailSawShow;
    private float damage;
    private BaseUnitController sender;
    private Saw currentSaw;
    private float sawSpeed;

    public SawTrail SawTrail;
    public Saw SawToRight;
    public Saw SawToLeft;
    public Transform StartPosition;
    public Transform EndPosition;
    public float FromLeftOffestX = 16;
    public float FromRightOffestX = -16;

    public GRAudioClip LineDrawSound;
    public GRAudioClip SawMove;

    public bool IsWork { get; private set; }

    protected void Awake()
    {
        CheckProperty(SawTrail, "SawTrail");
        CheckProperty(SawToRight, "SawToRight");
        CheckProperty(SawToLeft, "SawToLeft");
        CheckProperty(StartPosition, "StartPosition");
        CheckProperty(EndPosition, "EndPosition");
    }

    public void Init(bool rightDirection, float timeTrailSawShow, float damage, float sawSpeed, BaseUnitController sender)
    {
        // The right-moving setup uses FromRightOffestX (default -16) and a yaw of 180, while the
        // left-moving setup uses FromLeftOffestX (default 16) and a yaw of 0.
        if (rightDirection)
        {
            currentSaw = SawToRight;

            SawToLeft.gameObject.SetActive(false);
            SawToRight.gameObject.SetActive(true);

            transform.localPosition = new Vector3(FromRightOffestX, transform.localPosition.y, transform.localPosition.z);
            transform.localRotation = Quaternion.Euler(transform.localRotation.x, 180, transform.localRotation.z);
        }
        else
        {
            currentSaw = SawToLeft;

            SawToLeft.gameObject.SetActive(true);
            SawToRight.gameObject.SetActive(false);

            transform.localPosition = new Vector3(FromLeftOffestX, transform.localPosition.y, transform.localPosition.z);
            transform.localRotation = Quaternion.Euler(transform.localRotation.x, 0, transform.localRotation.z);

        }

        this.timeTrailSawShow = timeTrailSawShow;
        this.damage = damage;
        this.sawSpeed = sawSpeed;
        this.sender = sender;

        // Clears any trail left from a previous run so the next Show starts from nothing.
        SawTrail.ForceHide();
    }

    public void Launch()
    {
        IsWork = true;
        StartCoroutine(LaunchInternal());
    }

    private IEnumerator LaunchInternal()
    {
        var soundId = AudioManager.Instance.PlayEffectLoop(LineDrawSound.GetAudioClips().First());
        SawTrail.Show(timeTrailSawShow);
        // Polled once per frame; SawTrail clears InTransition only after every part has finished
        // fading in.
        while (SawTrail.InTransition)
            yield return 0;
        AudioManager.Instance.StopLoopClip(soundId);

        soundId = AudioManager.Instance.PlayEffectLoop(SawMove.GetAudioClips().First());
        if (currentSaw == SawToRight)
        {
            var end = EndPosition.localPosition;
            // For the right-moving saw, the end X is negated, so an end at local (10, 2, 0)
            // becomes (-10, 2, 0).
            var endForSawRight = new Vector3(-end.x, end.y, end.z);
            currentSaw.Launch(StartPosition.localPosition, endForSawRight, sawSpeed, damage, sender);
        }
        else
        {
            currentSaw.Launch(StartPosition.localPosition, EndPosition.localPosition, sawSpeed, damage, sender);
        }
        
        // Saw.Update clears IsWork once the saw passes its end point, which ends this phase.
        while (currentSaw.IsWork)
            yield return 0;
        AudioManager.Instance.StopLoopClip(soundId);

        soundId = AudioManager.Instance.PlayEffectLoop(LineDrawSound.GetAudioClips().First());
        SawTrail.Hide(timeTrailSawShow);
        while (SawTrail.InTransition)
            yield return 0;
        AudioManager.Instance.StopLoopClip(soundId);
        
        // Cleared only after the hide transition, so the whole attack, including the trail
        // fade-out, counts as working.
        IsWork = false;
    }
}
