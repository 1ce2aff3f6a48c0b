/*
 * Keeps the loot widgets in the currency bar in step with the active screen. Energy, crystal and
 * gold widgets are created at Start and stay. The PvP widget exists only on PvP screens, and the
 * war widget only on war screens. On every window change, the three base widgets are also enabled
 * or disabled depending on tutorial progress.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class LootsCanvas : MonoBehaviour 
{
    public GameObject CrystallLoot;
    public GameObject EnergyLoot;
    public GameObject GoldLoot;
    public GameObject PvPLoot;
    public GameObject WarLoot;
    public Transform lootsPanel;


	#region PRIVATE CLASSES
        
    /// <summary>
    /// Holds at most one widget for each currency. AddLoot and RemoveLoot keep it matched to the
    /// children of the panel.
    /// </summary>
    private Dictionary<Currency, GameObject> lootsList = new Dictionary<Currency, GameObject>();
               
	#endregion

	#region MONO

	void Start () 
    {
        // Subscribed here and removed in OnDestroy. The check there skips removal when no
        // controller is found.
        UIController.GetController().OnWindowChanged += OnWindowChangedHndler;
        AddLoot(Currency.Energy, EnergyLoot);
        AddLoot(Currency.Crystalls, CrystallLoot);
        AddLoot(Currency.Gold, GoldLoot);
        // checkFoTutorButtons indexes the three base currencies directly, so it must run after
        // those AddLoot calls or the dictionary lookup throws.
        checkFoTutorButtons();
	}

	void OnDestroy()
	{
		UIController ui = UIController.GetController();
		if (ui != null)
			ui.OnWindowChanged -= OnWindowChangedHndler;
	}

    #endregion MONO

    //Event Handler
	private void OnWindowChangedHndler(string screenTag) {
		checkFoTutorButtons ();
		// Screen tags arrive as strings and are compared with the names of the Screens enum
		// values.
		if (screenTag == Screens.PVP_AfterMatch.ToString() ||
            screenTag == Screens.PVP_Main.ToString() ||
            screenTag == Screens.PVP_SessionEnd.ToString() ||
            screenTag == Screens.PVP_Shop.ToString() ||
            screenTag == Screens.PVP_Rating.ToString()
        )
        {
            // AddLoot does nothing if the widget already exists, so moving between PvP screens
            // keeps the same instance.
            AddLoot(Currency.PvP, PvPLoot);
        }
        else
        {
            RemoveLoot(Currency.PvP);
        }

		if (screenTag == Screens.WarAftermatch.ToString() ||
            screenTag == Screens.WarLobby.ToString() ||
            screenTag == Screens.WarRating.ToString() ||
            screenTag == Screens.WarStat.ToString() ||
            screenTag == Screens.WarStatPopUp.ToString() ||
            screenTag == Screens.WarStore.ToString()
        ) {
            AddLoot(Currency.War, WarLoot);
		} else {
			RemoveLoot(Currency.War);
		}

	}

	
	//Auto functions
	private void AddLoot(Currency currency, GameObject prefab) 
    {
        GameObject lootObject;
        if (!lootsList.TryGetValue(currency, out lootObject))
        {
            GameObject newObject = Instantiate(prefab);
			newObject.transform.SetParent(lootsPanel, false);
            // Each new widget goes in front of the existing ones. After Start the order is gold,
            // crystal, energy, and a PvP or war widget is placed before gold.
            newObject.transform.SetAsFirstSibling();
            lootsList.Add(currency, newObject);
		}

	}
	

	private void RemoveLoot(Currency currency) 
    {
        GameObject lootObject;
        if (lootsList.TryGetValue(currency, out lootObject))
        {
            // The widget is destroyed at once and its key dropped, so a later AddLoot builds a
            // fresh one.
            DestroyImmediate (lootObject);
			lootsList.Remove(currency);
		}
	}

	private void checkFoTutorButtons() {
		if (TutorialController.GetStep () < TutorialStep.Step_End) {
			disableLoot(lootsList [Currency.Crystalls]);
			disableLoot(lootsList [Currency.Energy]);
			disableLoot(lootsList [Currency.Gold]);
		} else {
			enableLoot(lootsList [Currency.Crystalls]);
			enableLoot(lootsList [Currency.Energy]);
			enableLoot(lootsList [Currency.Gold]);
		}
	}
	
	private void disableLoot(GameObject loot) {
        // Widgets without a LootItem component are skipped.
        LootItem lootItem = loot.GetComponent<LootItem>();
        if (lootItem != null) {
			lootItem.DisableMe ();
		}
	}
	private void enableLoot(GameObject loot) {
        LootItem lootItem = loot.GetComponent<LootItem>();
        if (lootItem != null) {
			lootItem.EnableMe ();
		}
	}
}
