// Part of the plain stand-in of the Unity engine: colliders; no physics runs, so no trigger fires.
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
