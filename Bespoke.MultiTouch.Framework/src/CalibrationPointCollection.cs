/*
 * A list of calibration points that can project their screen or camera positions into separate
 * lists, and that reads and writes itself as an Int32 count followed by each point in list order.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

using System.IO;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework
{
    public class CalibrationPointCollection : List<CalibrationPoint>
    {
        /// <summary>
        /// Builds a new list on each get, in collection order; adding to or removing from the
        /// returned list leaves the collection unchanged.
        /// </summary>
        public List<Vector2> ScreenPositions
        {
            get
            {
                List<Vector2> list = new List<Vector2>(this.Count);
                foreach (var item in this)
                {
                    list.Add(item.ScreenPosition);
                }
                return list;
            }
        }

        public List<Vector2> CameraPositions
        {
            get
            {
                List<Vector2> list = new List<Vector2>(this.Count);
                foreach (var item in this)
                {
                    list.Add(item.CameraPosition);
                }
                return list;
            }
        }

        /// <summary>
        /// The count comes first, as Save writes it; a count of zero or below leaves the loop unrun
        /// and returns an empty collection.
        /// </summary>
        public static CalibrationPointCollection Load(BinaryReader reader)
        {
            CalibrationPointCollection points = new CalibrationPointCollection();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                points.Add(CalibrationPoint.Load(reader));
            }
            return points;
        }

        public void Save(BinaryWriter writer)
        {
            Assert.ParamIsNotNull("writer", writer);
            writer.Write(this.Count);
            foreach (var p in this)
            {
                p.Save(writer);
            }
        }
    }
}
