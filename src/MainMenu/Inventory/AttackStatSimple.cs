/*
 * Shows a single attack range as "min - max" text in one label, with each end shortened by the
 * same K rule as AttackStat.
 */
using UnityEngine;
using CymeVik;

namespace MainMenu.Inventory
{
public class AttackStatSimple : MonoBehaviourExt
{
    public UILabel Value;

    public float MaxRawValue = 5500;

    protected virtual float Eps { get { return 0.1f; } }    

	protected void Awake () 
    {
        CheckProperty(Value, "Value");
	}

    public void SetValue(float minValue, float maxValue)
    {
        Value.text = string.Format("{0} - {1}", GetTextValue(minValue), GetTextValue(maxValue));
    }

    /// <summary>
    /// For example, 7000 becomes 7.0K, and values up to MaxRawValue print as whole numbers with no
    /// decimals.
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
