/*
 * Builds a row of cost entries under a parent transform. For each item value it adds a count label
 * and then the matching icon, so the row reads count, icon, count, icon in input order. SetCost is
 * the entry point: it clears the previous row first and hides the whole panel when given no cost.
 * CreateText and CreateIcon share the serialized styling and parent, and each gives its entry a
 * LayoutElement width for the parent's layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostPanel : MonoBehaviour
{
    [SerializeField]
    private Transform parentElement;
    [SerializeField]
    private Sprite[] itemsIcons;
    [SerializeField]
    private Font textFont;
    [SerializeField]
    private int fontSize = 40;
    [SerializeField]
    private bool TextOutline = true;
    [SerializeField]
    private bool TextShadow;
    [SerializeField]
    private Vector2 shadowDir = new Vector2(1, -1);
    [SerializeField]
    private Color shadowColor = Color.black;
    [SerializeField]
    private Color textColor = Color.white;
    [SerializeField]
    private bool isPreferredWidthText = true;
    [SerializeField]
    private float preferredWidthText = 78;
    [SerializeField]
    private bool isPreferredWidthIcon = true;
    [SerializeField]
    private float preferredWidthIcon = 78;

    /// <summary>
    /// Outline and Shadow may both be added, and they share shadowDir and shadowColor. Best fit is
    /// capped at fontSize, so long counts can shrink but never grow past it.
    /// </summary>
    private void CreateText(string id,string text)
    {
        var entry = new GameObject(id, typeof(Text),typeof(LayoutElement));
		if (TextOutline) {
			var outline = entry.AddComponent<UnityEngine.UI.Outline> ();
			outline.effectDistance = shadowDir;
			outline.effectColor = shadowColor;
		}
        if (TextShadow)
        {
            var shadow = entry.AddComponent<Shadow>();
            shadow.effectDistance = shadowDir;
            shadow.effectColor = shadowColor;
        }
        var label = entry.GetComponent<Text>();
        label.font = textFont;
        label.fontSize = fontSize;
        label.resizeTextForBestFit = true;
        label.resizeTextMaxSize = fontSize;
        label.alignment = TextAnchor.MiddleCenter;
        label.color = textColor;
        label.text = text;
        var layout = entry.GetComponent<LayoutElement>();
        layout.preferredWidth = preferredWidthText;
        entry.transform.SetParent(parentElement);
        // SetParent keeps the world transform by default, which can leave a scale other than one
        // under a scaled canvas, so the scale is reset.
        entry.transform.localScale = Vector3.one;
    }

    private void CreateIcon(Sprite sprite)
    {
        // A null sprite, from an item with no icon, still gets an empty image named emptySPRITE,
        // so every count keeps its icon slot.
        var entry = new GameObject(sprite != null ? sprite.name : "emptySPRITE", typeof(Image),typeof(LayoutElement));
        var image = entry.GetComponent<Image>();
        image.sprite = sprite;
        image.preserveAspect = true;
        image.type = Image.Type.Simple;
        entry.GetComponent<LayoutElement>().preferredWidth = preferredWidthIcon;
        entry.transform.SetParent(parentElement);
        entry.transform.localScale = Vector3.one;
    }

    public void SetCost(params ItemInfo.ItemValue[] cost)
    {
        // DestroyImmediate removes the child at once, so childCount drops on each pass. A deferred
        // Destroy would leave the count unchanged and the loop would never end.
        while (parentElement.childCount > 0)
            DestroyImmediate(parentElement.GetChild(0).gameObject);

        if(cost == null || cost.Length == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        for (int i = 0; i < cost.Length; i++)
        {
            CreateText(cost[i].ItemID+"_count" ,cost[i].Count.ToString());
            // The icon is the first sprite whose name equals the item ID's string form.
            CreateIcon(System.Array.Find(itemsIcons, (icon) => icon.name == cost[i].ItemID.ToString()));
        }
    }
}
