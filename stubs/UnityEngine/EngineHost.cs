// Part of the plain stand-in of the Unity engine: the host's side (the frame loop, messages, coroutines, scene requests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Last level asked for through Application.LoadLevel / LoadLevelAsync.
        public static string RequestedLevel;
        // Application.Quit was called.
        public static bool QuitRequested;
        // Addresses given to Application.OpenURL.
        public static List<string> OpenedURLs = new List<string>();

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int tick;
        static bool endOfFrame;

        // Runs one frame: Start (pending), FixedUpdate, Update, coroutines, LateUpdate,
        // coroutines waiting for the end of the frame, due Destroy calls; then advances Time.
        public static void RunFrame()
        {
            tick++;
            List<MonoBehaviour> behaviours = Live();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // FixedUpdate goes to each started behaviour exactly once per frame here; Unity calls
            // it on a fixed timestep, so one frame may run it zero, one or several times.
            SendToStarted(behaviours, "FixedUpdate");
            SendToStarted(behaviours, "Update");
            StepCoroutines();
            SendToStarted(behaviours, "LateUpdate");
            endOfFrame = true;
            StepCoroutines();
            endOfFrame = false;
            foreach (KeyValuePair<Object, float> pair in destroys.ToArray())
                if (pair.Value <= Time.time)
                {
                    destroys.Remove(pair);
                    if (pair.Key)
                        pair.Key.DestroyNow();
                }
            Time.Advance();
        }

        // Destroys every object (kept ones too) and clears all that the host records; time starts at 0.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null)
                    go.DestroyNow();
            GameObject.all.Clear();
            coroutines.Clear();
            destroys.Clear();
            RequestedLevel = null;
            QuitRequested = false;
            OpenedURLs.Clear();
            Time.ResetTime();
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.all.ToArray())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour)
                        found.Add((MonoBehaviour)c);
            return found;
        }

        static void SendToStarted(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    Send(b, message);
        }

        internal static bool IsCoreType(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(Transform);
        }

        internal static void ScheduleDestroy(Object obj, float due)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, due));
        }

        // Scene change: every object that DontDestroyOnLoad did not keep goes at the end of the frame.
        internal static void LoadLevel(string name)
        {
            // Only the name is recorded and the root objects that were not kept are destroyed; no
            // content of the requested scene is created here, whereas Unity builds that scene's
            // objects.
            RequestedLevel = name;
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null && !go.keptOnLoad)
                    Object.Destroy(go);
        }

        // The message method of that name on the component's class or a base class, private ones included.
        static MethodInfo Find(Type type, string name, bool withValue)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + withValue;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (m.GetParameters().Length == 0 || withValue && m.GetParameters().Length == 1))
                    {
                        found = m;
                        if (m.GetParameters().Length == (withValue ? 1 : 0))
                            break;
                    }
            methods[key] = found;
            return found;
        }

        // Sends a message; a method that returns IEnumerator runs as a coroutine, as the engine does.
        internal static bool Send(Component c, string name)
        {
            return Invoke(c, Find(c.GetType(), name, false), null);
        }

        internal static object Call(Component c, string name)
        {
            MethodInfo method = Find(c.GetType(), name, false);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool SendToAll(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed)
                    received |= Invoke(c, Find(c.GetType(), name, true), value);
            return received;
        }

        static bool Invoke(Component c, MethodInfo method, object value)
        {
            if (method == null)
                return false;
            try
            {
                object result = method.Invoke(c, method.GetParameters().Length == 1 ? new[] { value } : null);
                MonoBehaviour b = c as MonoBehaviour;
                if (result is IEnumerator && b != null)
                    b.StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && match(c))
                    Finish(c);
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner || owner is Transform && c.owner.owner == owner.owner)
                    Finish(c);
        }

        internal static void StopCoroutines(GameObject go)
        {
            StopCoroutines(go.transform);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && Ready(c))
                    Step(c);
        }

        static bool Ready(Coroutine c)
        {
            object wait = c.waitingOn;
            if (wait is WaitForEndOfFrame)
                return endOfFrame && (c.tick < tick || !c.atEndOfFrame);
            if (wait is Coroutine)
                return ((Coroutine)wait).done;
            if (wait is WWW)
                return ((WWW)wait).isDone;
            if (c.tick >= tick || endOfFrame)
                return false;
            // WaitForFixedUpdate, AsyncOperation and any yielded value not checked above fall
            // through to here and resume like a yield of null, on the next frame right after
            // Update; Unity resumes a WaitForFixedUpdate after the next FixedUpdate instead.
            return !(wait is WaitForSeconds) || Time.time >= c.resumeAt;
        }

        // Runs the coroutine to its next yield; nested IEnumerators run inside it.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        Finish(c);
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    c.stack.Push((IEnumerator)current);
                    continue;
                }
                c.waitingOn = current;
                c.tick = tick;
                c.atEndOfFrame = endOfFrame;
                if (current is WaitForSeconds)
                    c.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                return;
            }
        }
    }
}
