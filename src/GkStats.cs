using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Match HUD readout of a goalkeeper's hp, shown in whole points.
/// </summary>
public class GkStats : MonoBehaviour
{
    public Text HpLabel;

    public float Hp
    {
        set
        {
            HpLabel.text = Mathf.RoundToInt(value).ToString();
        }
    }
}
