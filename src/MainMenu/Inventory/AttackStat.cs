/*
 * Compares an attack range before and after a change. The labels show the new min and max, delta
 * labels and arrow icons show how each end moved, and the bar shows how much the range width grew
 * or shrank.
 */
using UnityEngine;
using CymeVik;

namespace MainMenu.Inventory
{
public class AttackStat : MonoBehaviour
{
    public UIProgressBar ProgressBar;

    public UIWidget IncrementForeground;
    public UIWidget DecrimentForeground;

    public UILabel Value1;
    public UILabel DeltaValue1;
    public UILabel Value2;
    public UILabel DeltaValue2;

    public GameObject IncrementIcon1;
    public GameObject DecrimentIcon1;
    public GameObject IncrementIcon2;
    public GameObject DecrimentIcon2;

    public Color IncrementColorText;
    public Color DecrimentColorText;

    public float MaxRawValue = 5500;

    protected virtual float Eps { get { return 0.1f; } }

    /// <summary>
    /// A delta within plus or minus Eps counts as no change, so both icons and the delta label are
    /// hidden; for example, 100 to 100.05.
    /// </summary>
    public void SetValue(float minValue1, float maxValue1, float minValue2, float maxValue2)
    {
        float deltaMin = minValue2 - minValue1;
        float deltaMax = maxValue2 - maxValue1;

        Value1.text = GetTextValue(minValue2);
        Value2.text = GetTextValue(maxValue2);

        IncrementIcon1.SetActive(deltaMin > Eps);
        DecrimentIcon1.SetActive(deltaMin < -Eps);
        DeltaValue1.text = GetTextValue(Mathf.Abs(deltaMin));        
        DeltaValue1.color = (deltaMin > Eps) ? IncrementColorText : DecrimentColorText;
        DeltaValue1.gameObject.SetActive(Mathf.Abs(deltaMin) > Eps);

        IncrementIcon2.SetActive(deltaMax > Eps);
        DecrimentIcon2.SetActive(deltaMax < -Eps);
        DeltaValue2.text = GetTextValue(Mathf.Abs(deltaMax));
        
        DeltaValue2.gameObject.SetActive(Mathf.Abs(deltaMax) > Eps);
        DeltaValue2.color = deltaMax > Eps ? IncrementColorText : DecrimentColorText;

        // The bar picks the increment or the decrement foreground by comparing half-widths and
        // shows the relative change against the wider range. For example, old 10–30 and new 10–50
        // give half-widths 10 and 20, so the bar reads 0.5. Equal nonzero widths use the decrement
        // foreground with a value of 0.
        float halfWidth1 = (maxValue1 - minValue1) / 2f;
        float halfWidth2 = (maxValue2 - minValue2) / 2f;

        bool isWider = halfWidth1 < halfWidth2;

        ProgressBar.foregroundWidget = isWider ? IncrementForeground : DecrimentForeground;
        IncrementForeground.gameObject.SetActive(isWider);
        DecrimentForeground.gameObject.SetActive(!isWider);
        if (isWider)
        {
            ProgressBar.value = Mathf.Clamp01(Mathf.Abs(halfWidth2 - halfWidth1) / halfWidth2);
        }
        else
        {
            ProgressBar.value = Mathf.Clamp01(Mathf.Abs(halfWidth2 - halfWidth1) / halfWidth1);
        }
    }

    /// <summary>
    /// Divides by 1000 and appends a K while the value exceeds MaxRawValue. So 12000 becomes 12.0K
    /// and 5500 stays 5500.
    /// </summary>
    protected virtual string GetTextValue(float rawValue)
    {
        string postfix = string.Empty;
        float value = rawValue;
        while (value > MaxRawValue)
        {
            postfix += "K";
            value /= 1000;
        }

        if (string.IsNullOrEmpty(postfix))
        {
            return string.Format("{0:F0}", value);
        }
        return string.Format("{0:F1}{1}", value, postfix);
    }
}
}
