/*
 * Moves its own transform to the mouse position each frame and can carry a copy of an item view
 * under ViewAnchor. One instance registers itself in Awake as the static Instance and unregisters
 * in OnDestroy. The static Set and Clear calls work through that instance and only log an error
 * from Instance when none is registered.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    /// <summary>
    /// Follow the mouse cursor.
    /// </summary>

    public class Cursor : MonoBehaviourExt
    {
        static Cursor instance;
        public Camera UICamera;
        public GameObject ViewAnchor;
        
        /// <summary>
        /// The copy made by Set; it is owned here and destroyed by Clear or by the next Set.
        /// </summary>
        private GameObject curView = null;

        public static Cursor Instance
        {
            get
            {
                if (instance == null)
                    Debug.LogError("Cursor: access to instance before initialization!");
                return instance;
            }
        }
        void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            instance = null;
            base.OnDestroy();
        }

        void Start()
        {
            // When no camera is assigned, NGUI looks up the camera that renders this object's
            // layer; if none is found, Update uses the fixed-size branch.
            if (UICamera == null) UICamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }

        void Update()
        {
            Vector3 pos = Input.mousePosition;

            if (UICamera != null)
            {
                // Since the screen can be of different than expected size, we want to convert
                // mouse coordinates to view space, then convert that to world position.
                pos.x = Mathf.Clamp01(pos.x / Screen.width);
                // Dividing by the screen size gives viewport coordinates, e.g. mouse (960, 540) on
                // a 1920x1080 screen becomes (0.5, 0.5). Clamping keeps a pointer outside the
                // window at the nearest edge.
                pos.y = Mathf.Clamp01(pos.y / Screen.height);
                transform.position = UICamera.ViewportToWorldPoint(pos);

                // For pixel-perfect results
                if (UICamera.orthographic)
                {
                    // Rounding local x and y to whole units keeps sprites on pixel boundaries
                    // under an orthographic camera.
                    Vector3 v = transform.localPosition;
                    v.x = Mathf.Round(v.x);
                    v.y = Mathf.Round(v.y);
                    transform.localPosition = v;
                }
            }
            else
            {
                // Simple calculation that assumes that the camera is of fixed size
                pos.x -= Screen.width * 0.5f;
                // Here the position is measured from the screen center, so (960, 540) on 1920x1080
                // maps to local (0, 0).
                pos.y -= Screen.height * 0.5f;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);
                transform.localPosition = pos;
            }
        }

        public static void Clear()
        {
            if (Instance != null && Instance.curView != null)
            {
                Destroy(Instance.curView);
                Instance.curView = null;
            }
        }

        public static void Set(GameObject itemView)
        {
            // Any previous view is destroyed first, so at most one copy follows the cursor.
            Clear();

            if (Instance != null && itemView != null)
            {
                // The passed object is cloned rather than reparented, so the caller's object stays
                // where it is. The clone is placed at the anchor's origin with unit scale and no
                // rotation.
                Instance.curView = (GameObject)Instantiate(itemView);
                Instance.curView.transform.parent = Instance.ViewAnchor.transform;
                Instance.curView.transform.localPosition = Vector3.zero;
                Instance.curView.transform.localScale = Vector3.one;
                Instance.curView.transform.localRotation = Quaternion.identity; 
            }
            
        }

    }
}
