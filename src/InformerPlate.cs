/*
 * UI plate with a title, text and icon; when its animation ends, the parent InformerScreen hides
 * it so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformerPlate : MonoBehaviour {
    public Text title;
    public Text text;
    public Image icon;

    public void OnAnimationEnd()
    {
        InformerScreen screen = GetComponentInParent<InformerScreen>();
        screen.OnAnimationEnd(this);
    }
}
