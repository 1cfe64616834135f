// Stand-in for UnityEngine.Material: a shader and a bag of named properties (colours, textures, numbers).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Properties sit in one dictionary keyed by name, which keeps the last value set under each
	/// name; nothing is sent to a renderer.
	/// </summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> mProps = new Dictionary<string, object>();
		int mRenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			mRenderQueue = source.mRenderQueue;
			foreach (var kv in source.mProps) mProps[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }
		public int renderQueue
		{
			get { return mRenderQueue >= 0 ? mRenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { mRenderQueue = value; }
		}

		T Get<T>(string key, T fallback) { object v; return mProps.TryGetValue(key, out v) && v is T t ? t : fallback; }

		public void SetColor(string propertyName, Color color) { mProps[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture texture) { mProps[propertyName] = texture; }
		public void SetFloat(string propertyName, float value) { mProps[propertyName] = value; }
		public void SetInt(string propertyName, int value) { mProps[propertyName] = (float)value; }
		public void SetVector(string propertyName, Vector4 vector) { mProps[propertyName] = vector; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { mProps[propertyName + "_Offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { mProps[propertyName + "_Scale"] = scale; }
	}
}
