/*
 * A single tooltip panel that several views fill and show. Each Show method writes its texts or
 * images, sets mustShow, resets currentAnimationPoint to 1 and activates the object. The next
 * Update sets the animator's show flag, and every frame places the panel vertically at height
 * times currentAnimationPoint. HideToolTip switches to the close flag, and hansler_closeComplete
 * resets position and state and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTip : MonoBehaviour {

    public Text text;
    public PlayerCardInfoSetting PlayerAvatar;
    public Text PlayerNameText;
	public Image SkillImage;
	public Text SkillDescription;
    public Text MightText;
    public Text MagicText;
    public Text EnduranceRegenText;
    public Text EnduranceText;
    public Image ItemImage;
    public Text ItemName;
    public Text ItemDescription;
    public Sprite LockedSkillImage;
    private Animator animator;
    [HideInInspector]
    public float currentAnimationPoint = 1.0f;
    private bool mustShow = false;
    RectTransform rt;
    float height;
    void Awake()
    {
        rt = transform as RectTransform;
        // Height is read only once here, so later size changes do not alter the offsets used in
        // Update.
        height = rt.rect.height;
    }
	
    public void ShowToolTip(string locId)
    {
        if (text != null)
            text.text = GameLanguage.GetText(locId);
        mustShow = true;
        currentAnimationPoint = 1f;
        gameObject.SetActive(true);
    }
	public void ShowEnemyToolTip(int enemyId)
    {
		// Shows the first skill among the enemy's skill values whose effect is Active; if there is
		// none, or no skills at all, the locked image and the tooltip_prematch_4 text are shown
		// instead.
		PlayerData player = LevelInfo.Current.enemies[enemyId].Player;
		if (player.playerSkills.Count > 0)
		{
			PlayerData.PlayerSkill active_skill = null;
			foreach (PlayerData.PlayerSkill skill in player.playerSkills.Values)
			{
				if (skill.effect == PlayerSkillEffect.Active)
				{
					active_skill = skill;
					break;
				}
			}
			if (active_skill != null)
			{
				SkillImage.sprite = AssetBundleLoader.GetSkillIcon(active_skill.id);
				SkillDescription.text = (string)active_skill.skill.name +". " + (string)active_skill.skill.desc;
			}
			else
			{
				
				SkillImage.sprite = LockedSkillImage;
				SkillDescription.text = GameLanguage.GetText("tooltip_prematch_4");
			}
		}
		else
		{
			SkillImage.sprite = LockedSkillImage;
			SkillDescription.text = GameLanguage.GetText("tooltip_prematch_4");
		}
        PlayerNameText.text = player.name;
        PlayerAvatar.SetPlayerData(player);
        PlayerData.PlayerStat stat = player.playerStats[PlayerStatEffect.Endurance];
        // Stats are rounded up; for example, an Endurance of 12.2 shows as 13.
        EnduranceText.text = Mathf.CeilToInt(stat.CurrentCount).ToString();
        stat = player.playerStats[PlayerStatEffect.EnduranceRegen];
        EnduranceRegenText.text = Mathf.CeilToInt(stat.CurrentCount).ToString();
        stat = player.playerStats[PlayerStatEffect.Might];
        MightText.text = Mathf.CeilToInt(stat.CurrentCount).ToString();
        stat = player.playerStats[PlayerStatEffect.Magic];
        MagicText.text = Mathf.CeilToInt(stat.CurrentCount).ToString();
        mustShow = true;
        currentAnimationPoint = 1f;
        gameObject.SetActive(true);
        
        
    }

    /// <summary>
    /// A war opponent: his nickname, his first hero's card and the list of his heroes.
    /// </summary>
    public void ShowFootballerToolTip(WarEnemyPlayer enemy)
    {
        PlayerNameText.text = enemy.Nickname;
        // With no heroes, the avatar keeps whatever it showed before.
        if (enemy.heroes.Count > 0)
            PlayerAvatar.SetPlayerData(enemy.heroes[0].Player, false);
        // Builds one "name level" line per hero, each ending in a newline.
        string heroes = string.Empty;
        foreach (var hero in enemy.heroes)
            heroes += (string)hero.Player.name + " " + hero.Player.CurrentLevel + "\n";
        if (text != null)
            text.text = heroes;
        mustShow = true;
        currentAnimationPoint = 1f;
        gameObject.SetActive(true);
    }
	
	/// <summary>
	/// Finds the sprite whose name matches, skipping null entries. On a miss it returns
	/// def_unknown_Sprite, or LockedSkillImage when that is null, logs a warning and returns false.
	/// </summary>
	bool GetIcon(Sprite[] sprites, string name, out Sprite res, Sprite def_unknown_Sprite = null)
	{
		res = System.Array.Find(sprites, (candidate) => 
		{ 
			if (candidate != null) return candidate.name == name;
			return false;
		});
		if (res == null)
		{
			res = def_unknown_Sprite == null ? LockedSkillImage : def_unknown_Sprite;
			Debug.LogWarning("unknown skill id:" + name);
			return false;
		}
		return true;
	}

    public void ShowItemToolTip(int itemId)
    {
        ItemImage.enabled = true;
        ItemImage.sprite = UIController.GetController().GetItemIcon(itemId);
        ItemInfo item;
        // Name and description change only for items found in TeamData.items; otherwise the
        // previous texts stay while the icon still updates.
        if (TeamData.items.TryGetValue(itemId, out item))
        {
            ItemName.text = item.name;
            string description = item.description;
            // count is the number of newlines. With two or more, the first newline and the
            // character after it are replaced by two spaces; for example, A, newline, newline, B,
            // newline, C becomes "A  B" followed by a newline and C. With one newline or none, the
            // text is shown unchanged.
            int count = description.Split('\n').Length - 1;
            if (count > 1)
            {
                count = description.IndexOf("\n");
                ItemDescription.text = description.Substring(0, count) + "  " + description.Substring(count+2, description.Length - count - 2);
            }
            else
                ItemDescription.text = description;
        }
        mustShow = true;
        currentAnimationPoint = 1f;
        gameObject.SetActive(true); 
    }
    
    public void ShowPackTooltip(string _name, string _description, Sprite image)
    {
        ItemImage.enabled = true;
        ItemImage.sprite = image;
        ItemName.text = _name;
        ItemDescription.text = _description;
        mustShow = true;
        currentAnimationPoint = 1f;
        gameObject.SetActive(true);  
    }

    void Update()
    {
        if (mustShow)
        {
            mustShow = false;
            // The Animator is fetched lazily, here and in both hide methods.
            if (animator == null)
                animator = GetComponent<Animator>();
            animator.SetBool("show", true);
        }
        // For example, height 200 and a point of 0.25 put the panel at y 50; a point of 1 puts it
        // a full height up.
        rt.anchoredPosition = new Vector2(0, height * currentAnimationPoint);
    }
    public void HideToolTip()
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        // Clears show and sets close; hansler_closeComplete, called from the hide animation, later
        // clears close.
        animator.SetBool("show", false);
        animator.SetBool("close", true);
    }
    //call from hide animation
    public void hansler_closeComplete()
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        animator.SetBool("close", false);
        // Returns the panel to its hidden resting position, so the next Show starts from the same
        // place.
        rt.anchoredPosition = new Vector2(0, height);
        currentAnimationPoint = 1.0f;
        gameObject.SetActive(false);
    }
}
