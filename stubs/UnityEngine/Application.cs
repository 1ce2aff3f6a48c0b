// Part of the plain stand-in of the Unity engine: Application and SystemInfo (settings from the environment, plain defaults).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        // The build's version is a project setting that is not in this repo.
        public static string version
        {
            get { return "1.0"; }
        }

        // Folder for data kept between runs: UNITY_PERSISTENT_DATA_PATH, else "PersistentData" under the current directory.
        public static string persistentDataPath
        {
            get
            {
                string path = Setting("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The device's language: that of the current culture, Unknown when it has no name in SystemLanguage.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture)
                    culture = culture.Parent;
                SystemLanguage language;
                return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
            }
        }

        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

        // No scene is written: any named level can be asked for, and the host reads the request.
        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return !string.IsNullOrEmpty(levelName);
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LoadLevel(name);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            EngineHost.LoadLevel(levelName);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            EngineHost.OpenedURLs.Add(url);
        }

        internal static string Setting(string variable, string plainDefault)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? plainDefault : value;
        }
    }

    public static class SystemInfo
    {
        // UNITY_DEVICE_ID, else "device-0001".
        public static string deviceUniqueIdentifier
        {
            get { return Application.Setting("UNITY_DEVICE_ID", "device-0001"); }
        }
    }

    public enum ThreadPriority
    {
        Low,
        Normal
    }

    // The languages that the game's code names.
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }
}
