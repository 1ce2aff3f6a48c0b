// Part of the plain stand-in of the Unity engine: UnityEngine.EventSystems (pointer events and their handlers).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    // Passes pointer events on to the object's handlers; with no pointer device, none arrive.
    public class EventTrigger : MonoBehaviour
    {
    }
}
