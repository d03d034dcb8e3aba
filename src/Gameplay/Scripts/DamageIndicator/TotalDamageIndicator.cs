/*
 * Keeps a running total of damage near an enemy. Single indicators call Arrive, which moves the
 * total to where they landed, adds the amount, plays a refresh tween, shows the object and
 * restarts the display timer. FixedUpdate hides it again and resets the sum once ShowTimeS passes
 * without a hit or the total has drifted too far from its pivot. Init must supply the pivot before
 * the other methods read basePosition.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Gameplay.Scripts.DamageIndicator
{
    public class TotalDamageIndicator : MonoBehaviourExt
    {
        public TextMeshPro TextMesh;
        public float ReleaseSpeed;
        public float ShowTimeS;

        public UITweener AmountRefreshTweener;
        public UITweener TotalAmountTweener;
        
        private Transform basePosition; 
        private int totalDamage; 
        private float showTimer;
        private bool isVisible;
        public int MaxTotalDamageForTweener = 500;
        
        #region MonoBehaviour

        protected void Start()
        {
            TextMesh.gameObject.GetComponent<Renderer>().sortingLayerName = "Default";
            // The total starts hidden, and the first Arrive shows it.
            gameObject.SetActive(false);
            isVisible = false;
        }

        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime returns the fixed step. FixedUpdate does not run
        /// while the object is inactive, so the timer only advances while the total is shown.
        /// </summary>
        protected void FixedUpdate()
        {
            showTimer += Time.deltaTime;
            if (showTimer >= ShowTimeS)
            {
                Hide();
            }

            // Drifting more than five times ReleaseSpeed away from the pivot also hides the total.
            if (Vector3.Distance(transform.position, basePosition.position) > ReleaseSpeed * 5)
            {
                Hide();
            }
        }

        private void Hide()
        {
            isVisible = false;
            gameObject.SetActive(false);
            // Resetting the sum makes the next burst of hits start counting from zero.
            totalDamage = 0;
        }

        #endregion

        public void Init(Transform totalIndicatorPivot)
        {
            basePosition = totalIndicatorPivot;
        }

        public Vector3 GetRecievePosition()
        {
            if (!isVisible)
                return basePosition.position;

            // While the total is visible, incoming numbers aim at a point between its current
            // position and the pivot. The fraction is the distance divided by ReleaseSpeed,
            // clamped to 1. For example, a distance of 2 with a ReleaseSpeed of 4 aims halfway,
            // and a distance of at least 4 aims at the pivot.
            return Vector3.Lerp(transform.position, basePosition.position, Mathf.Clamp01(Vector3.Distance(transform.position, basePosition.position)/ReleaseSpeed));
        }

        public void Arrive(int damage, Vector3 destination)
        {
            // A single indicator can land after this object has been destroyed. Unity's bool check
            // skips that case.
            if (this)
            {
                // Snaps the total to where the flying number landed, which can pull it away from
                // the pivot.
                transform.position = destination;

                AmountRefreshTweener.ResetToBeginning();
                AmountRefreshTweener.PlayForward();

                totalDamage += damage;
                if (TotalAmountTweener != null)
                {
                    // Samples the tween at the sum's share of MaxTotalDamageForTweener. For
                    // example, 250 of 500 samples at 0.5.
                    TotalAmountTweener.Sample((float) totalDamage / MaxTotalDamageForTweener, true);
                }
                TextMesh.text = "-" + totalDamage.ToString(CultureInfo.InvariantCulture);

                // Restarting the timer keeps the total on screen for ShowTimeS after the latest
                // hit.
                showTimer = 0;
                if (!isVisible)
                {
                    isVisible = true;
                    gameObject.SetActive(true);
                }
            }
        }

        public void Finish()
        {
            // Unity's bool check skips a GameObject that is already destroyed.
            if (gameObject)
                Destroy(gameObject);
        }
    }
}
