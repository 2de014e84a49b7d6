/*
 * Drives each UT_Action tween on one agent through the frame loop of MapRoutingTests.Run, checking
 * the end position, rotation, scale, alpha or map after each step. Every step starts where the
 * previous one left the agent, so the order of the steps is part of each expected value. Play
 * posts one action and counts frames until the agent's queue is empty. The fade and shake steps
 * are instead stepped frame by frame here, so that a value can be read part-way through.
 */
using CyneTra;
using UnityEngine;
using UT_Action;
using UT_Utility;
using Xunit;

namespace Tests.Library
{
    /// <summary>UT_Action tweens posted on an Agent and run by the agent manager frame by frame, as AppBase runs them.</summary>
    public class TweenTests
    {
        /// <summary>
        /// Set by the test before the first Play, because Play passes it to Run to advance frames.
        /// </summary>
        static StandInPlayer player;
        /// <summary>
        /// The one agent every action is posted on; its transform and alpha carry over from step to
        /// step.
        /// </summary>
        static Agent agent;

        /// <summary>Posts the action, runs it to its end; how many frames that took.</summary>
        static int Play(TAction action)
        {
            agent.PostAction(action);
            // Run steps until the agent has no running TAction, capped at 1000 frames, so a count
            // of 1000 means the action never finished.
            return MapRoutingTests.Run(player, agent);
        }
        /// <summary>
        /// Compares by world distance with a 0.01 tolerance; the message carries both vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual); }

        [Fact]
        public void ActionsReachTheirEndValuesOverFrames()
        {
            // Also loads the map tables once per process, which the TSwitch step at the end relies
            // on.
            player = MapRoutingTests.Player();
            agent = Agent.CreateEmpty("tween", null, true);
            Transform t = agent.transform;

            // The expected values treat the Vector2 as a rate per second, mapped to world x,z: 2 ×
            // 0.5 s = 1. Frame counts of 24–28 for 0.5 s imply about 0.02 s per frame.
            Assert.InRange(Play(TMoveBy.Create(0.5f, new Vector2(2f, 0f), false)), 24, 28);
            Near(new Vector3(1f, 0f, 0f), t.position);
            Play(TMoveTo.Create(0.5f, new Vector2(3f, 4f), false));
            Near(new Vector3(3f, 0f, 4f), t.position);
            Play(TRotateTo.Create(0.5f, Vector3.up, 90f));
            // The third argument is a precision in decimal places.
            Assert.Equal(90f, t.localRotation.eulerAngles.y, 1);
            Play(TRotateBy.Create(0.5f, Vector3.up, 90f));
            // RotateBy follows the same rate rule: 90 × 0.5 s = 45, added to the 90 from
            // TRotateTo.
            Assert.Equal(135f, t.localRotation.eulerAngles.y, 1);
            Play(TScaleBy.Create(0.5f, 2f));
            Near(Vector3.one * 2f, t.localScale);
            Play(TScaleTo.Create(0.5f, 3f));
            Near(Vector3.one * 3f, t.localScale);

            // Fades act on the material's alpha.
            agent.gameObject.AddComponent<MeshRenderer>();
            Play(TFadeOut.Create(0.2f));
            Assert.Equal(0f, agent.material.color.a);
            // Posted rather than played, so that the loop below can stop mid-fade.
            agent.PostAction(TFadeTo.Create(0.4f, 0.5f));
            // Eleven frames at about 0.02 s is about 0.22 s of 0.4 s, so alpha is near 0.27 on its
            // way from 0 to 0.5. Unlike Run, this loop skips AssetLoader.Resolve.
            for (int i = 0; i < 11; i++) { player.Frames(1); Singleton<Manager<Agent>>.singleton.Update(Time.deltaTime); }
            Assert.InRange(agent.material.color.a, 0.2f, 0.3f);
            // Finishes the rest of the fade.
            MapRoutingTests.Run(player, agent);
            Assert.Equal(0.5f, agent.material.color.a);
            Play(TFadeIn.Create(0.2f));
            Assert.Equal(1f, agent.material.color.a);

            agent.MoveTo(Vector3.zero);
            Play(TCurve.Create(0.5f, Hermite.Create(0f, 0f, 0f, 1f, 0f, 0f, 1f, 10f, 0f, 0f, 1f, 0f, 0f, 1f), false, false, 0f, 1f));
            Near(new Vector3(10f, 0f, 0f), t.position);
            // 4 × 0.5 s = 2 along z. The 'To' actions around it end exactly on their targets.
            Play(TJumpBy.Create(0.5f, 0f, new Vector2(0f, 4f), 2f, false, false));
            Near(new Vector3(10f, 0f, 2f), t.position);
            Play(TJumpTo.Create(10f, 0f, new Vector2(5f, 5f), 2f, false, false));
            Near(new Vector3(5f, 0f, 5f), t.position);
            Play(TPath.Create(10f, true, new Vector2(0f, 0f), new Vector2(3f, 0f), new Vector2(3f, 4f)));
            Near(new Vector3(3f, 0f, 4f), t.position);

            agent.MoveTo(Vector3.zero);
            // Each leg moves 5 × 0.2 s = 1, giving (1,0,1) from the origin.
            Play(TSequence.Create(TMoveBy.Create(0.2f, new Vector2(5f, 0f), false), TMoveBy.Create(0.2f, new Vector2(0f, 5f), false)));
            Near(new Vector3(1f, 0f, 1f), t.position);
            // The move gives 5 × 0.4 s = 2 in x while the scale reaches 1. The queue is done only
            // after both have finished.
            Play(TParallel.Create(false, TMoveBy.Create(0.4f, new Vector2(5f, 0f), false), TScaleTo.Create(0.2f, 1f)));
            Near(new Vector3(3f, 0f, 1f), t.position);
            Near(Vector3.one, t.localScale);
            // Three repeats of 5 × 0.2 s = 1 in z take z from 1 to 4.
            Play(TRepeat.Create(TMoveBy.Create(0.2f, new Vector2(0f, 5f), false), 3));
            Near(new Vector3(3f, 0f, 4f), t.position);
            // A delay of 0.3 s takes about 15 frames and leaves the position alone.
            Assert.InRange(Play(TDelay.Create(0.3f)), 14, 18);
            Near(new Vector3(3f, 0f, 4f), t.position);

            // Shake: the camera controller adds each frame's offset; the sway stays within the strength and dies out.
            agent.PostAction(TShake.Create(1, 0f, 0.4f, 0.2f, 30f));
            Vector3 sway = Vector3.zero;
            float most = 0f;
            do
            {
                player.Frames(1);
                Singleton<Manager<Agent>>.singleton.Update(Time.deltaTime);
                TShake shake = agent.GetRunAction<TShake>();
                // An offset is added only while the shake is still running.
                if (shake != null) sway += shake.offset;
                most = Mathf.Max(most, sway.magnitude);
            } while (agent.GetRunAction<TAction>() != null);
            // The summed sway peaks within the bounds, then returns to near zero once the shake
            // ends.
            Assert.InRange(most, 0.05f, 0.2f);
            Assert.True(sway.magnitude < 0.05f, sway.ToString());

            // Switch: the agent hides, scene 1 (map_001) loads from its bundle, the map follows it, the agent shows up at x,z.
            Agent.Init(new GameObject("root"));
            // From map 0 to scene 1, placing the agent at (2,3). A count below 999 means the
            // switch ended before Run's cap.
            Assert.True(Play(TSwitch.Create(0, 1, 2f, 3f)) < 999);
            Near(new Vector3(2f, 0f, 3f), t.position);
            Assert.True(agent.gameObject.activeSelf);
            Assert.NotNull(Scene.Find(1));
            Assert.Equal(1, Map.current.id);
            // As AppBase does on quit, so that later tests start without these agents.
            Singleton<Manager<Agent>>.singleton.Clear();
            // Clears loaded assets as well, so that later tests load scenes afresh.
            AssetLoader.Clear();
        }
    }
}
