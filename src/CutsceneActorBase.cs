/*
 * Base for all cutscene actors. It hides the optional click indicator on Awake, offers helpers to
 * toggle the collider and the indicator, and leaves Attach and Dettach to subclasses. OnDestroy
 * always calls Dettach, so destroying an actor releases it.
 */
using System;
using UnityEngine;

abstract public class CutsceneActorBase : MonoBehaviour
{
    public GameObject ClickMeIndicator;
    public Action OnClick;

    protected virtual void Awake()
    {
        if (ClickMeIndicator)
        {
            ClickMeIndicator.SetActive(false);
        }
    }

    protected virtual void Start ()
    {
        
    }

    public void EnableCollider(bool enable)
    {
        // Does nothing when the object has no Collider.
        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().enabled = enable;
        }
    }

    public void EnableClickMeIndicator(bool enable)
    {
        if (ClickMeIndicator)
        {
           ClickMeIndicator.SetActive(enable);
        }
    }

    abstract public void Attach();
    abstract public void Dettach();

    protected virtual void OnDestroy()
    {
        Dettach();
    }
}
