/*
 * Shows a single stat value as text with no comparison, formatting numbers the same way as
 * HeroStat; subclasses override GetTextValue for other formats.
 */
using System;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class HeroStatSimple : MonoBehaviourExt
    {
        public UILabel Value;

        public float MaxRawValue = 5500;

        protected virtual float Eps
        {
            get { return 0.1f; }
        }

        protected void Awake()
        {
            CheckProperty(Value, "Value");
        }

        public void SetValue(float baseValue)
        {
            Value.text = GetTextValue(baseValue);
        }

        protected virtual string GetTextValue(float rawValue)
        {
            string valueK = String.Empty;
            float value = rawValue;
            // Uses the same scaling as HeroStat: 12000 shows as "12.0K", and values up to 5500
            // show as whole numbers.
            for (; value > MaxRawValue; value /= 1000)
                valueK += "K";

            if (String.IsNullOrEmpty(valueK))
                return String.Format("{0:F0}", value);
            else
                return String.Format("{0:F1}{1}", value, valueK);
        }
    }
}
