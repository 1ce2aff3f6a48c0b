/*
 * Fills the four reward labels of the mining-finish popup from the lobby's model each time the
 * popup is enabled. With no lobby assigned, the labels are left as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiningFinish : MonoBehaviour 	
{
  public MiningLobby mLobby;

  public Text Reward_2_text;
  public Text Reward_3_text;
  public Text Reward_1_text;
  public Text Reward_10_text;
	
	void OnEnable () 
  {
    SetRewards();
	}

  void SetRewards()
  {
    if (mLobby == null) 
      return;
    // Rewards are indexed by the currency enum value, so each label shows one currency's amount.
    Reward_2_text.text = mLobby.Model.rewards[(int)Currency.Gold].ToString();
    Reward_3_text.text = mLobby.Model.rewards[(int)Currency.Crystalls].ToString();
    Reward_1_text.text = mLobby.Model.rewards[(int)Currency.PvP].ToString();
    Reward_10_text.text = mLobby.Model.rewards[(int)Currency.War].ToString();
  }
}
