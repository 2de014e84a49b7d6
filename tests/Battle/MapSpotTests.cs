/*
 * Checks, inside the battle that the shared RobotBattle fixture runs, that each of the six roles
 * has exactly one child named PlayerSpot on the battlemap layer. It then checks that the player's
 * own spot follows its role when the move joystick is dragged. The fixture is created once for the
 * class and passed to the constructor, so every role found here belongs to that one running
 * battle.
 */
using System.Linq;
using CyneTra;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>The minimap's spots, through the engine objects of a battle run in this process.</summary>
    public class MapSpotTests : IClassFixture<Tests.Robots.RobotBattle>
    {
        readonly Tests.Robots.RobotBattle battle;
        public MapSpotTests(Tests.Robots.RobotBattle battle) { this.battle = battle; }

        [Fact]
        public void EveryRoleCarriesOneSpotOnTheMinimapLayerThatMovesWithIt()
        {
            var roles = Agent.FindAgents<Role>(r => true);
            Assert.Equal(6, roles.Count);
            foreach (Role role in roles)
            {
                var spots = role.transform.GetComponentsInChildren<Transform>().Where(t => t.name == "PlayerSpot").ToList();
                Assert.Single(spots);
                Assert.Equal(LayerMask.NameToLayer("battlemap"), spots[0].gameObject.layer);
            }
            Role self = Role.self;
            Transform spot = self.transform.GetComponentsInChildren<Transform>().Single(t => t.name == "PlayerSpot");
            Vector3 before = spot.position;
            // Dragging JMove up by 80 and holding it for 50 frames moves the player's role;
            // releasing the pointer afterwards stops the move before the positions are compared.
            battle.Player.Run("drag Joystick/JMove 0 80");
            battle.Player.Frames(50);
            battle.Player.Run("pointer Joystick/JMove up");
            Assert.True((spot.position - before).magnitude > 1, "spot did not move: " + before + " " + spot.position);
            // The spot must equal the role's position plus one unit up, so it is carried by the
            // role's transform rather than left where it started.
            Assert.Equal(self.transform.position + Vector3.up, spot.position);
        }
    }
}
