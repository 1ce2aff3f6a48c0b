/*
 * Draws a "Skill" button in the top-left corner; each click instantiates the own ability effect
 * prefab of every assigned footballer view.
 */
using UnityEngine;
using Welradex.View;

public class HeroesTest : MonoBehaviour
{
    public FootballerView[] footballerViews;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 50, 20), "Skill"))
        {
            foreach (var i in footballerViews)
                Instantiate(i.AbilityEffectPrefabOwn);
        }
    }

}
