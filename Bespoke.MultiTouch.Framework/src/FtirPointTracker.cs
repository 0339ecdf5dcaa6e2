/*
 * Follows touch blobs from frame to frame and gives each one a lasting identity. Each call to
 * ProcessFrame takes the calibrated blob rectangles and skips those whose location is on the
 * configured filter list. A rectangle that overlaps one of the previous frame's points continues
 * that point: its direction, speed, duration and timestamp are updated. Any other rectangle starts
 * a new point. The resulting set becomes the current points and is also copied into the frame.
 * ProcessFrame and the FtirPoints getter share one lock, so readers never see a half-built set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Bespoke.Common.LinearAlgebra;

namespace Bespoke.MultiTouch.Framework
{
    public class FtirPointTracker
    {
        private List<Point> mFilteredPoints;
        private Rectangle[] mCurrentRectangles;
        private FtirPointCollection mCurrentFtirPoints;
        private FtirPointCollection mLastFtirPoints;

        public FtirPointCollection FtirPoints
        {
            get
            {
                lock (this)
                {
                    // Readers get a copy taken under the lock, so they can enumerate it while a
                    // later ProcessFrame rebuilds the live collection.
                    return new FtirPointCollection(mCurrentFtirPoints);
                }
            }
        }

        public List<Point> FilteredPoints { get { return mFilteredPoints; } }

        public FtirPointTracker()
        {
            // Locations are read once at construction, so later configuration changes do not
            // affect this tracker.
            mFilteredPoints = new List<Point>();

            foreach (FilteredPointElement filteredPoint in Configuration.Surface.FilteredPoints)
            {
                mFilteredPoints.Add(filteredPoint.Location);
            }

            mLastFtirPoints = new FtirPointCollection();
            mCurrentFtirPoints = new FtirPointCollection();
        }

        public void ProcessFrame(FtirFrame currentFrame)
        {
            lock (this)
            {
                mCurrentRectangles = currentFrame.CalibratedBlobRectangles;
                mLastFtirPoints.Clear();
                // The previous frame's points are moved into the last-points collection before the
                // current collection is emptied and rebuilt.
                mLastFtirPoints.AddRange(mCurrentFtirPoints);
                mCurrentFtirPoints.Clear();

                DateTime currentTime = DateTime.Now;

                foreach (Rectangle rect in mCurrentRectangles)
                {
                    // A rectangle is skipped only when its top-left corner exactly equals a
                    // filtered location.
                    if (mFilteredPoints.Contains(rect.Location))
                        continue;

                    FtirPoint lastPoint;
                    // A point is continued when the previous frame has a point whose rectangle
                    // intersects this one.
                    if (mLastFtirPoints.ContainsIntersectingFtirPoint(rect, out lastPoint))
                    {
                        // For example, a move from (10,10) to (13,14) gives direction (3,4), whose
                        // length is 5 px.
                        lastPoint.Direction = new Vector2(rect.Location) - lastPoint.Position;
                        lastPoint.Duration = lastPoint.Duration + (currentTime - lastPoint.TimeStamp);
                        // Speed is this frame's distance divided by the time since the point's
                        // previous frame. With the example, 5 px over 50 ms gives 0.1 px/ms. A zero
                        // interval gives infinity or NaN.
                        lastPoint.Speed = lastPoint.Direction.Length() / (float)(currentTime - lastPoint.TimeStamp).TotalMilliseconds;
                        lastPoint.Rectangle = rect;
                        lastPoint.TimeStamp = currentTime;
                        mCurrentFtirPoints.Add(lastPoint);
                        // The matched point is removed, so a second overlapping rectangle in the
                        // same frame cannot claim it and becomes a new point instead.
                        mLastFtirPoints.Remove(lastPoint);
                    }
                    else
                    {
                        // A new point is created only when no previous point overlaps.
                        mCurrentFtirPoints.Add(new FtirPoint(rect, currentTime));
                    }
                }

                // The frame's own point list is replaced with the tracked points, so consumers of
                // the frame see the same identities.
                currentFrame.FtirPoints.Clear();
                currentFrame.FtirPoints.AddRange(mCurrentFtirPoints);
            }
        }
    }
}
