// Stand-in for UnityEngine.TextureFormat (the pixel formats the code creates textures with).
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
}
