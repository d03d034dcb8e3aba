using System.Collections.Generic;
using UnityEngine;

namespace Miscellaneous.Scripts.Input
{
    /// <summary>
    /// Manager for manipulating UI elements.
    /// </summary>
    public class UISpaceScreenManager : MonoBehaviourExt
    {
        #region Private variables

        private static UISpaceScreenManager instance;
        private readonly List<Collider2D> colliders = new List<Collider2D>();

        #endregion

        #region Public variables

        /// <summary>
        /// The camera that used to render ui elements.
        /// </summary>
        public Camera UICamera;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static UISpaceScreenManager Instance
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogError("UISpaceScreenManager: access to instance before initialization");
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns true, if UI space manager was initialized, false otherwise.
        /// </summary>
        public static bool Active
        {
            get { return instance != null; }
        }

        #endregion

        protected void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Register the specified ui element in stack.
        /// </summary>
        /// <param name="uiCollider">Ui element.</param>
        public void Register(Collider2D uiCollider)
        {
            if (!colliders.Contains(uiCollider))
            {
                colliders.Add(uiCollider);
            }
        }

        /// <summary>
        /// Unregister the specified ui element.
        /// </summary>
        /// <param name="uiCollider">Ui element.</param>
        public void Unregister(Collider2D uiCollider)
        {
            if (colliders.Contains(uiCollider))
            {
                colliders.Remove(uiCollider);
            }
        }

        /// <summary>
        /// Checks the touch position contains in stack.
        /// </summary>
        /// <param name="point">Touch position.</param>
        /// <returns>Result(True: if got something).</returns>
        public bool Intersects(Vector3 point)
        {
            foreach (var collider in colliders)
            {
                if (IntersectsWithBounds(point, collider.bounds))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks containing point in bounds.
        /// </summary>
        /// <param name="point">Point.</param>
        /// <param name="bounds">Bounds.</param>
        /// <returns>Result(true: if bounds contains point).</returns>
        private bool IntersectsWithBounds(Vector3 point, Bounds bounds)
        {
            var screenBounds = new Bounds();
            screenBounds.min = UICamera.WorldToScreenPoint(bounds.min);
            screenBounds.max = UICamera.WorldToScreenPoint(bounds.max);
            // Edges count as inside.
            return point.x >= screenBounds.min.x
                   && point.x <= screenBounds.max.x
                   && point.y >= screenBounds.min.y
                   && point.y <= screenBounds.max.y;
        }
    }
}
