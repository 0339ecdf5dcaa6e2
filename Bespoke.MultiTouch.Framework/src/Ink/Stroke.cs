/*
 * Records an ordered run of touch points under a Guid and a sigma value, measures their combined
 * bounds and whether the run closes on itself, and reads and writes itself in a binary format.
 * Points are kept in the order they were added.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework.Ink
{
    public class Stroke
    {
        private Guid mID;
        private List<FtirPoint> mFtirPoints;
        /// <summary>
        /// Starts at zero in every constructor, so until the property is set EndPointsMeet holds
        /// only when the first and last positions coincide.
        /// </summary>
        private double mEndPointProximityThreshold;
        private int mSigma;

        public Guid ID
        {
            get { return this.mID; }
        }

        /// <summary>
        /// Returns a new array on each get, so changes to it do not reach the stroke.
        /// </summary>
        public FtirPoint[] FtirPoints
        {
            get { return this.mFtirPoints.ToArray(); }
        }

        public int Sigma
        {
            get { return this.mSigma; }
            set { this.mSigma = value; }
        }

        /// <summary>
        /// Compares only the first and last points; with a single point the distance is zero, and
        /// with no points the list indexer throws.
        /// </summary>
        public bool EndPointsMeet
        {
            get
            {
                float distance = Vector2.Distance(this.mFtirPoints[0].Position,
                        this.mFtirPoints[this.mFtirPoints.Count - 1].Position);
                return Math.Abs(distance) <= this.mEndPointProximityThreshold;
            }
        }

        public double EndPointProximityThreshold
        {
            get { return this.mEndPointProximityThreshold; }
            set
            {
                Assert.IsTrue("value", value > 0);
                this.mEndPointProximityThreshold = value;
            }
        }

        public Stroke()
        {
            this.mID = Guid.NewGuid();
            this.mFtirPoints = new List<FtirPoint>();
            this.mSigma = 0;
        }

        /// <summary>
        /// Gets a fresh Guid and a sigma of zero; the points are copied into the stroke's own list.
        /// </summary>
        public Stroke(IEnumerable<FtirPoint> ftirPoints)
            : this(Guid.NewGuid(), ftirPoints, 0)
        {
        }

        public Stroke(Guid id, IEnumerable<FtirPoint> ftirPoints, int sigma)
        {
            Assert.ParamIsNotNull("ftirPoints", ftirPoints);
            Assert.IsTrue("sigma", sigma >= 0);

            this.mID = id;
            this.mFtirPoints = new List<FtirPoint>(ftirPoints);
            this.mSigma = sigma;
        }

        public void AddFtirPoint(FtirPoint ftirPoint)
        {
            this.mFtirPoints.Add(ftirPoint);
        }

        /// <summary>
        /// List.Remove drops only the first equal entry and does nothing when there is none.
        /// </summary>
        public void RemoveFtirPoint(FtirPoint ftirPoint)
        {
            this.mFtirPoints.Remove(ftirPoint);
        }

        public void Clear()
        {
            this.mFtirPoints.Clear();
        }

        /// <summary>
        /// Starts from the first point's rectangle and unions in each later one; with no points the
        /// result is Rectangle.Empty.
        /// </summary>
        public Rectangle GetBounds()
        {
            Rectangle bounds = (this.mFtirPoints.Count > 0) ? this.mFtirPoints[0].Rectangle : Rectangle.Empty;
            for (int i = 1; i < this.mFtirPoints.Count; i++)
            {
                bounds = Rectangle.Union(this.mFtirPoints[i].Rectangle, bounds);
            }
            return bounds;
        }

        /// <summary>
        /// Reads sigma, the id as a string, a count and that many points, matching Save; the string
        /// is parsed back by the Guid constructor, and the sigma read must pass the constructor's
        /// non-negative assert.
        /// </summary>
        public static Stroke Load(BinaryReader reader)
        {
            int sigma = reader.ReadInt32();
            Guid id = new Guid(reader.ReadString());
            List<FtirPoint> ftirPoints = new List<FtirPoint>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                FtirPoint p = FtirPoint.Load(reader);
                ftirPoints.Add(p);
            }
            return new Stroke(id, ftirPoints, sigma);
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(mSigma);
            writer.Write(this.mID.ToString());
            writer.Write(this.mFtirPoints.Count);
            foreach (FtirPoint p in this.mFtirPoints)
            {
                p.Save(writer);
            }
        }
    }
}
