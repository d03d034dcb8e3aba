// Stand-in for the Unity engine: the player loop. One Step() is one frame with a fixed time step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Seconds that one frame advances the clocks by.</summary>
        const float FrameTime = 0.02f;

        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Behaviour> live = new List<Behaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static string pendingScene;
        static AsyncOperation pendingSceneOperation;
        static readonly List<string> sceneNames = new List<string>();

        internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToArray(); }

        internal static void AddToScene(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants())
            {
                if (go.inScene) continue;
                go.inScene = true;
                scene.Add(go);
            }
            if (root.activeInHierarchy)
                foreach (var go in root.SelfAndDescendants().ToArray())
                    foreach (var c in go.components.ToArray())
                        Awaken(c);
        }

        internal static void RemoveFromScene(GameObject go) { scene.Remove(go); }

        internal static bool IsAwake(Component c) { return c.awoken; }

        /// <summary>Awake, then OnEnable for an enabled behaviour, and Start before its first Update.</summary>
        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is Behaviour b0) live.Add(b0);
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                Call(c, "OnEnable");
                QueueStart(b);
            }
        }

        internal static void QueueStart(Behaviour b)
        {
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
        }

        /// <summary>The object just became active in the hierarchy: its subtree's components wake up.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants().ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) Awaken(c);
            }
        }

        /// <summary>The object is about to leave the active hierarchy: OnDisable and its coroutines stop.</summary>
        internal static void Deactivate(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants().ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (c is Behaviour b && b.enabled && c.awoken) Call(c, "OnDisable");
                }
            }
        }

        internal static void Dispose(Component c)
        {
            if (c.destroyed) return;
            var go = c.gameObject;
            if (c is Behaviour b && b.enabled && c.awoken && go.inScene && go.activeInHierarchy) Call(c, "OnDisable");
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            go.components.Remove(c);
            if (c is Behaviour lb) { live.Remove(lb); pendingStart.Remove(lb); }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            pendingDestroy.Add(obj);
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>The method the engine would call by name: the most derived one of any visibility.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a lifecycle method; an exception is logged, as the engine does, and the frame goes on.</summary>
        internal static object Call(Component c, string name, object arg = null)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && c is MonoBehaviour mb && !c.destroyed && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static IEnumerable<Behaviour> Running()
        {
            foreach (var b in live.ToArray())
                if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy)
                    yield return b;
        }

        /// <summary>
        /// Advances one frame in Unity's order: Start (before a behaviour's first FixedUpdate), FixedUpdate,
        /// physics, Start (for those enabled meanwhile), Update, coroutines, LateUpdate, the destroys of the
        /// frame (before the frame is drawn), the coroutines waiting for the end of the frame, scene load.
        /// </summary>
        public static void Step()
        {
            // Every frame moves the clocks by the same FrameTime, whatever real time has passed,
            // and runs FixedUpdate and one physics step exactly once; in Unity, frame time follows
            // the real clock, and a frame can hold no fixed step or several.
            Time.Advance(FrameTime);
            RunStarts();
            foreach (var b in Running()) Call(b, "FixedUpdate");
            Physics.Simulate(Time.deltaTime);
            ResumeCoroutines(c => c.waitingOn is WaitForFixedUpdate);
            RunStarts();
            foreach (var b in Running()) Call(b, "Update");
            ResumeCoroutines(Ready);
            foreach (var b in Running()) Call(b, "LateUpdate");
            RunDestroys();
            ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame);
            // A scene requested during the frame is swapped in whole at the end of that same
            // frame, and its operation is done at once; Unity's LoadSceneAsync spreads the loading
            // over later frames.
            LoadPendingScene();
        }

        /// <summary>Steps until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys every object and clears the clocks and queues, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in scene.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            scene.Clear();
            live.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            pendingSceneOperation = null;
            Time.ResetClocks();
            Application.loadedLevelName = "";
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b.destroyed || b.started || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static bool Ready(Coroutine c)
        {
            var w = c.waitingOn;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (w is Coroutine other) return other.finished;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.WaitDone(10);
            // yield null, WaitForSeconds or any other value: after the Update of a later frame than the yield's.
            if (Time.frameCount <= c.yieldFrame) return false;
            return !(w is WaitForSeconds) || Time.time >= c.resumeTime;
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var b in live.ToArray())
            {
                if (!(b is MonoBehaviour mb) || mb.coroutines.Count == 0) continue;
                foreach (var c in mb.coroutines.ToArray())
                    if (!c.finished && ready(c)) Advance(c);
            }
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits on.</summary>
        internal static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.Stop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = current;
                c.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
                return;
            }
        }

        static void RunDestroys()
        {
            var due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var obj in due) obj.DestroyNow();
        }

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            pendingSceneOperation = new AsyncOperation();
            return pendingSceneOperation;
        }

        internal static int SceneIndex(string name)
        {
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
            return sceneNames.IndexOf(name);
        }

        /// <summary>Destroys what was not kept, raises sceneLoaded for the new scene, then OnLevelWasLoaded.</summary>
        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            var name = pendingScene;
            var op = pendingSceneOperation;
            pendingScene = null;
            pendingSceneOperation = null;
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
                go.DestroyNow();
            pendingDestroy.RemoveAll(o => o.destroyed);
            Application.loadedLevelName = name;
            Time.OnLevelLoaded();
            int index = SceneIndex(name);
            SceneManager.RaiseSceneLoaded(new Scene(name));
            foreach (var b in live.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnLevelWasLoaded", index);
            op.isDone = true;
        }
    }

    static class Messages
    {
        /// <summary>Calls the named method on every MonoBehaviour of the object; true if one had it.</summary>
        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool found = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && PlayerLoop.FindMethod(mb.GetType(), methodName) != null)
                {
                    found = true;
                    Invoke(mb, methodName, value, false);
                }
            return found;
        }

        internal static object Invoke(MonoBehaviour mb, string methodName, object value, bool returnResult)
        {
            var m = PlayerLoop.FindMethod(mb.GetType(), methodName);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
                if (!returnResult && result is IEnumerator routine) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
