/*
 * One MonoGame game for the whole test run (MonoGame allows one at a time; tests run one after
 * another): a window and GraphicsDevice under Xvfb, the framework's fonts and sprite batch, a
 * UI manager and a keyboard component registered as services, and a folder of camera frames for
 * the surface's camera stand-in (dark background first, then single touches in the four corners,
 * each followed by an empty gap).
 */
using System;
using System.Drawing;
using System.IO;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bespoke.Games.Framework.Tests
{
    /// <summary>
    /// A game with an 800 by 600 back buffer, whose GraphicsDeviceManager is public so that tests
    /// can pass it to SceneManager.BeginInitialization.
    /// </summary>
    public class TestGame : Game
    {
        public GraphicsDeviceManager Graphics;

        public TestGame()
        {
            Graphics = new GraphicsDeviceManager(this);
            Graphics.PreferredBackBufferWidth = 800;
            Graphics.PreferredBackBufferHeight = 600;
        }
    }

    public class GameFixture : IDisposable
    {
        /// <summary>
        /// The four touch positions in 640 by 480 camera pixels, listed in order: top left, top
        /// right, bottom left, bottom right. The calibration test depends on the right-hand pair at
        /// x = 580.
        /// </summary>
        public static readonly System.Drawing.Point[] CameraCorners =
        {
            new System.Drawing.Point(60, 50), new System.Drawing.Point(580, 50),
            new System.Drawing.Point(60, 430), new System.Drawing.Point(580, 430)
        };

        public TestGame Game { get; }
        public UIManager UIManager { get; }
        public KeyboardComponent Keyboard { get; }
        public string FramesFolder { get; }

        public GameFixture()
        {
            // A folder under the temp directory with a GUID-based name, so separate runs never
            // share frames.
            FramesFolder = Path.Combine(Path.GetTempPath(), "bespoke-frames-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FramesFolder);
            // index numbers the files across every loop below, so the frames sort in the order
            // they were written: 120 background frames, then 18 frames for each corner (10
            // touched, 8 empty), which makes 192 files from 0000.png to 0191.png.
            int index = 0;
            for (int i = 0; i < 120; i++)
            {
                SaveFrame(ref index, null);
            }
            foreach (System.Drawing.Point corner in CameraCorners)
            {
                for (int i = 0; i < 10; i++)
                {
                    SaveFrame(ref index, corner);
                }
                for (int i = 0; i < 8; i++)
                {
                    SaveFrame(ref index, null);
                }
            }
            // The folder path is put in the process environment before the game and any surface
            // are created.
            Environment.SetEnvironmentVariable("CAMERA_FRAMES", FramesFolder);

            Game = new TestGame();
            // Runs one frame so the game is initialised, including its GraphicsDevice, before the
            // sprite and font managers set themselves up with it.
            Game.RunOneFrame();
            SpriteManager.Initialize(Game);
            FontManager.Initialize(Game);

            UIManager = new UIManager(Game);
            Game.Services.AddService(typeof(UIManager), UIManager);
            Keyboard = new KeyboardComponent(Game);
            Game.Services.AddService(typeof(KeyboardComponent), Keyboard);
        }

        /// <summary>
        /// Builds a GameTime with zero total time and only the elapsed time set; the default of
        /// 16.7 ms is about one frame at 60 Hz.
        /// </summary>
        public static GameTime Frame(double milliseconds = 16.7)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>
        /// Writes one dark 640 by 480 frame. If a touch is given, it draws a white disc 24 pixels
        /// across centred on that point. The file is named with the four-digit index, which is then
        /// advanced.
        /// </summary>
        private void SaveFrame(ref int index, System.Drawing.Point? touch)
        {
            using (Bitmap bitmap = new Bitmap(640, 480))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(System.Drawing.Color.FromArgb(30, 30, 30));
                if (touch.HasValue)
                {
                    graphics.FillEllipse(Brushes.White, touch.Value.X - 12, touch.Value.Y - 12, 24, 24);
                }
                bitmap.Save(Path.Combine(FramesFolder, index.ToString("D4") + ".png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            index++;
        }

        /// <summary>
        /// Disposes the game before deleting the folder and everything in it.
        /// </summary>
        public void Dispose()
        {
            Game.Dispose();
            Directory.Delete(FramesFolder, true);
        }
    }

    /// <summary>
    /// Links the "Game" collection name to GameFixture, so xUnit creates one fixture and shares it
    /// with every class marked [Collection("Game")].
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
