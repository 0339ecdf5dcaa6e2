/*
 * Runs the game on four lenses laid out as a cross. When a game starts, a sequence of 36 random
 * lenses is drawn. A state machine, advanced once per Update, plays a growing prefix of that
 * sequence and then waits for the player to repeat it. Presses from key bindings, touch points and
 * the lenses' own Click events all reach Lense_Click, which checks them against the sequence and
 * moves the state on. Update, the click handlers and the public start and end calls share the
 * state fields under a lock on this object. LoadContent must run before Update, Draw or the
 * handlers, because it builds the lenses and the lookup they use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Bespoke.Common;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.MultiTouch.Simon
{
    public class Simon : DrawableGameComponent
    {
        #region Fields

        private KeyboardComponent mKeyboardComponent;
        private MouseComponent mMouseComponent;
        private FtirSurfaceComponent mFtirSurfaceComponent;

        private Point mPosition;
        private Lense mLeft;
        private Lense mTop;
        private Lense mRight;
        private Lense mBottom;
        /// <summary>
        /// The player's allowed pause between presses; the timer restarts after every correct
        /// press, so it limits each press, not the whole repetition.
        /// </summary>
        private static readonly TimeSpan PlayerMoveTimeout = TimeSpan.FromSeconds(3);
        /// <summary>
        /// StartSequenceDelay comes before Simon's first step of each round; SequenceDelay
        /// separates Simon's steps and also follows a reward.
        /// </summary>
        private static readonly TimeSpan StartSequenceDelay = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan SequenceDelay = TimeSpan.FromSeconds(0.5);
        /// <summary>
        /// Lenses keyed by their names; its value order supplies the pick table for
        /// GenerateSequence and the iteration order for input and drawing.
        /// </summary>
        private Dictionary<string, Lense> mLenses;
        /// <summary>
        /// All 36 steps are chosen when a game starts; each round plays a longer prefix of this
        /// list.
        /// </summary>
        private List<Lense> mSequence;
        private static readonly int LenseWidth = 100;
        private static readonly int LenseHeight = 100;
        private static readonly int StartButtonXOffset = 100;
        private static readonly int StartButtonYOffset = 0;
        private Button mStartButton;
        private UIManager mUIManager;

        private bool mGameInProgress = false;
        private GameState mGameState;
        /// <summary>
        /// When mSimonSequenceEnd reaches this count, the game ends as a win.
        /// </summary>
        private static readonly int MaxSequenceLength = 36;
        /// <summary>
        /// A reward sound plays after each round whose length is a multiple of this: 6, 12, 18, 24
        /// and 30 steps, since a 36-step round ends in a win instead.
        /// </summary>
        private static readonly int RewardThreshold = 6;
        /// <summary>
        /// Zero-based index of the last step in the current round, so a value of 0 means a one-step
        /// round.
        /// </summary>
        private int mSimonSequenceEnd;
        /// <summary>
        /// Next step Simon will play while in SimonMove.
        /// </summary>
        private int mSimonSequenceIndex;
        /// <summary>
        /// Next step the player must press while in PlayerMove.
        /// </summary>
        private int mPlayerSequenceIndex;
        /// <summary>
        /// Time since the player's last correct press or since the turn began.
        /// </summary>
        private TimeSpan mPlayerMoveDuration;
        /// <summary>
        /// Time spent in the current delay state; reset whenever a delay ends.
        /// </summary>
        private TimeSpan mDelayDuration;

        /// <summary>
        /// FreePlay lets lenses be pressed with no checking. The other states form the round cycle:
        /// StartSequence, SimonMove and SequenceDelay alternating until the prefix is played, then
        /// PlayerMove. Reward sits between rounds that reach the threshold.
        /// </summary>
        enum GameState
        {
            FreePlay,
            PlayerMove,
            SequenceDelay,
            SimonMove, 
            StartSequence,
            Reward,
        }

        /// <summary>
        /// Kept as fields so UnloadContent detaches the same delegate instances that LoadContent
        /// attached.
        /// </summary>
        private CancelEventHandler mLensePreviewClickHandler;
        private EventHandler mLenseClickHandler;

        #endregion

        #region Properties

        public bool GameInProgress
        {
            get { return mGameInProgress; }
        }

        /// <summary>
        /// Three lens widths, 300 pixels; GameplayScreen subtracts this from the viewport centre to
        /// place the game.
        /// </summary>
        public static int Width
        {
            get { return LenseWidth * 3; }
        }

        public static int Height
        {
            get { return LenseHeight * 3; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the position, starts in FreePlay and creates the handlers; services and
        /// lenses are set up in Initialize and LoadContent.
        /// </summary>
        public Simon(Game game, Point position)
            : base(game)
        {
            mPosition = position;
            mGameState = GameState.FreePlay;
            mLensePreviewClickHandler = new CancelEventHandler(Lense_PreviewClick);
            mLenseClickHandler = new EventHandler(Lense_Click);
        }

        #endregion

        #region Initialize

        public override void Initialize()
        {
            mKeyboardComponent = (KeyboardComponent) Game.Services.GetService(typeof (KeyboardComponent));
            mMouseComponent = (MouseComponent) Game.Services.GetService(typeof (MouseComponent));
            mFtirSurfaceComponent = (FtirSurfaceComponent) Game.Services.GetService(typeof (FtirSurfaceComponent));
            mUIManager = (UIManager) Game.Services.GetService(typeof (UIManager));

            // The touch surface is not asserted; ProcessInput checks it for null before every use.
            Assert.ParamIsNotNull("mKeyboardComponent", mKeyboardComponent);
            Assert.ParamIsNotNull("mMouseComponent", mMouseComponent);
            Assert.ParamIsNotNull("mUIManager", mUIManager);

            base.Initialize();
        }

        #endregion

        #region LoadContent

        protected override void LoadContent()
        {
            // Positions are offsets from mPosition in lens-size units, forming a cross: left at
            // (100, 200), top at (200, 100), right at (300, 200), bottom at (200, 300).
            Point leftPosition = new Point(LenseWidth + mPosition.X, (LenseHeight * 2) + mPosition.Y);
            Point topPosition = new Point((LenseWidth * 2) + mPosition.X, LenseHeight + mPosition.Y);
            Point rightPosition = new Point((LenseWidth * 3) + mPosition.X, (LenseHeight * 2) + mPosition.Y);
            Point bottomPosition = new Point((LenseWidth * 2) + mPosition.X, (LenseHeight * 3) + mPosition.Y);

            mLeft = new Lense(mUIManager, "Left", "Content\\Textures\\Lense", "Content\\Textures\\LensePressed", leftPosition, LenseWidth, LenseHeight, Color.Red, AvailableSounds.Beep1, Keys.Left);
            mTop = new Lense(mUIManager, "Top", "Content\\Textures\\Lense", "Content\\Textures\\LensePressed", topPosition, LenseWidth, LenseHeight, Color.Blue, AvailableSounds.Beep2, Keys.Up);
            mRight = new Lense(mUIManager, "Right", "Content\\Textures\\Lense", "Content\\Textures\\LensePressed", rightPosition, LenseWidth, LenseHeight, Color.Green, AvailableSounds.Beep3, Keys.Right);
            mBottom = new Lense(mUIManager, "Bottom", "Content\\Textures\\Lense", "Content\\Textures\\LensePressed", bottomPosition, LenseWidth, LenseHeight, Color.Yellow, AvailableSounds.Beep4, Keys.Down);

            // The start button sits to the right of the cross. Its x is the right lens's edge plus
            // 100, i.e. mPosition.X + 500, and its y matches the top lens at mPosition.Y + 100.
            mStartButton = new Button(mUIManager, "Start", "Content\\UI\\Start", 125, 35, new Point(mRight.Position.X + mRight.Width + StartButtonXOffset, mTop.Position.Y + StartButtonYOffset));
            // ProcessInput polls this binding itself to start a game when none is running.
            mStartButton.KeyBinding = Keys.Space;
            mStartButton.Click += mStartButton_Click;
            mUIManager.AddControl(mStartButton);

            mLenses = new Dictionary<string, Lense>(4);
            mLenses.Add(mLeft.Name, mLeft);
            mLenses.Add(mTop.Name, mTop);
            mLenses.Add(mRight.Name, mRight);
            mLenses.Add(mBottom.Name, mBottom);

            foreach (Lense lense in mLenses.Values)
            {
                mUIManager.AddControl(lense);

                lense.PreviewClick += mLensePreviewClickHandler;
                lense.Click += mLenseClickHandler;
                // Tag holds whether a touch point was over this lens on the last frame;
                // ProcessInput casts it to bool, so it must be set before the first Update.
                lense.Tag = false;
            }

            base.LoadContent();
        }

        #endregion

        #region UnloadContent

        protected override void UnloadContent()
        {
            mUIManager.RemoveControl(mStartButton);

            foreach (Lense lense in mLenses.Values)
            {
                mUIManager.RemoveControl(lense);

                lense.PreviewClick -= mLensePreviewClickHandler;
                lense.Click -= mLenseClickHandler;
            }

            base.UnloadContent();
        }

        #endregion

        #region Private EventHandlers

        private void mStartButton_Click(object sender, EventArgs e)
        {
            StartGame();
        }

        private void Lense_PreviewClick(object sender, CancelEventArgs e)
        {
            // Lense was clicked while Simon is performing a sequence
            if (mGameState == GameState.FreePlay || (mGameInProgress && mGameState == GameState.PlayerMove))
                return;

            // Any click outside free play or an active player turn is flagged as cancelled. That
            // covers StartSequence, SimonMove, SequenceDelay and Reward, and PlayerMove while no
            // game runs.
            e.Cancel = true;
        }

        private void Lense_Click(object sender, EventArgs e)
        {
            // Check if we are waiting for a player move
            if (mGameState != GameState.PlayerMove)
                return;

            // sender is the lens whose Click fired; the cast yields null for anything else, which
            // the assert rejects.
            Lense lense = sender as Lense;
            Assert.ParamIsNotNull("lense", lense);

            // The lock is re-entrant. This also works when the click comes from PerformClick in
            // ProcessInput while Update already holds the lock.
            lock (this)
            {
                // The player messed up
                if (mSequence[mPlayerSequenceIndex] != lense)
                {
                    // A wrong lens ends the game at once with the losing sound.
                    EndGame(false, true);
                    return;
                }
                
                // End of the sequence
                if (mPlayerSequenceIndex == mSimonSequenceEnd)
                {
                    // Simon gets a move of his own
                    mSimonSequenceEnd += 1;
                    // Example: after the player repeats a 36-step round, the end index goes from
                    // 35 to 36 and the game is won.
                    if (mSimonSequenceEnd == MaxSequenceLength)
                    {
                        EndGame(true, true);
                        return;
                    }

                    // The finished round had mPlayerSequenceIndex + 1 steps. At index 5 it was six
                    // steps long, 6 % 6 is 0, and the reward state is entered.
                    if (mPlayerSequenceIndex > 0 && ((mPlayerSequenceIndex + 1) % RewardThreshold) == 0)
                    {
                        // Reward the player
                        SoundManager.Play(AvailableSounds.Reward.ToString(), true);
                        // Reward waits SequenceDelay and then moves to StartSequence, so a
                        // rewarded round pauses 0.5 s plus the usual 1 s before Simon plays.
                        mGameState = GameState.Reward;
                    }
                    else
                    {
                        // The next round begins with the one-second StartSequence delay, after
                        // which Simon replays from step 0 with one more step.
                        mGameState = GameState.StartSequence;
                    }
                }
                else
                {
                    // Keep evaluating the player
                    mPlayerMoveDuration = TimeSpan.Zero;
                    // The timeout restarts on each correct press, and the next press is compared
                    // against the following step.
                    mPlayerSequenceIndex += 1;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets all round counters, draws a fresh sequence and enters StartSequence, so Update
        /// waits one second before Simon's first step. Calling it mid-game restarts from a one-step
        /// round.
        /// </summary>
        public void StartGame()
        {
            try
            {
                lock (this)
                {
                    mGameInProgress = true;

                    GenerateSequence();

                    mPlayerMoveDuration = TimeSpan.Zero;
                    mDelayDuration = TimeSpan.Zero;
                    mGameState = GameState.StartSequence;
                    mSimonSequenceEnd = 0;
                    mSimonSequenceIndex = 0;
                    mPlayerSequenceIndex = 0;

                    SoundManager.Play(AvailableSounds.Go.ToString(), true);
                }
            }
            catch
            {
                // Any failure while starting resets to free play with no win or lose sound.
                EndGame(false,false);
            }
        }

        /// <summary>
        /// Ends the game. Resets all the instance fields
        /// </summary>
        public void EndGame(bool playerWon, bool playSound)
        {
            // Returns to FreePlay, so lenses keep responding to presses after the game ends but
            // are no longer checked.
            lock (this)
            {
                mGameInProgress = false;
                mPlayerMoveDuration = TimeSpan.Zero;
                mDelayDuration = TimeSpan.Zero;
                mGameState = GameState.FreePlay;
                mSimonSequenceEnd = 0;
                mSimonSequenceIndex = 0;
                mPlayerSequenceIndex = 0;

                if (playSound)
                {
                    if (playerWon)
                        SoundManager.Play(AvailableSounds.Win.ToString(), true);
                    else
                        SoundManager.Play(AvailableSounds.Lose.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Changes only the state; mGameInProgress and the counters are left as they are.
        /// </summary>
        public void StartFreePlay()
        {
            lock (this)
            {
                mGameState = GameState.FreePlay;
            }
        }

        /// <summary>
        /// Moves to StartSequence. Update acts on it only while mGameInProgress is true, and with
        /// no game running ProcessInput then ignores lens input.
        /// </summary>
        public void EndFreePlay()
        {
            lock (this)
            {
                mGameState = GameState.StartSequence;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Advances the game state (Simon playing the sequence, delays, the player's turn and its timeout) and processes the user input.
        /// </summary>
        /// <param name="gameTime">GameTime is provided as part of the Game run loop and provides timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Holds the lock for the whole frame, including input handling, so click handlers
            // raised during it see the same state Update sees.
            lock (this)
            {
                // Only do work if the game is in progress
                if (mGameInProgress)
                {
                    switch (mGameState)
                    {
                        case GameState.PlayerMove:
                        {
                            // Uses elapsed game time, which the game loop keeps in step with the
                            // clock, so the three-second limit counts wall-clock time.
                            mPlayerMoveDuration += gameTime.ElapsedGameTime;
                            if (mPlayerMoveDuration > PlayerMoveTimeout)
                            {
                                EndGame(false, true);
                            }
                            break;
                        }
                        // Each delay state adds elapsed time and moves on only once it exceeds its
                        // limit, resetting the accumulator for the next delay.
                        case GameState.StartSequence:
                        {
                            mDelayDuration += gameTime.ElapsedGameTime;
                            if (mDelayDuration > StartSequenceDelay)
                            {
                                mDelayDuration = TimeSpan.Zero;
                                mGameState = GameState.SimonMove;
                            }
                            break;
                        }
                        case GameState.SequenceDelay:
                        {
                            mDelayDuration += gameTime.ElapsedGameTime;
                            if (mDelayDuration > SequenceDelay)
                            {
                                mDelayDuration = TimeSpan.Zero;
                                mGameState = GameState.SimonMove;
                            }
                            break;
                        }
                        case GameState.Reward:
                        {
                            mDelayDuration += gameTime.ElapsedGameTime;
                            if (mDelayDuration > SequenceDelay)
                            {
                                mDelayDuration = TimeSpan.Zero;
                                mGameState = GameState.StartSequence;
                            }
                            break;
                        }
                        case GameState.SimonMove:
                        {
                            // Plays one step per visit and advances the index. With
                            // mSimonSequenceEnd at 2 it plays steps 0, 1 and 2, passing through
                            // SequenceDelay twice, then hands over to the player. Lense_Click
                            // ignores these clicks because the state is not PlayerMove.
                            mSequence[mSimonSequenceIndex++].PerformClick();

                            if (mSimonSequenceIndex > mSimonSequenceEnd)
                            {
                                mSimonSequenceIndex = 0;
                                // The player always starts repeating from step 0 with a fresh
                                // timeout.
                                mPlayerSequenceIndex = 0;
                                mPlayerMoveDuration = TimeSpan.Zero;
                                mGameState = GameState.PlayerMove;
                            }
                            else
                            {
                                mGameState = GameState.SequenceDelay;
                            }
                            break;
                        }
                    }
                }

                // Input is polled every frame whether or not a game runs, so the start key and
                // free play keep working.
                ProcessInput();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// GameplayScreen calls this after drawing its sprites; it draws the lenses itself because
        /// Lense.Draw is empty.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            foreach (Lense lense in mLenses.Values)
            {
                lense.CustomDraw(gameTime);
            }
        }

        #endregion

        #region Private Methods

        private void ProcessInput()
        {
            if (!mGameInProgress)
            {
                // With no game running, Space or a touch over the start button's rectangle starts
                // one.
                if (mKeyboardComponent.WasKeyPressedThisFrame(mStartButton.KeyBinding) ||
                    (mFtirSurfaceComponent != null && mFtirSurfaceComponent.CurrentFtirPoints.HitTest(mStartButton.Position.X, mStartButton.Position.Y, mStartButton.Width, mStartButton.Height)))
                {
                    StartGame();
                }
            }

            // Lens input is skipped only when no game runs and the state is not FreePlay. During a
            // game it always reaches the lenses, and PreviewClick and Lense_Click decide what
            // counts.
            if (!mGameInProgress && mGameState != GameState.FreePlay)
                return;

            foreach (Lense lense in mLenses.Values)
            {
                // Keys fire only on the frame they go down, so holding a key gives one click.
                if (lense.KeyBinding != Keys.None && mKeyboardComponent.WasKeyPressedThisFrame(lense.KeyBinding))
                {
                    lense.PerformClick();
                }
            }

            if (mFtirSurfaceComponent != null)
            {
                foreach (Lense lense in mLenses.Values)
                {
                    // Touch is edge-triggered through Tag. A point entering a lens clicks it once,
                    // and the lens can click again only after no point has covered it for a frame.
                    if (mFtirSurfaceComponent.CurrentFtirPoints.HitTest(lense.Position.X, lense.Position.Y, lense.Width, lense.Height))
                    {
                        if (!((bool) lense.Tag))
                        {
                            lense.Tag = true;
                            lense.PerformClick();
                        }
                    }
                    else
                    {
                        lense.Tag = false;
                    }
                }
            }
        }

        private void GenerateSequence()
        {
            lock (this)
            {
                // A new Random is created each time a sequence is drawn.
                Random rnd = new Random();
                Lense[] lenses = new Lense[mLenses.Count];

                // The lenses are copied to an array so a random index picks one; Random.Next
                // excludes its upper bound, giving 0 to 3 for four lenses.
                mLenses.Values.CopyTo(lenses, 0);

                mSequence = new List<Lense>(MaxSequenceLength);
                for (int i = 0; i < MaxSequenceLength; i++)
                {
                    int index = rnd.Next(0, mLenses.Count);
                    mSequence.Add(lenses[index]);
                }
            }
        }

        #endregion
    }
}
