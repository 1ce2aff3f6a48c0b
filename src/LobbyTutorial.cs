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
        int _step = (int)s_GetStep();
#if UNITY_EDITOR
#if DEVELOPMENT_BUILD
        string debug_step = EditorPrefs.GetString("debug.tutor.step.value", "");
        int _step_debug = 0;
        if (int.TryParse(debug_step, out _step_debug))
        {
            _step = _step_debug;
        }
#endif
#endif
        if (_step == 0)
        {
            UIController.GetController().SetCurrentMission();
            if (LevelInfo.Current.Index == 1 && !LevelInfo.Current.isPassed)
            {
                UIController.GetController().OnMatchStart();
                return;
            }
        }
        if (_step < StepObjects.Length)
        {
            nameField.text = TeamData.UserName;
            for (int i = 0; i < elementsInterfaces.Length; ++i)
            {
                if (elementsInterfaces[i] != null)
                    elementsInterfaces[i].SetActive(false);
            }
            for (int i = 0; i < StepObjects.Length; i++)
            {
                StepObjects[i].SetActive(_step == i);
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

    public void SetStep(int _step)
    {
        s_SetStep(_step);
    }

    public static void s_CompleteStep()
    {
        int _step = (int)s_GetStep();
        s_SetStep(_step + 1);
    }

    public static void s_SetStep(int _step)
    {        
        _step = Mathf.Max(0, _step);
        Debug.LogWarning("SET STEP: " + _step);            
            ServerSide.GetServerSide().TutorialStep(_step, (resp, error) =>
        {
            if (resp != null)
            {
                 TeamData.UpdateServerData(resp);
            }
        });
        TeamData.TutorialStep = _step;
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
        RectTransform tr = MapGenController.CurrentCompanyMap.transform.Find(LevelInfo.Current.ID.ToString()).GetComponent<RectTransform>();
        tutorial.source_ui = tr;

        Button btn = tutorial.dest_ui.gameObject.GetComponent<Button>();
        if (btn == null)
        {
            btn = tutorial.dest_ui.gameObject.AddComponent<Button>();
        }
        btn.targetGraphic = tr.GetComponent<Button>().targetGraphic;
        btn.onClick = tr.GetComponent<Button>().onClick;

    }
}
