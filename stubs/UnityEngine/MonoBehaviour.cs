// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<PlayerLoop.Invocation> invocations = new List<PlayerLoop.Invocation>();

        internal override void ResetLifecycle()
        {
            coroutines = new List<Coroutine>();
            invocations = new List<PlayerLoop.Invocation>();
        }

        public bool useGUILayout { get; set; } = true;

        /// <summary>Runs the routine at once up to its first yield; Unity refuses it on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, null);
            coroutines.Add(c);
            PlayerLoop.Advance(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)Messages.Invoke(this, methodName, value, true);
            if (routine == null) return null;
            var c = StartCoroutine(routine);
            if (c != null) c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray())
                if (c.routine == routine) c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in coroutines.ToArray())
                if (c.methodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            invocations.Add(new PlayerLoop.Invocation(methodName, Time.time + time, -1f));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new PlayerLoop.Invocation(methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke() { invocations.Clear(); }

        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.methodName == methodName); }

        public bool IsInvoking() { return invocations.Count > 0; }

        public bool IsInvoking(string methodName) { return invocations.Exists(i => i.methodName == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
