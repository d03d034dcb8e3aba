/*
 * Shows a hero stat next to a preview value. One label gets the new value and another the size of
 * the change, while a progress bar and an up or down icon show the direction and relative size of
 * the change. Subclasses change the text format and the threshold below which a change counts as
 * none.
 */
using System;
using MainMenu.ItemsEnumerable;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class HeroStat : MonoBehaviourExt
    {
        public UIProgressBar ProgressBar;
        public UIWidget IncrementForegraund;
        public UIWidget DecrimentForegraund;
        public UILabel Value;
        public UILabel DeltaValue;
        public GameObject IncrementIcon;
        public GameObject DecrimentIcon;
        public Color IncrementColorText;
        public Color DecrimentColorText;

        /// <summary>
        /// Values above this are shown scaled by thousands with a K suffix; see GetTextValue.
        /// </summary>
        public float MaxRawValue = 5500;

        /// <summary>
        /// Differences smaller than this are treated as no change.
        /// </summary>
        protected virtual float Eps
        {
            get { return 0.1f; }
        }

        protected void Awake()
        {
            CheckProperty(ProgressBar, "ProgressBar");
            CheckProperty(Value, "Value");
            CheckProperty(DeltaValue, "DeltaValue");
            CheckProperty(IncrementIcon, "IncrementIcon");
            CheckProperty(DecrimentIcon, "DecrimentIcon");
        }

        public void SetValue(float baseValue, float newValue)
        {
            Value.text = GetTextValue(newValue);
            DeltaValue.text = GetTextValue(Mathf.Abs(newValue - baseValue));

            // With no change, the delta label and both icons are hidden and the bar drops to zero.
            if (Mathf.Abs(newValue - baseValue) < Eps)
            {
                ProgressBar.foregroundWidget = IncrementForegraund;
                IncrementForegraund.gameObject.SetActive(true);
                DecrimentForegraund.gameObject.SetActive(false);
                ProgressBar.value = 0;
                IncrementIcon.SetActive(false);
                DecrimentIcon.SetActive(false);
                DeltaValue.color = IncrementColorText;
                DeltaValue.gameObject.SetActive(false);
            }
            else
            {
                DeltaValue.gameObject.SetActive(true);
                if (newValue >= baseValue)
                {
                    ProgressBar.foregroundWidget = IncrementForegraund;
                    IncrementForegraund.gameObject.SetActive(true);
                    DecrimentForegraund.gameObject.SetActive(false);
                    // A gain is shown relative to the new value, e.g. base 100 to new 125 gives 25
                    // / 125 = 0.2.
                    ProgressBar.value = Mathf.Clamp01((newValue - baseValue)/newValue);
                    UpdateDeltaIcon(true);
                    DeltaValue.color = IncrementColorText;
                }
                else
                {
                    ProgressBar.foregroundWidget = DecrimentForegraund;
                    IncrementForegraund.gameObject.SetActive(false);
                    DecrimentForegraund.gameObject.SetActive(true);
                    // A loss is measured against the base value, e.g. base 100 to new 80 gives 20
                    // / 100 = 0.2.
                    ProgressBar.value = Mathf.Clamp01((baseValue - newValue) / baseValue);
                    UpdateDeltaIcon(false);
                    DeltaValue.color = DecrimentColorText;
                }
            }
        }

        private void UpdateDeltaIcon(bool incremnent)
        {
            IncrementIcon.SetActive(incremnent);
            DecrimentIcon.SetActive(!incremnent);
        }

        protected virtual string GetTextValue(float rawValue)
        {
            string valueK = String.Empty;
            float value = rawValue;
            // Each division by 1000 adds one K: 12000 becomes "12.0K" and 7000000 becomes "7.0KK".
            // 5500 itself stays "5500" because the test is strictly greater.
            for (;value > MaxRawValue;value /= 1000)
                valueK += "K";

            // Without a suffix the value is rounded to a whole number, e.g. 123.6 gives "124".
            if (String.IsNullOrEmpty(valueK))
                return String.Format("{0:F0}", value);
            else
                return String.Format("{0:F1}{1}", value,valueK);
        }
    }
}
