/*
 * Runs the mining screen. It loads state from the server on open and shows the team with either
 * the start buttons or the running-timer panel. It also starts, refreshes and collects a mining
 * run through the server. Each server call shows the loader, shows an error for two seconds on
 * failure, and otherwise merges the response into TeamData and Model and redraws through UpdateMe.
 * isPrematchOpen and mineId carry state across a visit to the Prematch2 team editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using XControls.Xml;

public class MiningLobby : LoadingWindow
{
	#region INSPECTOR

    [HideInInspector]
    public MiningModel Model = new MiningModel();

    public PlayerCardInfoSetting [] Miners;

    public GameObject ExplanationPanel;
    public GameObject RewardsPanel;
    public Text Reward_2_text;
    public Text Reward_3_text;
    public Text Reward_1_text;
    public Text Reward_10_text;

    public GameObject TimeOutPanel;
    public Text TimeOutText;
    public Button SettingButton;

    public MiningStartButton[] StartButtons;
    public GameObject StartButtonPanel;

    public Button GetButton;
    public Text GetButtonText;

    public GameObject MinigFinishPopUp;
    public GameObject ConfirmPopUp;

    #endregion

    
    bool isPrematchOpen;
    /// <summary>
    /// -1 means no mine is waiting. It holds the cave id picked while the team was still empty.
    /// </summary>
    int mineId = -1;



    #region Mono

    /// <summary>
    /// Iteration index seen on the timer's last tick, or -1 before the first tick.
    /// </summary>
    int lastIteration = -1;
    void OnEnable()
    {
        // Coming back from the team editor skips the server load and works from the state already
        // held.
        if (isPrematchOpen)
        {
            isPrematchOpen = false; // reset
            // With fewer than five miners after editing, nothing starts and nothing is redrawn.
            if (TeamData.TeamPlayers(TeamType.Mining).Length == 5)
            {
                if (mineId != -1)
                {
                    startMining(mineId);
                }
                else
                {
                    UpdateMe();
                }
            }
            mineId = -1; // the remembered mine waits for this return only
        }
        else
        {
            showLoader(GameLanguage.GetText("loading"));
            ServerSide.GetServerSide().MiningLoad((responce, error) =>
            {
                if (error != null)
                {
                    hideLoderWithTimer(error);
                    return;
                }
                hideLoder();
                TeamData.UpdateServerData(responce);
                Model.InityFromXML(responce);
                UpdateMe();
            });
        }
    }

    void UpdateMe()
    {
        // Exactly five counts as a full team. Miners must have at least five entries.
        if (TeamData.TeamPlayers(TeamType.Mining).Length == 5) // team is full 
        {
            PlayerData[] players = TeamData.TeamPlayers(TeamType.Mining);

            for (int i = 0; i < 5; i++)
            {
                Miners[i].SetPlayerData(players[i], true);
            }

            // mining panels
            if (Model.TimeLeft > 0)
            {
                // A negative result means the run ended while the screen was closed. TimeLeft is
                // set to -1 and the reward is collected at once.
                TimeSpan ts = Helper.GetCurrentTimeLeft(Model.TimeLeft);
                if (ts.TotalSeconds < 0)
                {
                    Model.TimeLeft = -1;
                    GetPrise();
                }
                else
                {
                    GetButtonText.text = GameLanguage.GetText("mining_stop");
                    SettingButton.interactable = false;
                    TimeOutPanel.SetActive(true);
                    RewardsPanel.SetActive(true);
                    GetButton.gameObject.SetActive(true);


                    ExplanationPanel.SetActive(false);
                    StartButtonPanel.SetActive(false);

                    SetRewards();

                    // Stopping by name first keeps a single timer running when UpdateMe is called
                    // again.
                    StopCoroutine("TimerCoroutine");
                    StartCoroutine("TimerCoroutine");
                }
            }
            else
            {
                SettingButton.interactable = true;
                TimeOutPanel.SetActive(false);
                RewardsPanel.SetActive(false);
                GetButton.gameObject.SetActive(false);


                ExplanationPanel.SetActive(true);
                StartButtonPanel.SetActive(true);
            }

        }
        else
        {
            SettingButton.interactable = true;
            TimeOutPanel.SetActive(false);
            RewardsPanel.SetActive(false);
            GetButton.gameObject.SetActive(false);


            ExplanationPanel.SetActive(true);
            StartButtonPanel.SetActive(true);
        }

        foreach (var sb in StartButtons)
        {
            sb.Init();
        }
    }
    #endregion

    #region UI CONTROLS

        public void handler_getButtonClicked()
        {
            // A click while the run is still going opens the confirmation. A click while that
            // popup is open closes it and collects.
            if (Helper.GetCurrentTimeLeft(Model.TimeLeft).TotalSeconds > 0 && !ConfirmPopUp.activeSelf)
            {
                ConfirmPopUp.SetActive(true);
            }
            else if (ConfirmPopUp.activeSelf)
            {
                ConfirmPopUp.gameObject.SetActive(false);
                GetPrise();
            }
        }

        public void handler_miningFinishClose()
        {
            MinigFinishPopUp.SetActive(false);
            UpdateMe();
        }
        
        public void handler_editButton()
        {
            // The flag makes the next OnEnable treat the enable as a return from the team editor.
            isPrematchOpen = true;
            PrematchWnd2.teamType = TeamType.Mining;
            UIController.GetController().GotoScreen(Screens.Prematch2);
        }
        
        public void StartButtonClicked(int id)
        {
            PlayerData[] miningTeam = TeamData.TeamPlayers(TeamType.Mining);
            // Only an empty team is sent to the editor with the mine remembered. A team of one to
            // four goes straight to startMining.
            if (miningTeam.Length == 0)
            {
                isPrematchOpen = true;
                mineId = id;
                PrematchWnd2.teamType = TeamType.Mining;
                UIController.GetController().GotoScreen(Screens.Prematch2);
            }
            else
            {
                startMining(id);
            }
        }

    #endregion UI CONTROLS

    #region SERVER
        void GetPrise()
        {
            showLoader(GameLanguage.GetText("loading"));
            ServerSide.GetServerSide().MiningFinish((response, error) =>
            {
                if (error != null)
                {
                    hideLoderWithTimer(error);
                    return;
                }

                Model.UpdateFromXML(response);
                // TimeLeft is zeroed after the merge, so UpdateMe shows the start panels instead
                // of the timer.
                Model.TimeLeft = 0;
                TeamData.UpdateServerData(response);
                hideLoder();
                MinigFinishPopUp.SetActive(true);
                UpdateMe();
            });
        }
    
        void startMining(int caveId)
        {
            showLoader(GameLanguage.GetText("loading"));
            ServerSide.GetServerSide().MiningStart(caveId, (responce, error) =>
            {
                if (error != null)
                {
                    hideLoderWithTimer(error);
                    return;
                }
                hideLoder();
                TeamData.UpdateServerData(responce);
                Model.UpdateFromXML(responce);
                UpdateMe();
            });
            // mineId is cleared as soon as the request is sent, before the server answers.
            mineId = -1;
        }
    #endregion SERVER

    #region ROUTINES
        void SetRewards()
        {
            
            Reward_2_text.text = Model.rewards[(int)Currency.Gold].ToString();
            Reward_3_text.text = Model.rewards[(int)Currency.Crystalls].ToString();
            Reward_1_text.text = Model.rewards[(int)Currency.PvP].ToString();
            Reward_10_text.text = Model.rewards[(int)Currency.War].ToString();
        }

        IEnumerator TimerCoroutine()
        {
            while (true)
            {
                TimeSpan time = Helper.GetCurrentTimeLeft(Model.TimeLeft);
                if (time.TotalSeconds > 0)
                {
                    TimeOutText.text = Helper.GetShortTimeString3(time, GameLanguage.GetText("mining_time"));

                    // The remaining minutes divided by IterationTime, truncated. With
                    // IterationTime 10, 25 minutes left gives 2 and 19 gives 1, so crossing 20
                    // minutes triggers updateData.
                    int iteration = (int)(time.TotalMinutes / Model.IterationTime);

                        // The first tick only records the index and makes no server call.
                        if (lastIteration == -1)
                        {
                            lastIteration = iteration;
                        }
                        else if (iteration != lastIteration)
                        {
                            lastIteration = iteration;
                            updateData();
                        }                    
                }
                else
                {
                    // Time is up. UpdateMe collects the reward once the remaining time is
                    // negative, and the coroutine ends.
                    UpdateMe();
                    yield break;
                }
                yield return new WaitForSeconds(1);
            }
        }

    #endregion ROUTINES

        void Update()
        {
            if (inLoadingState)
            {
                // Spins the loading ball 100 degrees per second while the loader flag is set.
                loadingBallImg.rectTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 100);
            }
        }

    void updateData()
    {
        // Unlike the load in OnEnable, the response is merged with UpdateFromXML, not
        // InityFromXML.
        showLoader(GameLanguage.GetText("loading"));
        ServerSide.GetServerSide().MiningLoad((responce, error) =>
        {
            if (error != null)
            {
                hideLoderWithTimer(error);
                return;
            }
            hideLoder();
            TeamData.UpdateServerData(responce);
            Model.UpdateFromXML(responce);
            UpdateMe();
        });

    }
}
