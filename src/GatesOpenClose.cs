using UnityEngine;

/// <summary>
/// Gates drawn over the screen while a scene changes: they open, close and can show a lock. Nothing
/// is drawn here, so the animated and the instant calls set the same state.
/// </summary>
public class GatesOpenClose : MonoBehaviour
{
    public bool IsOpen { get; private set; }
    public bool IsLocked { get; private set; }

    public void Open()
    {
        IsOpen = true;
    }

    public void InstantOpen()
    {
        IsOpen = true;
    }

    public void Close()
    {
        IsOpen = false;
    }

    public void Unlock()
    {
        IsLocked = false;
    }

    public void InstantUnlock()
    {
        IsLocked = false;
    }

    public void InstantLock()
    {
        IsLocked = true;
    }
}
