/*
 * A two-dimensional single-precision vector for positions and directions on the surface, saved
 * and loaded as two floats.
 */
using System;
using System.Drawing;
using System.IO;

namespace Bespoke.Common.LinearAlgebra
{
    /// <summary>
    /// A two-dimensional vector.
    /// </summary>
    [Serializable]
    public struct Vector2
    {
        /// <summary>
        /// The x component.
        /// </summary>
        public float X;

        /// <summary>
        /// The y component.
        /// </summary>
        public float Y;

        /// <summary>
        /// Gets the vector with both components zero.
        /// </summary>
        public static Vector2 Zero
        {
            get { return new Vector2(0.0f, 0.0f); }
        }

        /// <summary>
        /// Creates a vector from its components.
        /// </summary>
        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Creates a vector from a point.
        /// </summary>
        public Vector2(Point point)
            : this(point.X, point.Y)
        {
        }

        #region Methods

        /// <summary>
        /// Gets the length of the vector.
        /// </summary>
        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Scales the vector to length one; a zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            float length = Length();
            if (length > 0.0f)
            {
                X /= length;
                Y /= length;
            }
        }

        /// <summary>
        /// Returns the vector scaled to length one; a zero vector stays zero.
        /// </summary>
        public static Vector2 Normalize(Vector2 value)
        {
            value.Normalize();
            return value;
        }

        /// <summary>
        /// Gets the distance between two points.
        /// </summary>
        public static float Distance(Vector2 value1, Vector2 value2)
        {
            return (value1 - value2).Length();
        }

        /// <summary>
        /// Gets the dot product of two vectors.
        /// </summary>
        public static float Dot(Vector2 value1, Vector2 value2)
        {
            return value1.X * value2.X + value1.Y * value2.Y;
        }

        /// <summary>
        /// Reads a vector written by Save.
        /// </summary>
        public static Vector2 Load(BinaryReader reader)
        {
            Assert.ParamIsNotNull("reader", reader);

            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            return new Vector2(x, y);
        }

        /// <summary>
        /// Writes the vector as two floats, x first.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            Assert.ParamIsNotNull("writer", writer);

            writer.Write(X);
            writer.Write(Y);
        }

        /// <summary>
        /// Gets the vector as text.
        /// </summary>
        public override string ToString()
        {
            return "{X:" + X + " Y:" + Y + "}";
        }

        #endregion

        #region Operators

        /// <summary>
        /// Adds two vectors.
        /// </summary>
        public static Vector2 operator +(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X + value2.X, value1.Y + value2.Y);
        }

        /// <summary>
        /// Subtracts the second vector from the first.
        /// </summary>
        public static Vector2 operator -(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X - value2.X, value1.Y - value2.Y);
        }

        /// <summary>
        /// Negates a vector.
        /// </summary>
        public static Vector2 operator -(Vector2 value)
        {
            return new Vector2(-value.X, -value.Y);
        }

        /// <summary>
        /// Scales a vector.
        /// </summary>
        public static Vector2 operator *(float scale, Vector2 value)
        {
            return new Vector2(scale * value.X, scale * value.Y);
        }

        #endregion
    }
}
