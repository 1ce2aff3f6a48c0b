/*
 * A grid cell for one item. Setting ItemID fills its icon and count from TeamData.items, and
 * OnSelect passes the item to the owning StorageController and moves a shine effect onto this
 * cell. A single static reference marks the selected cell across all instances, and that cell's
 * own material is animated every frame while it stays selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageElementButton : MonoBehaviour
{
    private int itemId;

    public Shader shineMaterial;
    [HideInInspector]
    public StorageController controller;

    /// <summary>
    /// Only one cell shines at a time; OnSelect resets the previous cell before taking its place.
    /// </summary>
    private static StorageElementButton selected;

    private Material _material;
    /// <summary>
    /// Created on first use from shineMaterial with _enabled set to 1, one per button, and
    /// destroyed in OnDestroy.
    /// </summary>
    private Material material
    {
        get {
            if (_material == null)
            {
                _material = new Material(shineMaterial);
                _material.SetFloat("_enabled", 1f);
            }
            return _material; 
        }
    }

    #region Public Members

    /// <summary>
    /// Setting it refreshes the icon and count right away, so the item must already be in
    /// TeamData.items.
    /// </summary>
    virtual public int ItemID
    {
        get
        {
            return itemId;
        }

        set
        {
            itemId = value;
            FillInfo();
        }
    }

    /// <summary>
    /// Looked up on every read, so it reflects TeamData.items as it stands at that moment.
    /// </summary>
    public ItemInfo Item
    {
        get
        {
            return TeamData.items[itemId];
        }
    }

    #endregion
    #region Start/Destroy

    void Start()
    {
        if (shineMaterial != null)
            GetComponent<Image>().material = material;
    }

    private void OnDestroy()
    {
        if (_material != null)
            Destroy(_material);
    }

    #endregion
    private void Update()
    {
        if (selected == this && shineMaterial != null)
        { 
            // _lerpT swings between 0 and 0.75; at Time.time 1.0 it is 0.5.
            float lerp = Mathf.PingPong(Time.time, 0.75f);

            material.SetFloat("_lerpT", lerp);
        }
    }

    #region Public Members

    virtual public void FillInfo()
    {
        // Contracts take their icon from a separate set.
        if (Item.type != ItemInfo.ItemType.Contract)
            GetComponent<Image>().sprite = UIController.GetController().GetItemIcon(Item.id);
        else
            GetComponent<Image>().sprite = UIController.GetController().GetContractIcon(Item.id);

        transform.Find("LevelBack/Text").GetComponent<Text>().text = Item.Count.ToString();
    }

    virtual public void OnSelect()
    {
        if (controller != null)
        {
            controller.SetSelectedItem(Item);
        }

        if (selected != null)
            selected.material.SetFloat("_lerpT", 0f);
        selected = this;
        // 0.75 is the top of the swing in Update, set here before the animation takes over.
        selected.material.SetFloat("_lerpT", 0.75f);
    }

    #endregion
}
