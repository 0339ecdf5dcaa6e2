/*
 * Runs the main play screen. It loads a scene, builds a row of mode buttons along the bottom edge,
 * and on each frame the screen is active it updates the scene and then reads keyboard, mouse and
 * FTIR touch input in that order. All input acts on two pieces of shared state: the selection
 * group mSelectedActors and the current mode mState. In Normal mode, a tap selects a single actor
 * or sends the selection to the tapped ground point, and multi-touch gestures zoom or pan the
 * camera. In the other modes, taps edit the selection or queue waypoints. Screen points become
 * world points in SelectDestination, which casts a ray from the camera onto the terrain's ground
 * plane. Initialize must run before LoadContent, because LoadContent uses the services, scene
 * loader and button list that Initialize sets up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Diagnostics;

using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.SceneLoading;
using Bespoke.Games.Framework.UI;
using Bespoke.MultiTouch.Framework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Point = Microsoft.Xna.Framework.Point;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Vector2 = Bespoke.Common.LinearAlgebra.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Bespoke.MultiTouch.SurfaceCommand
{
    public class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Scene file name handed to the SceneLoader created in Initialize.
        /// </summary>
        public static readonly string SceneFile = "SurfaceCommand.scene";
        /// <summary>
        /// The touch pan test in ProcessFtirInput is averageSpeed &gt;= this value, so with zero it
        /// passes for any average speed that is not negative.
        /// </summary>
        private static readonly float SpeedThreshold = 0.0f;
        /// <summary>
        /// Angle in degrees between two touches' movement directions at or above which the pair
        /// counts as a zoom. Fingers moving in opposite directions give 180 and zoom; perpendicular
        /// moves give 90 and do not.
        /// </summary>
        private static readonly float ZoomAngleThreshold = 100.0f;
        /// <summary>
        /// With keys, the camera moves this many units for each frame an arrow key is held. With
        /// touch, it multiplies the average touch speed. For example, Up held for one frame moves
        /// the camera Z by -40.
        /// </summary>
        private static readonly float PanSpeedScale = 40;
        private static readonly float RotateSpeedScale = 10;
        /// <summary>
        /// With keys, PageUp or PageDown changes the camera Y by 200 for each frame held. With
        /// touch, it multiplies the average speed of the two zooming touches.
        /// </summary>
        private static readonly float ZoomSpeedScale = 200;
        /// <summary>
        /// Buttons are 150 by 100 pixels. They sit in one row whose bottom is 50 pixels above the
        /// viewport's bottom edge, spaced 160 pixels apart (width plus a 10 pixel gap).
        /// </summary>
        private static readonly int ButtonWidth = 150;
        private static readonly int ButtonHeight = 100;
        private static readonly int ButtonYOffset = 50;

        /// <summary>
        /// Created only on the first LoadContent and unloaded in UnloadContent.
        /// </summary>
        private ContentManager mContentManager;
        /// <summary>
        /// Keyboard, mouse and FTIR components come from the game services. Each may be null, and
        /// its input pass is skipped when it is.
        /// </summary>
        private KeyboardComponent mKeyboardComponent;
        private MouseComponent mMouseComponent;
        private FtirSurfaceComponent mFtirSurfaceComponent;
        private UIManager mUIManager;
        private SceneLoader mSceneLoader;
        /// <summary>
        /// Shared camera. Keyboard and touch input move its Position, and SelectDestination uses
        /// its view and projection matrices.
        /// </summary>
        private ICamera mCamera;
        /// <summary>
        /// The group every command acts on. It is added to the game's components in Initialize, so
        /// it updates with the game, and removed in UnloadContent.
        /// </summary>
        private DynamicActorGroup mSelectedActors;

        /// <summary>
        /// Per-button state kept in Button.Tag. IsPressed records that a touch was on the button in
        /// the previous frame, so a held touch clicks only once. State is the mode the button
        /// switches to.
        /// </summary>
        private class ButtonTagData
        {
            public bool IsPressed;
            public GameState State;
            public ButtonTagData(bool isPressed, GameState state)
            {
                this.IsPressed = isPressed;
                this.State = state;
            }
        }

        /// <summary>
        /// Normal lets taps select or move and gestures drive the camera. Select, Deselect,
        /// Waypoint and Patrol change what a tap does to mSelectedActors.
        /// </summary>
        private enum GameState
        {
            Normal,
            Select,
            Deselect,
            Waypoint,
            Patrol,
        };

        /// <summary>
        /// Mode read by both mouse and touch handling. ModeButton_Click changes it, and so does the
        /// release check in ProcessFtirInput.
        /// </summary>
        private GameState mState;

        /// <summary>
        /// The touch that last added a waypoint; it adds no more while it stays.
        /// </summary>
        private Guid mWaypointTouchID;

        /// <summary>
        /// The Waypoint and Patrol buttons are also read in those modes, to ignore the touch that
        /// holds the button.
        /// </summary>
        private Button mSelectButton;
        private Button mDeselectButton;
        private Button mWaypointButton;
        private Button mFormationButton;
        private Button mPatrolButton;

        /// <summary>
        /// Order in which keyboard bindings and touches are checked. Every entry must carry a
        /// ButtonTagData Tag, because the touch loop casts it.
        /// </summary>
        private List<Button> mUIButtons;


        public GameplayScreen()
        {
            // Used by the screen manager to drive TransitionPosition and TransitionAlpha, which
            // Draw reads to fade in and out.
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(1.5);
        }

        // Have GameScreens initialize components here
        public override void Initialize()
        {
            // Play starts in Normal mode with no buttons held.
            mState = GameState.Normal;

            mUIButtons = new List<Button>();

            // Missing keyboard, mouse or FTIR services are tolerated. The UI manager and camera
            // are asserted below, because button setup and every camera move need them.
            mKeyboardComponent = (KeyboardComponent)this.ScreenManager.Game.Services.GetService(typeof(KeyboardComponent));
            mMouseComponent = (MouseComponent)this.ScreenManager.Game.Services.GetService(typeof(MouseComponent));
            mFtirSurfaceComponent = (FtirSurfaceComponent)this.ScreenManager.Game.Services.GetService(typeof(FtirSurfaceComponent));
            mUIManager = (UIManager)this.ScreenManager.Game.Services.GetService(typeof(UIManager));
            mCamera = (ICamera)this.ScreenManager.Game.Services.GetService(typeof(ICamera));
            // Only creates the loader; LoadContent loads the scene into the camera.
            mSceneLoader = new SceneLoader(this.ScreenManager.Game, GameplayScreen.SceneFile);
            mSelectedActors = new DynamicActorGroup(this.ScreenManager.Game);

            Assert.ParamIsNotNull("mUIManager", mUIManager);
            Assert.ParamIsNotNull("mCamera", mCamera);

            // Registering the group as a game component lets it update and move its actors each
            // frame.
            this.ScreenManager.Game.Components.Add(mSelectedActors);

            base.Initialize();
        }

        public override void LoadContent()
        {
            // A second LoadContent reuses the existing content manager instead of creating
            // another.
            if (mContentManager == null)
            {
                mContentManager = new ContentManager(this.ScreenManager.Game.Services);
            }

            // Read only to place the buttons relative to the bottom edge.
            Microsoft.Xna.Framework.Graphics.Viewport viewport = this.ScreenManager.Game.GraphicsDevice.Viewport;
            mSceneLoader.LoadScene(mCamera);


            // Y is viewport.Height - 100 - 50; on a 768 pixel tall viewport that is 618. X is 0
            // here and 160, 320, 480 and 640 for the buttons that follow.
            mSelectButton = new Button(mUIManager, "Select", @"Content\Textures\UI\select", GameplayScreen.ButtonWidth, GameplayScreen.ButtonHeight, new Point(0, viewport.Height - GameplayScreen.ButtonHeight - GameplayScreen.ButtonYOffset), string.Empty, @"Content\Textures\UI\select_pressed");
            mSelectButton.KeyBinding = Keys.Z;
            // The four mode buttons share ModeButton_Click, which reads the target mode from the
            // Tag set next.
            mSelectButton.Click += new EventHandler(ModeButton_Click);
            mSelectButton.Tag = new ButtonTagData(false, GameState.Select);
            mUIManager.AddControl(mSelectButton);

            mDeselectButton = new Button(mUIManager, "Deselect", @"Content\Textures\UI\deselect", GameplayScreen.ButtonWidth, GameplayScreen.ButtonHeight, new Point(GameplayScreen.ButtonWidth + 10, viewport.Height - GameplayScreen.ButtonHeight - GameplayScreen.ButtonYOffset), string.Empty, @"Content\Textures\UI\deselect_pressed");
            mDeselectButton.KeyBinding = Keys.X;
            mDeselectButton.Click += new EventHandler(ModeButton_Click);
            mDeselectButton.Tag = new ButtonTagData(false, GameState.Deselect);
            mUIManager.AddControl(mDeselectButton);

            mWaypointButton = new Button(mUIManager, "Waypoint", @"Content\Textures\UI\waypoint", GameplayScreen.ButtonWidth, GameplayScreen.ButtonHeight, new Point((GameplayScreen.ButtonWidth + 10) * 2, viewport.Height - GameplayScreen.ButtonHeight - GameplayScreen.ButtonYOffset), string.Empty, @"Content\Textures\UI\waypoint_pressed");
            mWaypointButton.KeyBinding = Keys.C;
            mWaypointButton.Click += new EventHandler(ModeButton_Click);
            mWaypointButton.Tag = new ButtonTagData(false, GameState.Waypoint);
            mUIManager.AddControl(mWaypointButton);

            mPatrolButton = new Button(mUIManager, "Patrol", @"Content\Textures\UI\patrol", GameplayScreen.ButtonWidth, GameplayScreen.ButtonHeight, new Point((GameplayScreen.ButtonWidth + 10) * 3, viewport.Height - GameplayScreen.ButtonHeight - GameplayScreen.ButtonYOffset), string.Empty, @"Content\Textures\UI\patrol_pressed");
            mPatrolButton.KeyBinding = Keys.V;
            mPatrolButton.Click += new EventHandler(ModeButton_Click);
            mPatrolButton.Tag = new ButtonTagData(false, GameState.Patrol);
            mUIManager.AddControl(mPatrolButton);

            mFormationButton = new Button(mUIManager, "Formation", @"Content\Textures\UI\formation", GameplayScreen.ButtonWidth, GameplayScreen.ButtonHeight, new Point((GameplayScreen.ButtonWidth + 10) * 4, viewport.Height - GameplayScreen.ButtonHeight - GameplayScreen.ButtonYOffset), string.Empty, @"Content\Textures\UI\formation_pressed");
            mFormationButton.KeyBinding = Keys.B;
            mFormationButton.Click += new EventHandler(mFormationButton_Click);
            // The formation button uses its own click handler, so this State never changes the
            // mode. The Tag is still needed because the touch loop casts every button's Tag to
            // ButtonTagData.
            mFormationButton.Tag = new ButtonTagData(false, GameState.Normal);
            mUIManager.AddControl(mFormationButton);

            // Keyboard and touch handling both walk this list in this order.
            mUIButtons.Add(mSelectButton);
            mUIButtons.Add(mDeselectButton);
            mUIButtons.Add(mWaypointButton);
            mUIButtons.Add(mPatrolButton);
            mUIButtons.Add(mFormationButton);
        }

        public override void UnloadContent()
        {
            // Removes the group added in Initialize, so its actors stop updating with the game.
            this.ScreenManager.Game.Components.Remove(mSelectedActors);
            mContentManager.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // An inactive screen neither advances the scene nor reads input. The base update still
            // runs, so transitions keep going.
            if (this.IsActive)
            {
                // The scene advances before input is read, so this frame's input acts on the
                // updated scene.
                SceneManager.Update(gameTime);
                this.ProcessInput();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // The scene is drawn first, then the text overlay on top of it, then the fade over
            // everything.
            SceneManager.Draw(gameTime);

            // Two red status lines at (50, 50) and (50, 80): the selection and its formation.
            SpriteManager.DrawString(FontManager.Arial18Regular, "Selected Actors: " + mSelectedActors.ToString(), 50.0f, 50.0f, Microsoft.Xna.Framework.Color.Red);
            SpriteManager.DrawString(FontManager.Arial18Regular, "Formation: " + mSelectedActors.Formation.ToString(), 50.0f, 80.0f, Microsoft.Xna.Framework.Color.Red);

            // While transitioning, a larger TransitionAlpha means a weaker black overlay (255
            // minus the alpha).
            if (this.TransitionPosition > 0)
            {
                this.ScreenManager.FadeBackBufferToBlack(255 - this.TransitionAlpha);
            }
        }

        public override void HandleInput(ScreenInputManager inputManager)
        {
            if (inputManager.PauseGame)
            {
                // Pushes a pause screen on top of this one; IsActive then gates Update.
                this.ScreenManager.AddScreen(new PauseMenuScreen());
            }
        }

        public override void OnExit()
        {
            // Stops every sound, including selection and response sounds played by the group.
            Bespoke.Games.Framework.SoundManager.StopAll();
            base.OnExit();
        }

        private void ProcessInput()
        {
            // The keyboard goes first, so a bound key that clicks a mode button changes mState
            // before mouse and touch read it in the same frame.
            this.ProcessKeyboardInput();
            this.ProcessMouseInput();
            this.ProcessFtirInput();
        }

        private void ProcessKeyboardInput()
        {
            if (mKeyboardComponent != null)
            {
                foreach (Button button in mUIButtons)
                {
                    // A key press counts only on the frame it goes down, and it runs the same
                    // click handler as a mouse click or a touch.
                    if (button.KeyBinding != Keys.None && mKeyboardComponent.WasKeyPressedThisFrame(button.KeyBinding))
                    {
                        button.PerformClick();
                    }
                }

                // Up and Down move along Z, Left and Right along X, and PageUp and PageDown along
                // Y. Opposite keys cancel out, and the step is per frame rather than scaled by
                // elapsed time. Up and Right together give (40, 0, -40).
                Vector3 desiredMovement = Vector3.Zero;

                if (mKeyboardComponent.IsKeyDown(Keys.Up))
                {
                    desiredMovement.Z -= GameplayScreen.PanSpeedScale;
                }

                if (mKeyboardComponent.IsKeyDown(Keys.Down))
                {
                    desiredMovement.Z += GameplayScreen.PanSpeedScale;
                }

                if (mKeyboardComponent.IsKeyDown(Keys.Left))
                {
                    desiredMovement.X -= GameplayScreen.PanSpeedScale;
                }

                if (mKeyboardComponent.IsKeyDown(Keys.Right))
                {
                    desiredMovement.X += GameplayScreen.PanSpeedScale;
                }

                if (mKeyboardComponent.IsKeyDown(Keys.PageUp))
                {
                    desiredMovement.Y += GameplayScreen.ZoomSpeedScale;
                }

                if (mKeyboardComponent.IsKeyDown(Keys.PageDown))
                {
                    desiredMovement.Y -= GameplayScreen.ZoomSpeedScale;
                }

                mCamera.Position += desiredMovement;
            }
        }

        private void ProcessMouseInput()
        {
            if (mMouseComponent != null)
            {
                // Each mode reacts only to a left-button press on this frame, never to a held
                // button.
                switch (mState)
                {
                    case GameState.Normal:
                        // A click on a button is the button's alone, as a touch on one is.
                        if (mMouseComponent.WasLeftButtonPressedThisFrame && !mUIButtons.Exists(button => button.HitTest(mMouseComponent.AbsolutePositionX, mMouseComponent.AbsolutePositionY)))
                        {
                            Vector2 mousePosition = new Vector2(mMouseComponent.AbsolutePositionX, mMouseComponent.AbsolutePositionY);
                            // Actor under the cursor, or null if there is none.
                            Actor selectedActor = SceneManager.SelectActor(mousePosition.X, mousePosition.Y, 0.0f);
                            // Empty ground with a selection sends the group there. A dynamic actor
                            // replaces the whole selection with itself. Empty ground with no
                            // selection, or a tap on an actor that is not dynamic, does nothing.
                            if (selectedActor == null && mSelectedActors.ActorCount > 0)
                            {
                                // Move the selected actors to the new location
                                Vector3 location = this.SelectDestination(mousePosition.X, mousePosition.Y);
                                this.MoveActorGroup(mSelectedActors, location);
                            }
                            else if (selectedActor is DynamicActor)
                            {
                                DynamicActor dynamicActor = (DynamicActor)selectedActor;
                                mSelectedActors.ClearActors();
                                mSelectedActors.AddActor(dynamicActor, AvailableSounds.Selection.ToString());
                            }
                        }
                        break;

                    case GameState.Select:
                        // Select mode adds the clicked dynamic actor to the group without clearing
                        // it, so repeated clicks build up a selection.
                        if (mMouseComponent.WasLeftButtonPressedThisFrame)
                        {
                            Vector2 mousePosition = new Vector2(mMouseComponent.AbsolutePositionX, mMouseComponent.AbsolutePositionY);
                            Actor selectedActor = SceneManager.SelectActor(mousePosition.X, mousePosition.Y, 0.0f);
                            if (selectedActor != null && selectedActor is DynamicActor)
                            {
                                DynamicActor dynamicActor = (DynamicActor)selectedActor;
                                // The containment check keeps an actor from being added twice.
                                if (!mSelectedActors.ContainsActor(dynamicActor))
                                {
                                    mSelectedActors.AddActor(dynamicActor);
                                }
                            }
                        }
                        break;

                    case GameState.Deselect:
                        // Deselect mode removes the clicked dynamic actor from the group.
                        if (mMouseComponent.WasLeftButtonPressedThisFrame)
                        {
                            Vector2 mousePosition = new Vector2(mMouseComponent.AbsolutePositionX, mMouseComponent.AbsolutePositionY);
                            Actor selectedActor = SceneManager.SelectActor(mousePosition.X, mousePosition.Y, 0.0f);
                            if (selectedActor != null && selectedActor is DynamicActor)
                            {
                                DynamicActor dynamicActor = (DynamicActor)selectedActor;
                                mSelectedActors.RemoveActor(dynamicActor);
                            }
                        }
                        break;

                    case GameState.Waypoint:
                        // Waypoint mode appends to the group's route instead of replacing it as
                        // Normal mode does, and it does nothing when the selection is empty.
                        if (mMouseComponent.WasLeftButtonPressedThisFrame)
                        {
                            Vector2 mousePosition = new Vector2(mMouseComponent.AbsolutePositionX, mMouseComponent.AbsolutePositionY);
                            if (mSelectedActors.ActorCount > 0)
                            {
                                // Move the selected actors to the new location
                                Vector3 location = this.SelectDestination(mousePosition.X, mousePosition.Y);
                                this.AddActorGroupWaypoint(mSelectedActors, location);
                            }
                        }
                        break;

                    case GameState.Patrol:
                        // Patrol mode appends a waypoint; once the route holds two or more, the
                        // group patrols.
                        if (mMouseComponent.WasLeftButtonPressedThisFrame)
                        {
                            Vector2 mousePosition = new Vector2(mMouseComponent.AbsolutePositionX, mMouseComponent.AbsolutePositionY);
                            if (mSelectedActors.ActorCount > 0)
                            {
                                // Move the selected actors to the new location
                                Vector3 location = this.SelectDestination(mousePosition.X, mousePosition.Y);
                                this.AddActorGroupPatrolWaypoint(mSelectedActors, location);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        private void ProcessFtirInput()
        {
            if (mFtirSurfaceComponent != null)
            {
                // The touches present this frame.
                FtirPointCollection ftirPoints = mFtirSurfaceComponent.CurrentFtirPoints;

                // Check UI and process it accordingly
                bool noButtonTouched = true;
                bool modeReleased = false;
                // A touch landing on a button clicks it once, and later frames while it stays only
                // keep the pushed look. A button with no touch is reset so that the next touch
                // clicks again.
                foreach (Button button in mUIButtons)
                {
                    ButtonTagData tagData = (ButtonTagData)button.Tag;
                    if (ftirPoints.HitTest(button.Position.X, button.Position.Y, button.Width, button.Height))
                    {
                        if (!tagData.IsPressed)
                        {
                            tagData.IsPressed = true;
                            // This may change mState partway through the loop, so buttons checked
                            // later compare their release against the new mode.
                            button.PerformClick();
                        }
                        else
                        {
                            // Still held from an earlier frame, so the button is drawn pushed and
                            // not clicked again.
                            button.State = Button.ButtonState.Pushed;
                        }
                        // A true noButtonTouched means no touch landed on any button. Clearing it here
                        // blocks single-touch selection and movement below while a button is being
                        // held.
                        noButtonTouched = false;
                    }
                    else
                    {
                        // The finger holding the current mode's button has left it.
                        modeReleased |= tagData.IsPressed && tagData.State == mState;
                        // Clearing IsPressed lets the next touch on this button count as a new
                        // click.
                        tagData.IsPressed = false;
                        button.State = Button.ButtonState.Normal;
                    }
                }

                // A touch mode lasts only while a finger stays on its button, and drops back to
                // Normal when that finger leaves. A mode set by key or mouse lasts until a mode
                // button is clicked again.
                if (modeReleased)
                {
                    mState = GameState.Normal;
                }

                switch (mState)
                {
                    case GameState.Normal:
                        // Set only by the zoom test below, and it keeps a zooming frame from also
                        // panning.
                        bool detectedGesture = false;

                        // Runs on every frame in which exactly one touch is present and it is not
                        // on a button, with the same outcomes as a Normal mouse click.
                        if (ftirPoints.Count == 1 && noButtonTouched)
                        {
                            FtirPoint ftirPoint = ftirPoints[0];
                            // A touch's point is the centre of its rectangle. A rectangle at (100,
                            // 200) of size 10 by 20 gives (105, 210).
                            Vector2 point = new Vector2(ftirPoint.Rectangle.X + ftirPoint.Rectangle.Width / 2.0f, ftirPoint.Rectangle.Y + ftirPoint.Rectangle.Height / 2.0f);
                            Actor selectedActor = SceneManager.SelectActor(point.X, point.Y, 0.0f);
                            if (selectedActor == null && mSelectedActors.ActorCount > 0)
                            {
                                // Move the selected actors to the new location
                                Vector3 location = this.SelectDestination(point.X, point.Y);
                                this.MoveActorGroup(mSelectedActors, location);
                            }
                            else if (selectedActor is DynamicActor)
                            {
                                DynamicActor dynamicActor = (DynamicActor)selectedActor;
                                mSelectedActors.ClearActors();
                                mSelectedActors.AddActor(dynamicActor, AvailableSounds.Selection.ToString());
                            }
                        }
                        else if (ftirPoints.Count == 2)
                        {
                            FtirPoint firstPoint = ftirPoints[0];
                            FtirPoint secondPoint = ftirPoints[1];

                            // Both touches must be moving: Normalize needs a non-zero length, and
                            // a still touch has no direction to compare.
                            if (firstPoint.Direction.Length() > 0 && secondPoint.Direction.Length() > 0)
                            {
                                Vector2 firstNormal = Vector2.Normalize(firstPoint.Direction);
                                Vector2 secondNormal = Vector2.Normalize(secondPoint.Direction);

                                // The dot product of two unit vectors is the cosine of the angle
                                // between them. Acos returns 0 to pi radians, which becomes 0 to
                                // 180 degrees. Directions (1, 0) and (-1, 0) give 180.
                                Single angle = MathHelper.ToDegrees((Single)Math.Acos(Vector2.Dot(firstNormal, secondNormal)));

                                if (Math.Abs(angle) >= GameplayScreen.ZoomAngleThreshold)
                                {
                                    detectedGesture = true;
                                    // Zoom in/out
                                    Vector3 desiredMovement = Vector3.Zero;

                                    // Zooming in lowers the camera's Y and zooming out raises it,
                                    // each by the average touch speed times 200.
                                    bool zoomIn = this.IsZoomInGesture(firstPoint, secondPoint);

                                    if (zoomIn)
                                    {
                                        desiredMovement.Y -= ftirPoints.AverageSpeed() * GameplayScreen.ZoomSpeedScale;
                                    }
                                    else
                                    {
                                        desiredMovement.Y += ftirPoints.AverageSpeed() * GameplayScreen.ZoomSpeedScale;
                                    }

                                    mCamera.Position += desiredMovement;
                                }
                            }

                        }

                        // If we're not performing a gesture then check for pans or rotations
                        if (!detectedGesture && ftirPoints.Count > 1)
                        {
                            // Exactly two anchor points among three or more touches takes the
                            // rotation branch; any other multi-touch layout pans.
                            FtirPointCollection anchorPoints = ftirPoints.AnchorPoints();

                            if (anchorPoints.Count == 2 && ftirPoints.Count > 2)
                            {
                                // This is a rotation
                                FtirPointCollection movingPoints = new FtirPointCollection();
                                // Collects the touches with non-zero speed.
                                foreach (FtirPoint ftirPoint in ftirPoints)
                                {
                                    if (ftirPoint.Speed != 0.0f)
                                    {
                                        movingPoints.Add(ftirPoint);
                                    }
                                }
                                Vector3 desiredMovement = Vector3.Zero;
                                Single averageSpeed = movingPoints.AverageSpeed();
                                mCamera.Direction += desiredMovement;
                            }
                            else
                            {
                                // This is a location shift
                                Vector3 desiredMovement = Vector3.Zero;

                                // The camera moves opposite to the average drag direction, with
                                // touch Y mapped to world Z. Speed 0.5 with direction (1, 0) moves
                                // X by 0.5 * 40 * -1 = -20.
                                Single averageSpeed = ftirPoints.AverageSpeed();

                                if (averageSpeed >= GameplayScreen.SpeedThreshold)
                                {
                                    Vector2 averageDirection = ftirPoints.AverageDirection();
                                    desiredMovement.X += averageSpeed * GameplayScreen.PanSpeedScale * -averageDirection.X;
                                    desiredMovement.Z += averageSpeed * GameplayScreen.PanSpeedScale * -averageDirection.Y;
                                }

                                mCamera.Position += desiredMovement;
                            }
                        }

                        break;

                    case GameState.Select:
                        // Runs every frame for every touch. Each touch on a dynamic actor adds it,
                        // and ContainsActor stops a held touch from adding it again.
                        foreach (FtirPoint ftirPoint in ftirPoints)
                        {
                            Vector2 point = new Vector2(ftirPoint.Rectangle.X + ftirPoint.Rectangle.Width / 2.0f, ftirPoint.Rectangle.Y + ftirPoint.Rectangle.Height / 2.0f);
                            Actor selectedActor = SceneManager.SelectActor(point.X, point.Y, 0.0f);
                            if (selectedActor != null && selectedActor is DynamicActor)
                            {
                                DynamicActor dynamicActor = (DynamicActor)selectedActor;
                                if (!mSelectedActors.ContainsActor(dynamicActor))
                                {
                                    mSelectedActors.AddActor(dynamicActor);
                                }
                            }
                        }
                        break;

                    case GameState.Deselect:
                        // Each touch on a dynamic actor removes it from the group, on every frame
                        // the touch stays.
                        foreach (FtirPoint ftirPoint in ftirPoints)
                        {
                            Vector2 point = new Vector2(ftirPoint.Rectangle.X + ftirPoint.Rectangle.Width / 2.0f, ftirPoint.Rectangle.Y + ftirPoint.Rectangle.Height / 2.0f);
                            Actor selectedActor = SceneManager.SelectActor(point.X, point.Y, 0.0f);
                            if (selectedActor != null && selectedActor is DynamicActor)
                            {
                                DynamicActor dynamicActor = (DynamicActor)selectedActor;
                                mSelectedActors.RemoveActor(dynamicActor);
                            }
                        }
                        break;

                    case GameState.Waypoint:
                        // Touches are removed from a copy, so the loop over ftirPoints does not
                        // change the collection it walks.
                        FtirPointCollection testPoints = new FtirPointCollection(ftirPoints);
                        foreach (FtirPoint ftirPoint in ftirPoints)
                        {
                            // The touch holding the Waypoint button does not count as a waypoint
                            // tap.
                            if (ftirPoint.HitTest(mWaypointButton.Position.X, mWaypointButton.Position.Y, mWaypointButton.Width, mWaypointButton.Height))
                            {
                                testPoints.Remove(ftirPoint);
                            }
                        }
                        // A waypoint is added only when exactly one touch lies outside the button,
                        // once for each such touch.
                        if (testPoints.Count == 1 && testPoints[0].ID != mWaypointTouchID)
                        {
                            FtirPoint ftirPoint = testPoints[0];
                            mWaypointTouchID = ftirPoint.ID;
                            Vector2 point = new Vector2(ftirPoint.Rectangle.X + ftirPoint.Rectangle.Width / 2.0f, ftirPoint.Rectangle.Y + ftirPoint.Rectangle.Height / 2.0f);
                            // Move the selected actors to the new location
                            Vector3 location = this.SelectDestination(point.X, point.Y);
                            this.AddActorGroupWaypoint(mSelectedActors, location);
                        }
                        break;

                    case GameState.Patrol:
                        // Reuses the testPoints variable declared in the Waypoint case, since
                        // switch sections share one scope.
                        testPoints = new FtirPointCollection(ftirPoints);
                        foreach (FtirPoint ftirPoint in ftirPoints)
                        {
                            if (ftirPoint.HitTest(mPatrolButton.Position.X, mPatrolButton.Position.Y, mPatrolButton.Width, mPatrolButton.Height))
                            {
                                testPoints.Remove(ftirPoint);
                            }
                        }
                        // No touch ID is kept here, unlike Waypoint mode, so each frame with
                        // exactly one touch outside the Patrol button adds a patrol waypoint.
                        if (testPoints.Count == 1)
                        {
                            FtirPoint ftirPoint = testPoints[0];
                            Vector2 point = new Vector2(ftirPoint.Rectangle.X + ftirPoint.Rectangle.Width / 2.0f, ftirPoint.Rectangle.Y + ftirPoint.Rectangle.Height / 2.0f);
                            // Move the selected actors to the new location
                            Vector3 location = this.SelectDestination(point.X, point.Y);
                            this.AddActorGroupPatrolWaypoint(mSelectedActors, location);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Takes the touch with the larger X and the touch with the larger Y. It returns true when
        /// the first moves toward +X or the second toward +Y, which is when the touches spread
        /// apart along either axis. With (10, 10) moving (-1, 0) and (50, 40) moving (1, 0), the
        /// larger-X touch moves +X, so the result is true.
        /// </summary>
        private bool IsZoomInGesture(FtirPoint firstPoint, FtirPoint secondPoint)
        {
            // Figure out which point is in the upper right corner
            FtirPoint topRightPoint = firstPoint.Position.X > secondPoint.Position.X ? firstPoint : secondPoint;
            FtirPoint bottomLeftPoint = firstPoint.Position.Y > secondPoint.Position.Y ? firstPoint : secondPoint;

            if (topRightPoint.Direction.X > 0 || bottomLeftPoint.Direction.Y > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the group's whole route with one waypoint, plays the response sound named here,
        /// and ends any patrol.
        /// </summary>
        private void MoveActorGroup(DynamicActorGroup dynamicActors, Vector3 destination)
        {
            dynamicActors.ClearWaypoints();
            dynamicActors.AddWaypoint(destination, AvailableSounds.PositiveResponse.ToString());
            dynamicActors.IsPatrolling = false;
        }

        /// <summary>
        /// Appends to the existing route, leaving earlier waypoints and the patrol flag as they
        /// are.
        /// </summary>
        private void AddActorGroupWaypoint(DynamicActorGroup dynamicActors, Vector3 destination)
        {
            dynamicActors.AddWaypoint(destination);
        }

        /// <summary>
        /// With a single waypoint this acts like an ordinary move. Patrol switches on as soon as
        /// the route holds at least two.
        /// </summary>
        private void AddActorGroupPatrolWaypoint(DynamicActorGroup dynamicActors, Vector3 destination)
        {
            dynamicActors.AddWaypoint(destination);
            if (dynamicActors.WaypointCount > 1)
            {
                dynamicActors.IsPatrolling = true;
            }
        }

        /// <summary>
        /// Unprojects the screen point at depth 0 and depth 1 to get points on the near and far
        /// planes. It builds a ray through them and returns where that ray meets the terrain's
        /// ground plane. The world matrix is a zero translation, so points stay in world space.
        /// </summary>
        private Vector3 SelectDestination(float x, float y)
        {
            Microsoft.Xna.Framework.Graphics.Viewport viewport = this.ScreenManager.Game.GraphicsDevice.Viewport;

            // World space related calculations
            Vector3 nearsource = new Vector3(x, y, 0.0f);
            Vector3 farsource = new Vector3(x, y, 1.0f);

            Microsoft.Xna.Framework.Matrix world = Microsoft.Xna.Framework.Matrix.CreateTranslation(0.0f, 0.0f, 0.0f);

            Vector3 nearPoint = viewport.Unproject(nearsource, mCamera.ProjectionMatrix, mCamera.ViewMatrix, world);
            Vector3 farPoint = viewport.Unproject(farsource, mCamera.ProjectionMatrix, mCamera.ViewMatrix, world);

            Vector3 direction = farPoint - nearPoint;
            // A unit direction makes the distance from Intersects a length along the ray, so
            // Position + distance * Direction lands on the plane.
            direction.Normalize();

            Microsoft.Xna.Framework.Ray ray = new Microsoft.Xna.Framework.Ray(nearPoint, direction);
            Single? distance = ray.Intersects(SceneManager.Terrain.GroundPlane);

            // The tapped point must lie on the ground. A ray that misses the plane gives a null
            // distance, which fails this assert and the cast below.
            Assert.IsTrue("intersects", distance != null);

            return ray.Position + (Single)distance * ray.Direction;
        }

        private void ModeButton_Click(object sender, EventArgs e)
        {
            Debug.WriteLine("Mode Button Fired");
            // Every mode button is a Button whose Tag holds ButtonTagData.
            Assert.IsTrue("sender", sender is Button);

            // A mode button only takes effect from Normal. While a mode is active, a mode button
            // returns to Normal, so the next click can pick another mode.
            if (mState == GameState.Normal)
            {
                Button button = (Button)sender;
                ButtonTagData tagData = (ButtonTagData)button.Tag;

                // Switches to the mode stored in the clicked button's Tag.
                this.mState = tagData.State;
            }
            else
            {
                this.mState = GameState.Normal;
            }
        }

        private void mFormationButton_Click(object sender, EventArgs e)
        {
            // Cycles between formation indices 0 and 1. From 0 the index becomes 1; from 1 it
            // becomes 2, which wraps to 0.
            Int32 newFormationIndex = (Int32)mSelectedActors.Formation + 1;
            if (newFormationIndex > 1)
            {
                newFormationIndex = 0;
            }
            mSelectedActors.Formation = (DynamicActorGroup.Formations)newFormationIndex;
        }
    }
}
