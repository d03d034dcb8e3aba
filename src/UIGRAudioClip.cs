using UnityEngine;

/// <summary>
/// Звук на нажатие кнопки
/// </summary>
public class UIGRAudioClip : MonoBehaviourExt
{
    public GRAudioClip ValidPress;
    public GRAudioClip InvalidPress;

    /// <summary>
    /// Есть ли у компонента  и его владельца подходящие компоненты для проигрывания звука
    /// </summary>
    bool canPlay
    {
        get
        {
            // A disabled component or a disabled UIButton on the same object plays InvalidPress
            // instead of ValidPress.
            if (!enabled)
                return false;
            UIButton btn = GetComponent<UIButton>();
            // Objects with no UIButton always count as pressable.
            return btn == null || btn.isEnabled;
        }
    }

    protected void OnClick()
    {
        if (canPlay)
        {
            AudioManager.Instance.PlayEffect(ValidPress);
        }
        else
        {
            AudioManager.Instance.PlayEffect(InvalidPress);
        }
    }
}
