/*
 * Keeps the match screen's labels in step with game state: it writes team scores, a count per game
 * state and a rolling list of recent states, and shows the match time each frame. It also pauses
 * and resumes the game through the menu window, hides the pause button early in the tutorial, and
 * holds seven tuning values that input fields edit. These values start at 0.5 in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Welradex.Controller;
using Welradex.Model;

using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour 
{
    public Text Team1ScoreLabel;
    public Text Team2ScoreLabel;
    public Text StatesLogText;
    public Text StaticsticText;

    public Text Mana;
    public Bar ManaBar;

    public Text TimeText;

    public Canvas MenuWnd;

    public Button PauseButton;

    private Queue<string> statesLog = new Queue<string>(50);
    private Dictionary<GameStates, int> statistic = new Dictionary<GameStates, int>();

    public float S2 { get; private set; }
    public float S8 { get; private set; }
    public float S9 { get; private set; }

    public float S3B { get; private set; }
    public float S3C { get; private set; }

    public float S6A { get; private set; }
    public float S6B { get; private set; }

    public int Team1Score
    {
        set
        {
            Team1ScoreLabel.text = value.ToString();
        }
    }

    public int Team2Score
    {
        set
        {
            Team2ScoreLabel.text = value.ToString();
        }
    }

    public void AddStatesLog(GameStates state)
    {
        // The first time a state is seen it is added at 0, so the increment below makes its count
        // 1.
        if (!statistic.ContainsKey(state)) statistic.Add(state, 0);
        statistic[state]++;
        var sb = new StringBuilder();
        // Sorting by the enum key keeps each state on the same line of the statistics text,
        // whatever order states arrive in.
        foreach (var s in statistic.OrderBy(s => s.Key))
        {
            sb.AppendFormat("{0} : {1}\n", s.Key, s.Value);
            StaticsticText.text = sb.ToString();
        }

        sb = new StringBuilder();
        // Dropping the oldest entry once 30 are held keeps only the latest 30 states, listed
        // oldest first.
        if (statesLog.Count == 30) statesLog.Dequeue();
        statesLog.Enqueue(state.ToString());
        foreach (var s in statesLog)
        {
            sb.AppendFormat("{0}\n", s);
        }
        StatesLogText.text = sb.ToString();
    }

    private void Start()
    {
        // The pause button stays hidden until the tutorial has reached Step_5.
        if (LobbyTutorial.s_GetStep() < TutorialStep.Step_5)
            PauseButton.gameObject.SetActive(false);

        S6B = S6A = S3C = S3B = S9 = S8 = S2 = 0.5f;
        StartCoroutine(TimerCoroutine());
    }

    IEnumerator TimerCoroutine()
    {
        if (GameController.Instance != null)
        {
            yield return new WaitForSeconds(1);
        }
    }

    void Update()
    {
        // Until a match exists there is nothing to read, so the frame is skipped.
        if (Match.Instance == null)
            return;

        float team1Initiative = Match.Instance.Team1.Initiative * 100f;
        float team2Initiative = Match.Instance.Team2.Initiative * 100f;
        // Team 1's initiative gives a positive angle only when it is strictly greater; with 0.6
        // against 0.4 the ratio is 1.5 and the angle is 60, while equal values give minus team 2's
        // value.
        float angle = (team1Initiative / team2Initiative > 1) ? team1Initiative : -team2Initiative;
        Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);
        float mana = GameController.Instance.Team1.Mana;
        TimeText.text = string.Format("{0:0#}", GameController.Instance.MatchTime);
    }

    public void ShowMenu()
    {
        // A time scale of 0 freezes time-scaled updates until Resume sets it back to 1.
        Time.timeScale = 0;
        MenuWnd.gameObject.SetActive(true);
    }

    public void Resume()
    {
        Time.timeScale = 1;
        MenuWnd.gameObject.SetActive(false);
    }

    public void ExitMatch()
    {
        GameController.Instance.Giveup();
    }

    public void InputFieldValueChanged(InputField field)
    {
        float result = 0;
        // The field's name picks which value to set, and names not listed are ignored.
        switch (field.name)
        {
            // Text that doesn't parse falls back to 0.5, and the value is written back, so "abc"
            // becomes "0.5" in the field.
            case "2": S2 = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S2.ToString(); break;
            case "8": S8 = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S8.ToString(); break;
            case "9": S9 = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S9.ToString(); break;

            case "3b": S3B = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S3B.ToString(); break;
            case "3c": S3C = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S3C.ToString(); break;

            case "6a": S6A = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S6A.ToString(); break;
            case "6b": S6B = (float.TryParse(field.text, out result)) ? result : 0.5f; field.text = S6B.ToString(); break;

        }
    }
}
