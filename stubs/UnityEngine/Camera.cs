// Stand-in for UnityEngine.Camera: view settings plus real screen/world maths for orthographic and perspective cameras (nothing is rendered).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> sCameras = new List<Camera>();

		public Camera() { sCameras.Add(this); }

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		// The normalised viewport rectangle on the screen.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		// Enabled cameras on active objects, lowest depth first.
		public static Camera[] allCameras
		{
			get
			{
				sCameras.RemoveAll(c => c.mDestroyed);
				List<Camera> live = sCameras.FindAll(c => c.isActiveAndEnabled);
				live.Sort((a, b) => a.depth.CompareTo(b.depth));
				return live.ToArray();
			}
		}
		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// Half the view's height and width at distance z in front of the camera.
		Vector2 HalfExtent(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		// Screen pixels (x, y) and a distance z from the camera to a world point.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			Vector2 half = HalfExtent(position.z);
			float nx = p.width > 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
			float ny = p.height > 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
			return transform.position + transform.rotation * new Vector3(nx * half.x, ny * half.y, position.z);
		}

		// From the near plane through the screen point (parallel to the view direction when orthographic).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(start, transform.forward);
			return new Ray(start, start - transform.position);
		}
	}
}
