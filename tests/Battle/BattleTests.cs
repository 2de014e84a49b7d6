/*
 * Plays the game client end to end against the test server, with a RawUser acting as the rival.
 * The game is driven by text commands: drags, pointer presses, keys, axes, frame counts and screen
 * dumps. The rival both waits for the extension messages the game sends and sends its own for the
 * game to mirror. Fight and Shown come from MatchTests through the static using. Shown is read
 * after a screen command and Expect calls, so it reflects the latest dump. Each test ends by
 * checking that no exception text reached the game's output before quitting.
 */
using System.Linq;
using Xunit;
using static Tests.Battle.MatchTests;

namespace Tests.Battle
{
    public class BattleTests
    {
        [Fact]
        public void SticksKeysAndSneakDriveTheRoleAndOthersMessagesHurtKillAndRebirthIt()
        {
            // respawn is 1, which is why the death window's reborn timer reads 1 further down.
            using (var server = Servers.Start(duration: 60, respawn: 1, wait: 2))
            using (var game = Fight(server))
            {
                game.Screen("txt_matchNum  Text: 1/6", 300);
                using (var rival = new RawUser(server, "Rival"))
                {
                    // LoadWithRobots returns the game player's id, kept as me to filter the
                    // messages the rival receives.
                    int me = rival.LoadWithRobots("Player");
                    game.Screen("ImageTimerBg/Text  Text: 00:5", 2000);
                    rival.WaitExt("s2c_BattleStart");
                    // Before any painting, the score reads "0 P".
                    Assert.Equal("Text: 0 P", Shown(game, "ImageScoreBg/Text"));

                    // the move stick moves the role, the fire stick fires it and paints: score and power rise
                    game.Send("drag Joystick/JMove 0 80", "frames 20");
                    // Each drag must produce a c2c_move from me, and releasing the stick must
                    // produce a c2c_stop.
                    rival.WaitExt("c2c_move", d => d.GetInt("Playerid") == me);
                    game.Send("pointer Joystick/JMove up", "frames 20");
                    rival.WaitExt("c2c_stop", d => d.GetInt("Playerid") == me);
                    // a stick let go over an open tool window stops the role too
                    game.Send("drag Joystick/JMove 0 80", "frames 20");
                    rival.WaitExt("c2c_move", d => d.GetInt("Playerid") == me);
                    // F7 opens the tool window and the mouse is parked over it, so the stick is
                    // released while the pointer is over that window. The c2c_stop must still
                    // arrive before F7 closes the window and the mouse moves away.
                    game.Send("key F7", "mouse 640 360", "frames 2", "pointer Joystick/JMove up", "frames 20", "key F7", "mouse 0 0", "frames 2");
                    rival.WaitExt("c2c_stop", d => d.GetInt("Playerid") == me, 5);
                    // Holding sneak must send skill 1207. Releasing it and pushing the HMove axis
                    // must send a move, so keys drive the role just as the stick does.
                    game.Send("pointer sneak down", "frames 10");
                    rival.WaitExt("c2c_skill", d => d.GetInt("Playerid") == me && d.GetInt("Skillid") == 1207);
                    game.Send("pointer sneak up", "frames 10", "axis HMove 1", "frames 20");
                    rival.WaitExt("c2c_move", d => d.GetInt("Playerid") == me);
                    // Releasing the axis and dragging the fire stick must send skill 1201. After
                    // 100 frames of painting, the score text must have moved off "0 P".
                    game.Send("axis HMove 0", "frames 20", "drag Joystick/JFire 80 0", "frames 30");
                    rival.WaitExt("c2c_skill", d => d.GetInt("Playerid") == me && d.GetInt("Skillid") == 1201);
                    game.Send("frames 100", "screen");
                    game.Expect("ImageTimerBg/Text");
                    Assert.NotEqual("Text: 0 P", Shown(game, "ImageScoreBg/Text"));
                    game.Send("pointer Joystick/JFire up", "frames 10");
                    // others' moves, stops, facings and skills are mirrored without fault
                    rival.Ext("c2c_move", "Playerid", rival.Id, "X", 20f, "Z", 15f, "Fwdmovex", -1f, "Fwdmovez", 0f, "Fwdfacex", -1f, "Fwdfacez", 0f, "Movespeed", 5f, "Isadjust", 0, "FactionFactor", 0, "Time", 0L);
                    rival.Ext("c2c_faceto", "Playerid", rival.Id, "Fwdfacex", 0f, "Fwdfacez", 1f, "Time", 0L);
                    rival.Ext("c2c_stop", "Playerid", rival.Id, "X", 19f, "Z", 15f, "Fwdfacex", 0f, "Fwdfacez", 1f, "Movespeed", 5f, "FactionFactor", 0, "Time", 0L);
                    rival.Ext("c2c_skill", "Playerid", rival.Id, "Fwdfacex", -1f, "Fwdfacez", 0f, "Skillid", 1101);
                    // two hits: the hurt overlay by life; two more: killed by the rival, then reborn
                    for (int i = 0; i < 2; i++) rival.Ext("c2c_hurt", "Playerid", rival.Id, "Targetid", me, "Skillid", 1101, "Targetlifeframe", 0, "TargetIsDie", 0);
                    // After the first two hits, the hurt overlay appears.
                    game.Screen("HurtStateWindow/Hurtstate_lv", 300);
                    for (int i = 0; i < 2; i++) rival.Ext("c2c_hurt", "Playerid", rival.Id, "Targetid", me, "Skillid", 1101, "Targetlifeframe", 0, "TargetIsDie", 0);
                    // Two more hits kill the role: s2c_PlayerDie names the rival as the hitter,
                    // and the death window shows that name with a reborn timer of 1.
                    rival.WaitExt("s2c_PlayerDie", d => d.GetInt("Playerid") == me && d.GetUtfString("HitPlayerName") == "Rival");
                    game.Screen("Killer/Text  Text: Kiiled by:Rival", 300);
                    game.Send("frames 2", "screen");
                    game.Expect("DeathViewWindow/Killer/Text");
                    Assert.Equal("Text: 1", Shown(game, "DeathViewWindow/RebornTimmer/Text"));
                    rival.WaitExt("s2c_PlayerRebirth", d => d.GetInt("Playerid") == me);
                    game.Send("frames 100", "screen");
                    game.Expect("IMGUI:");
                    game.Expect("ImageTimerBg/Text");
                    // Slicing from the last IMGUI dump checks only the screen after rebirth, so
                    // the overlay and death window in earlier dumps do not count.
                    Assert.DoesNotContain("Hurtstate_lv", game.Output.Substring(game.Output.LastIndexOf("IMGUI:")));
                    Assert.DoesNotContain("DeathViewWindow", game.Output.Substring(game.Output.LastIndexOf("IMGUI:")));
                    // A fresh drag after rebirth must produce a move again.
                    game.Send("drag Joystick/JMove 80 0", "frames 20");
                    rival.WaitExt("c2c_move", d => d.GetInt("Playerid") == me);

                }
                Assert.DoesNotContain("Exception", game.Output);
                game.Quit();
            }
        }

        [Fact]
        public void JoiningARoomAnotherUserJoinedFirstReachesTheBattleAndSeesThatUserMove()
        {
            using (var server = Servers.Start(duration: 60, wait: 5))
            using (var game = GamePlayer.Game(server))
            {
                game.Screen("SelectRoleWindow/btn_fight");
                // the rival takes the game's role, so that both roles load alike in the order the server lists their users
                using (var rival = new RawUser(server, "Rival", 2))
                {
                    // Waiting for the rival's join makes it the first user in the room, so the
                    // game joins second and the match count reads 2/6.
                    rival.Wait(m => m.GetUtfString("c") == "join");
                    game.Send("click btn_fight");
                    game.Screen("txt_matchNum  Text: 2/6", 300);
                    rival.LoadWithRobots("Player");
                    game.Screen("ImageTimerBg/Text  Text: 00:5", 2000);
                    // F7 opens the tool window; the click and the typed "1 " plus the rival's id
                    // bring up that user's position, which first reads [9,13].
                    game.Send("key F7", "frames 2", "click 状态", "frames 2", "type 1 " + rival.Id);
                    game.Screen("位置:[9,13]", 10);
                    // A stop at X 12, Z 13 must move the mirrored role, so the position text
                    // changes from [9,13] to [12,13].
                    rival.Ext("c2c_stop", "Playerid", rival.Id, "X", 12f, "Z", 13f, "Fwdfacex", 1f, "Fwdfacez", 0f, "Movespeed", 5f, "FactionFactor", 0, "Time", 0L);
                    game.Screen("位置:[12,13]", 300);
                    Assert.DoesNotContain("Exception", game.Output);
                    game.Quit();
                }
            }
        }

        [Fact]
        public void PaintingWhileMovingFillsTheTrickWhichThenCastsForOthersToSee()
        {
            using (var server = Servers.Start(duration: 60, wait: 2))
            using (var game = Fight(server))
            {
                game.Screen("txt_matchNum  Text: 1/6", 300);
                using (var rival = new RawUser(server, "Rival"))
                {
                    int me = rival.LoadWithRobots("Player");
                    game.Screen("ImageTimerBg/Text  Text: 00:5", 2000);
                    game.Screen("Skill/trick/mask", 300);
                    // Before any paint, the trick button is not interactable and its mask has fill
                    // 0.
                    Assert.Equal("Button (not interactable)", Shown(game, "InGameSyncWindow/Skill/trick"));
                    Assert.Equal("Image: - fill 0", Shown(game, "Skill/trick/mask"));
                    // spraying sideways while walking paints fresh ground: the server's Power fills the mask
                    game.Send("drag Joystick/JMove 0 80", "drag Joystick/JFire 80 0", "frames 100", "pointer Joystick/JMove up", "drag Joystick/JMove 80 0");
                    game.Send("pointer Joystick/JFire up", "drag Joystick/JFire 0 -80");
                    // Polls up to 20 rounds of 10 frames until the trick shows as a plain,
                    // interactable "Button". The failure message includes the mask text to show
                    // how far the fill got.
                    for (int i = 0; Shown(game, "InGameSyncWindow/Skill/trick") != "Button"; i++)
                    {
                        Assert.True(i < 20, "the trick never filled: " + Shown(game, "Skill/trick/mask"));
                        game.Send("frames 10", "screen");
                        game.Expect("IMGUI:");
                        game.Expect("Skill/trick/mask");
                    }
                    // A full trick shows its mask with no fill part at all.
                    Assert.Equal("Image: -", Shown(game, "Skill/trick/mask"));
                    // Both sticks are released and 40 frames pass before the click, which must
                    // send skill 1206 from me.
                    game.Send("pointer Joystick/JMove up", "pointer Joystick/JFire up", "frames 40", "click Skill/trick", "frames 5");
                    rival.WaitExt("c2c_skill", d => d.GetInt("Playerid") == me && d.GetInt("Skillid") == 1206);
                    // the cast empties the server's Power: a short burst of new paint fills the trick again from empty
                    game.Send("frames 60", "screen");
                    game.Expect("IMGUI:");
                    game.Expect("ImageScoreBg/Text");
                    // The score is saved so the loop below can tell when the burst has painted
                    // something.
                    string score = Shown(game, "ImageScoreBg/Text");
                    game.Send("drag Joystick/JMove -80 0", "drag Joystick/JFire 0 -80");
                    for (int i = 0; Shown(game, "ImageScoreBg/Text") == score; i++)
                    {
                        Assert.True(i < 20, "the burst painted nothing");
                        game.Send("frames 5", "screen");
                        game.Expect("IMGUI:");
                        game.Expect("ImageScoreBg/Text");
                    }
                    game.Send("pointer Joystick/JMove up", "pointer Joystick/JFire up", "frames 30", "screen");
                    game.Expect("IMGUI:");
                    game.Expect("Skill/trick/mask");
                    Assert.Equal("Button (not interactable)", Shown(game, "InGameSyncWindow/Skill/trick"));
                    // The pattern needs "fill 0." followed by digits, so the mask is partly full:
                    // neither full nor the plain "fill 0" seen before painting. This shows the
                    // cast emptied the power and the burst refilled it from empty.
                    Assert.Matches(@"^Image: - fill 0\.\d+$", Shown(game, "Skill/trick/mask"));
                }
                Assert.DoesNotContain("Exception", game.Output);
                game.Quit();
            }
        }
    }
}
