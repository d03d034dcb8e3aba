// Stand-in for the Unity engine: Component and Behaviour.
namespace UnityEngine
{
    /// <summary>
    /// Ties each component to its GameObject, through which lookups, messages and destruction pass,
    /// and lets behaviours be switched on and off.
    /// </summary>
    public class Component : Object
    {
        GameObject owner;
        internal bool awoken, started;

        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses and logs an error.
            if (this is Transform)
            {
                owner.DestroyNow();
                return;
            }
            PlayerLoop.Dispose(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        /// <summary>Turning a behaviour on or off on an active object runs OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                bool live = gameObject != null && gameObject.inScene && gameObject.activeInHierarchy && PlayerLoop.IsAwake(this);
                if (live && !value) PlayerLoop.Call(this, "OnDisable");
                enabledValue = value;
                if (live && value)
                {
                    PlayerLoop.Call(this, "OnEnable");
                    PlayerLoop.QueueStart(this);
                }
            }
        }
    }
}
