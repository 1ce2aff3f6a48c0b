using UnityEngine;
using UnityEngine.UI;

namespace ru.lorroto
{
    /// <summary>
    /// Locks the button it sits on while the team level is below Level, and shows the
    /// UIController's RequiredLevelPrefab with the level needed.
    /// </summary>
    public class RequiredLevel : MonoBehaviour
    {
        int level;
        GameObject lockView;

        public int Level
        {
            get { return level; }
            set
            {
                level = value;
                bool locked = TeamData.TeamLevel < level;
                Button button = GetComponent<Button>();
                if (locked && button != null)
                    button.interactable = false;

                UIController controller = UIController.GetController();
                if (locked && lockView == null && controller != null && controller.RequiredLevelPrefab != null)
                {
                    lockView = Instantiate(controller.RequiredLevelPrefab);
                    lockView.transform.SetParent(transform, false);
                }
                if (lockView != null)
                {
                    lockView.SetActive(locked);
                    Text text = lockView.GetComponentInChildren<Text>();
                    if (text != null)
                        text.text = level.ToString();
                }
            }
        }
    }
}
