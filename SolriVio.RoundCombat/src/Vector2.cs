using System;

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// Plane vector for dodge offsets. Internal, so it stays out of the way of other assemblies'
    /// Vector2 types.
    /// </summary>
    internal struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Unit vector in the same direction; a zero vector stays zero.
        /// </summary>
        public Vector2 Normalized
        {
            get
            {
                float length = (float)Math.Sqrt(X * X + Y * Y);
                return length > 0 ? new Vector2(X / length, Y / length) : new Vector2(0, 0);
            }
        }

        /// <summary>
        /// Rotates counter-clockwise by the given angle in degrees.
        /// </summary>
        public Vector2 Rotate(float degrees)
        {
            double radians = degrees * Math.PI / 180;
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new Vector2(X * cos - Y * sin, X * sin + Y * cos);
        }

        public static Vector2 operator *(Vector2 v, float f)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }
    }
}
