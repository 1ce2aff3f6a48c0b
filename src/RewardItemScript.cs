/*
 * Shows a reward count as text in the serialized subtitle field.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemScript : MonoBehaviour
{
   [SerializeField]
   Text subTitleObjectText;

    public void SetCount(int count)
    {
        subTitleObjectText.text = count.ToString();
    }
}
