/*
 * Holds one six-axis tracker reading as floats: three position values plus yaw, pitch and roll.
 * Because it is a struct, assigning one state to another copies all six values rather than sharing
 * them, which the component's LastState/CurrentState shift relies on.
 */
namespace Bespoke.Games.Framework.Input
{
  public struct TrackIRState
  {
    /// <summary>
    /// All six values are zero; Reset uses this for both snapshots.
    /// </summary>
    public static readonly TrackIRState Zero = new TrackIRState(0f, 0f, 0f, 0f, 0f, 0f);
    
    private float mX;
    private float mY;
    private float mZ;
    private float mYaw;
    private float mPitch;
    private float mRoll;

    public float X
    {
      get
      {
        return mX;
      }
      set
      {
        mX = value;
      }
    }

    public float Y
    {
      get
      {
        return mY;
      }
      set
      {
        mY = value;
      }
    }

    public float Z
    {
      get
      {
        return mZ;
      }
      set
      {
        mZ = value;
      }
    }

    public float Yaw
    {
      get
      {
        return mYaw;
      }
      set
      {
        mYaw = value;
      }
    }

    public float Pitch
    {
      get
      {
        return mPitch;
      }
      set
      {
        mPitch = value;
      }
    }

    public float Roll
    {
      get
      {
        return mRoll;
      }
      set
      {
        mRoll = value;
      }
    }

    /// <summary>
    /// Narrows each double to float and then chains to the float constructor.
    /// </summary>
    public TrackIRState(double x, double y, double z, double yaw, double pitch, double roll)
      : this((float)x, (float)y, (float)z, (float)yaw, (float)pitch, (float)roll)
    {
    }

    public TrackIRState(float x, float y, float z, float yaw, float pitch, float roll)
    {
      mX = x;
      mY = y;
      mZ = z;
      mYaw = yaw;
      mPitch = pitch;
      mRoll = roll;
    }
  }
}
