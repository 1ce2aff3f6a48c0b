/*
 * Sends this object's activation state to events set in the Inspector: enabling fires action and
 * ToggleAction(true), and disabling fires ToggleAction(false) and writes a log line.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Get Event when the object activated only
/// </summary>
public class OnEnableAction : MonoBehaviour {

    [SerializeField] public UnityEvent action;
    [SerializeField] public Toggle.ToggleEvent ToggleAction;
    
    void OnEnable()
    {
        if(action != null)
            action.Invoke();

        if(ToggleAction != null)
            ToggleAction.Invoke(true);
    }

    void OnDisable()
    {
        if(ToggleAction != null)
            ToggleAction.Invoke(false);
        Debug.Log($"OnDisable: {gameObject.name}", gameObject);
    }
}
