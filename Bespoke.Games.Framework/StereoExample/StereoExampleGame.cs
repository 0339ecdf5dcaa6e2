/*
 * The stereoscopic chase camera example: StereoExample.scene gives the window, a sky box, a terrain
 * and the walker, an AnimatedDynamicActor playing its Walk clip. The walker walks a square of
 * waypoints over and over; a StereoscopicChaseCameraComponent trails it on its spring and turns
 * with it. Held = and - (OemPlus, OemMinus) widen and narrow the eye separation, F8 cycles the
 * display mode (centre view, left eye, right eye), Esc ends the game. The text at the top shows the
 * camera's mode, its eye separation, the distance between its two eye views and the walker's clip.
 */
using System;
using System.Globalization;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.SceneLoading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StereoExample
{
    /// <summary>
    /// An animated actor trailed by a stereoscopic chase camera.
    /// </summary>
    public class StereoExampleGame : Game
    {
        private const string SceneFileName = "StereoExample.scene";

        /// <summary>
        /// The square the walker walks, corner by corner.
        /// </summary>
        private static readonly Vector3[] sWaypoints =
        {
            new Vector3(0.0f, 0.0f, -1000.0f),
            new Vector3(1000.0f, 0.0f, -1000.0f),
            new Vector3(1000.0f, 0.0f, 0.0f),
            new Vector3(0.0f, 0.0f, 0.0f)
        };

        /// <summary>
        /// Where the camera sits in the walker's frame: 130 up and 400 behind.
        /// </summary>
        private static readonly Vector3 sAttachedActorOffset = new Vector3(0.0f, 130.0f, 400.0f);

        private GraphicsDeviceManager mGraphics;
        private SceneLoader mSceneLoader;
        private KeyboardComponent mKeyboardComponent;
        private StereoscopicChaseCameraComponent mCamera;
        private AnimatedDynamicActor mWalker;
        private SpriteBatch mSpriteBatch;
        private int mFramesLeft;

        /// <summary>
        /// Creates the game.
        /// </summary>
        /// <param name="frameCount">Frames after which the game ends; 0 to run until Esc.</param>
        public StereoExampleGame(int frameCount)
        {
            mGraphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = string.Empty;
            mFramesLeft = frameCount;
        }

        /// <summary>
        /// Applies the scene's window settings and creates the keyboard and the camera.
        /// </summary>
        protected override void Initialize()
        {
            mSceneLoader = new SceneLoader(this, SceneFileName);
            mSceneLoader.LoadGraphicsDeviceSettings();

            mKeyboardComponent = new KeyboardComponent(this);
            Components.Add(mKeyboardComponent);

            mCamera = new StereoscopicChaseCameraComponent(this);
            mCamera.KeyboardComponent = mKeyboardComponent;

            base.Initialize();
        }

        /// <summary>
        /// Loads the fonts and the scene, attaches the camera to the walker and sends the walker on
        /// its way.
        /// </summary>
        protected override void LoadContent()
        {
            FontManager.Initialize(this);
            mSpriteBatch = new SpriteBatch(GraphicsDevice);

            mSceneLoader.LoadScene(mCamera);
            mWalker = (AnimatedDynamicActor)SceneManager.AnimatedDynamicActors[0];
            QueueWaypoints();

            // The camera follows from the walker's frame, so it is added once it has a walker.
            mCamera.AttachedActor = mWalker;
            mCamera.AttachedActorOffset = sAttachedActorOffset;
            mCamera.Reset();
            Components.Add(mCamera);
        }

        /// <summary>
        /// Moves the walker, then the camera; the walker starts the square again at its end.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (mKeyboardComponent.IsKeyDown(Keys.Escape))
            {
                Exit();
            }

            SceneManager.Update(gameTime);
            if (!mWalker.IsEnRoute)
            {
                QueueWaypoints();
            }

            base.Update(gameTime);

            if (mFramesLeft > 0 && --mFramesLeft == 0)
            {
                Exit();
            }
        }

        /// <summary>
        /// Draws the scene through the camera's current view and the text over it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            SceneManager.Draw(gameTime);

            mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            string[] lines = Describe().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                Vector2 position = new Vector2(10.0f, 10.0f + i * 20.0f);
                mSpriteBatch.DrawString(FontManager.Arial12Regular, lines[i], position + Vector2.One, Color.Black);
                mSpriteBatch.DrawString(FontManager.Arial12Regular, lines[i], position, Color.White);
            }
            mSpriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Describes the camera and the walker in three lines.
        /// </summary>
        public string Describe()
        {
            if (mWalker == null)
            {
                return "No scene loaded.";
            }

            Vector3 leftEye = Matrix.Invert(mCamera.LeftViewMatrix).Translation;
            Vector3 rightEye = Matrix.Invert(mCamera.RightViewMatrix).Translation;
            return String.Format(CultureInfo.InvariantCulture,
                "F8 display mode: {0}   =/- eye separation: {1:0.0} (eye views {2:0.0} apart)\n" +
                "Camera at ({3:0}, {4:0}, {5:0}), walker at ({6:0}, {7:0}, {8:0}) heading ({9:0.00}, {10:0.00})\n" +
                "Walker clip {11}: {12:0.00} s, keyframe {13} of {14}",
                mCamera.DisplayMode, mCamera.InterpupillaryDistance, Vector3.Distance(leftEye, rightEye),
                mCamera.Position.X, mCamera.Position.Y, mCamera.Position.Z,
                mWalker.Position.X, mWalker.Position.Y, mWalker.Position.Z, mWalker.Direction.X, mWalker.Direction.Z,
                mWalker.CurrentAnimation, mWalker.CurrentTime.TotalSeconds, mWalker.CurrentKeyframe,
                mWalker.AnimationClips[mWalker.CurrentAnimation].Keyframes.Count);
        }

        /// <summary>
        /// Queues the square of waypoints.
        /// </summary>
        private void QueueWaypoints()
        {
            foreach (Vector3 waypoint in sWaypoints)
            {
                mWalker.AddWaypoint(waypoint);
            }
        }
    }
}
