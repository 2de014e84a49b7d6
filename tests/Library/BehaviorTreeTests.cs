using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UT_AI;
using Xunit;

namespace Tests.Library
{
    /// <summary>UT_AI trees as the editor saves them, loaded with NBehaviorTree.Load and run frame by frame.</summary>
    public class BehaviorTreeTests
    {
        /// <summary>
        /// An NNot decorator on the key yes, which is true, so any node carrying it fails, as the
        /// NNot cases below confirm.
        /// </summary>
        const string Fail = "<Decorators><NNot name=\"f\" rect=\"0,0,100,50\" arg=\"yes\" /></Decorators>";
        static readonly StandInPlayer player;
        // Explicit, so that the world (and the working directory the engine reads data/ from) is set before Load touches the engine.
        static BehaviorTreeTests() { player = MapRoutingTests.World(); }

        /// <summary>
        /// x is written into the node's rect, inner holds decorators, and delay names a blackboard
        /// key such as short; an empty delay means no key.
        /// </summary>
        static string Wait(string name, int x, string inner = "", string delay = "")
        {
            return $"<NWait name=\"{name}\" rect=\"{x},0,100,50\" delayTime=\"{delay}\">{inner}</NWait>";
        }
        static string Xml(string body)
        {
            return "<behvaior-tree><NBehaviorTree name=\"t\" rect=\"0,0,100,50\"><Blackboard><bool key=\"yes\" value=\"True\" /><bool key=\"no\" value=\"False\" />"
                + "<float key=\"short\" value=\"0.1\" /></Blackboard>" + body + "</NBehaviorTree></behvaior-tree>";
        }
        static NBehaviorTree Load(string body)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Xml(body));
            // Load returns a list of trees and the first is used; each call writes a new temporary
            // file.
            return NBehaviorTree.Load(file)[0];
        }
        /// <summary>Starts the tree and updates it once a frame until it ends; the number of updates it took.</summary>
        static int Run(NBehaviorTree tree, int max = 50)
        {
            StandInPlayer.ResetWorld();
            tree.Start();
            int n = 0;
            // Returns the number of updates. A tree that never ends stops at max, so with the
            // default it returns 50 with the tree still Running, as the forever-repeat case
            // checks.
            while (n < max && tree.status != EStatus.Succeeded && tree.status != EStatus.Failed) { player.Frames(1); tree.Update(); n++; }
            return n;
        }
        static Node Child(Node node, params int[] path) { foreach (int i in path) node = node.children[i]; return node; }

        [Fact]
        public void SelectorTakesChildrenInOrderOrByWeightAndSequenceStopsAtAFailure()
        {
            NBehaviorTree tree = Load($"<NSelector name=\"s\" rect=\"0,0,100,50\">{Wait("a", 0, Fail)}{Wait("b", 10)}{Wait("c", 20)}</NSelector>");
            Run(tree);
            Assert.Equal(EStatus.Succeeded, tree.status);
            // The selector stops at its first success: a fails, b succeeds, and c is never started
            // and stays Ready.
            Assert.Equal(new[] { EStatus.Failed, EStatus.Succeeded, EStatus.Ready }, tree.children[0].children.ConvertAll(c => c.status).ToArray());

            // When every child fails, the selector fails.
            tree = Load($"<NSelector name=\"s\" rect=\"0,0,100,50\">{Wait("a", 0, Fail)}{Wait("b", 10, Fail)}</NSelector>");
            Run(tree);
            Assert.Equal(EStatus.Failed, tree.status);

            // Weighted: never the child of weight 0; a failed pick is not retried, the other weighted child is drawn.
            for (int i = 0; i < 10; i++)
            {
                // With weights 0, 600 and 400, a is never drawn. If b is drawn it fails and c must
                // be taken next, so c always ends Succeeded; ten runs cover both draw orders.
                tree = Load($"<NSelector name=\"s\" rect=\"0,0,100,50\" isRandom=\"True\" chances=\"0,600,400\">{Wait("a", 0)}{Wait("b", 10, Fail)}{Wait("c", 20)}</NSelector>");
                Run(tree);
                Assert.Equal(EStatus.Succeeded, tree.status);
                Assert.Equal(EStatus.Ready, Child(tree, 0, 0).status);
                Assert.Equal(EStatus.Succeeded, Child(tree, 0, 2).status);
            }

            // The weighted child fails and the one left weighs 0: that one is taken, not drawn for ever.
            tree = Load($"<NSelector name=\"s\" rect=\"0,0,100,50\" isRandom=\"True\" chances=\"0,1000\">{Wait("a", 0)}{Wait("b", 10, Fail)}</NSelector>");
            // Run is put on a task with a five-second limit, so endless drawing fails this
            // assertion instead of blocking the test thread.
            Assert.True(Task.Run(() => Run(tree)).Wait(5000));
            Assert.Equal(EStatus.Succeeded, Child(tree, 0, 0).status);

            tree = Load($"<NSequence name=\"q\" rect=\"0,0,100,50\">{Wait("a", 0)}{Wait("b", 10, Fail)}{Wait("c", 20)}</NSequence>");
            Run(tree);
            Assert.Equal(EStatus.Failed, tree.status);
            // The sequence stops at its first failure: a succeeds, b fails, and c stays Ready.
            Assert.Equal(new[] { EStatus.Succeeded, EStatus.Failed, EStatus.Ready }, tree.children[0].children.ConvertAll(c => c.status).ToArray());
        }

        [Fact]
        public void ParallelWaitsForAllAndFailsAtOnce()
        {
            NBehaviorTree tree = Load($"<NParallel name=\"p\" rect=\"0,0,100,50\">{Wait("slow", 0, "", "short")}{Wait("fast", 10)}</NParallel>");
            // slow waits for the short blackboard time of 0.1 and fast has no delay. The parallel
            // node succeeds only once both are done, which must take 5 to 7 updates.
            int frames = Run(tree);
            Assert.Equal(EStatus.Succeeded, tree.status);
            Assert.InRange(frames, 5, 7);

            tree = Load($"<NParallel name=\"p\" rect=\"0,0,100,50\">{Wait("slow", 0, "", "short")}{Wait("bad", 10, Fail)}</NParallel>");
            // Because of its decorator, bad fails during Start, and the parallel node fails at
            // once, with slow still Running and no update needed.
            tree.Start();
            Assert.Equal(EStatus.Failed, tree.status);
            Assert.Equal(EStatus.Running, Child(tree, 0, 0).status);
        }

        [Fact]
        public void RepeatRunsItsNodeTotalTimesAndLogicDecoratorsGateOnTheBlackboard()
        {
            NBehaviorTree tree = Load(Wait("w", 0, "<Decorators><NRepeat name=\"r\" rect=\"0,0,100,50\" prepose=\"False\" totalTime=\"3\" /></Decorators>"));
            // totalTime 3 repeats the wait three times, and Run must return 3.
            Assert.Equal(3, Run(tree));
            Assert.Equal(EStatus.Succeeded, tree.status);
            tree = Load(Wait("w", 0, "<Decorators><NRepeat name=\"r\" rect=\"0,0,100,50\" prepose=\"False\" isForever=\"True\" /></Decorators>"));
            // isForever never finishes, so Run stops at its limit of 50 and the tree is still
            // Running.
            Assert.Equal(50, Run(tree));
            Assert.Equal(EStatus.Running, tree.status);

            // Each case gives the decorator, its blackboard arguments and the status the tree must
            // end with; yes is true and no is false.
            var cases = new[] {
                ("NAnd", "arg1=\"yes\" arg2=\"yes\"", EStatus.Succeeded), ("NAnd", "arg1=\"yes\" arg2=\"no\"", EStatus.Failed),
                ("NOr", "arg1=\"no\" arg2=\"yes\"", EStatus.Succeeded), ("NOr", "arg1=\"no\" arg2=\"no\"", EStatus.Failed),
                ("NNot", "arg=\"no\"", EStatus.Succeeded), ("NNot", "arg=\"yes\"", EStatus.Failed) };
            foreach (var (type, args, expected) in cases)
            {
                tree = Load(Wait("w", 0, $"<Decorators><{type} name=\"d\" rect=\"0,0,100,50\" {args} /></Decorators>"));
                Run(tree);
                Assert.True(expected == tree.status, type + " " + args);
            }
        }

        [Fact]
        public void SaveAndLoadKeepTheTree()
        {
            NBehaviorTree tree = Load($"<NSelector name=\"s\" rect=\"5,6,100,50\" isRandom=\"True\" chances=\"0,600,400\">{Wait("a", 0, "", "short")}"
                + $"{Wait("b", 10, "<Decorators><NRepeat name=\"r\" rect=\"0,0,100,50\" prepose=\"False\" totalTime=\"3\" /></Decorators>")}{Wait("c", 20)}</NSelector>");
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            NBehaviorTree.Save(first, tree);
            // The tree is saved, the file is loaded again, and the loaded tree is saved a second
            // time. Equal files show that the round trip changes nothing.
            NBehaviorTree.Save(second, NBehaviorTree.Load(first)[0]);
            string xml = File.ReadAllText(second);
            Assert.Equal(File.ReadAllText(first), xml);
            // These attributes must appear in the saved XML, including the blackboard float and a
            // rect that is not at the origin.
            foreach (string part in new[] { "chances=\"0,600,400\"", "isRandom=\"True\"", "delayTime=\"short\"", "prepose=\"False\"", "totalTime=\"3\"", "<float key=\"short\" value=\"0.1\"", "rect=\"5,6,100,50\"" })
                Assert.Contains(part, xml);
        }
    }
}
