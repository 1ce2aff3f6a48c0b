using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using XControls.Xml;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootSignsInAndLoadsMain()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Assert.True(TeamData.IsInitServerData);
                Assert.Equal((string)host.State.Player.Element("Nickname"), TeamData.UserName);
                Assert.Equal("Free chests left:", (string)GameLanguage.GetText("chest_free_remain"));
                // Team order counts: TeamPlayers must yield the Ids of the heroes marked InTeam in
                // the same order as the server's PlayerHeroes list.
                var team = host.State.Auth.Element("PlayerHeroes").Elements().Where(h => (bool)h.Element("InTeam")).Select(h => (int)h.Element("Id"));
                Assert.Equal(team, TeamData.TeamPlayers().Select(p => p.ID));
                // The client's levels together must hold as many missions as the server lists, so
                // a mission dropped or loaded twice changes the sum.
                Assert.Equal(host.State.Auth.Element("Missions").Elements().Count(), TeamData.levels.Values.Sum(c => c.missions.Length));
                // Each item's count on the client must equal host.State.Count for the same Id; an
                // Id the client never loaded makes the dictionary lookup throw.
                foreach (XElement item in host.State.Auth.Element("Items").Elements())
                    Assert.Equal(host.State.Count((int)item.Element("Id")), TeamData.items[(int)item.Element("Id")].Count);
            }
        }

        [Fact]
        public void LevelsPastTheTopOfTheirTablesAreTheLastLevel()
        {
            using (GameHost host = new GameHost())
            {
                // The team past the top of its table (11000), heroes at, past and just below the top of theirs (4500).
                host.State.Player.SetElementValue("Experience", 12000);
                XElement[] heroes = host.State.Auth.Element("PlayerHeroes").Elements().ToArray();
                heroes[0].SetElementValue("Experience", 4500);
                heroes[1].SetElementValue("Experience", 5000);
                heroes[2].SetElementValue("Experience", 4499);
                host.Boot();
                // Experience 12000 is above the 11000 that ends the team table, and the team level
                // stays at 10 instead of running past it.
                Assert.Equal(10, TeamData.TeamLevel);
                // Heroes at 4500 and at 5000 both sit at level 10, count as max level and show
                // full progress (1); the hero at 4499, one point short, stays at 9.
                foreach (XElement hero in heroes.Take(2))
                {
                    PlayerData player = TeamData.players[(int)hero.Element("Id")];
                    Assert.Equal(10, player.CurrentLevel);
                    Assert.True(player.IsMaxLevel);
                    Assert.Equal(1, player.XP_Progress);
                }
                PlayerData below = TeamData.players[(int)heroes[2].Element("Id")];
                Assert.Equal(9, below.CurrentLevel);
                Assert.False(below.IsMaxLevel);
            }
        }

        [Fact]
        public void SecondStartTakesTheCachedLanguageFile()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                string cached = Path.Combine(host.DataPath, "EN.lang");
                // Rewrites the language file that the first boot saved in DataPath, so the text
                // checked below can only come from the disk copy.
                File.WriteAllText(cached, File.ReadAllText(cached).Replace("Free chests left:", "Cached chests"));

                // After Restart the second Boot must take EN.lang from disk; a fresh download
                // would bring back "Free chests left:".
                GameHost.Restart();
                host.Boot();
                Assert.Equal("Cached chests", (string)GameLanguage.GetText("chest_free_remain"));
            }
        }

        [Fact]
        public void StaleTokenIsRenewedAndTheRequestSentAgain()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // The server forgets the tokens it handed out (as after its restart).
                lock (host.State)
                    ((HashSet<string>)typeof(GameServer.GameState).GetField("tokens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.State)).Clear();

                bool answered = false;
                // error starts as "none" so that a callback that never ran cannot pass
                // Assert.Null; passing needs the reply to arrive with no error after the token
                // renewal.
                string error = "none";
                ServerSide.GetServerSide().RenameNickName("Renamed", (XMLParser resp, string err) => { answered = true; error = err; });
                Assert.True(GameHost.RunUntil(() => answered));
                Assert.Null(error);
                Assert.Equal("Renamed", (string)host.State.Player.Element("Nickname"));
            }
        }

        [Fact]
        public void FailedSignInShowsTheErrorAndQuits()
        {
            using (GameHost host = new GameHost())
            {
                // The server is stopped before any ServerSide exists, so the sign-in that the new
                // component starts cannot succeed.
                host.Server.StopAsync().Wait();
                new GameObject("ServerSide").AddComponent<ServerSide>();
                Assert.True(GameHost.RunUntil(() => EngineHost.QuitRequested));
                Assert.True(ServerSide.IsAutorizedError);
                Assert.True(Time.time > 5);
                Assert.Null(EngineHost.RequestedLevel);
            }
        }

        [Fact]
        public void StalledRequestTimesOutAndTheNextOneIsSent()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // A server that takes the request and never answers.
                TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
                silent.Start();
                IWebProxy proxy = HttpClient.DefaultProxy;
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
                string error = null;
                ServerSide.GetServerSide().RenameNickName("Stalled", (XMLParser resp, string err) => { error = err; });
                Assert.True(GameHost.RunUntil(() => error != null));
                // The client gives up on its own and reports the string "timeout".
                Assert.Equal("timeout", error);

                // The old proxy is restored before the next rename so that the rename reaches the
                // real server; its success shows that the stalled request no longer holds up the
                // ones after it.
                HttpClient.DefaultProxy = proxy;
                silent.Stop();
                bool answered = false;
                ServerSide.GetServerSide().RenameNickName("Renamed", (XMLParser resp, string err) => { answered = err == null; });
                Assert.True(GameHost.RunUntil(() => answered));
                Assert.Equal("Renamed", (string)host.State.Player.Element("Nickname"));
            }
        }
    }
}
