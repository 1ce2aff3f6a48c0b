/*
 * Keeps one persistent loading overlay over scene changes. LoadLevel shows a spinner and screen
 * cover, optionally the gates, and a coroutine then loads an intermediate "AsyncLoader" scene,
 * unloads unused assets and loads the requested scene before hiding everything. Update animates
 * the spinner, shows a content message while bundles download, and quits after an authorization
 * error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extension;
using UnityEngine;
using UnityEngine.UI;

public class AsyncLoader : MonoBehaviour
{
    public static AsyncLoader Instance = null;
    
    private static AsyncOperation loadoperation;
    public GatesOpenClose ClosedGates;
    /// <summary>
    /// True from LoadLevel until Load finishes; LoadLevel ignores calls while it is set.
    /// </summary>
    public static bool isLoading = false;
    //UI ELEMENTS
    private GameObject
        parentLoadingImg,
        screenSaver;
    private Image loadingImg;
    private Text loadingText;

    /// <summary>
    /// Set once the authorization error is shown, so the red text is written only once; timeCounter
    /// then counts seconds toward quitting.
    /// </summary>
    private bool hasError;
    private float timeCounter;

    void Awake()
    {

        // Only the first loader survives; a later one, such as one placed in a loaded scene,
        // destroys itself so the persistent overlay keeps running.
        if (Instance != null)
        {
            DestroyObject(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // A loader made by LoadLevel, with no prefab in the scene, gets blank UI in its place.
        if (transform.Find("Parent") == null)
        {
            Transform parent = new GameObject("Parent").transform;
            parent.SetParent(transform);
            new GameObject("Image", typeof(Image)).transform.SetParent(parent);
            new GameObject("Text", typeof(Text)).transform.SetParent(parent);
            new GameObject("Version", typeof(Text)).transform.SetParent(parent);
            new GameObject("Image").transform.SetParent(transform);
            ClosedGates = new GameObject("Gates", typeof(GatesOpenClose)).GetComponent<GatesOpenClose>();
            ClosedGates.transform.SetParent(transform);
        }

        // The direct child "Image" is the full-screen cover, separate from the spinner image under
        // "Parent".
        parentLoadingImg = transform.Find("Parent").gameObject;
        screenSaver = transform.Find("Image").gameObject;
        loadingImg = parentLoadingImg.transform.Find("Image").GetComponent<Image>();
        loadingText = parentLoadingImg.transform.Find("Text").GetComponent<Text>();
        transform.FindAndSet<Text>("Parent/Version", (Text val) =>
        {
            val.text = "version: " + Application.version;
        });
    }

    void Update()
    {
        if (parentLoadingImg.activeSelf)
        {
            // Spins the loader at 100 degrees per second while it is shown.
            loadingImg.rectTransform.Rotate(new Vector3(0, 0, 1f), Time.deltaTime * 100f);
            // The message appears only after server data is in and before AssetBundleLoader
            // reports done; the fixed English text covers an uninitialized language table or a
            // missing key.
            if (TeamData.IsInitServerData && !AssetBundleLoader.IsDone)
            {
                if (GameLanguage.IsInit)
                {
                    string text = GameLanguage.GetText("load_content");
                    loadingText.text = !string.IsNullOrEmpty(text) ? text : "Load content...";
                }
                else
                    loadingText.text = "Load content...";
            }
        }

        if (ServerSide.IsAutorizedError)
        {
            if (!hasError)
            {
                hasError = true;
                loadingText.color = Color.red;
                loadingText.text = "Autorization Error!!!";
            }
            // The check runs before the increment, so the app quits on the first frame after more
            // than 5 seconds have been counted.
            if (timeCounter > 5)
            {
                    Application.Quit();
            }
            timeCounter += Time.deltaTime;
        }
    }

    public static void LoadLevel (string scenename, bool showGates = false, bool gatesIsLocked = true)
    {
        if (isLoading) return;

        Debug.Log("LoadLevel ["+scenename+"]");
        // Adding the component runs Awake at once, which sets Instance and builds the blank UI
        // used just below.
        if (Instance == null)
            new GameObject("AsyncLoader", typeof(AsyncLoader));

        //show ui
        Instance.parentLoadingImg.SetActive(true);
        Instance.screenSaver.SetActive(true);

        Instance.StartCoroutine(Instance.Load(scenename));

        isLoading = true;

        if (showGates)
        {
            // gatesIsLocked picks the locked or unlocked state before the gates appear.
            if (!gatesIsLocked)
                Instance.ClosedGates.InstantUnlock();
            else
                Instance.ClosedGates.InstantLock();

            Instance.ClosedGates.gameObject.SetActive(true);
        }
    }

    IEnumerator Load(string scenename)
    {
        //load bootstrap for next loading
        if (Application.CanStreamedLevelBeLoaded("AsyncLoader")) // load scene only if it in build setting file
            yield return Application.LoadLevelAsync("AsyncLoader");
        else
            Debug.LogError("Scene: AsyncLoader cant be loaded");
        loadoperation = Resources.UnloadUnusedAssets();
            yield return loadoperation;//no need to wait unload because parallel with load new scene, but it can prevent load ab error
        
        if (Application.CanStreamedLevelBeLoaded(scenename))// load scene only if it in build setting file
        {
            loadoperation = Application.LoadLevelAsync(scenename);
            yield return loadoperation;
        }else
            Debug.LogError("Scene: " + scenename + " cant be loaded");

        //release async result
        loadoperation = null;
        isLoading = false;
        //hide ui loading
        
        Instance.parentLoadingImg.SetActive(false);
        Instance.screenSaver.SetActive(false);
        // The gates are hidden even when this load did not show them.
        Instance.ClosedGates.gameObject.SetActive(false);
    }
    
   
    void OnApplicationQuit()
    {
        Debug.Log("Application Quit");
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Debug.Log("Pause");
        }
    }

}
