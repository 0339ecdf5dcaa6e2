/*
 * The shortest game with head tracking: a TrackIRCameraComponent looks over a field of coloured
 * cubes. Head movement seen by the TrackIR camera moves and turns the view by its change each
 * frame, F9 recentres the head, W/S/A/D and the arrow keys fly the camera, Esc ends the game.
 * The window title shows the head pose and the camera; the camera is printed when the game ends.
 */
using System;
using System.Globalization;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TrackIRExample
{
    /// <summary>
    /// A field of cubes seen through a head-tracked camera.
    /// </summary>
    public class TrackIRCameraGame : Game
    {
        private const int CubeRows = 5;
        private const float CubeSpacing = 40.0f;

        private GraphicsDeviceManager mGraphics;
        private KeyboardComponent mKeyboardComponent;
        private TrackIRCameraComponent mCamera;
        private BasicEffect mEffect;
        private VertexPositionColor[] mCubeVertices;
        private short[] mCubeIndices;
        private int mFrameCount;
        private int mFramesLeft;

        /// <summary>
        /// Creates the game.
        /// </summary>
        /// <param name="frameCount">Frames after which the game ends; 0 to run until Esc.</param>
        public TrackIRCameraGame(int frameCount)
        {
            mGraphics = new GraphicsDeviceManager(this);
            mGraphics.PreferredBackBufferWidth = 800;
            mGraphics.PreferredBackBufferHeight = 600;
            mFrameCount = frameCount;
            mFramesLeft = frameCount;
        }

        /// <summary>
        /// Adds the keyboard and the camera; the camera starts the head tracker as it initializes.
        /// </summary>
        protected override void Initialize()
        {
            mKeyboardComponent = new KeyboardComponent(this);
            Components.Add(mKeyboardComponent);

            mCamera = new TrackIRCameraComponent(this);
            mCamera.Position = new Vector3(0.0f, 30.0f, 150.0f);
            mCamera.AspectRatio = 800.0f / 600.0f;
            Components.Add(mCamera);

            base.Initialize();

            // The camera hands the keyboard to its tracker, which exists only after Initialize.
            mCamera.KeyboardComponent = mKeyboardComponent;
        }

        /// <summary>
        /// Builds the cube.
        /// </summary>
        protected override void LoadContent()
        {
            mEffect = new BasicEffect(GraphicsDevice);
            mEffect.VertexColorEnabled = true;

            mCubeVertices = new VertexPositionColor[8];
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 position = new Vector3(((corner & 1) == 0 ? -5.0f : 5.0f),
                                               ((corner & 2) == 0 ? 0.0f : 10.0f),
                                               ((corner & 4) == 0 ? -5.0f : 5.0f));
                mCubeVertices[corner] = new VertexPositionColor(position, Color.White);
            }
            mCubeIndices = new short[]
            {
                0, 1, 3, 0, 3, 2,   4, 6, 7, 4, 7, 5,   0, 4, 5, 0, 5, 1,
                2, 3, 7, 2, 7, 6,   0, 2, 6, 0, 6, 4,   1, 5, 7, 1, 7, 3
            };
        }

        /// <summary>
        /// Ends on Esc (or after the frames asked for) and shows the head pose in the title.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || (mFrameCount > 0 && mFramesLeft-- <= 0))
            {
                Exit();
            }

            base.Update(gameTime);

            TrackIRComponent trackIR = mCamera.TrackIRComponent;
            Window.Title = String.Format(CultureInfo.InvariantCulture,
                                         "Head X {0:F1} Y {1:F1} Z {2:F1} Yaw {3:F1} Pitch {4:F1} Roll {5:F1} | {6}",
                                         trackIR.X, trackIR.Y, trackIR.Z, trackIR.Yaw, trackIR.Pitch, trackIR.Roll, DescribeCamera());
        }

        /// <summary>
        /// Draws the cubes through the camera.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            mEffect.View = mCamera.ViewMatrix;
            mEffect.Projection = mCamera.ProjectionMatrix;
            for (int row = 0; row < CubeRows; row++)
            {
                for (int column = 0; column < CubeRows; column++)
                {
                    float offset = (CubeRows - 1) * CubeSpacing / 2.0f;
                    mEffect.World = Matrix.CreateTranslation(column * CubeSpacing - offset, 0.0f, row * CubeSpacing - offset);
                    mEffect.DiffuseColor = new Vector3((float)row / CubeRows, (float)column / CubeRows, 0.6f);
                    mEffect.CurrentTechnique.Passes[0].Apply();
                    GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, mCubeVertices, 0, 8, mCubeIndices, 0, 12);
                }
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Stops the tracker and prints where the camera ended.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            if (mCamera != null && mCamera.TrackIRComponent != null)
            {
                mCamera.TrackIRComponent.Stop();
                Console.WriteLine(DescribeCamera());
            }
            base.OnExiting(sender, args);
        }

        private string DescribeCamera()
        {
            return String.Format(CultureInfo.InvariantCulture, "Camera at ({0:F1}, {1:F1}, {2:F1}) looking ({3:F2}, {4:F2}, {5:F2})",
                                 mCamera.Position.X, mCamera.Position.Y, mCamera.Position.Z,
                                 mCamera.Direction.X, mCamera.Direction.Y, mCamera.Direction.Z);
        }
    }
}
