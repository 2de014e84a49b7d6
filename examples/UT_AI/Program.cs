// UT_AI example: builds a tree with a blackboard, sets it up in the property panel, runs it, saves, loads and draws it.
using System;
using System.IO;
using UnityEngine;
using UT_AI;

public class TreeHost : MonoBehaviour
{
    public static NBehaviorTree tree;
    void Update() { tree.Update(); }
    void OnGUI()
    {
        GBTList.singleton.Render();
        GBBList.singleton.Render();
        GProperty.singleton.Render();
        tree.Render();
    }
}

static class Program
{
    static void Main()
    {
        var player = new StandInPlayer(Console.Out);
        // patrol: choose (selector) -> [ walk (sequence, when NOT blocked) -> [step (wait stepTime), look (wait, repeat gate)], idle (wait) ]
        NBehaviorTree tree = Node.Create<NBehaviorTree>("patrol", 300, 20);
        tree.blackboard.Add(Variable.Create("bool", "blocked"));
        tree.blackboard.Add(Variable.Create("float", "stepTime"));
        Node choose = tree.AddChild(Node.Create<NSelector>("choose", 300, 100), true);
        Node walk = choose.AddChild(Node.Create<NSequence>("walk", 200, 180), true);
        NWait step = Node.Create<NWait>("step", 150, 260), look = Node.Create<NWait>("look", 260, 260);
        walk.AddChild(step, false).AddChild(look, false);
        choose.AddChild(Node.Create<NWait>("idle", 420, 180), false);
        walk.AddDecorator(Node.Create<NNot>("clear", 0, 0));
        look.AddDecorator(Node.Create<NRepeat>("once", 0, 0));
        GBTList.singleton.Add(tree);
        GBBList.singleton.Add(tree.blackboard);
        TreeHost.tree = tree;
        player.Start(typeof(TreeHost).Assembly, "TreeHost");
        player.Frames(1);

        // As in the editor: the tree's panel sets stepTime, the walk's panel picks the NOT's input (the key button), the step's its time.
        tree.graph.Lock();
        player.Frames(1);
        PlayerScreen.Type("4", "0.1");
        player.Frames(1);
        walk.graph.Lock();
        player.Frames(1);
        PlayerScreen.Click("");
        player.Frames(1);
        step.graph.Lock();
        player.Frames(1);
        PlayerScreen.Click("");
        player.Frames(1);

        Run(player, tree);

        string file = Path.Combine(Path.GetTempPath(), "patrol.xml");
        NBehaviorTree.Save(file, tree);
        NBehaviorTree loaded = NBehaviorTree.Load(file)[0];
        Console.WriteLine(File.ReadAllText(file));
        GBTList.singleton.Add(loaded);
        TreeHost.tree = loaded;
        Run(player, loaded);
        loaded.children[0].graph.Lock();
        player.Frames(1);
        Console.WriteLine(PlayerScreen.Dump());
        player.Quit();
    }

    static void Run(StandInPlayer player, NBehaviorTree tree)
    {
        tree.Start();
        int frames = 0;
        while (tree.status != EStatus.Succeeded && frames < 100) { player.Frames(1); frames++; }
        Console.WriteLine(tree.name + ": " + tree.status + " after " + frames + " frames");
    }
}
