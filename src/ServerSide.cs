/*
 * Keeps one persistent object that signs the device in, prepares the language text and team data,
 * and then sends the game's later requests to the server. Awake keeps the first instance and
 * starts Autorization, which gets a token. Next, checkForLanguageAndLoad loads the language from
 * the cache or the server. Then initTeamData fills TeamData and loads the Main scene. Public
 * request methods only build a ServerReqParams and append it to a queue, and Update starts the
 * head of that queue, so requests run one at a time in the order they were added. Each request is
 * a GET carrying the shared token, and a reply with error code 1, 2 or 3 makes it refresh the
 * token through GetToken and resend once.
 */
using XControls.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerSide : MonoBehaviour
{
    /// <summary>
    /// Set when the last Autorization attempt failed and cleared when one succeeded; only
    /// Autorization writes it, GetToken does not touch it.
    /// </summary>
    private static bool autorizedError = false;
    /// <summary>
    /// Base for request paths such as mission/start, which are appended to it directly, so it has
    /// to end with a slash.
    /// </summary>
    public const string url = "http://game-server.example/";
    /// <summary>
    /// Base used instead of url only by requests whose SpecificUrl is set, as GetBundles does.
    /// </summary>
    public const string build_server_url = "http://build-server.example/";

    /// <summary>
    /// Instantiated by showError; the prefab must carry a StandartErrorScreenScript component, or
    /// showError throws when it calls SetMessage.
    /// </summary>
    public GameObject loseConnectionWindowPrefab;

    public delegate void GetTokenOK();
    GetTokenOK onGetTikenOK;

    /// <summary>
    /// True while a token is held; GetToken sets the token to null when it fails, so this can turn
    /// false again. It reads through GetServerSide, so the singleton has to exist already.
    /// </summary>
    public static bool IsAutorized
    {
        get { return !string.IsNullOrEmpty(ServerSide.GetServerSide().token); }
    }

    public static bool IsAutorizedError
    {
        get { return autorizedError; }
    }

    /// <summary>
    /// Request queue consumed by Update; only the entry at index 0 is ever started, so the order in
    /// which requests are added is the order in which they are sent.
    /// </summary>
    private List<ServerReqParams> list = new List<ServerReqParams>();

    /// <summary>
    /// Session token appended as the last query parameter of every GET_Request URL; while it is
    /// null, the string concatenation appends it as an empty value.
    /// </summary>
    private string token;

    /// <summary>
    /// Returns the instance stored by Awake, or null before any instance has awoken.
    /// </summary>
    public static ServerSide GetServerSide()
    {
        return instance;
    }

    private static ServerSide instance;

    /// <summary>
    /// Only the first instance becomes the singleton and starts sign-in. Any later copy, such as
    /// one in a scene loaded again, destroys its own GameObject at once, so the queue and the token
    /// live in one place only.
    /// </summary>
    private void Awake()
    {
        // Unity reads this value in seconds, so the screen may dim after two minutes without
        // input.
        Screen.sleepTimeout = 120;
        
        if (instance != null)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            // Keeps this object, its queue and its running coroutines alive across the scene
            // change that initTeamData triggers.
            DontDestroyOnLoad(this.gameObject);
            // The loading screen of the first scene: it shows the boot and quits on a failed sign-in.
            if (AsyncLoader.Instance == null)
                new GameObject("AsyncLoader", typeof(AsyncLoader));
            StartCoroutine(Autorization());
        }
    }

    /// <summary>
    /// Starts the head request if it has not started yet, then removes every finished entry. The
    /// next entry starts on a later frame at the earliest. Example: with A, B and C queued, B
    /// begins only after A's callback has run and A was removed, and C waits for B in the same way.
    /// </summary>
    void Update()
    {
        if (list.Count > 0)
        {
            if (!list[0].HasInvoked)
            {
                list[0].Invoke();
            }

            list.RemoveAll((val) => { return val.IsDone; });
        }
    }

    void OnApplicationQuit()
    {
        Debug.Log("ServerSide: app quit");
    }

    /// <summary>
    /// Sign-in step, run once from Awake; the device id is URL-escaped before it goes into the
    /// query. On failure it logs, marks the error and clears the token, and nothing further runs:
    /// no language, no team data and no scene change. On success the reply text is parsed here for
    /// Player/Token and parsed again inside checkForLanguageAndLoad.
    /// </summary>
    IEnumerator Autorization()
    {
        WWW www = new WWW(url + "auth?deviceId=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier));
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("Autorization ERROR: " + www.error);
            autorizedError = true;
			token = null;
        }
        else
        {
			Debug.Log("Autorization OK");

			XMLParser doc = new XMLParser(www.text);
            token = doc.MainNode["Player"]["Token"].InnerText;

            autorizedError = false;
            checkForLanguageAndLoad(www.text);
		}
		
		// Reached on both paths, after the reply text has been used.
		www.Dispose();
	}

    /// <summary>
    /// Decides where the language text comes from before team data loads. The sign-in reply lists
    /// languages with a Version attribute, and the entry whose Code matches GetLangName is compared
    /// with the version stored under langVer. Example: the reply says 5 and the prefs hold 4, so
    /// the file is downloaded; with 5 and 5 the cached file is used if it exists. If GameLanguage
    /// is already initialized, it goes straight to initTeamData.
    /// </summary>
    private void checkForLanguageAndLoad(string inputData)
    {
        XMLParser doc = new XMLParser(inputData);
        string currentLangName = GetLangName();
        if (!GameLanguage.IsInit)
        {
            Debug.Log("LangVer in player prefs: " + PlayerPrefs.GetString("langVer"));
            XmlParserNode langNode = doc.MainNode.SelectNode("Languages/Language[@Code='" + currentLangName + "']");
            // An empty stored value, as on a first run, differs from any non-empty Version and so
            // also leads to a download.
            if (langNode.Attributes["Version"].Value != PlayerPrefs.GetString("langVer"))
            {
                Debug.Log("Load language XML ( new file version ), language: " + currentLangName + ", file version: " + langNode.Attributes["Version"].Value);
                GetLanguage(currentLangName, () =>
                {
                    // The version is stored only after the download succeeded and InitLang saved
                    // it, so a failed download is tried again on the next start instead of
                    // trusting an outdated cache.
                    PlayerPrefs.SetString("langVer", langNode.Attributes["Version"].Value);
                    initTeamData(doc); }, () =>
                {
                    // On a failed download the error window is shown and team data is never
                    // loaded, so the boot stops here.
                    showError("connectionTimeout");
                });
            }
            else
            {
                // Same folder InitLang writes to, so a file saved by an earlier download is found
                // here.
                string path = Application.persistentDataPath + "/";
                Debug.LogFormat("temp path: {0}", path);
                if (System.IO.File.Exists(path + currentLangName + ".lang"))
                {
                    Debug.Log("file exist, parsing...");
                    // Cached text is applied with needSave false, since it is already on disk.
                    InitLang(System.IO.File.ReadAllText(path + currentLangName + ".lang"), false);
                    initTeamData(doc);
                }
                else
                {
                    // The version matches but the file is missing, so the text is downloaded
                    // again; langVer is left as it is because it already holds this version.
                    Debug.Log("Load language XML (no cash file availible ), language: " + currentLangName + ", file version: " + langNode.Attributes["Version"].Value);
                    GetLanguage(currentLangName, () =>
                    {
                        initTeamData(doc); }, () =>
                    {
                        showError("connectionTimeout");
                    });
                }
            }
        }
        else
        {
            initTeamData(doc);
        }
    }

    /// <summary>
    /// A code saved under the lang key wins. Otherwise the device language is mapped to one of EN,
    /// FR, DE, RU or ES. Any SystemLanguage not listed in the switch keeps the starting value RU,
    /// while Portuguese and Unknown map to EN.
    /// </summary>
    public static string GetLangName()
    {
        string currentLang;

        if (PlayerPrefs.HasKey("lang"))
        {
            currentLang = PlayerPrefs.GetString("lang");
        }
        else
        {
            currentLang = "RU";

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans:
                case SystemLanguage.Arabic:
                case SystemLanguage.Basque:
                case SystemLanguage.Bulgarian:
                case SystemLanguage.Catalan:
                case SystemLanguage.Chinese:
                case SystemLanguage.Czech:
                case SystemLanguage.Danish:
                case SystemLanguage.Dutch:
                case SystemLanguage.English:
                case SystemLanguage.Estonian:
                case SystemLanguage.Faroese:
                case SystemLanguage.Finnish:
                case SystemLanguage.Greek:
                case SystemLanguage.Hebrew:
                case SystemLanguage.Hungarian:
                case SystemLanguage.Icelandic:
                case SystemLanguage.Indonesian:
                case SystemLanguage.Italian:
                case SystemLanguage.Japanese:
                case SystemLanguage.Korean:
                case SystemLanguage.Latvian:
                case SystemLanguage.Lithuanian:
                case SystemLanguage.Norwegian:
                case SystemLanguage.Polish:
                case SystemLanguage.Romanian:
                case SystemLanguage.SerboCroatian:
                case SystemLanguage.Slovak:
                case SystemLanguage.Slovenian:
                case SystemLanguage.Swedish:
                case SystemLanguage.Thai:
                case SystemLanguage.Turkish:
                case SystemLanguage.Ukrainian:
                case SystemLanguage.Vietnamese:
                case SystemLanguage.Unknown:
                    currentLang = "EN";
                    break;

                case SystemLanguage.French:
                    currentLang = "FR";
                    break;

                case SystemLanguage.German:
                    currentLang = "DE";
                    break;

                case SystemLanguage.Belarusian:
                case SystemLanguage.Russian:
                    currentLang = "RU";
                    break;

                case SystemLanguage.Spanish:
                    currentLang = "ES";
                    break;

                case SystemLanguage.Portuguese:
                    currentLang = "EN";
                    break;

                default:
                    break;
            }
        }
        return currentLang;
    }

    /// <summary>
    /// Shows the error window with text looked up by id in GameLanguage; nothing here retries or
    /// closes the app.
    /// </summary>
    void showError(string textId)
    {
        GameObject wndObject = Instantiate(loseConnectionWindowPrefab);
        StandartErrorScreenScript wnd = wndObject.GetComponent<StandartErrorScreenScript>();
        wnd.SetMessage(GameLanguage.GetText(textId));
    }

    /// <summary>
    /// Last step of the boot: analytics start first, then TeamData is filled from the sign-in
    /// reply, and the Main scene is loaded only in TeamData's completion callback.
    /// </summary>
    void initTeamData(XMLParser doc)
    {
        Welradex.AnalyticsManager.Init();
        TeamData.InitServerData(doc, () =>
        {
            AsyncLoader.LoadLevel("Main", false, true);
        });

    }

    /// <summary>
    /// Initializes GameLanguage from the XML text and, unless needSave is false, writes the same
    /// text to persistentDataPath followed by CurrentLang and .lang. checkForLanguageAndLoad reads
    /// the cache back by the GetLangName code, so the saved file is found only when
    /// GameLanguage.CurrentLang equals that code.
    /// </summary>
    void InitLang(string xml, bool needSave = true)
    {
        GameLanguage.InitFromXML(xml);
        if (needSave)
        {
            string path = Application.persistentDataPath + "/";
            string fileName = path + GameLanguage.CurrentLang + ".lang";
            // File.CreateText replaces any existing file, so a newer download overwrites the
            // cached copy.
            System.IO.StreamWriter sw = System.IO.File.CreateText(fileName);
            sw.Write(xml);
            sw.Flush();
            sw.Close();
            sw.Dispose();
        }
    }

    /// <summary>
    /// Runs GetLang as a coroutine on this object; if error_responce is left null, a failed
    /// download quits the application.
    /// </summary>
    public void GetLanguage(string lang, ServerResponce responce, ServerResponce error_responce = null)
    {
        StartCoroutine(GetLang(lang, responce, error_responce));
    }

    IEnumerator GetLang(string langName, ServerResponce responce, ServerResponce error_responce)
    {
        // Random.value makes each request URL different, so a cached copy of an older file is not
        // served.
        string languageUrl = url + "localisation/" + langName + ".xml?" + UnityEngine.Random.value;
        WWW www = new WWW(languageUrl);
        yield return www;
        
        if (www.error != null)
        {
            Debug.LogError("language error " + www.error);
            if (error_responce == null)
            {
                Application.Quit();
            }
            else
            {
                error_responce();
            }
        }
        else
        {
            // The text is applied and saved through InitLang before responce runs, so the callback
            // already sees the new language.
            InitLang(www.text);

            if (responce != null)
            { 
                responce();
            }
        }
    }

    /// <summary>
    /// Fetches a fresh token for the same device and also refreshes TeamData from the reply.
    /// ServerReqParams.Send waits on it when the server answers with code 1, 2 or 3. If it fails,
    /// the token becomes null and the resend that follows carries an empty token.
    /// </summary>
    IEnumerator GetToken()
    {
		WWW www = new WWW(url + "auth/login?deviceId=" + SystemInfo.deviceUniqueIdentifier);
		yield return www;
		
		if (www.error != null)
		{
            Debug.LogError("Get token ERROR: " + www.error);
			token = null;
		}
		else
		{
            Debug.Log("Get token OK");

            XMLParser doc = new XMLParser(www.text);
            token = doc.MainNode["Player"]["Token"].InnerText;
            TeamData.UpdateServerData(doc);

        }
	}

    WWW POST_Request(string url, string key, string value)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(key, value);

        return POST_Request(url, values);
    }

    /// <summary>
    /// Builds a form POST to the full URL it is given; a null dictionary sends an empty form.
    /// Unlike the GET helpers, it adds no token.
    /// </summary>
    WWW POST_Request(string url, Dictionary<string, string> pair)
    {
        
        WWWForm form = new WWWForm();

        if (pair != null)
        {
            foreach (var field in pair)
            {
                form.AddField(field.Key, field.Value);
            }
        }

        return new WWW(url, form);
    }

    /// <summary>
    /// Single-parameter GET against url. The value goes into the query exactly as given, followed
    /// by the token, so callers must pass text that is already valid in a URL. Example:
    /// tutorial/progress, step and 4 give tutorial/progress?step=4&amp;token= followed by the
    /// token.
    /// </summary>
    WWW GET_Request(string method, string key, string value)
    {
        return new WWW(url + method + "?" + key + "=" + value + "&token=" + token);
    }

    WWW GET_Request(string method, Dictionary<string, string> pair)
    {
        return GET_Request(url, method, pair);
    }

    /// <summary>
    /// Each value is URL-escaped, but keys are not, and every pair ends with an ampersand, so the
    /// token can be appended directly. Example: id 5 and count 2 give
    /// method?id=5&amp;count=2&amp;token= followed by the token; an empty dictionary gives
    /// method?token= followed by the token. The logged URL leaves the token out.
    /// </summary>
    WWW GET_Request(string url, string method, Dictionary<string, string> pair)
    {
        string query = string.Empty;
        if (pair != null)
        {
            foreach (var field in pair)
            {
                query = query + field.Key + "=" + WWW.EscapeURL(field.Value) + "&";
            }
        }
        Debug.Log(url + method + "?" + query);
        return new WWW(url + method + "?" + query + "token=" + token);
    }
    /// <summary>
    /// Plain callback used by the language download.
    /// </summary>
    public delegate void ServerResponce();
    /// <summary>
    /// Reply callback for queued requests. On success resp is the parsed reply and error is null.
    /// On failure error holds a server message, connecterror or timeout, and resp is null except
    /// with connecterror, which still passes the parsed document.
    /// </summary>
    public delegate void ServerResponce<T, T1>(T resp, T1 error);

    /// <summary>
    /// Like the other public request methods, this only enqueues the request; it is sent once it
    /// reaches the head of the queue, and responce runs later from the coroutine.
    /// </summary>
    public void StartMission(int id, ServerResponce<XMLParser, string> responce)
	{
        ServerReqParams param = new ServerReqParams("mission/start", "id", id.ToString(), responce);
        list.Add(param);
    }
	
	/// <summary>
	/// The mission id sent is taken from LevelInfo.Current. heroIds is the team's player ids joined
	/// by commas with no trailing comma, so players with ids 3, 7 and 12 give 3,7,12.
	/// </summary>
	public void MissionAutowin(int id, ServerResponce<XMLParser, string> responce)
	{
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("id", LevelInfo.Current.ID.ToString());
        string strHeroIds = string.Empty;
        foreach(PlayerData player in TeamData.TeamPlayers())
        {
            if (!string.IsNullOrEmpty(strHeroIds))
            {
                strHeroIds += ",";
            }
            strHeroIds += player.ID;
        }
        pair.Add("heroIds", strHeroIds);

        ServerReqParams param = new ServerReqParams("mission/autowin", pair, responce);
        list.Add(param);
    }
	
	
	/// <summary>
	/// Sends the same id and heroIds as MissionAutowin, plus the scores and the time. Each flag is
	/// sent as 1 or 0, so isDead1_GK true and isDead2_GK false give isplayergkdead=1 and
	/// isenemygkdead=0.
	/// </summary>
	public void EndMission(int team1Score, int team2Score, bool isDead1_GK, bool isDead2_GK, int secondsPlayed, ServerResponce<XMLParser, string> responce)
	{
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("id", LevelInfo.Current.ID.ToString());
        string strHeroIds = string.Empty;
        foreach (PlayerData player in TeamData.TeamPlayers())
        {
            if (!string.IsNullOrEmpty(strHeroIds))
            {
                strHeroIds += ",";
            }
            strHeroIds += player.ID;
        }
        pair.Add("heroIds", strHeroIds);
        pair.Add("playerscore", team1Score.ToString());
        pair.Add("enemyscore", team2Score.ToString());
        pair.Add("isplayergkdead", isDead1_GK ? "1" : "0");
        pair.Add("isenemygkdead", isDead2_GK ? "1" : "0");
        pair.Add("secondsplayed", secondsPlayed.ToString());

        ServerReqParams param = new ServerReqParams("mission/finish", pair, responce);
        list.Add(param);
    }
	
	public void EquipItem(int itemID, int playerID, ServerResponce<XMLParser, string> responce)
	{
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("itemId", itemID.ToString());
        pair.Add("heroId", playerID.ToString());

        ServerReqParams param = new ServerReqParams("hero/wearitem", pair, responce);
        list.Add(param);
    }

    public void UpgradeColor(string playerID, ServerResponce<XMLParser, string> responce)
    {
        
        ServerReqParams param = new ServerReqParams("hero/colourup","heroId", playerID, responce);
        list.Add(param);
    }

    public void UpgradeSkill(string playerID, string skillID, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("heroId", playerID);
        pair.Add("skillId", skillID);

        ServerReqParams param = new ServerReqParams("hero/skillup", pair, responce);
        list.Add(param);
    }

    public void UpgradeContracts(string playerID, ServerResponce<XMLParser, string> responce)
    {

        ServerReqParams param = new ServerReqParams("hero/contractup", "heroId", playerID, responce);
        list.Add(param);
    }

    public void CheckPayment(string receipt, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("bank/verify", "receipt", receipt, responce);
        list.Add(param);
    }

    /// <summary>
    /// payment_params must hold at least four comma-separated fields, in the order product id,
    /// currency code, price and transaction id. Empty fields are dropped before indexing, so
    /// prod,,USD,0.99,tx1 still maps correctly. Fewer than four non-empty fields throws
    /// IndexOutOfRangeException before anything is queued, and extra fields are ignored.
    /// </summary>
    public void ConfirmPayment(string payment_params, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        string [] splitData = payment_params.Split(new char[] {
               ','
           }, StringSplitOptions.RemoveEmptyEntries);
        pair.Add("productid", splitData[0]);
        pair.Add("currencycode", splitData[1]);
        pair.Add("price", splitData[2]);
        pair.Add("transactionid", splitData[3]);

        ServerReqParams param = new ServerReqParams("bank/payment", pair, responce);
        list.Add(param);
    }

    /// <summary>
    /// Same four-field parsing as ConfirmPayment, but the first field is sent as adid and the
    /// request goes to ad/payment.
    /// </summary>
    public void ConfirmAdPayment(string payment_params, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        string[] splitData = payment_params.Split(new char[] {
               ','
           }, StringSplitOptions.RemoveEmptyEntries);
        pair.Add("adid", splitData[0]);
        pair.Add("currencycode", splitData[1]);
        pair.Add("price", splitData[2]);
        pair.Add("transactionid", splitData[3]);

        ServerReqParams param = new ServerReqParams("ad/payment", pair, responce);
        list.Add(param);
    }

    /// <summary>
    /// Same parsing as ConfirmPayment, except that the fourth field is sent as receipt rather than
    /// transactionid.
    /// </summary>
    public void AndroidConfirmPayment(string payment_params, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        string[] splitData = payment_params.Split(new char[] {
               ','
           }, StringSplitOptions.RemoveEmptyEntries);
        pair.Add("productid", splitData[0]);
        pair.Add("currencycode", splitData[1]);
        pair.Add("price", splitData[2]);
        pair.Add("receipt", splitData[3]);

        ServerReqParams param = new ServerReqParams("bank/androidpayment", pair, responce);
        list.Add(param);
    }

    /// <summary>
    /// Same as ConfirmAdPayment, but sent to ad/androidpayment; the fourth field keeps the name
    /// transactionid.
    /// </summary>
    public void AndroidConfirmAdPayment(string payment_params, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        string[] splitData = payment_params.Split(new char[] {
               ','
           }, StringSplitOptions.RemoveEmptyEntries);
        pair.Add("adid", splitData[0]);
        pair.Add("currencycode", splitData[1]);
        pair.Add("price", splitData[2]);
        pair.Add("transactionid", splitData[3]);

        ServerReqParams param = new ServerReqParams("ad/androidpayment", pair, responce);
        list.Add(param);
    }

    public void Change(string exchangerateid, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("bank/change", "exchangerateid", exchangerateid, responce);
        list.Add(param);
    }

    public void RenameNickName(string newName, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("profile/changenick", "nick", newName, responce);
        list.Add(param);
    }

    public void SendPromoCode(string promoCode, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("promo/process", "code", promoCode, responce);
        list.Add(param);
    }

    public void ChangeUserIcon(string id, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("profile/changeicon", "icon", id, responce);
        list.Add(param);
    }

    public void SellItem(string itemId, int count, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("itemid", itemId);
        pair.Add("count", count.ToString());
        ServerReqParams param = new ServerReqParams("warehouse/sell", pair, responce);
        list.Add(param);
    }

    public void HeroUnlock(string playerId, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("hero/unlock", "heroId", playerId, responce);
        list.Add(param);
    }

    /// <summary>
    /// Queued form of TutorialStepSendNow; here the step goes through the dictionary path, which
    /// escapes the value.
    /// </summary>
    public void TutorialStep(int step, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("tutorial/progress", "step", step.ToString(), responce);
        list.Add(param);
    }

    /// <summary>
    /// Issues the GET at once, outside the queue, so it can run alongside a queued request; no
    /// reply is read and no callback runs.
    /// </summary>
    public void TutorialStepSendNow(int step)
    {
        GET_Request("tutorial/progress", "step", step.ToString());
    }

    public void RefreshShop(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("bank/refreshshop", new Dictionary<string, string>(), responce);
        list.Add(param);
    }

    public void UpdateShop(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("pvp/load", new Dictionary<string, string>(), responce);
        list.Add(param);
    }

    public void PVP_Load(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("pvp/load", new Dictionary<string, string>(), responce);
        list.Add(param);
    }

    /// <summary>
    /// leagueid is taken from LevelInfo.Current.ID, and heroIds is built the same way as for
    /// missions.
    /// </summary>
    public void PVP_StartSession(ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("leagueid", LevelInfo.Current.ID.ToString());
        string strHeroIds = string.Empty;
        foreach (PlayerData player in TeamData.TeamPlayers())
        {
            if (!string.IsNullOrEmpty(strHeroIds))
            {
                strHeroIds += ",";
            }
            strHeroIds += player.ID;
        }
        pair.Add("heroIds", strHeroIds);

        ServerReqParams param = new ServerReqParams("pvpsession/start", pair, responce); 
        list.Add(param);
    }

    public void PVP_StartMission(ServerResponce<XMLParser, string> responce)
    {
        // ServerReqParams replaces a null dictionary with an empty one, so only the token is sent.
        ServerReqParams param = new ServerReqParams("pvpmatch/start", null, responce);
        list.Add(param);
    }

    public void PVP_EndMission(int team1Score, int team2Score, int secondsPlayed, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("playerScore", team1Score.ToString());
        pair.Add("enemyScore", team2Score.ToString());
        pair.Add("secondsPlayed", secondsPlayed.ToString());

        ServerReqParams param = new ServerReqParams("pvpmatch/finish", pair, responce);
        list.Add(param);
    }

    public void PVP_GetRates(int leagueID, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("leagueid", leagueID.ToString());

        ServerReqParams param = new ServerReqParams("pvp/getrates", pair, responce);
        list.Add(param);
    }

    

    public void PVP_EndSession(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("pvpsession/finish", null, responce);
        list.Add(param);
    }

    public void PVP_Change(string exchangerateid, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("pvp/change", "exchangerateid", exchangerateid, responce);
        list.Add(param);
    }

    public void PVP_GetShopItems(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("pvp/getshopitems", null, responce);
        list.Add(param);
    }

    public void Offers_GetOffers(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("ad/load", null, responce);
        list.Add(param);
    }

    public void Quests_GetQuests(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("quest/load", null, responce);
        list.Add(param);
    }

    public void Quests_Finish(int questId, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("quest/finish", "questid", questId.ToString(), responce);
        list.Add(param);
    }

    public void Chest_Buy(int chestId, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("chest/buy", "chestid", chestId.ToString(), responce);
        list.Add(param);
    }

    public void Chest_Getfree(int chestId, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("chest/getfree", "chestid", chestId.ToString(), responce);
        list.Add(param);
    }

    /// <summary>
    /// Setting SpecificUrl makes Send use build_server_url as the base; the token is still
    /// appended.
    /// </summary>
    public void GetBundles(ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("app", "gh");
        pair.Add("os", "android");
        ServerReqParams param = new ServerReqParams("versions/getlatest", pair, responce);
        param.SpecificUrl = build_server_url;
        list.Add(param);
    }

    public void ItemBuy(int itemid, int count, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("itemid", itemid.ToString());
        pair.Add("count", count.ToString());
        ServerReqParams param = new ServerReqParams("item/buy", pair, responce);
        list.Add(param);
    }

    public void SetXP(int itemId, int playerID, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("itemid", itemId.ToString());
        pair.Add("heroid", playerID.ToString());
        ServerReqParams param = new ServerReqParams("warehouse/applyexppot", pair, responce);
        list.Add(param);
    }

    /// <summary>
    /// Joins the ids of the given team's players with commas and no trailing comma; an empty team
    /// gives an empty string, which is still sent as heroIds=.
    /// </summary>
    static string HeroIds(TeamType team)
    {
        string strHeroIds = string.Empty;
        foreach (PlayerData player in TeamData.TeamPlayers(team))
        {
            if (!string.IsNullOrEmpty(strHeroIds))
            {
                strHeroIds += ",";
            }
            strHeroIds += player.ID;
        }
        return strHeroIds;
    }

    public void MiningLoad(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("mining/load", null, responce);
        list.Add(param);
    }

    public void MiningStart(int id, ServerResponce<XMLParser, string> responce)
    {
        Dictionary<string, string> pair = new Dictionary<string, string>();
        pair.Add("id", id.ToString());
        pair.Add("heroIds", HeroIds(TeamType.Mining));

        ServerReqParams param = new ServerReqParams("mining/start", pair, responce);
        list.Add(param);
    }

    public void MiningFinish(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("mining/finish", null, responce);
        list.Add(param);
    }

    public void TrainingLoad(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("training/load", null, responce);
        list.Add(param);
    }

    public void TrainingStart(int heroId, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("training/start", "heroId", heroId.ToString(), responce);
        list.Add(param);
    }

    public void TrainingFinish(int heroId, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("training/finish", "heroId", heroId.ToString(), responce);
        list.Add(param);
    }

    public void WarLoad(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/load", null, responce);
        list.Add(param);
    }

    public void WarSetDefenders(ServerResponce<XMLParser, string> responce)
    {
        // HeroIds joins the defender team's ids into the single heroIds value.
        ServerReqParams param = new ServerReqParams("war/setdefenders", "heroIds", HeroIds(TeamType.WarDefender), responce);
        list.Add(param);
    }

    public void WarUpdateDefenders(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/updatedefenders", "heroIds", HeroIds(TeamType.WarDefender), responce);
        list.Add(param);
    }

    public void WarResetMatchDeley(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/resetmatchdeley", null, responce);
        list.Add(param);
    }

    public void WarRefreshEnemies(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/refreshenemies", null, responce);
        list.Add(param);
    }

    public void WarResetFightPurchases(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/resetfightpurchases", null, responce);
        list.Add(param);
    }

    public void WarRating(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/rating", null, responce);
        list.Add(param);
    }

    public void WarRatingTop(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/ratingtop", null, responce);
        list.Add(param);
    }

    public void WarStat(ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/stat", null, responce);
        list.Add(param);
    }

    public void WarChange(int exchangerateid, ServerResponce<XMLParser, string> responce)
    {
        ServerReqParams param = new ServerReqParams("war/change", "exchangerateid", exchangerateid.ToString(), responce);
        list.Add(param);
    }

    /// <summary>
    /// One queued GET request and its callback. It moves from created, to started by Invoke
    /// (HasInvoked), to finished (IsDone), after which Update removes it. Each path through Send
    /// invokes the callback once.
    /// </summary>
    private class ServerReqParams
    {
        private string urlReq;
        private Dictionary<string, string> attr;
        private ServerResponce<XMLParser, string> responce;
        /// <summary>
        /// Captured from GetServerSide at construction; a request built before Awake has run holds
        /// null here, finishes inside Invoke and never calls its callback.
        /// </summary>
        private ServerSide server;
        private float startTime;
        /// <summary>
        /// Seconds of Time.time counted from Invoke; Time.time is scaled, so time spent while
        /// Time.timeScale is 0 does not count.
        /// </summary>
        private const float timeout = 30f;
        /// <summary>
        /// When set, replaces url as the base address; it must be set before the request is
        /// started.
        /// </summary>
        public string SpecificUrl;

        /// <summary>
        /// A null attribute dictionary becomes an empty one, so the GET helpers always receive a
        /// dictionary.
        /// </summary>
        public ServerReqParams(string _urlReq, Dictionary<string, string> _attr, ServerResponce<XMLParser, string> _responce)
        {
            server = ServerSide.GetServerSide();
            urlReq = _urlReq;
            attr = _attr;
            if (attr == null)
            {
                attr = new Dictionary<string, string>();
            }
            responce = _responce;
        }

        /// <summary>
        /// Shortcut for a request with one parameter; the key and value become a single-entry
        /// dictionary.
        /// </summary>
        public ServerReqParams(string _urlReq, string key, string value, ServerResponce<XMLParser, string> _responce)
            : this(_urlReq, new Dictionary<string, string>() { { key, value } }, _responce)
        {
        }

        public bool HasInvoked { get; private set; }

        public bool IsDone { get; private set; }

        /// <summary>
        /// A second call returns at once. The start time is taken here rather than at construction,
        /// so time spent waiting in the queue does not count toward the timeout.
        /// </summary>
        public void Invoke()
        {
            if (HasInvoked)
            {
                return;
            }
            HasInvoked = true;
            if (server == null)
            {
                IsDone = true;
                return;
            }
            startTime = Time.time;
            server.StartCoroutine(Send());
        }

        /// <summary>
        /// Waits up to the timeout for the reply, then parses it. Example: a request started at
        /// Time.time 10 whose reply is not done by 40 ends with timeout. Callers must pass a
        /// non-null responce, since it is invoked without a null check.
        /// </summary>
        IEnumerator Send()
        {
            WWW www = string.IsNullOrEmpty(SpecificUrl) ? server.GET_Request(urlReq, attr) : server.GET_Request(SpecificUrl, urlReq, attr);

            // The reply is awaited until the timeout has passed since Invoke.
            while (!www.isDone && Time.time - startTime < timeout)
                yield return null;
            if (www.isDone)
            {
                yield return www;

                XMLParser doc = new XMLParser(www.text);

                // A reply with an ErrorMessage node is a server-side error. Codes 1, 2 and 3
                // trigger one token refresh and one resend; any other message goes straight to the
                // callback with a null document.
                if (doc.MainNode["ErrorMessage"] != null)
                {
                    string msg = doc.MainNode["ErrorMessage"].InnerText;

                    if (msg == "3" || msg == "2" || msg == "1")
                    {
                        // Waits for GetToken to finish so that the resend carries the new token.
                        // The resend is awaited directly, so the 30-second limit applies only to
                        // the first attempt.
                        yield return server.StartCoroutine(server.GetToken());
                        www = string.IsNullOrEmpty(SpecificUrl) ? server.GET_Request(urlReq, attr) : server.GET_Request(SpecificUrl, urlReq, attr);
                        yield return www;

                        doc = new XMLParser(www.text);

                        if (doc.MainNode["ErrorMessage"] != null)
                        {
                            msg = doc.MainNode["ErrorMessage"].InnerText;

                            responce.Invoke(null, msg);
                            IsDone = true;
                        }
                        else
                        {
                            responce.Invoke(doc, null);
                            IsDone = true;
                        }

                        responce = null;
                    }
                    else
                    {
                        responce.Invoke(null, doc.MainNode["ErrorMessage"].InnerText);
                        IsDone = true;
                    }
                }
                else
                {
                    // Without an ErrorMessage node, a reply with downloaded bytes and no transport
                    // error counts as success; otherwise connecterror is reported, along with the
                    // document parsed from whatever text arrived.
                    if (www.bytesDownloaded != 0 && string.IsNullOrEmpty(www.error))
                    {
                        responce.Invoke(doc, null);
                    }
                    else
                    {
                        responce.Invoke(doc, "connecterror");
                    }
                    IsDone = true;
                }
                // Once finished, the callback reference is dropped and the WWW is disposed, so a
                // finished entry holds no reference to the caller.
                responce = null;
                www.Dispose();
                www = null;
            }
            else
            {
                // Timed out: the unfinished WWW is disposed before the callback gets timeout, and
                // IsDone lets Update move on to the next request.
                www.Dispose();
                responce.Invoke(null, "timeout");
                IsDone = true;
                responce = null;
                yield break;
            }
        }
    }
}
