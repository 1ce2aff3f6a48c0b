/*
 * Shows queued reward and quest notifications on a fixed pool of plates. AddInformer builds the
 * title and text and appends an entry to a static queue. Update moves at most one entry per frame
 * into the first inactive plate and activates it. The plate's animation end deactivates it again,
 * which frees the slot. A single instance survives scene loads and supplies the icon sprites.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InformerScreen : MonoBehaviour
{
    /// <summary>
    /// Queued notification; its icon is not stored but is resolved from the item icon or the
    /// singleton's sprites when a plate is filled.
    /// </summary>
    struct Informer
    {
        public InformerType type;
        public int itemID;
        public string text;
        public string title;

        public Sprite icon
        {
            get
            {
                if (instatce == null) return null;
                switch (type)
                {
                    case InformerType.SetItem:
                        return UIController.GetController().GetItemIcon(itemID);
                    case InformerType.SetCristal:
                        return instatce.cristal;
                    case InformerType.SetCoins:
                        return instatce.coins;
                    case InformerType.SetTicket:
                        return instatce.ticket;
                    case InformerType.SetEnergy:
                        return instatce.energy;
                    case InformerType.SetSkillEnergy:
                        return instatce.skillEnergy;
                    case InformerType.SetQuest:
                        return instatce.quest;
                    case InformerType.WarCoins:
                        return instatce.warCoins;
                    default:
                        Debug.LogError("unknown type '" + type + "'");
                        return null;
                }
            }
        }
    }

    public enum InformerType
    {
        SetItem = 0,
        SetCristal = 1,
        SetCoins = 2,
        SetEnergy = 3,
        SetSkillEnergy = 4,
        SetTicket = 5,
        SetQuest = 6,
        WarCoins = 7,
    }

    [SerializeField]
    Sprite cristal;
    [SerializeField]
    Sprite coins;
    [SerializeField]
    Sprite energy;
    [SerializeField]
    Sprite ticket;
    [SerializeField]
    Sprite skillEnergy;
    [SerializeField]
    Sprite quest;
    [SerializeField]
    Sprite warCoins;

    [SerializeField]
    InformerPlate[] plates;

    /// <summary>
    /// The only instance, set in Awake.
    /// </summary>
    static InformerScreen instatce;

    /// <summary>
    /// Static, so entries queued before the screen exists, or while UIController is missing, wait
    /// until they can be shown.
    /// </summary>
    static List<Informer> informers = new List<Informer>();

    void Awake()
    {
        // A later copy is disabled and destroyed at once, leaving the first instance as the only
        // one that drains the queue.
        if (instatce != null)
        {
            enabled = false;
            DestroyImmediate(gameObject);
            return;
        }
        instatce = this;
        DontDestroyOnLoad(gameObject);  
    }
   
    void Update()
    {
        if (UIController.GetController() == null) return;

        if (informers.Count > 0)
        {
            // If every plate is active, the head entry waits for a later frame; entries are shown
            // in the order they were added.
            InformerPlate plate = Array.Find(plates, p=>!p.gameObject.activeSelf);
            if (plate != null)
            {
                plate.title.text = informers[0].title;
                plate.text.text = informers[0].text;
                plate.icon.sprite = informers[0].icon;
                plate.gameObject.SetActive(true);
                informers.RemoveAt(0);
            }
        }
    }

    public void OnAnimationEnd(InformerPlate plate)
    {
        plate.gameObject.SetActive(false);
    }

    public static void AddInformer(InformerType type, params object[] arg)
    {
        string text = string.Empty;
        string title = (string)GameLanguage.GetText("recieved") + ":";
        switch (type)
        {
            case InformerType.SetItem:
                // arg[0] must be a boxed int, or the cast throws.
                int itemID = (int)arg[0];
                // Ids below 24 are not shown as items. Ids 2, 3, 4, 7 and 8 are redirected to the
                // currency informers with arg[1] as the amount, so (SetItem, 3, 50) becomes
                // (SetCristal, 50). Any other id below 24, or a call without an amount, adds
                // nothing.
                if (itemID < 24)
                {
                    if (arg.Length == 1) return;
                    if (itemID == 2)
                        AddInformer(InformerType.SetCoins, arg[1]);
                    else if (itemID == 3)
                        AddInformer(InformerType.SetCristal, arg[1]);
                    else if (itemID == 4)
                        AddInformer(InformerType.SetTicket, arg[1]);
                    else if (itemID == 7)
                        AddInformer(InformerType.SetEnergy, arg[1]);
                    else if (itemID == 8)
                        AddInformer(InformerType.SetSkillEnergy, arg[1]);
                    return;
                }
                // Items from id 24 up take their text from the item's localized name in
                // TeamData.items.
                text = TeamData.items[itemID].name.Text;
                break;
            case InformerType.SetCristal:
                text = string.Format((string)GameLanguage.GetText("f_cristalls"), arg[0]);
                break;
            case InformerType.SetCoins:
                text = string.Format((string)GameLanguage.GetText("f_coins"), arg[0]);
                break;
            case InformerType.SetTicket:
                text = string.Format((string)GameLanguage.GetText("f_ticket"), arg[0]);
                break;
            case InformerType.SetEnergy:
                text = string.Format((string)GameLanguage.GetText("f_energys"), arg[0]);
                break;
            case InformerType.SetSkillEnergy:
                text = string.Format((string)GameLanguage.GetText("skillenergys"), arg[0]);
                break;
            case InformerType.WarCoins:
                text = string.Format((string)GameLanguage.GetText("f_warcoins"), arg[0]);
                break;
            case InformerType.SetQuest:
                // Quest entries replace the shared "received" title, and arg[0] is used as a
                // language key.
                title = (string)GameLanguage.GetText("quest_informer_text");
                text = (string)GameLanguage.GetText(arg[0].ToString());
                break;

            default:
                Debug.LogError("unknown type '" + type + "'");
                return;
        }
        // itemID is kept only for SetItem, where the icon is looked up by it.
        informers.Add(new Informer() { title = title, type = type, itemID = type == InformerType.SetItem ? (int)arg[0] : 0, text = text });
    }

    void OnApplicationPause(bool pause)
    {
        // Only logs pause and resume.
        if (pause)
            Debug.Log("ON PAUSE!!!");
        else Debug.Log("ON NOT PAUSE!!!");
    }
}
