/*
 * Animates one floating damage number. Launch sets the text and the endpoints, Update moves the
 * number along a straight line over FlightTimeS seconds, and on arrival it passes the damage and
 * destination to the handler and destroys itself.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Gameplay.Scripts.DamageIndicator
{
    public class SingleDamageIndicator : MonoBehaviourExt
    {
        public TextMeshPro TextMesh;
        public float FlightTimeS = 0.3f;
        private Vector3 startPosition;
        private Vector3 destination;
        private int damageAmount;
        /// <summary>
        /// Receives the damage amount and the final position when the flight ends. It may be null.
        /// </summary>
        private Action<int, Vector3> arriveHandler;
        private bool isLaunched;
        private float timer;

        public void Launch(Vector3 start, Vector3 destination, int damage, Action<int, Vector3> arrive)
        {
            startPosition = start;
            this.destination = destination;
            damageAmount = damage;
            arriveHandler = arrive;

            Launch();
        }

        private void Launch()
        {
            // Formats as a minus sign followed by the invariant-culture number, for example "-25".
            TextMesh.text = string.Format("-{0}", damageAmount.ToString(CultureInfo.InvariantCulture));
            isLaunched = true;
            timer = 0;
        }

        #region MonoBehaviour
        
        protected void Update()
        {
            // Before Launch, or after arriving, the indicator does not move.
            if (!isLaunched)
                return;

            timer += Time.deltaTime;
            // This moves from the fixed start each frame, covering a share of the path that grows over
            // time. For example, with FlightTimeS 0.3, at 0.15 s it is halfway to the destination.
            transform.position = Vector3.Lerp(startPosition, destination, timer/FlightTimeS);
            // Vector3.Lerp clamps its fraction to 1, so a frame that overshoots still places the
            // number exactly on the destination before it arrives.
            if (timer >= FlightTimeS)
                Arrive();
        }

        #endregion

        private void Arrive()
        {
            if(arriveHandler != null)
                arriveHandler(damageAmount, destination);
            isLaunched = false;
            // Each indicator fires once and then destroys its own GameObject.
            Destroy(gameObject);
        }
    }
}
