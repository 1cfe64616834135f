// Stand-in for UnityEngine.Font: a blank font asset.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		Material mMaterial;

		public bool dynamic { get { return true; } }
		public Material material { get { return mMaterial ?? (mMaterial = new Material(Shader.Find("GUI/Text Shader"))); } }
	}
}
