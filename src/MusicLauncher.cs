/*
 * On Start, either plays or stops music through AudioManager, depending on StopOnStart. Both
 * coroutines poll once per frame until AudioManager.Instance and its UISoundList exist, because
 * Unity object checks treat missing or destroyed objects as false. They then make a single call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

public class MusicLauncher : MonoBehaviourExt
{
    public bool StopOnStart;

	protected void Start () 
	{
        Debug.Log("MusicLauncher::Start");
        if (StopOnStart)
            StartCoroutine(Stop());
        else
            StartCoroutine(Play());
	}

    private IEnumerator Play()
    {
        while (!AudioManager.Instance || !AudioManager.Instance.UISoundList)
            yield return 0;

        Debug.Log("AudioManager.Instance.PlayMusic");
        AudioManager.Instance.PlayMusic();
    }

    private IEnumerator Stop()
    {
        while (!AudioManager.Instance || !AudioManager.Instance.UISoundList)
            yield return 0;

        Debug.Log("AudioManager.Instance.StopMusic");
        AudioManager.Instance.StopMusic();
    }
}
