// The start: the engine host's part. ServerSide on a new GameObject, frames until the game asks
// for "Main" (or quits), then what the game loaded from the server.
using System;
using System.Threading;
using UnityEngine;

new GameObject("ServerSide").AddComponent<ServerSide>();
for (int frame = 0; frame < 5000 && EngineHost.RequestedLevel != "Main" && !EngineHost.QuitRequested; frame++)
{
    EngineHost.RunFrame();
    Thread.Sleep(5);
}
if (EngineHost.RequestedLevel != "Main")
{
    Console.WriteLine("The game did not reach Main.");
    return 1;
}

Console.WriteLine();
Console.WriteLine("Player: " + TeamData.UserName);
Console.WriteLine("Team:");
foreach (PlayerData hero in TeamData.TeamPlayers())
    Console.WriteLine("  " + (string)hero.name + ", level " + hero.CurrentLevel + ", " + hero.playerType);
Console.WriteLine("Missions:");
foreach (CampaignInfo campaign in TeamData.levels.Values)
    foreach (LevelInfo mission in campaign.missions ?? new LevelInfo[0])
        Console.WriteLine("  campaign " + campaign.id + ", mission " + mission.ID + ": " + (string)mission.levelName
            + (mission.isPassed ? ", passed, stars " + mission.openedStars : mission.available ? ", open" : ", locked"));
Console.WriteLine("Items:");
foreach (ItemInfo item in TeamData.items.Values)
    Console.WriteLine("  " + (string)item.name + ": " + item.Count);
return 0;
