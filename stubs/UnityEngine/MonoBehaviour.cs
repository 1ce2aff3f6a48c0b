// Part of the plain stand-in of the Unity engine: script behaviours (coroutines).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            object routine = EngineHost.Call(this, methodName);
            if (!(routine is IEnumerator))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, (IEnumerator)routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutine(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutine(this, c => true);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
