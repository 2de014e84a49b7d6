/*
 * Tests mesh swapping on a Geometry object and a first-person controller driven by a joystick,
 * both in the world created by MapRoutingTests.World. JoystickHost is started as the player's
 * entry point, so each fixed step refreshes the joysticks and each GUI pass draws the tool
 * windows. The first-person test needs the fixed steps for its axis input and the GUI pass for its
 * tuning window.
 */
using System.IO;
using BradeMex;
using UnityEngine;
using UT_Geometry;
using UT_UI;
using Xunit;

namespace Tests.Library
{
    /// <summary>Drives the joysticks and the tool windows as AppBase does (FixedUpdate: Joystick.Refresh; OnGUI: UIWindow.RenderWindow).</summary>
    public class JoystickHost : MonoBehaviour
    {
        /// <summary>
        /// Refresh gets each step's delta time, so how far the controller below turns depends on
        /// how many steps run.
        /// </summary>
        void FixedUpdate() { Joystick.Refresh(Time.deltaTime); }
        void OnGUI() { UIWindow.RenderWindow(); }
    }

    public class GeometryAndFirstPersonTests
    {
        [Fact]
        public void GeometrySwapsItsMeshes()
        {
            StandInPlayer player = MapRoutingTests.World();
            Geometry geometry = Geometry.Create(null, "geo");
            MeshFilter filter = geometry.gameObject.GetComponent<MeshFilter>();
            Assert.NotNull(geometry.gameObject.GetComponent<MeshRenderer>());
            var rectangle = new Rectangle(2f, 4f);
            // Attaching to an empty geometry returns null; each later attach returns the mesh it
            // replaced.
            Assert.Null(geometry.AttachMesh(rectangle));
            Mesh quad = filter.mesh;
            Assert.NotNull(quad);
            // Curve.Create with no points returns null.
            Assert.Null(Curve.Create());
            Assert.Same(rectangle, geometry.AttachMesh(Curve.Create(Vector3.zero, Vector3.one, new Vector3(2f, 0f, 1f))));
            Assert.NotNull(filter.mesh);
            // The curve gives the filter a new mesh object, different from the quad's.
            Assert.NotSame(quad, filter.mesh);
            Assert.IsType<Curve>(geometry.DetachMesh());
            // Detaching returns the curve and leaves the filter with no mesh.
            Assert.Null(filter.mesh);
            geometry.Destroy();
            player.Frames(1);
            // After Destroy and one frame the game object is gone, and attaching then returns
            // null.
            Assert.Null(geometry.gameObject);
            Assert.Null(geometry.AttachMesh(rectangle));
        }

        [Fact]
        public void FirstPersonTurnsTheTargetWithinItsLimitsAndTheCameraFollows()
        {
            StandInPlayer player = MapRoutingTests.World();
            // Tagged MainCamera so that Camera.main finds this camera for the controller and the
            // checks.
            new GameObject("camera").AddComponent<Camera>().tag = "MainCamera";
            var ui = new GameObject("ui");
            var stick = new GameObject("JLook", typeof(RectTransform));
            // Builds ui/Joystick/JLook with halo and touch children, matching the path passed to
            // Register below.
            stick.transform.SetParent(new GameObject("Joystick").transform);
            stick.transform.parent.SetParent(ui.transform);
            new GameObject("halo").transform.SetParent(stick.transform);
            new GameObject("touch", typeof(RectTransform), typeof(CanvasGroup)).transform.SetParent(stick.transform);
            // Keys as the game's windows feed them: the axes pressed into the joystick.
            Joystick joystick = Joystick.Register(ui, "Joystick/JLook", 100f, 0.2f, 0.8f, true, false,
                press => press(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")));
            try
            {
                var target = new GameObject("hero");
                target.transform.position = new Vector3(1f, 0f, 2f);
                // From the checks below: 10 is the camera pitch, 1.5 and -2 are the camera's up
                // and back offsets, -45..45 are the yaw limits and -30..30 the pitch limits.
                var controller = new FirstPerson(10f, 1f, 0.5f, 0f, 1.5f, -2f, -45f, 45f, -30f, 30f);
                Assert.Null(joystick.AttachController(target, controller));
                Transform camera = Camera.main.transform;
                Assert.Equal(target.transform.position + new Vector3(0f, 1.5f, -2f), camera.position);
                Assert.Equal(10f, camera.rotation.eulerAngles.x, 1);

                // Only after JoystickHost starts do frames run Joystick.Refresh, so axis input
                // turns the target only from here on.
                player.Start(typeof(JoystickHost).Assembly, "JoystickHost");
                player.Run("axis Horizontal 1");
                player.Frames(25);
                // After 25 frames at full right the yaw must be between 27 and 30 degrees; 50 more
                // frames hold it at the 45-degree limit.
                Assert.InRange(target.transform.localRotation.eulerAngles.y, 27f, 30f);
                player.Frames(50);
                Assert.Equal(45f, target.transform.localRotation.eulerAngles.y, 1);
                player.Run("axis Horizontal 0");
                player.Run("axis Vertical 1");
                player.Frames(150);
                // Full vertical input drives the pitch to the -30 limit, which eulerAngles reads
                // back as 330.
                Assert.Equal(330f, target.transform.localRotation.eulerAngles.x, 1);
                Vector3 back = target.transform.position + target.transform.up * 1.5f - target.transform.forward * 2f;
                // After turning, the camera stays 1.5 up and 2 back in the target's own axes.
                Assert.True(Vector3.Distance(back, camera.position) < 0.01f, camera.position.ToString());
                player.Run("axis Vertical 0");
                player.Frames(1);

                // The tuning window edits the live controller; its reset button restores the first value.
                UIWindow.Responed<FirstPersionWindow>(71, "第一人称", 500, 320, joystick);
                player.Frames(1);
                Assert.Contains("主相机仰俯角度:10.00", PlayerScreen.Dump());
                // Moving slider 1 to 25 changes the pitch on the live controller; the reset button
                // then restores 10.
                PlayerScreen.Slide("1", 25f);
                player.Frames(1);
                Assert.Equal(25f, controller.m_CameraPitchDegree);
                PlayerScreen.Click("重置");
                player.Frames(1);
                Assert.Equal(10f, controller.m_CameraPitchDegree);
                UIWindow.Responed<FirstPersionWindow>(71, "第一人称", 500, 320, joystick);

                // Detaching returns the same controller; left input afterwards leaves the yaw at
                // 45.
                Assert.Same(controller, joystick.DetachController());
                player.Run("axis Horizontal -1");
                player.Frames(10);
                Assert.Equal(45f, target.transform.localRotation.eulerAngles.y, 1);
            }
            finally { Joystick.Unregister("JLook"); player.Quit(); }
        }
    }
}
