/*
 * Slider that paints its fill red while value is below 0.4 and restores the fill's original color
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyBar : Slider
{
    public Color InitialColor = Color.black;

    void Update()
    {
        // Black marks the original color as not yet captured, so a fill that is genuinely black
        // gets re-read every frame.
        if (InitialColor ==  Color.black)
            InitialColor = fillRect.GetComponent<Image>().color;

        if (value < 0.4f)
        {
            fillRect.GetComponent<Image>().color = Color.red;
        }
        else
        {
            fillRect.GetComponent<Image>().color = InitialColor;    
        }
    }
}
