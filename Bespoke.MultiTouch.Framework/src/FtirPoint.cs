/*
 * Models one tracked touch contact on an optical multi-touch table. It holds the contact's bounds,
 * when it was first seen, its speed, direction and tracked duration, and whether it counts as an
 * anchor. Position is always recomputed from the rectangle's top-left corner, both in the
 * constructor and in the internal Rectangle setter, so the two never drift apart. Every
 * constructor funnels into the six-argument one. Equality and hashing use only the Guid, so a
 * moved or resized contact with the same ID is still the same contact. Save and Load write and
 * read the same fixed field order, so the two must change together.
 */
namespace Bespoke.MultiTouch.Framework
{
    using System;
    using System.Drawing;
    using System.IO;

    using Bespoke.Common;
    using Bespoke.Common.LinearAlgebra;

    /// <summary>
    /// Contains the information about a particular ftir point
    /// </summary>
    public class FtirPoint
    {
        /// <summary>
        /// Gets the unique id
        /// </summary>
        public Guid ID
        {
            get { return this.mID; }
        }

        /// <summary>
        /// Gets the position
        /// </summary>
        public Vector2 Position
        {
            get { return this.mPosition;  }
        }

        /// <summary>
        /// Gets the rectangle bounds
        /// </summary>
        public Rectangle Rectangle
        {
            // Updating the bounds also refreshes mPosition; assigning mRectangle directly anywhere
            // else would leave Position stale.
            internal set
            {
                this.mRectangle = value;
                this.mPosition = new Vector2(this.mRectangle.Location);
            }

            get
            {
                return this.mRectangle;
            }
        }

        /// <summary>
        /// Gets the center point
        /// </summary>
        public Vector2 Center
        {
            get
            {
                // A rectangle with both sides zero is its location, so (10,20,0,0) gives (10,20).
                // Width 0 with height 5 takes the normal path and gives (10,22.5).
                if (this.mRectangle.Width == 0 && this.mRectangle.Height == 0)
                {
                    return new Vector2(this.mRectangle.X, this.mRectangle.Y);
                }

                // Dividing by 2f keeps half-pixels that integer division would drop: (10,20,5,4)
                // gives (12.5,22) rather than (12,22).
                return new Vector2(this.mRectangle.X + this.mRectangle.Width / 2f, this.mRectangle.Y + this.mRectangle.Height / 2f);
            }
        }

        /// <summary>
        /// Gets the time this point was first created
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return this.mTimeStamp;
            }

            internal set
            {
                this.mTimeStamp = value;
            }
        }

        /// <summary>
        /// Gets the speed
        /// </summary>
        public float Speed
        {
            get { return this.mSpeed; }

            internal set { this.mSpeed = value; }
        }

        /// <summary>
        /// Gets whether this ftir point is at rest and therefore an anchor point
        /// </summary>
        public bool IsAnchorPoint
        {
            // The speed is compared with zero using AnchorPointThreshold (0.005) through
            // Library.ValuesInProximity, so a contact that has barely moved still counts as an
            // anchor.
            get { return Library.ValuesInProximity(this.mSpeed, 0, AnchorPointThreshold); }
        }

        /// <summary>
        /// Gets the direction
        /// </summary>
        public Vector2 Direction 
        { 
            get { return this.mDirection; } 
            
            internal set { this.mDirection = value; } 
        }

        /// <summary>
        /// Gets the time this point was tracked
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return this.mDuration;
            }

            internal set
            {
                this.mDuration = value;
            }
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="ftirPoint">The ftir point to clone</param>
        public FtirPoint(FtirPoint ftirPoint)
            : this(ftirPoint.ID, ftirPoint.Rectangle, ftirPoint.TimeStamp, ftirPoint.Speed, ftirPoint.Direction, ftirPoint.Duration)
        {
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="rectangle">The rectangle the represents this point</param>
        public FtirPoint(Rectangle rectangle)
            : this(Guid.NewGuid(), rectangle, DateTime.Now, 0, Vector2.Zero, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="rectangle">The rectangle the represents this point</param>
        /// <param name="timeStamp">The anchor point timestamp</param>
        public FtirPoint(Rectangle rectangle, DateTime timeStamp)
            : this(Guid.NewGuid(), rectangle, timeStamp, 0, Vector2.Zero, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="rectangle">The rectangle the represents this point</param>
        /// <param name="timeStamp">The anchor point timestamp</param>
        /// <param name="speed">The speed of this ftir point</param>
        /// <param name="direction">The direction of this ftir point</param>
        /// <param name="duration">The duration of this ftir point</param>
        public FtirPoint(Rectangle rectangle, DateTime timeStamp, float speed, Vector2 direction, TimeSpan duration)
            : this(Guid.NewGuid(), rectangle, timeStamp, speed, direction, duration)
        {
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="id">The unique id</param>
        /// <param name="rectangle">The rectangle the represents this point</param>
        /// <param name="timeStamp">The anchor point timestamp</param>
        /// <param name="speed">The speed of this ftir point</param>
        /// <param name="direction">The direction of this ftir point</param>
        /// <param name="duration">The duration of this ftir point</param>
        public FtirPoint(Guid id, Rectangle rectangle, DateTime timeStamp, float speed, Vector2 direction, TimeSpan duration)
        {
            // All other constructors end up here. The clone constructor passes the source's ID, so
            // a clone compares equal to its original, while the rectangle-based ones mint a fresh
            // Guid each time.
            this.mID = id;
            this.mRectangle = rectangle;
            // Position is derived from the location, mirroring the Rectangle setter, so it is the
            // top-left corner and not Center.
            this.mPosition = new Vector2(this.mRectangle.Location);
            this.mTimeStamp = timeStamp;
            this.mSpeed = speed;
            this.mDirection = direction;
            this.mDuration = duration;
        }

        /// <summary>
        /// Compares two ftir points to check if they are equal
        /// </summary>
        /// <param name="lhs">Left hand side point</param>
        /// <param name="rhs">Right hand side point</param>
        /// <returns>True if the points are the same, otherwise, false</returns>
        public static bool operator ==(FtirPoint lhs, FtirPoint rhs)
        {
            // This also covers both operands being null, which compare equal.
            // Object.ReferenceEquals is used so this operator does not call itself.
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            // Exactly one side is null here, since the case of both being null returned above, so
            // the result is unequal.
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return false;
            }

            // Identity is the ID alone. Two points with different rectangles, speeds or timestamps
            // but the same Guid are equal.
            return lhs.mID.Equals(rhs.mID);
        }

        /// <summary>
        /// Compares two ftir points to check if they are not equal
        /// </summary>
        /// <param name="lhs">Left hand side point</param>
        /// <param name="rhs">Right hand side point</param>
        /// <returns>True if the points are different, otherwise, false</returns>
        public static bool operator !=(FtirPoint lhs, FtirPoint rhs)
        {
            // Defined as the negation of == so the null and ID rules stay identical in both
            // operators.
            return !(lhs == rhs);
        }

        /// <summary>
        /// Compares this instance to a specified object
        /// </summary>
        /// <param name="other">The object to compare with</param>
        /// <returns>True if equal, otherwise, false</returns>
        public override bool Equals(object other)
        {
            // A null argument fails the is-check and returns false. Instances of derived types
            // pass and are compared by ID.
            if (!(other is FtirPoint))
            {
                return false;
            }

            // Delegates to the operator, so Equals, == and GetHashCode all agree on ID-only
            // identity.
            return this == (FtirPoint)other;
        }

        /// <summary>
        /// Returns the hash code for this instance
        /// </summary>
        /// <returns>Hash code for this instance</returns>
        public override int GetHashCode()
        {
            // Hashing only the ID matches Equals. mID has no setter, so the hash stays fixed while
            // bounds and speed change, and the point can be found again in hashed collections.
            return this.mID.GetHashCode();
        }

        /// <summary>
        /// Determines if this point hits a bounding rectangle
        /// </summary>
        /// <param name="x">X-coordinate for the boundary</param>
        /// <param name="y">Y-coordinate for the boundary</param>
        /// <param name="width">The width of boundary</param>
        /// <param name="height">The height of boundary</param>
        /// <returns>True if the rectangle contains this ftir point, otherwise, false</returns>
        public bool HitTest(int x, int y, int width, int height)
        {
            // The loose coordinates are wrapped in a Rectangle and passed to the overload, so both
            // overloads share one test.
            Rectangle rectangle = new Rectangle(x, y, width, height);
            return this.HitTest(rectangle);
        }

        /// <summary>
        /// Determines if this point hits a bounding rectangle
        /// </summary>
        /// <param name="bounds">Boundary rectangle</param>
        /// <returns>True if the rectangle contains this ftir point, otherwise, false</returns>
        public bool HitTest(Rectangle bounds)
        {
            // Any overlap between the contact's bounds and the area counts as a hit, not only
            // containment of the centre. With System.Drawing's IntersectsWith, rectangles that
            // merely share an edge do not intersect.
            return bounds.IntersectsWith(this.mRectangle);
        }

        /// <summary>
        /// Loads this instance from the binary reader
        /// </summary>
        /// <param name="reader">The binary reader</param>
        /// <returns>The newly instantiated and populated instance of this class</returns>
        public static FtirPoint Load(BinaryReader reader)
        {
            // The read order must exactly mirror Save. The ID is stored as its string form and
            // parsed back here, and the Guid constructor throws if that text is not a valid Guid.
            Guid id = new Guid(reader.ReadString());
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            int width = reader.ReadInt32();
            int height = reader.ReadInt32();
            Rectangle rect = new Rectangle(x, y, width, height);

            // FromBinary undoes ToBinary, so the DateTimeKind written by Save comes back along
            // with the ticks.
            DateTime timeStamp = DateTime.FromBinary(reader.ReadInt64());
            float speed = reader.ReadSingle();
            // The direction's layout belongs to Vector2's own Load and Save pair, which must
            // consume exactly what Save wrote.
            Vector2 directions = Vector2.Load(reader);
            TimeSpan duration = TimeSpan.FromTicks(reader.ReadInt64());

            // The loaded point keeps its stored ID instead of getting a new one, so it compares
            // equal to the point that was saved.
            return new FtirPoint(id, rect, timeStamp,  speed, directions, duration);
        }

        /// <summary>
        /// Saves this instance to the binary writer
        /// </summary>
        /// <param name="writer">The binary writer</param>
        public void Save(BinaryWriter writer)
        {
            // Each field is written in a fixed order: ID string, the four rectangle integers,
            // timestamp, speed, direction, duration ticks. Load reads them back in that same
            // order. Position is not written because it is rebuilt from the rectangle.
            writer.Write(this.mID.ToString());

            writer.Write(this.mRectangle.X);
            writer.Write(this.mRectangle.Y);
            writer.Write(this.mRectangle.Width);
            writer.Write(this.mRectangle.Height);

            // ToBinary packs the ticks together with the DateTimeKind into one Int64, which a
            // plain Ticks value would not carry.
            writer.Write(this.mTimeStamp.ToBinary());
            writer.Write(this.mSpeed);
            this.mDirection.Save(writer);
            // Duration is stored as raw ticks so TimeSpan.FromTicks in Load restores it exactly.
            writer.Write(this.mDuration.Ticks);
        }

        /// <summary>
        /// Determines the threshold to determine if this ftir point is a anchor point
        /// </summary>
        private static readonly float AnchorPointThreshold = 0.005f;

        /// <summary>
        /// Internal storage for the unique id for this point
        /// </summary>
        private Guid mID;

        /// <summary>
        /// Internal storage for the position
        /// </summary>
        private Vector2 mPosition;

        /// <summary>
        /// Internal storage for the bounds
        /// </summary>
        private Rectangle mRectangle;

        /// <summary>
        /// Internal storage for the time stamp
        /// </summary>
        private DateTime mTimeStamp;

        /// <summary>
        /// Internal storage for the speed
        /// </summary>
        private float mSpeed;

        /// <summary>
        /// Internal storage for the direction
        /// </summary>
        private Vector2 mDirection;

        /// <summary>
        /// Internal storage for the timespan 
        /// </summary>
        private TimeSpan mDuration;
    }
}
