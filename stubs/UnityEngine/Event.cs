// Stand-in for UnityEngine.Event: the IMGUI event of this frame's OnGUI, made from the host's mouse input (press frame: MouseDown, release frame: MouseUp, else Repaint).
namespace UnityEngine
{
	public sealed class Event
	{
		public EventType type { get; private set; }
		public int button { get; private set; }
		// GUI coordinates: origin top left.
		public Vector2 mousePosition { get; private set; }

		public static Event current
		{
			get
			{
				Vector3 p = Input.mousePosition;
				var e = new Event { mousePosition = new Vector2(p.x, Screen.height - p.y), type = EventType.Repaint };
				for (int b = 0; b < 3; b++)
				{
					if (Input.GetMouseButtonDown(b)) { e.type = EventType.MouseDown; e.button = b; break; }
					if (Input.GetMouseButtonUp(b)) { e.type = EventType.MouseUp; e.button = b; break; }
				}
				return e;
			}
		}
	}
}
