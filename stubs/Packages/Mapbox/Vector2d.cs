// Stand-in for Mapbox's Mapbox.Utils.Vector2d: a pair of doubles, x the latitude and y the longitude when it holds a place.
using System;
using System.Globalization;

namespace Mapbox.Utils
{
    [Serializable]
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);
        public static bool operator ==(Vector2d a, Vector2d b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2d a, Vector2d b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector2d v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", x, y);
    }
}
