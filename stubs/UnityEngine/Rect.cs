// Stand-in for UnityEngine.Rect: a rectangle from x/y with width/height.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// A rectangle stored as x, y, width and height; setting xMin or yMin moves that edge and keeps
	/// the opposite one fixed.
	/// </summary>
	public struct Rect : IEquatable<Rect>
	{
		float mX, mY, mWidth, mHeight;

		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mWidth = width; mHeight = height; }

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mWidth; } set { mWidth = value; } }
		public float height { get { return mHeight; } set { mHeight = value; } }
		public float xMin { get { return mX; } set { float xm = xMax; mX = value; mWidth = xm - mX; } }
		public float yMin { get { return mY; } set { float ym = yMax; mY = value; mHeight = ym - mY; } }
		public float xMax { get { return mX + mWidth; } set { mWidth = value - mX; } }
		public float yMax { get { return mY + mHeight; } set { mHeight = value - mY; } }

		public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }

		public static bool operator ==(Rect a, Rect b) { return a.mX == b.mX && a.mY == b.mY && a.mWidth == b.mWidth && a.mHeight == b.mHeight; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object other) { return other is Rect r && this == r; }
		public override int GetHashCode() { return mX.GetHashCode() ^ (mWidth.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mHeight.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight); }
	}
}
