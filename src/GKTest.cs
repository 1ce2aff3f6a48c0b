using UnityEngine;
using Welradex.Model;

/// <summary>
/// Feeds the inspector Hp value to a goalkeeper each frame and shows the resulting win chance.
/// </summary>
public class GKTest : MonoBehaviour
{
    public float Hp;
    public float Chance;
    GoalKeeper gk = new GoalKeeper(null, null);

    // Use this for initialization
    void Start ()
    {
    
    }
	
	// Update is called once per frame
	void Update ()
    {
	    // Runs every frame, so the same Hp is added again and again.
	    gk.AddHp(Hp, false, 0f);
        Chance = gk.AdditiveWinChance;
	}
}
