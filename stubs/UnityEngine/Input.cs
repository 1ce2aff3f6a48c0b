// Part of the plain stand-in of the Unity engine: input; no device is attached, so nothing is pressed.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}
