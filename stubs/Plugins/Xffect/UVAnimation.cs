// Stands in for the Xffect library's Xft.UVAnimation: a list of UV frames of one size, handed out in turn.
using UnityEngine;

namespace Xft
{
	public class UVAnimation
	{
		public Vector2[] frames = new Vector2[0];
		public Vector2 UVDimensions;
		public int curFrame;

		/// <summary>
		/// Gives the current frame's lower-left UV and size, then moves on to the next one, wrapping after the last.
		/// </summary>
		public void GetNextFrame(ref Vector2 uv, ref Vector2 size)
		{
			if (frames.Length == 0)
				return;
			uv = frames[curFrame];
			size = UVDimensions;
			curFrame = (curFrame + 1) % frames.Length;
		}
	}
}
