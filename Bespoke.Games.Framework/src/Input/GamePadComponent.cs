/*
 * Polls one player's game pad each update, keeping the previous and current snapshots so callers
 * can compare the two for button transitions, and raises a CustomDraw event during Draw for
 * caller-supplied rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.Input
{
	public class GamePadComponent : DrawableGameComponent
	{
		public event CustomDrawHandler CustomDraw;

		private PlayerIndex mPlayerIndex;
		private GamePadState mCurrentState;
		private GamePadState mLastState;

		public PlayerIndex PlayerIndex
		{
			get { return mPlayerIndex; }
		}

		public GamePadState CurrentState
		{
			get { return mCurrentState; }
		}

		public GamePadState LastState
		{
			get { return mLastState; }
		}

		/// <summary>
		/// Reports the state captured at the last poll, not the live connection.
		/// </summary>
		public bool IsConnected
		{
			get { return mCurrentState.IsConnected; }
		}

		public GamePadComponent(Game game, PlayerIndex playerIndex) : base(game)
		{
			mPlayerIndex = playerIndex;
		}

		/// <summary>
		/// Initializes the input states.
		/// </summary>
		/// <remarks>
		/// This method is declared to override the base class's implementation.  In the base Initialize method,
		/// any attached GameComponents are initialized.  We don't need to do that explicitly here because the 
		/// game is already looping through each component calling Initialize.  You shouldn't need to override
		/// this method for a component, but this is a good way to learn more about how the base engine works!
		/// </remarks>
		public override void Initialize()
		{
			mCurrentState = GamePad.GetState(mPlayerIndex);
			// Both snapshots start equal, so the first comparison after start-up shows no presses
			// or releases.
			mLastState = mCurrentState;
			base.Initialize();
		}

		/// <summary>
		/// Stores the current GamePad state, for comparison 
		/// during the next update.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// The old current state becomes the last state before polling, so LastState always
			// trails CurrentState by exactly one update.
			mLastState = mCurrentState;
			mCurrentState = GamePad.GetState(mPlayerIndex);
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// Nothing is drawn unless a handler is attached.
			if (CustomDraw != null)
			{
				CustomDraw(this, new CustomDrawEventArgs(gameTime));
			}
			base.Draw(gameTime);
		}
	}
}
