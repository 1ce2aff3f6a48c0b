using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result picture shown at the end of a match: the victory or the defeat sprite.
/// </summary>
public class MatchResultsWnd : MonoBehaviour
{
    public Image ResultImage;
    public Sprite VictorySprite;
    public Sprite DefeatSprite;

    public void SetToVictory()
    {
        ResultImage.sprite = VictorySprite;
    }

    public void SetToDefeat()
    {
        ResultImage.sprite = DefeatSprite;
    }
}
