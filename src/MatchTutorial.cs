/*
 * Runs scripted tutorial popups in the first two matches while the lobby tutorial is at its first
 * step, pausing the game for each one. Start picks a chain by level index and subscribes to a
 * footballer's ability cooldown event. Each handler unsubscribes itself and starts a delayed
 * coroutine that shows a step panel and stops time. The public Hide methods set time scale back to
 * one and, for most steps, start or arm the next step, so the chain advances only as those methods
 * are called in order.
 */
using Welradex.Controller;
using Welradex.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchTutorial : MonoBehaviour
{
    public GameObject Tutorial;
    
    public GameObject Step0;
    
    public GameObject Step1;
    public GameObject Step2;
    public GameObject Step3;

    public GameObject Step1_0;
    public GameObject Step1_1;
    public GameObject Step1_2;
    /// <summary>
    /// Set only in the level-1 chain; the level-2 chain never reads these.
    /// </summary>
    GoalKeeper gk;
    GoalKeeper enemyGk;

    public AbilityButton GkAbilityButton;

    /// <summary>
    /// Looked up on every Start, but only the level-2 chain subscribes to their abilities.
    /// </summary>
    Welradex.Model.Footballer def1, def2;

    void Start ()
    {

        def1 = GameController.Instance.Team1.TeamModel.GetFootballer(PlayersInMatch.defender_1);
        def2 = GameController.Instance.Team1.TeamModel.GetFootballer(PlayersInMatch.defender_2);
        if (LobbyTutorial.s_GetStep() == TutorialStep.Step_0 && LevelInfo.Current.Index == 1)
        {
            gk = GameController.Instance.Team1.GetGoalkeeper().FootballerModel as GoalKeeper;
            enemyGk = GameController.Instance.Team2.GetGoalkeeper().FootballerModel as GoalKeeper;



            // Step 1 appears the first time the goalkeeper's ability finishes its cooldown.
            gk.Ability.CooldownExpired += CobraCooldownExpired;

            StartCoroutine(ShowStep0());
        }
        else if (LobbyTutorial.s_GetStep() == TutorialStep.Step_0 && LevelInfo.Current.Index == 2)
        {
            def1.Ability.CooldownExpired += Def1CdExpired;
        }
    }

    private void Def1CdExpired(Ability ability)
    {
        // Unsubscribing first means this step shows once even if the cooldown expires again.
        def1.Ability.CooldownExpired -= Def1CdExpired;

        StartCoroutine(ShowMatch2Step0());


    }

    private void CobraCooldownExpired(Ability ability)
    {
        gk.Ability.CooldownExpired -= CobraCooldownExpired;
        StartCoroutine(ShowStep1());
    }

    IEnumerator ShowStep0()
    {
        yield return new WaitForSeconds(2);
        Tutorial.SetActive(true);
        Step0.SetActive(true);



        // This step leaves time scale just above zero, while every later step sets it to exactly
        // zero.
        Time.timeScale = float.Epsilon;
    }
  
    public void HideStep0()
    {
        Step0.SetActive(false);
        Tutorial.SetActive(false);
        Time.timeScale = 1f;
    
    }

    public IEnumerator ShowStep1()
    {
        // WaitForSeconds counts scaled time, so these delays only run out while the game is not
        // paused.
        yield return new WaitForSeconds(0.2f);

        Tutorial.SetActive(true);
        Step1.SetActive(true);
        Time.timeScale = 0f;
    }

  
    public void HideStep1()
    {
        // Time scale must be restored before ShowStep2 starts, or its two-second scaled wait would
        // never finish.
        Time.timeScale = 1f;
        Step1.SetActive(false);
        // Step2 and Step3 are hidden here too, in case either one is showing.
        Step2.SetActive(false);
        Step3.SetActive(false);
        Tutorial.SetActive(false);
        StartCoroutine(ShowStep2());
    }
    public void HideStep2()
    {
        Time.timeScale = 1f;
        Step2.SetActive(false);
        Tutorial.SetActive(false);
    }
  
    IEnumerator ShowStep2()
    {
        yield return new WaitForSeconds(2);
        Tutorial.SetActive(true);
        Step2.SetActive(true);
        Time.timeScale = 0f;

        // Subscribed only after this panel shows, so the first change to the enemy goal's HP from
        // then on opens step 3.
        enemyGk.GatesHpChanged += EnemyGk_GatesHpChanged;
    }
    void ShowStep3()
    {
        Tutorial.SetActive(true);
        Step3.SetActive(true);
        Time.timeScale = 0f;
    }
    public void HideStep3()
    {
        Time.timeScale = 1f;
        Step3.SetActive(false);
        Tutorial.SetActive(false);
    }
    private void EnemyGk_GatesHpChanged(float deltaHp)
    {
        enemyGk.GatesHpChanged -= EnemyGk_GatesHpChanged;

        ShowStep3();
    }

    IEnumerator ShowMatch2Step0()
    {
        yield return new WaitForSeconds(1);

        Tutorial.SetActive(true);
        Step1_0.SetActive(true);

        Time.timeScale = 0f;
    }

    public void HideMatch2Step0()
    {
        Tutorial.SetActive(false);
        Step1_0.SetActive(false);
        Time.timeScale = 1f;

        StartCoroutine(ShowMatch2Step1());
    }
    IEnumerator ShowMatch2Step1()
    {
        yield return new WaitForSeconds(3);

        Tutorial.SetActive(true);
        Step1_1.SetActive(true);

        Time.timeScale = 0f;
    }

    public void HideMatch2Step1()
    {
        Step1_1.SetActive(false);
        Tutorial.SetActive(false);
        Time.timeScale = 1f;

        // The last match-2 step is armed only after this step is dismissed.
        def2.Ability.CooldownExpired += Def2CdExpired;
    }

    public void HideMatch2Step2()
    {
        Step1_2.SetActive(false);
        Tutorial.SetActive(false);
        Time.timeScale = 1f;
    }

    IEnumerator ShowMathch2Step2()
    {
        yield return new WaitForSeconds(1);
        // The handler is removed after the one-second wait, not inside Def2CdExpired.
        def2.Ability.CooldownExpired -= Def2CdExpired;

        Tutorial.SetActive(true);
        Step1_2.SetActive(true);

        Time.timeScale = 0f;
    }

    private void Def2CdExpired(Ability ability)
    {
        StartCoroutine(ShowMathch2Step2());
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
