// Part of the plain stand-in of the Unity engine: the animator; no animation runs, parameters are only taken.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void SetTrigger(string name)
        {
        }
    }
}
