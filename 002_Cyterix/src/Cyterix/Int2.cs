using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// A pair of ints: a texture size in pixels, a tile count, a grid index.
    /// </summary>
    public struct Int2
    {
        public int x;
        public int y;

        public static readonly Int2 zero = new Int2(0, 0);
        public static readonly Int2 one = new Int2(1, 1);

        public Int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Drops the fractions, as a cast of each float to int does.
        /// </summary>
        public static explicit operator Int2(Vector2 v)
        {
            return new Int2((int)v.x, (int)v.y);
        }

        public static bool operator ==(Int2 a, Int2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Int2 a, Int2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Int2 && this == (Int2)obj;
        }

        public override int GetHashCode()
        {
            return x * 397 ^ y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
