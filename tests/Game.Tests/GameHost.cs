using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One test's world: the server stand-in in-process on a free loopback port, reached through
    /// HttpClient.DefaultProxy as the client's fixed addresses are; a fresh engine and a fresh
    /// persistent data folder.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        public readonly WebApplication Server;
        public readonly GameServer.GameState State;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public GameHost()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = GameServer.GameServerHost.Start(url);
            State = (GameServer.GameState)Server.Services.GetService(typeof(GameServer.GameState));
            HttpClient.DefaultProxy = new WebProxy(url);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Restart();
        }

        /// <summary>
        /// A new start of the program: a fresh engine, and the boot's static state as a new process
        /// has it (no language, no loaded files or maps, no level loading).
        /// </summary>
        public static void Restart()
        {
            EngineHost.Reset();
            typeof(GameLanguage).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (string name in new[] { "bundles", "xmls" })
                ((System.Collections.IDictionary)typeof(AssetBundleLoader).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            ((System.Collections.IList)typeof(MapGen).GetField("maps_struct", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            AsyncLoader.isLoading = false;
        }

        /// <summary>Runs frames until done() holds; false when it never did.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                    return true;
                EngineHost.RunFrame();
                Thread.Sleep(2);
            }
            return done();
        }

        /// <summary>The engine host's part of the start: ServerSide on a new GameObject, frames until "Main" is asked for.</summary>
        public void Boot()
        {
            new GameObject("ServerSide").AddComponent<ServerSide>();
            Assert.True(RunUntil(() => EngineHost.RequestedLevel == "Main"), "the game did not ask for Main");
        }

        /// <summary>
        /// A component as its prefab would hold it: setup wires the slots that point elsewhere in
        /// the prefab, then each other empty inspector slot for a component or a GameObject gets a
        /// blank child (missing art stays null); Awake runs after that.
        /// </summary>
        public static T Prefab<T>(Transform parent = null, Action<T> setup = null) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.SetParent(parent);
            T c = go.AddComponent<T>();
            if (setup != null)
                setup(c);
            Fill(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>Gives each empty inspector slot of c a blank child, as Prefab does (for a part of a prefab).
        /// A [HideInInspector] field is no slot: the code sets it.</summary>
        public static T Fill<T>(T c) where T : Component
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<HideInInspector>() != null || f.GetValue(c) as UnityEngine.Object != null)
                        continue;
                    if (f.FieldType.IsArray && f.GetValue(c) == null)
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType == typeof(GameObject))
                        f.SetValue(c, Child(c.gameObject, f.Name, null));
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                        f.SetValue(c, Child(c.gameObject, f.Name, f.FieldType).GetComponent(f.FieldType));
                }
            return c;
        }

        static GameObject Child(GameObject parent, string name, Type type)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            if (type != null)
                child.AddComponent(type);
            return child;
        }

        /// <summary>What action writes to the console, where the SDK stand-ins log what they receive.</summary>
        public static string ConsoleOf(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        /// <summary>Minutes pass for the client's clock (its last reply's time) and the server's alike.</summary>
        public void Pass(int minutes)
        {
            TeamData.initServerTime = TeamData.initServerTime.AddMinutes(-minutes);
            FieldInfo stamp = typeof(GameServer.GameState).GetField("stamp", BindingFlags.NonPublic | BindingFlags.Instance);
            lock (State)
                stamp.SetValue(State, ((DateTime)stamp.GetValue(State)).AddMinutes(-minutes));
        }

        /// <summary>Sets an instance field by name, public or not (an inspector slot that Prefab leaves as it is).</summary>
        public static void Slot(object owner, string field, object value)
        {
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
        }

        /// <summary>An instance field's value by name, public or not.</summary>
        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>The component at path under c (a T added where missing), with blank objects made on the way.</summary>
        public static T At<T>(Component c, string path) where T : Component
        {
            Transform t = c.transform;
            foreach (string name in path.Split('/'))
            {
                Transform next = t.Find(name);
                if (next == null)
                {
                    next = new GameObject(name).transform;
                    next.SetParent(t);
                }
                t = next;
            }
            return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
        }

        static Transform assets;

        /// <summary>An inactive holder, one until the engine is reset: the prefabs under it stay assets and wake only when instantiated.</summary>
        public static Transform Assets()
        {
            if (assets == null)
            {
                assets = new GameObject("Assets").transform;
                assets.gameObject.SetActive(false);
            }
            return assets;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Server.StopAsync().Wait();
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
