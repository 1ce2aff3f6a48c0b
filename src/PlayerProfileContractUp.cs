/*
 * Shows a player's stats and contract stars before and after a contract level-up, then animates
 * the newly earned star. ShowContractLevelUp stores the old level and stat snapshot that
 * ShowOldParams later reads, so it has to be called first. ShowNewParams reads the currently
 * selected player instead. OnShowStar swaps the new star's material for one built from the blend
 * shader, Update drives its blend from the public t, and OnDisable puts the original material back
 * and frees the created one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileContractUp : MonoBehaviour
{
	[SerializeField]
	Transform[] playerInfoLines;

	[SerializeField]
	Image[] stars;

	[SerializeField]
	Sprite openStar;

	[SerializeField]
	Shader tex2Color2Tex;
	
	/// <summary>
	/// Snapshot of the stats before the upgrade; null until ShowContractLevelUp runs.
	/// </summary>
	Dictionary<PlayerStatEffect, PlayerData.PlayerStat> old_playerStats;

	int oldContractLevel = 0;

	public bool isAnimateStar = false;

	/// <summary>
	/// Blend amount passed to the shader's _lerpT each frame while a star animates; once it passes
	/// 0.5 the star's sprite also switches to the open star.
	/// </summary>
	public float t;

	Material animateStarMaterial = null;

	Material defMat = null;

	public void ShowContractLevelUp(int _oldContractLevel, Dictionary<PlayerStatEffect, PlayerData.PlayerStat> _old_playerStats)
	{
		this.oldContractLevel = _oldContractLevel;
		this.old_playerStats = _old_playerStats;
	}

	public void ShowOldParams()
	{
		// Stats without growth fill lines from index 3 upward in dictionary order, while growing
		// stats use fixed lines: attack 0, defence 1, save 2.
		int freeLine = 3;

		foreach (var item in this.old_playerStats)
		{
			string statName = GameLanguage.GetText(item.Key.ToString());

			if (item.Value.base_grow == 0)
			{
				playerInfoLines[freeLine].Find("Desc").GetComponent<Text>().text = statName + ":";

				playerInfoLines[freeLine++].Find("Value").GetComponent<Text>().text = item.Value.CurrentCount.ToString();
			}
			else
			{
				int lineNum = 0;

				if (item.Key == PlayerStatEffect.attack)
				{
					lineNum = 0;
				}
				else if (item.Key == PlayerStatEffect.defence)
				{
					lineNum = 1;
				}
				else if (item.Key == PlayerStatEffect.save)
				{
					lineNum = 2;
				}

				playerInfoLines[lineNum].Find("Desc").GetComponent<Text>().text = statName + ":";

				playerInfoLines[lineNum].Find("Value").GetComponent<Text>().text = item.Value.CurrentCount.ToString();

				playerInfoLines[lineNum].Find("Bonus").GetComponent<Text>().text = "+" + item.Value.CurrentGrow.ToString();
			}
		}

		// Opens one star per old contract level, e.g. old level 2 opens stars 0 and 1; later stars
		// keep the sprite they already had.
		for (int i = 0; i < this.oldContractLevel; i++)
		{
			this.stars[i].sprite = this.openStar;
		}
	}

	public void ShowNewParams()
	{
		PlayerData player = PlayerCardInfoSetting.selectedPlayer;

		this.isAnimateStar = false;

		int freeLine = 3;

		foreach (var item in player.playerStats)
		{
			string statName = GameLanguage.GetText(item.Key.ToString());

			if (item.Value.base_grow == 0)
			{
				playerInfoLines[freeLine].Find("Desc").GetComponent<Text>().text = statName + ":";

				playerInfoLines[freeLine++].Find("Value").GetComponent<Text>().text = item.Value.CurrentCount.ToString();
			}
			else
			{
				int lineNum = 0;

				if (item.Key == PlayerStatEffect.attack)
				{
					lineNum = 0;
				}
				else if (item.Key == PlayerStatEffect.defence)
				{
					lineNum = 1;
				}
				else if (item.Key == PlayerStatEffect.save)
				{
					lineNum = 2;
				}

				playerInfoLines[lineNum].Find("Desc").GetComponent<Text>().text = statName + ":";

				playerInfoLines[lineNum].Find("Value").GetComponent<Text>().text = item.Value.CurrentCount.ToString();

				playerInfoLines[lineNum].Find("Bonus").GetComponent<Text>().text = "+" + item.Value.CurrentGrow.ToString();
			}
		}
	}

	public void OnShowStar()
	{
		this.animateStarMaterial = new Material(this.tex2Color2Tex);

		this.animateStarMaterial.SetTexture("_toTex", this.openStar.texture);

		// The star at ContractLevel - 1 is the one the new level adds, e.g. level 3 animates star
		// index 2; its material is saved so OnDisable can restore it.
		this.defMat = this.stars[PlayerCardInfoSetting.selectedPlayer.ContractLevel - 1].material;

		this.stars[PlayerCardInfoSetting.selectedPlayer.ContractLevel - 1].material = this.animateStarMaterial;

		this.isAnimateStar = true;
	}

	void OnDisable()
	{
		this.stars[PlayerCardInfoSetting.selectedPlayer.ContractLevel - 1].material = this.defMat;

		Destroy(this.animateStarMaterial);
	}

	void Update()
	{
		if (this.isAnimateStar == true)
		{
			this.animateStarMaterial.SetFloat("_lerpT", t);

			if (this.t > 0.5f)
			{
				this.stars[PlayerCardInfoSetting.selectedPlayer.ContractLevel - 1].sprite = this.openStar;
			}
		}
	}
}
