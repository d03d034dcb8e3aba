/*
 * Loading screen that plays an intro before play starts. Start loads a voice-over for the current
 * locale, and OnSceneLoaded swaps the loading indicator for the ready one. The ready button starts
 * the ShowIntro coroutine, which plays the voice-over and intro animation and calls OnReadyToPlay
 * when it ends. Skip stops that coroutine and finishes early.
 */
using UnityEngine;
using System.Collections;

public class IntroLoadingScreen : BaseLoadingScreen
{
    public string VoiceOverFolder = "IntroVO";
    public const string PrefabName = "IntroLoadingScreen";
    GRAudioClip voiceOver;

    public GameObject ReadyIndicator;
    public GameObject LoadingIndicator;
    public GameObject IntroRoot;
    public Animator IntroAnimator;
    public GameObject SkipButton;

    bool isReady;

    IEnumerator showIntroProccess;

    protected override void Start()
    {
        // The clip is looked up as VoiceOverFolder/locale; if it is missing, only a warning is
        // logged and the intro plays silent.
        GameObject clipObject = Resources.Load<GameObject>(VoiceOverFolder + "/" + CymeVik.Localization.LOCALE);

        if (clipObject != null)
        {
            voiceOver = clipObject.GetComponent<GRAudioClip>();
        }
        else
        {
            Debug.LogWarning("Not found Voice over audio clip for intro!");
        }
        
        base.Start();
    }

    protected override void OnSceneLoaded()
    {
        isReady = true;
        
        if (LoadingIndicator)
        {
            LoadingIndicator.SetActive(false);
        }
        if (ReadyIndicator)
        {
            ReadyIndicator.SetActive(true);
        }
    }

    IEnumerator ShowIntro()
    {
        if (IntroRoot != null && IntroAnimator != null)
        {
            if(voiceOver != null)
            {
                AudioManager.Instance.PlayEffect(voiceOver);
            }
            IntroRoot.SetActive(true);
            IntroAnimator.Play("IntroTextAnimation");

            yield return null;//wait at least one frame

            // Waits until the animator's layer 0 reaches the Empty state or a transition begins.
            while ( !IntroAnimator.GetCurrentAnimatorStateInfo(0).IsName("Empty")
                 && !IntroAnimator.IsInTransition(0))
            {
                yield return null;
            }
            IntroRoot.SetActive(false);
        }

        OnReadyToPlay();
    }

    public void Skip()
    {
        StopCoroutine(showIntroProccess);
        OnReadyToPlay();
    }

    public void OnReadyButtonClick()
    {
        if (isReady)
        {
            // Cleared first so a second click cannot start another intro.
            isReady = false;

            showIntroProccess = ShowIntro();
            StartCoroutine(showIntroProccess);
        }
    }
}
