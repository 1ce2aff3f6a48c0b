using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Welradex.Model;

/// <summary>
/// Match button of one hero's active ability, with the hero's portrait. The button can be pressed
/// only while the ability is off cooldown, not blocked, usable and paid for by the team's mana.
/// </summary>
public class AbilityButton : MonoBehaviour
{
    public Image Portrait;

    private Ability ability;
    private Button button;
    private bool interactable = true;
    private bool isPlayingCoolDown;

    /// <summary>
    /// Set by the tutorial; a button that is not interactable stays off even when its ability is
    /// ready.
    /// </summary>
    public bool Interactable
    {
        set { interactable = value; }
    }

    void Awake()
    {
        button = GetComponent<Button>();
    }

    public void Init(Ability ability)
    {
        this.ability = ability;
    }

    /// <summary>
    /// For a hero without an active ability: the button only shows the portrait.
    /// </summary>
    public void Init(Footballer footballer)
    {
        ability = footballer.Ability;
    }

    public void SetPortrait(Sprite portrait)
    {
        Portrait.sprite = portrait;
    }

    /// <summary>
    /// Called when the ability is cast; the button stays off through the cast delay, after which
    /// the cooldown that Apply starts keeps it off.
    /// </summary>
    public void PlayCoolDown()
    {
        StartCoroutine(PlayCoolDownCoroutine());
    }

    IEnumerator PlayCoolDownCoroutine()
    {
        isPlayingCoolDown = true;
        yield return new WaitForSeconds(ability.Delay);
        yield return null;
        isPlayingCoolDown = false;
    }

    void Update()
    {
        if (button == null)
        {
            return;
        }
        button.interactable = interactable && !isPlayingCoolDown && ability != null && !ability.IsCoolingDown &&
                              !ability.IsBlocked && ability.CanBeUsed && ability.Owner.Team.Mana >= ability.CostInMana;
    }
}
