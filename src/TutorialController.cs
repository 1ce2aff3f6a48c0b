using UnityEngine;

/// <summary>
/// Static access to the tutorial step, which is stored in TeamData.TutorialStep.
/// </summary>
public class TutorialController : MonoBehaviour {

    public static TutorialStep GetStep() {
        return (TutorialStep)TeamData.TutorialStep;
    }
    
	/// <summary>
	/// Advances one step; once the step would pass Step_End, nothing is saved.
	/// </summary>
	public static void CompleteStep() {
		Debug.Log("CompleteStep called");
		int step = (int) GetStep();
		++step;
		if (step > (int)TutorialStep.Step_End) {
			return;
		}
		saveStep (step);
	}

	public static void EndTutorial() {
		Debug.Log ("EndTutorial called");
		saveStep((int)TutorialStep.Step_End);
	}

	private static void saveStep(TutorialStep step) {
		saveStep ((int)step);
	}

	/// <summary>
	/// The local step is set right after the request is sent, without waiting for the reply, so
	/// GetStep returns the new value at once.
	/// </summary>
	private static void saveStep(int step) {
		Debug.Log ("TutorialController saveStep to server " + step);
		ServerSide.GetServerSide().TutorialStep(step,(response, error)=> {
			if (response!=null) {
				TeamData.UpdateServerData(response);
			} 
		});
		TeamData.TutorialStep = step;
	}

}
