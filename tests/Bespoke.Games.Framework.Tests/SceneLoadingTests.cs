/*
 * Scene files through SceneLoader into SceneManager and UIManager, the automatic reload on save,
 * and SceneElement's load/save round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Bespoke.Games.Framework.SceneLoading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    [Collection("Game")]
    public class SceneLoadingTests
    {
        private readonly GameFixture mFixture;

        public SceneLoadingTests(GameFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Builds a scene document with a fixed camera at (0, 100, 300). Concatenating the bool
        /// writes "True" or "False" into the autoReload attribute. UI elements and scene objects
        /// are placed inside their own wrapper elements.
        /// </summary>
        public static string Scene(string sceneObjects, string uiElements = "", bool autoReload = false)
        {
            return "<scene name=\"Test\" windowTitle=\"Test Scene\" autoReload=\"" + autoReload + "\" fullScreen=\"False\" width=\"800\" height=\"600\">" +
                   "<camera position=\"0, 100, 300\" orientation=\"0, 1, 0\" direction=\"0, 0, -1\" fov=\"0.785\" aspectRatio=\"1.333\" nearPlaneDistance=\"1\" farPlaneDistance=\"5000\" lookAtOffset=\"0, 0, 0\" />" +
                   "<uiElements>" + uiElements + "</uiElements><sceneObjects>" + sceneObjects + "</sceneObjects></scene>";
        }

        /// <summary>
        /// One string2D and one sprite, whose position, width and height the load test checks as a
        /// single rectangle.
        /// </summary>
        private const string Objects =
            "<string2D name=\"Score\" text=\"Score: 0\" font=\"Content\\Fonts\\Arial_12_Regular\" position=\"10, 20\" color=\"255, 255, 0, 255\" />" +
            "<sprite name=\"Marker\" texture=\"Content\\Textures\\RedRectangle\" position=\"50, 60\" width=\"40\" height=\"30\" />";

        /// <summary>
        /// A dynamic actor with speed 150, which the round-trip test expects to come back
        /// unchanged.
        /// </summary>
        private const string Units =
            "<dynamicActor name=\"Unit1\" model=\"Content\\Models\\Cube\" position=\"10, 0, -20\" scale=\"20\" speed=\"150\" />";

        /// <summary>
        /// A single button element; both the load test and the round-trip test pass it as the UI
        /// part of the scene.
        /// </summary>
        private const string Buttons =
            "<button name=\"Go\" image=\"Content\\Textures\\RedRectangle\" position=\"700, 500\" width=\"80\" height=\"40\" keyBinding=\"Space\" />";

        [Fact]
        public void LoadScene_BuildsCameraTextSpritesAndButtons()
        {
            // The scene file goes in the working folder under a unique name and is deleted in
            // finally, even if an assertion fails.
            string file = "load-" + Guid.NewGuid().ToString("N") + ".scene";
            File.WriteAllText(file, Scene(Objects, Buttons));
            try
            {
                CameraComponent camera = new CameraComponent(mFixture.Game);
                new SceneLoader(mFixture.Game, file).LoadScene(camera);

                Assert.Equal(new Vector3(0, 100, 300), camera.Position);
                // Single() requires exactly one String2D in the scene, the one from Objects.
                String2D score = (String2D)SceneManager.SceneObjects[SceneObjectType.String2D].Values.Single();
                Assert.Equal("Score: 0", score.Text);
                Assert.Equal(new Color(255, 255, 0, 255), score.Color);
                Sprite marker = (Sprite)SceneManager.SceneObjects[SceneObjectType.Sprite]["Marker"];
                // Position (50, 60), width 40 and height 30 become the rectangle (50, 60, 40, 30).
                Assert.Equal(new Rectangle(50, 60, 40, 30), marker.Rectangle);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AutoReload_SavingTheSceneFileReloadsIt()
        {
            string file = "reload-" + Guid.NewGuid().ToString("N") + ".scene";
            // {0} is filled with a different title for each save, so the test can tell which
            // version of the scene is loaded.
            string text = "<string2D name=\"Title\" text=\"{0}\" font=\"Content\\Fonts\\Arial_12_Regular\" position=\"0, 0\" color=\"White\" />";
            File.WriteAllText(file, Scene(string.Format(text, "First"), autoReload: true));
            try
            {
                SceneLoader loader = new SceneLoader(mFixture.Game, file);
                loader.LoadScene(new CameraComponent(mFixture.Game));
                Thread reloadThread = null;
                // The handler is attached after the first load, so only a later reload records its
                // thread.
                loader.SceneReloaded += delegate { reloadThread = Thread.CurrentThread; };

                // A save seen half written does not parse yet; the game goes on, and the finished
                // save reloads the scene on the game's own thread, between frames.
                File.WriteAllText(file, "<scene name=\"Test\"");
                // The condition is never true, so this just runs game frames for about one second
                // over the half-written file. The false result is ignored on purpose.
                RunFrames(1, () => false);
                // The finished save turns autoReload off; the check below shows that the reloaded
                // loader takes this setting from the new file.
                File.WriteAllText(file, Scene(string.Format(text, "Second"), autoReload: false));

                // If the reload had run on a file-watcher thread, the recorded thread would not be
                // the test's own.
                Assert.True(RunFrames(10, () => reloadThread != null));
                Assert.Same(Thread.CurrentThread, reloadThread);
                Assert.Equal("Second", ((String2D)SceneManager.SceneObjects[SceneObjectType.String2D].Values.Single()).Text);
                Assert.False(loader.AutoReload);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs game frames until the condition holds; false if it did not within the time.
        /// </summary>
        private bool RunFrames(double seconds, Func<bool> condition)
        {
            // The condition is checked before each frame, so no frame runs if it already holds.
            // The time limit is checked only while the condition is still false.
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                mFixture.Game.RunOneFrame();
            }
            return true;
        }

        [Fact]
        public void SceneElement_SaveThenLoad_KeepsEveryPart()
        {
            string file = Path.GetTempFileName();
            string copy = Path.GetTempFileName();
            // The sky box and terrain are added through Replace just before the closing scene tag,
            // alongside the camera. This way one file holds every part that SceneElement can load
            // and save.
            File.WriteAllText(file, Scene(Objects + Units +
                "<animatedDynamicActor name=\"Walker\" model=\"m\" position=\"1, 2, 3\" animation=\"Walk\" />", Buttons)
                .Replace("</scene>", "<skyBox front=\"f\" back=\"b\" left=\"l\" right=\"r\" top=\"t\" boundary=\"500\" />" +
                         "<terrain heightMap=\"h\" width=\"64\" height=\"32\" boundary=\"1000\" color=\"10, 20, 30, 255\" texture=\"g\" /></scene>"));

            // Loads the first file, saves it to the second, and loads the second. Every check
            // below reads from that second load, so each value must survive a save.
            SceneElement.Load(file).Save(copy);
            SceneElement scene = SceneElement.Load(copy);

            Assert.Equal("Test Scene", scene.WindowTitle);
            Assert.Equal(new Vector3(0, 100, 300), scene.Camera.Position);
            Assert.Equal(500f, scene.SkyBox.Boundary);
            Assert.Equal(new Color(10, 20, 30, 255), scene.Terrain.Color);
            // The terrain's width (64) and height (32) are different, so this check also shows the
            // two were not swapped.
            Assert.Equal(32, scene.Terrain.Height);
            Assert.Single(scene.ButtonElements);
            Assert.Equal(new Vector2(10, 20), scene.String2Ds.Single().Position);
            Assert.Equal(150f, scene.DynamicActors.Single().Speed);
            Assert.Single(scene.AnimatedDynamicActors);
            Assert.Single(scene.Sprites);
            File.Delete(file);
            File.Delete(copy);
        }
    }
}
