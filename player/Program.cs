// The player: dotnet run --project player -- Game|MapEditor [--set field=value ...], then commands on stdin (see ENGINE.md).
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0) { Console.Error.WriteLine("usage: player Game|MapEditor [--set field=value ...]"); return 2; }
        var sets = new List<string>();
        for (int i = 1; i + 1 < args.Length; i += 2) if (args[i] == "--set") sets.Add(args[i + 1]);
        // The boot scene carries the Adjust starter beside the Game component.
        string[] components = args[0] == "Game" ? new[] { "Game", "CyneTra.AdjustManuallyStarter" } : new[] { args[0] };
        var player = new StandInPlayer(Console.Out);
        player.Start(typeof(Game).Assembly, components, sets.ToArray());
        player.RunAll(Console.In);
        // Threads the program left running (sockets) must not keep the process alive.
        Environment.Exit(0);
        return 0;
    }
}
