using System;
using System.Collections.Generic;
using System.Drawing;
using Bespoke.Common.LinearAlgebra;
using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
    /// <summary>
    /// Represents a collection of <see cref="FtirPoint"/>.
    /// </summary>
    public class FtirPointCollection : List<FtirPoint>
    {
        /// <summary>
        /// Initializes a new empty <see cref="FtirPointCollection"/> instance.
        /// </summary>
        public FtirPointCollection()
        {
        }

        /// <summary>
        /// Initializes a new <see cref="FtirPointCollection"/> instance that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public FtirPointCollection(IEnumerable<FtirPoint> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Gets the <see cref="FtirPoint"/> with the specified id.
        /// </summary>
        public FtirPoint this[Guid id]
        {
            get
            {
                FtirPoint ftirPoint = null;
                foreach (FtirPoint p in this)
                {
                    // Returns the first point with this ID, or null if none matches.
                    if (p.ID == id)
                    {
                        ftirPoint = p;
                        break;
                    }
                }

                return ftirPoint;
            }
        }

        /// <summary>
        /// Gets the average speed of all <see cref="FtirPoint"/> in the collection.
        /// </summary>
        /// <returns>The average speed.</returns>
        public Single AverageSpeed()
        {
            // Calculate the average speed.
            Single averageSpeed = 0;
            foreach (FtirPoint ftirPoint in this)
                averageSpeed += ftirPoint.Speed;

            // An empty collection divides 0 by 0 and returns NaN rather than throwing.
            return averageSpeed / Count;
        }

        /// <summary>
        /// Gets all of the anchor points in the collection.
        /// </summary>
        /// <returns>The collection of anchor points.</returns>
        public FtirPointCollection AnchorPoints()
        {
            FtirPointCollection anchorPoints = new FtirPointCollection();
            foreach (FtirPoint ftirPoint in this)
            {
                if (ftirPoint.IsAnchorPoint)
                    anchorPoints.Add(ftirPoint);
            }

            return anchorPoints;
        }

        /// <summary>
        /// Gets the average direction of all <see cref="FtirPoint"/> in the collection.
        /// </summary>
        /// <returns>The average dirction.</returns>
        public Vector2 AverageDirection()
        {
            // Calculate the average direction.
            Single totalX = 0;
            Single totalY = 0;

            foreach (FtirPoint ftirPoint in this)
            {
                totalX += ftirPoint.Direction.X;
                totalY += ftirPoint.Direction.Y;
            }

            // An empty collection gives NaN in both components. The directions are summed without
            // normalising, so longer direction vectors weigh more.
            return new Vector2(totalX / Count, totalY / Count);
        }

        /// <summary>
        /// Determines whether the list contains any FtirPoint with the specified id.
        /// </summary>
        /// <param name="id">The id to find.</param>
        /// <returns>True if such point is found, otherwise false.</returns>
        public Boolean ContainsFtirPointID(Guid id)
        {
            Boolean found = false;
            foreach (FtirPoint ftirPoint in this)
            {
                if (ftirPoint.ID == id)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Determines whether the list contains any FtirPoint that intersects the given rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test intersection.</param>
        /// <param name="intersectingFtirPoint">Out Parameter.  Will be set to the FtirPoint that intersects the given rectangle.</param>
        /// <returns>True if such point is found, otherwise false.</returns>
        public Boolean ContainsIntersectingFtirPoint(Rectangle rectangle, out FtirPoint intersectingFtirPoint)
        {
            Boolean found = false;

            intersectingFtirPoint = null;
            foreach (FtirPoint ftirPoint in this)
            {
                if (ftirPoint.Rectangle.IntersectsWith(rectangle))
                {
                    found = true;
                    // Only the first intersecting point in list order is returned; when nothing
                    // intersects, the out value stays null.
                    intersectingFtirPoint = ftirPoint;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Determines whether the list contains any FtirPoint that has a position is within a certain threshold from the given position.
        /// </summary>
        /// <param name="position">The position to test.</param>
        /// <param name="proximityThreshold">The threshold in meters.</param>
        /// <returns>True if such point is found, otherwise false.</returns>
        public Boolean ContainsFtirPointNearPosition(Vector2 position, Double proximityThreshold)
        {
            Boolean found = false;

            foreach (FtirPoint ftirPoint in this)
            {
                // Both bounds are inclusive, so a point exactly at the threshold distance counts
                // as near.
                if (Math.Abs(Vector2.Distance(position, ftirPoint.Position)) <= proximityThreshold)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Determines whether the list contains any FtirPoint that has a time stamp is within a certain threshold from a given timestamp.
        /// </summary>
        /// <param name="timeStamp">The timestamp to test.</param>
        /// <param name="proximityThreshold">The time threshold.</param>
        /// <returns>True if such point is found, otherwise false.</returns>
        public Boolean ContainsFtirPointNearTimeStamp(DateTime timeStamp, TimeSpan proximityThreshold)
        {
            Boolean found = false;

            foreach (FtirPoint ftirPoint in this)
            {
                if (Library.ValuesInProximity(timeStamp, ftirPoint.TimeStamp, proximityThreshold))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Copies this collection.
        /// </summary>
        /// <returns>A new copy of this collection.</returns>
        public FtirPointCollection Clone()
        {
            FtirPointCollection points = new FtirPointCollection();
            foreach(FtirPoint point in this)
                points.Add(new FtirPoint(point));
            return points;
        }

        /// <summary>
        /// Clones the set of FtirPoints into the specified destinatin, replacing any existing points.
        /// </summary>
        /// <param name="destination">The destination to clone this collection into.</param>
        public void Clone(ref FtirPointCollection destination)
        {
            // ref lets a null destination be replaced with a new list; an existing list is emptied
            // and reused, so its identity is kept.
            if (destination == null)
                destination = new FtirPointCollection();
            else
                destination.Clear();

            foreach (FtirPoint point in this)
                destination.Add(new FtirPoint(point));
        }

        /// <summary>
        /// Performs a hit-test of this set of FtirPoints against the specified bounds in pixels.
        /// </summary>
        /// <param name="bounds">The bounds to perform the hit-test against.</param>
        /// <param name="percentageWithinBounds">The size of each blob that has to be within the bounds in percent: 0-100.  100% means each FtirPoint must be contained within the bounds.</param>
        /// <returns>true if at least one FtirPoint has a location that coincides with the specified bounds; otherwise, false.</returns>
        public Boolean HitTest(Rectangle bounds, Int32 percentageWithinBounds)
        {
            Boolean found = false;
            foreach (FtirPoint ftirPoint in this)
            {
                Rectangle ftirRectangle = ftirPoint.Rectangle;
                Rectangle intersection = Rectangle.Intersect(bounds, ftirRectangle);

                // Integer form of "intersection area / point area >= percent / 100". Example: a
                // 10x10 blob overlapping a 5x10 area gives 50*100 = 5000 >= 50*100, so it passes
                // at 50. A zero-area blob passes any percentage once it intersects.
                if (intersection != Rectangle.Empty && (intersection.Width * intersection.Height) * 100 >= percentageWithinBounds * (ftirRectangle.Width * ftirRectangle.Height))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Performs a hit-test of this set of FtirPoints against the specified bounds in pixels.
        /// </summary>
        /// <param name="bounds">The bounds to perform the hit-test against.</param>
        /// <returns>true if at least one FtirPoint has a location that coincides with the specified bounds; otherwise, false.</returns>
        public Boolean HitTest(Rectangle bounds)
        {
            Boolean found = false;
            foreach (FtirPoint ftirPoint in this)
            {
                // Each point decides the hit through its own FtirPoint.HitTest; the loop stops at
                // the first hit.
                found = ftirPoint.HitTest(bounds);
                if (found)
                    break;
            }
            return found;
        }

        /// <summary>
        /// Performs a hit-test of this set of FtirPoints against the specified bounds in pixels.
        /// </summary>
        /// <param name="x">The x-coordinate of the hit test.</param>
        /// <param name="y">The y-coordinate of the hit test.</param>
        /// <param name="width">The width of the hit test.</param>
        /// <param name="height">The height of the hit test.</param>
        /// <returns>true if at least one FtirPoint has a location that coincides with the specified bounds; otherwise, false.</returns>
        public Boolean HitTest(Int32 x, Int32 y, Int32 width, Int32 height)
        {
            Rectangle bounds = new Rectangle(x, y, width, height);
            return this.HitTest(bounds);
        }
    }
}
