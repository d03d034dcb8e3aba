/*
 * Shows damage numbers for one enemy. Each hit spawns a single indicator that flies from the
 * launch pad toward one shared total indicator, which adds up the amounts as they arrive. The
 * total indicator is created in Start and destroyed when this component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Scripts.DamageIndicator
{
    public class EnemyDamageIndicator : MonoBehaviourExt
    {
        private TotalDamageIndicator totalIndicator;
        public TotalDamageIndicator TotalIndicatorPrefab;
        public SingleDamageIndicator SingleIndicatorPrefab;
        public Transform TotalIndicatorPivot;
        public Transform SingleIndicatorLaunchPad;
        /// <summary>
        /// Holds every spawned single indicator. Each one destroys itself on arrival.
        /// </summary>
        private readonly List<SingleDamageIndicator> singleIndicators = new List<SingleDamageIndicator>();

        #region MonoBehaviour

        protected void Awake()
        {
            CheckProperty(TotalIndicatorPrefab, "TotalIndicatorPrefab");
            CheckProperty(SingleIndicatorPrefab, "SingleIndicatorPrefab");
        }

        protected void Start()
        {
            // The total indicator is a separate instantiated object, so it has to be destroyed
            // explicitly in OnDestroy.
            totalIndicator = Instantiate(TotalIndicatorPrefab);
            totalIndicator.Init(TotalIndicatorPivot);
        }

        protected override void OnDestroy()
        {
            // Unity's bool conversion is false for an object that is already destroyed, so this
            // skips a total indicator that is already gone.
            if(totalIndicator)
                totalIndicator.Finish();
            base.OnDestroy();
        }

        #endregion

        public void ShowDamage(int damage)
        {
            // ShowDamage needs Start to have run first, because totalIndicator is created there.
            var indicator = GetSingleIndicator();
            // The target position is sampled once at launch, so later movement of the total
            // indicator is not followed. On arrival, the total indicator receives the damage.
            indicator.Launch(SingleIndicatorLaunchPad.position, totalIndicator.GetRecievePosition(), damage, totalIndicator.Arrive);
        }

        private SingleDamageIndicator GetSingleIndicator()
        {
            var indicator = Instantiate(SingleIndicatorPrefab);
            singleIndicators.Add(indicator);
            return indicator;
        }
    }
}
