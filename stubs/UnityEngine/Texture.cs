// Stand-in for UnityEngine.Texture: a blank image of a given size (art is never real here).
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int mWidth, mHeight;

		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
	}
}
