/*
 * Downloads the asset bundles and XML files listed by the server and serves sprites from them.
 * Init requests the file list, and a coroutine fetches each entry one after another into static
 * dictionaries, then sets IsDone and calls the stored callback. The Get helpers find assets only
 * once their bundle has been added.
 */
using System.Collections;
using System.Collections.Generic;
using Extension;
using UnityEngine;
using XControls.Xml;

public class AssetBundleLoader
{
    public static bool IsDone { get; private set; }

    /// <summary>
    /// Callback invoked once, after every listed file has been attempted.
    /// </summary>
    private static ServerSide.ServerResponce responce;
    /// <summary>
    /// Bundles keyed by the BundleName from the server list; never cleared, so loading the same
    /// name a second time makes Add throw.
    /// </summary>
    private static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
    private static Dictionary<string, string> xmls = new Dictionary<string, string>();

    public abstract class BundleName
    {
        public abstract string Name { get; }
    }

    /// <summary>
    /// Returns null when the bundle is not loaded or objectName is empty, logging an error only in
    /// the first case.
    /// </summary>
    public static T Get<T>(BundleName bundleName, string objectName) where T : Object
    {
        T res = default(T);
        AssetBundle bundle;
        if(bundles.TryGetValue(bundleName.Name, out bundle) && !string.IsNullOrEmpty(objectName))
            res = bundle.LoadAsset<T>(objectName);

        if (!bundle)
            Debug.LogErrorFormat("bundle with name: '{0}' not exists", bundleName.Name, objectName);

        return res;
    }

    public static Sprite GetPlayerIcon(int id, bool bigPortrait)
    {
        // Sprite names are the id, with "_big" appended for large portraits, e.g. 7 becomes
        // "7_big".
        var find = Get<Sprite>(BundleNames.Players, id + (bigPortrait? "_big" : string.Empty));
        if (!find) Debug.LogWarning("unknown player id: " + id + (bigPortrait ? "_big" : string.Empty));
        return find;
    }

    public static Sprite GetItemIcon(int id)
    {
        // The id must be present in TeamData.items; contract items take their icon from the
        // contracts bundle instead of the items bundle.
        if(TeamData.items[id].type == ItemInfo.ItemType.Contract)
            return GetContractIcon(id);
        
        var find = Get<Sprite>(BundleNames.Items, id.ToString());
        if (!find) Debug.LogWarning("unknown item id: " + id);
        return find;
    }

    public static Sprite GetContractIcon(int id)
    {
        var find = Get<Sprite>(BundleNames.Contracts, id.ToString());
        if (!find)
        {
            Debug.LogWarning("unknown contract id: " + id);
            // A missing contract or skill icon falls back to a fixed placeholder sprite in the
            // same bundle.
            find = Get<Sprite>(BundleNames.Contracts, "emptyIcon");
        }
        return find;
    }

    public static Sprite GetUserIcon(int id)
    {
        var find = Get<Sprite>(BundleNames.Users, id.ToString());
        if (!find) Debug.LogWarning("unknown user icon id: " + id);
        return find;
    }

    public static Sprite GetPackIcon(int id)
    {
        var find = Get<Sprite>(BundleNames.Players, "player_pack_" + id);
        if (!find) Debug.LogWarning("unknown pack icon id: " + id);
        return find;
    }

    public static Sprite GetSkillIcon(int id)
    {
        var find = Get<Sprite>(BundleNames.Skills, id.ToString());
        if (!find)
        {
            Debug.LogWarning("unknown skill icon id: " + id + " return default icon...");
            find = Get<Sprite>(BundleNames.Skills, "0_locked_skill");
        }
        return find;
    }

    public static void Init(ServerSide.ServerResponce _responce)
    {
        // IsDone becomes true only after the file coroutine finishes; if the request ends with a
        // null response and no missing-files message, it stays false and the callback is never
        // called.
        IsDone = false;
        responce = _responce;

        ServerSide.GetServerSide().GetBundles((XMLParser resp, string error) =>
        {
            // This exact server message is treated as fatal and opens a critical error window
            // instead of loading anything.
            if (error == "Files for the app not found")//file not found
            {
                Debug.LogError(error);
                var window = GameObject.Instantiate(ServerSide.GetServerSide().loseConnectionWindowPrefab);
                StandartErrorScreenScript errorScreen = (StandartErrorScreenScript)window.GetComponent(typeof(StandartErrorScreenScript));
                errorScreen.type = StandartErrorScreenScript.ErrorType.Critical;
                errorScreen.SetMessage("Bundle error");
            }
            else
            {
                if (resp != null)
                {
                    // загружаем ассетбандлы и начинаем ждать их загрузку
                    ServerSide.GetServerSide().StartCoroutine(WaitLoadBundle(resp.MainNode["Files"]));
                }
            }
        });
    }

    private static IEnumerator WaitLoadBundle(XmlParserNode nodeFiles)
    {
        foreach (var item in nodeFiles)
        {
            var url = item["Url"].InnerText;
            var version = item["PatchNumber"].GetInnerTextValue<int>();
            var name = item["BundleName"].InnerText;

            // Files are handled one at a time; entries whose URL ends in neither "unity3d" nor
            // "xml" are skipped.
            if (url.EndsWith("unity3d"))
                yield return ServerSide.GetServerSide().StartCoroutine(LoadAB(url, version, name));
            else if (url.EndsWith("xml"))
                yield return ServerSide.GetServerSide().StartCoroutine(LoadXML(url, version, name));
        }
        
        // Reached even when downloads failed, since an error only ends that one file's coroutine.
        IsDone = true;
        responce();
    }

    private static IEnumerator LoadAB(string url, int version, string name)
    {
        Debug.Log("downloading " + url);
        WWW wwwMain;
        // With caching on, a file loads from cache while its PatchNumber matches the cached
        // version and downloads again when it changes; the loop first waits until the cache is
        // ready.
        if (Caching.enabled)
        {
            while (!Caching.ready)
                yield return null;

            // Start a download of the given URL
            wwwMain = WWW.LoadFromCacheOrDownload(url, version);
        }else
            wwwMain = new WWW(url);
        // Wait for download to complete
        yield return wwwMain;

        // Handle errors
        if (wwwMain.error != null)
        {
            Debug.LogErrorFormat("download '{0}' error: '{1}'", url, wwwMain.error);
            wwwMain.Dispose();
            wwwMain = null;
            yield break;
        }

        AssetBundle ab = wwwMain.assetBundle;
        Debug.LogFormat("ab {0} is loaded", name);
        bundles.Add(name, ab);

        // Only the WWW is disposed; the loaded AssetBundle stays in the dictionary.
        wwwMain.Dispose();
        wwwMain = null;
    }

    private static IEnumerator LoadXML(string url, int version, string name)
    {
        Debug.Log("downloading " + url);
        WWW wwwMain = new WWW(url);
        // Wait for download to complete
        yield return wwwMain;

        // Handle errors
        if (wwwMain.error != null)
        {
            Debug.LogErrorFormat("download '{0}' error: '{1}'", url, wwwMain.error);
            wwwMain.Dispose();
            wwwMain = null;
            yield break;
        }

        Debug.LogFormat("xml {0} is loaded", name);
        // Each XML file is stored by name and also handed to MapGen.Init.
        xmls.Add(name, wwwMain.text);
        MapGen.Init(wwwMain.text);
        
        wwwMain.Dispose();
        wwwMain = null;
    }
    
}
