using UnityEngine.UI;

/// <summary>
/// Mana bar of the match HUD (UI.ManaBar), a slider.
/// </summary>
public class Bar : Slider
{
}
