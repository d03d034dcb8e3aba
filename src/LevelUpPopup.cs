/*
 * Shows a popup that plays its tween and a level-up sound on Show, then hides itself on a click or
 * when its animation reports completion, keeping Shown in step with the object's active state.
 */
using UnityEngine;

public class LevelUpPopup : MonoBehaviour
{
    public bool Shown { get; private set; }

    public UIPanel Popup;

    public void Show()
    {
        Shown = true;
        gameObject.SetActive(true);
        UIPlayTween pt = GetComponent<UIPlayTween>();
        pt.Play(true);
        AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.LevelUpPopup);
    }

    void Hide()
    {
        Shown = false;
        gameObject.SetActive(false);
    }

    protected void Awake()
    {
        Shown = false;
    }

    public void onClick()
    {
        Hide();
    }

    void OnAnimationDone()
    {
        Hide();
    }
    
}
