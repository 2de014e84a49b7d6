// Stand-in for the game's servers: console entry, `dotnet run --project stubs/GameServer [-- options]`; Ctrl+C stops it.
using System;
using System.Threading;
using GameServerStub;

ServerOptions options;
try { options = ServerOptions.Parse(args); }
catch (Exception e) when (e is ArgumentException || e is FormatException) { Console.Error.WriteLine(e.Message); return 2; }
var server = new GameServer(options);
server.Start();
Console.WriteLine("GameServer: HTTP on 127.0.0.1:{0} ({1}, CDN {2}), battle on 127.0.0.1:{3}", server.HttpPort, server.Endpoint, server.CdnUrl, server.BattlePort);
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
server.Stop();
return 0;
