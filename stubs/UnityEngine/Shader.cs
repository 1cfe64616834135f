// Stand-in for UnityEngine.Shader: a named shader handle; Find always answers, one instance per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

		Shader(string shaderName) { name = shaderName; }

		// Unity's queues: 2000 Geometry, 3000 Transparent.
		public int renderQueue { get { return name.IndexOf("Transparent", System.StringComparison.OrdinalIgnoreCase) >= 0 ? 3000 : 2000; } }

		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!sShaders.TryGetValue(name, out s)) sShaders[name] = s = new Shader(name);
			return s;
		}
	}
}
