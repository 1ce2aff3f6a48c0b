using System.Collections;
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif
public class LobbyTutorial : MonoBehaviour {

    public InputField nameField;
    public GameObject questBtn;
    public GameObject teamBtn;
    public GameObject inventoryBtn;
    public GameObject[] elementsInterfaces;
    public GameObject[] StepObjects;
    public Button changeNameBtn;
    static ServerSide.ServerResponce<XControls.Xml.XMLParser, string> mx;

    static string tutorkey = "tutor_step";
	
    void OnEnable()
    {
        int step = (int)s_GetStep();
#if UNITY_EDITOR
#if DEVELOPMENT_BUILD
        string debugStepText = EditorPrefs.GetString("debug.tutor.step.value", "");
        int debugStep = 0;
        if (int.TryParse(debugStepText, out debugStep))
        {
            step = debugStep;
        }
#endif
#endif
        if (step == 0)
        {
            UIController.GetController().SetCurrentMission();
            if (LevelInfo.Current.Index == 1 && !LevelInfo.Current.isPassed)
            {
                UIController.GetController().OnMatchStart();
                return;
            }
        }
        if (step < StepObjects.Length)
        {
            nameField.text = TeamData.UserName;
            for (int i = 0; i < elementsInterfaces.Length; ++i)
            {
                if (elementsInterfaces[i] != null)
                    elementsInterfaces[i].SetActive(false);
            }
            for (int i = 0; i < StepObjects.Length; i++)
            {
                StepObjects[i].SetActive(step == i);
            }

        }
        else
        {
            Debug.Log("destroy tutorial");
            Destroy(gameObject);
        }
    }
	
    public void CompleteStep()
    {
        s_CompleteStep();
    }
    public void SetName(GameObject activateGO)
    {
        ServerSide.GetServerSide().RenameNickName(nameField.text, (resp, error) =>
        {
            if (resp != null)
            {
                TeamData.UpdateServerData(resp);
                activateGO.SetActive(true);
                nameField.transform.parent.gameObject.SetActive(false);
            }
            else changeNameBtn.interactable = true;
        });
    }

    public void EndOfTutorial()
    {
        for (int i = 0; i < elementsInterfaces.Length; ++i)
        {
            elementsInterfaces[i].SetActive(true);
        }
        SetStep((int)TutorialStep.Step_End);

        Destroy(gameObject);
    }

    public void SetStep(int step)
    {
        s_SetStep(step);
    }

    public static void s_CompleteStep()
    {
        int step = (int)s_GetStep();
        s_SetStep(step + 1);
    }

    public static void s_SetStep(int step)
    {        
        step = Mathf.Max(0, step);
        Debug.LogWarning("SET STEP: " + step);            
            ServerSide.GetServerSide().TutorialStep(step, (resp, error) =>
        {
            if (resp != null)
            {
                 TeamData.UpdateServerData(resp);
            }
        });
        TeamData.TutorialStep = step;
    }
    public static TutorialStep s_GetStep()
    {
        Debug.LogWarning("GET STEP: " + TeamData.TutorialStep);
            return (TutorialStep)TeamData.TutorialStep;        

    }


    public void GetActiveMission(GetUIPos tutorial)
    {
        StartCoroutine(_GetActiveMission(tutorial));
    }

    private IEnumerator _GetActiveMission(GetUIPos tutorial)
    {
        while (MapGenController.CurrentCompanyMap == null)
        {
            yield return null;
        }
        RectTransform missionRect = MapGenController.CurrentCompanyMap.transform.Find(LevelInfo.Current.ID.ToString()).GetComponent<RectTransform>();
        tutorial.source_ui = missionRect;

        Button button = tutorial.dest_ui.gameObject.GetComponent<Button>();
        if (button == null)
        {
            button = tutorial.dest_ui.gameObject.AddComponent<Button>();
        }
        button.targetGraphic = missionRect.GetComponent<Button>().targetGraphic;
        button.onClick = missionRect.GetComponent<Button>().onClick;

    }
}
