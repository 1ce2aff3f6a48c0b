/*
 * Shows the PvP rating table for the league chosen with the toggles. Start makes each league
 * toggle interactable only if the player takes part in that league, switches on the first such
 * toggle, and tints the other badges and chevrons gray. LeagueSelected requests ratings, and
 * RatingsReceived rebuilds the list with alternating row styles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class RatingsWnd : MonoBehaviour
{

	public LayoutGroup Container;

	public RatingWndItem RatingItemPrefab;

	public Sprite[] divisionChevrones;

	public Toggle[] Leagues;

	public Image[] divisiones;

	/// <summary>
	/// Defaults to 0, so LeagueSelected(0) returns at once until another league has been chosen.
	/// </summary>
	int currentLeagueId;
	/// <summary>
	/// Requests sent and not yet answered; the event subscription stays in place while this is
	/// above zero.
	/// </summary>
	int ratingsPending;
	List<RatingWndItem> ratingWndItems = new List<RatingWndItem>();

	void Start() {
		int leagueIndex = 0;
		bool first = true;
		foreach (PVP_LeagueData.LeagueInfo league in PVP_LeagueData.leagues.missions) {
			if (league != null) {
				// leagueIndex also advances on null entries, so toggles and badges stay matched to
				// league positions.
				if (league.IsInvolved && first) {
					first = false;
					Leagues [leagueIndex].isOn = true;
				}

				Leagues[leagueIndex].interactable = league.IsInvolved;
				divisiones[leagueIndex].color = Leagues[leagueIndex].interactable ? Color.white: Color.gray;
				Image chevron = divisiones [leagueIndex].transform.GetChild (0).GetComponent<Image> ();
				chevron.sprite = divisionChevrones [PVP_LeagueData.GetDivision (league.Score)];
				chevron.color = divisiones[leagueIndex].color;
			}
			++leagueIndex;
		}

	}

	public void LeagueSelected(int leagueId){
		if (currentLeagueId == leagueId)
			return;

		currentLeagueId = leagueId;

		// One subscription serves every request still out; RatingsReceived unsubscribes itself at
		// the last reply, so a quick second choice still gets its own list.
		if (ratingsPending++ == 0)
			PVP_LeagueData.PvpRatings.RatingsReceived += RatingsReceived;
		PVP_LeagueData.PvpRatings.GetRatings (leagueId);
	}

	// A failed request gets no reply, so the subscription may still stand when the window goes.
	void OnDestroy() {
		PVP_LeagueData.PvpRatings.RatingsReceived -= RatingsReceived;
	}

	void RatingsReceived (List<PVP_LeagueData.PvpRatings.PvpRatingItem> ratingItems)
	{
		// DestroyImmediate removes each child at once, so childCount falls and the loop ends; with
		// a deferred Destroy the count would never drop within this loop.
		while (Container.transform.childCount > 0) {
			DestroyImmediate (Container.transform.GetChild (0).gameObject);
		}

		if (--ratingsPending == 0)
			PVP_LeagueData.PvpRatings.RatingsReceived -= RatingsReceived;

		int rowCount = 0;
		foreach (var item in ratingItems) {
			var row = Instantiate<RatingWndItem> (RatingItemPrefab);
			ratingWndItems.Add (row);
			row.Init (item);
			row.transform.SetParent (Container.transform);
			row.transform.localScale = Vector3.one;
			// Odd rows (1st, 3rd, ...) show the background and are 80 high; even rows hide it and
			// are 70.
			row.Back.enabled = ((++rowCount) % 2) > 0;
			row.GetComponent<LayoutElement> ().preferredHeight = row.Back.enabled ? 80 : 70;
		}
	}
}
