using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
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
            EngineHost.Reset();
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

        public void Dispose()
        {
            EngineHost.Reset();
            Server.StopAsync().Wait();
            Directory.Delete(DataPath, true);
        }
    }
}
