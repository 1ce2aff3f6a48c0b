// Part of the plain stand-in of the Unity engine: Resources, asset bundles and the cache; no assets are in this repo, so nothing is found.
namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public sealed class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }
    }

    public static class Caching
    {
        public static bool enabled = true;
        public static bool ready = true;
    }
}
