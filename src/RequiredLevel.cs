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
                if (locked)
                    GetComponent<Button>().interactable = false;

                if (locked && lockView == null)
                {
                    lockView = Instantiate(UIController.GetController().RequiredLevelPrefab);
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
