// Stand-in for UnityEngine.Renderer: materials, visibility flags and bounds of something drawn (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mMaterials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		// Like Unity, reading material gives the renderer a material of its own when it has none.
		public Material material
		{
			get { return Own()[0]; }
			set
			{
				if (mMaterials.Length == 0) mMaterials = new Material[1];
				mMaterials[0] = value;
			}
		}
		public Material[] materials
		{
			get { return (Material[])Own().Clone(); }
			set { mMaterials = value ?? new Material[0]; }
		}
		Material[] Own()
		{
			if (mMaterials.Length == 0) mMaterials = new[] { new Material(Shader.Find("Diffuse")) };
			return mMaterials;
		}

		public Material[] sharedMaterials { get { return (Material[])mMaterials.Clone(); } set { mMaterials = value ?? new Material[0]; } }

		// World box around what this renderer shows: the text of a TextMesh, the mesh of a MeshFilter, else an empty box at its position.
		public Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				if (text != null) return Physics.ToWorld(transform, text.LocalCenter(), text.LocalSize());
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) return Physics.ToWorld(transform, filter.sharedMesh.bounds.center, filter.sharedMesh.bounds.size);
				return new Bounds(transform.position, Vector3.zero);
			}
		}
	}
}
