/*
 * Drives a blacksmith progress animation through an Animator. Show restarts it, OnSuccess or
 * OnFailed sets the outcome parameters, and the finishing step hides the object and calls the done
 * handler.
 */
using System;
using UnityEngine;

public class BlacksmithProgressAnimator : MonoBehaviour
{
    private Animator animator = null;
    public Action onAnimationDoneHandler { get; set; }

    protected void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Show()
    {
        // Activating first matters: on a first activation Unity runs Awake, which fills animator
        // before the calls below.
        gameObject.SetActive(true);

        //reset state
        animator.SetBool("finished", false);
        animator.SetBool("failed", false);
        animator.SetBool("success", false);

        animator.Play("Start");
    }

    public void OnSuccess()
    {
        animator.SetBool("finished", true);
        animator.SetBool("success", true);
    }

    public void OnFailed()
    {
        animator.SetBool("finished", true);
        animator.SetBool("failed", true);
    }

    private void OnAnimationFinished()
    {
        animator.StopPlayback();

        gameObject.SetActive(false);
        
        if (onAnimationDoneHandler != null)
            onAnimationDoneHandler();
    }

}
