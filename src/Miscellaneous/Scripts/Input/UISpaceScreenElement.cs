/*
 * Registers this object's Collider2D with UISpaceScreenManager while it is enabled, so
 * InputManager ignores presses over it, and unregisters the collider when disabled. If the manager
 * has not run Awake yet, needRegister stays set and FixedUpdate retries on each physics step until
 * registration succeeds.
 */
using UnityEngine;

namespace Miscellaneous.Scripts.Input
{
    /// <summary>
    /// Bound box with 2d collider for UI interactions.
    /// </summary>
    [RequireComponent(typeof (Collider2D))]
    public class UISpaceScreenElement : MonoBehaviourExt
    {
        private bool needRegister;

        protected void Start()
        {
            Register();
        }

        protected void FixedUpdate()
        {
            if (needRegister)
            {
                Register();
            }
        }

        private void OnDisable()
        {
            Unregister();
        }

        private void OnEnable()
        {
            Register();
        }

        private void Register()
        {
            // Set before the check and cleared only on success. Start and OnEnable can both
            // register the same collider, and the manager's Contains check absorbs the duplicate.
            needRegister = true;
            if (!UISpaceScreenManager.Active)
            {
                return;
            }

            UISpaceScreenManager.Instance.Register(GetComponent<Collider2D>());
            needRegister = false;
        }

        private void Unregister()
        {
            if (!UISpaceScreenManager.Active)
            {
                return;
            }

            UISpaceScreenManager.Instance.Unregister(GetComponent<Collider2D>());
        }
    }
}
