// Plain stand-in of the game's server and build server: the program (dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080).
GameServer.GameServerHost.Start(args.Length > 0 ? args : new[] { "--urls", "http://127.0.0.1:5080" }).WaitForShutdown();
