/*
 * Exposes a head tracker as an XNA game component that keeps its latest reading and the one
 * before. Each Update polls the tracker and frees the camera frame it returns. It zeroes the
 * tracking if the reset key was pressed, then moves the current reading into LastState and stores
 * a fresh six-axis reading. RelativeState is the difference between the two, which callers use as
 * per-frame motion. The constructor only creates and zeroes the tracker, so Start must be called
 * before readings change.
 */
using Bespoke.Common.TrackIR;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework.Input
{
  public class TrackIRComponent : GameComponent
  {
    /// <summary>
    /// Public default scale for tracker motion; the camera component starts with this as its
    /// sensitivity.
    /// </summary>
    public static readonly float DefaultTrackIRSensitivity = 0.02f;

    private static readonly Microsoft.Xna.Framework.Input.Keys DefaultResetKey = Microsoft.Xna.Framework.Input.Keys.F9;

    private TrackIR mTrackIR;
    /// <summary>
    /// Optional; while null, the reset key is never checked.
    /// </summary>
    private KeyboardComponent mKeyboardComponent;
    private Microsoft.Xna.Framework.Input.Keys mResetKey;
    /// <summary>
    /// Snapshots from the latest and the previous Update; Reset sets both to Zero.
    /// </summary>
    private TrackIRState mCurrentState;
    private TrackIRState mLastState;

    public KeyboardComponent KeyboardComponent
    {
      get
      {
        return mKeyboardComponent;
      }
      set
      {
        mKeyboardComponent = value;
      }
    }

    public Microsoft.Xna.Framework.Input.Keys ResetKey
    {
      get
      {
        return mResetKey;
      }
      set
      {
        mResetKey = value;
      }
    }

    public TrackIRState CurrentState
    {
      get
      {
        return mCurrentState;
      }
    }

    public TrackIRState LastState
    {
      get
      {
        return mLastState;
      }
    }

    /// <summary>
    /// Builds a new state on each access, field by field as current minus last; for example, yaw 12
    /// then 15 gives a relative yaw of 3.
    /// </summary>
    public TrackIRState RelativeState
    {
      get
      {
        return new TrackIRState(mCurrentState.X - mLastState.X,
                                  mCurrentState.Y - mLastState.Y,
                                  mCurrentState.Z - mLastState.Z,
                                  mCurrentState.Yaw - mLastState.Yaw,
                                  mCurrentState.Pitch - mLastState.Pitch,
                                  mCurrentState.Roll - mLastState.Roll);
      }
    }

    public float X
    {
      get
      {
        return mCurrentState.X;
      }
    }

    public float Y
    {
      get
      {
        return mCurrentState.Y;
      }
    }

    public float Z
    {
      get
      {
        return mCurrentState.Z;
      }
    }

    public float Yaw
    {
      get
      {
        return mCurrentState.Yaw;
      }
    }

    public float Pitch
    {
      get
      {
        return mCurrentState.Pitch;
      }
    }

    public float Roll
    {
      get
      {
        return mCurrentState.Roll;
      }
    }

    public int LightFilterThreshold
    {
      get
      {
        return mTrackIR.LightFilterThreshold;
      }
      set
      {
        mTrackIR.LightFilterThreshold = value;
      }
    }

    public TrackIRComponent(Game game)
      : base(game)
    {
      // Creates the tracker but does not start it; the caller must call Start.
      mTrackIR = new TrackIR();
      mResetKey = DefaultResetKey;
      Reset();
    }

    public void Start()
    {
      mTrackIR.Start();
    }

    public void Stop()
    {
      mTrackIR.Stop();
    }

    public void Reset()
    {
      // Clears the head vector and then both snapshots, so RelativeState reads zero until the next
      // Update.
      mTrackIR.HeadVector.Reset();
      mLastState = TrackIRState.Zero;
      mCurrentState = TrackIRState.Zero;
    }

    public override void Update(GameTime gameTime)
    {
      // The polled frame is never kept; it is freed at once when one came back.
      OptiTrack.NPCameraFrame frame = mTrackIR.Update();
      if (frame != null)
      {
        frame.Free();
      }
      // Reset runs before the snapshot shift, so LastState becomes Zero here and RelativeState
      // equals the whole new reading for this frame.
      if (mKeyboardComponent != null &&
          mKeyboardComponent.WasKeyPressedThisFrame(mResetKey) == true)
      {
        Reset();
      }
      // Copying current into last before taking the new reading makes RelativeState the change
      // over exactly one Update.
      mLastState = mCurrentState;
      mCurrentState = new TrackIRState(mTrackIR.X, mTrackIR.Y, mTrackIR.Z,
                                       mTrackIR.Yaw, mTrackIR.Pitch, mTrackIR.Roll);

      base.Update(gameTime);
    }

    public void DrawFrame(OptiTrack.NPCameraFrame frame, int handle)
    {
      mTrackIR.DrawFrame(frame, handle);
    }

    public void SetLED(TrackIR.LED led, bool enabled)
    {
      mTrackIR.SetLED(led, enabled);
    }
  }
}
