/*
 * Shows warning effects as hero health falls. Each HeroHealthAttentionState appears below its own
 * threshold, and its tweens get shorter the lower health goes. HeroHealthAttention applies every
 * state to each new health fraction and hides them all once health is effectively zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HeroHealthAttentionState
{
    public GameObject Object;
    public float Treshold;
    public List<UITweener> Tweeners;
    public float MinTweenAnimationTime;
    public float MaxTweenAnimationTime;

    public void RefreshValue(float currentValue)
    {
        // At or above the threshold the state is hidden.
        if (currentValue >= Treshold)
        {
            Hide();
        }
        else
        {
            Show();
            UpdateTweenersTime(currentValue);
        }            
    }

    private void UpdateTweenersTime(float currentValue)
    {
        foreach (UITweener tween in Tweeners)
        {
            // Duration runs from MinTweenAnimationTime at zero health to MaxTweenAnimationTime at
            // the threshold. For example, threshold 0.3, min 0.2, max 1.0 and health 0.15 give
            // 0.6.
            tween.duration = Mathf.Lerp(MinTweenAnimationTime, MaxTweenAnimationTime, Mathf.InverseLerp(0.0f, Treshold, currentValue));
        }
    }

    public void Show()
    {
        Object.SetActive(true);
    }

    public void Hide()
    {
        Object.SetActive(false);
    }

}

public class HeroHealthAttention : MonoBehaviourExt
{
    public List<HeroHealthAttentionState> AttentionStates;

    public void UpdateHealthValue(float health01)
    {
        foreach (HeroHealthAttentionState state in AttentionStates)
        {
            ApplyState(health01, state);
        }
    }

    protected void ApplyState(float currentValue, HeroHealthAttentionState state)
    {
        // Null entries in AttentionStates are warned about and skipped, so the remaining states
        // still update.
        if (state == null)
        {
            Warning("state == null");
            return;
        }

        // Health below 0.0001 hides every state instead of showing its strongest warning.
        if (currentValue < 0.0001)
        {
            state.Hide();
        }
        else
        {
            state.RefreshValue(currentValue);
        }
    }
}
