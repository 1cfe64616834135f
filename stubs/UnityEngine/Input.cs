// Stand-in for UnityEngine.Input: mouse and key state and typed text for the current frame, fed by Host.Click/Host.Key/Host.Type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Presses come only from the queue filled by Queue and QueueText and never from a device.
	/// BeginFrame releases whatever was held in the frame before, and takes the next press only in
	/// a frame that has nothing to release, so each press is down for one frame and up in the next.
	/// </summary>
	public static class Input
	{
		internal static readonly bool[] sMouseDown = new bool[3], sMouseHeld = new bool[3], sMouseUp = new bool[3];
		internal static Vector3 sMousePosition;
		static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>(), sKeysHeld = new HashSet<KeyCode>(), sKeysUp = new HashSet<KeyCode>();
		static readonly Queue<KeyValuePair<Vector3?, KeyCode>> sPending = new Queue<KeyValuePair<Vector3?, KeyCode>>();

		public static Vector3 mousePosition { get { return sMousePosition; } }
		public static bool GetMouseButton(int button) { return sMouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return sMouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return sMouseUp[button]; }

		public static bool GetKey(KeyCode key) { return sKeysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return sKeysUp.Contains(key); }
		public static bool GetKey(string name) { return GetKey(ParseKey(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(ParseKey(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(ParseKey(name)); }
		public static bool anyKey { get { return sKeysHeld.Count > 0; } }
		/// <summary>The text typed this frame (Host.Type).</summary>
		public static string inputString { get { return sInputString; } }
		static string sInputString = "";
		static readonly Queue<string> sTyped = new Queue<string>();

		/// <summary>
		/// Touch is never reported: the fixed false and 0 mean that GetTouch always throws.
		/// </summary>
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		// A KeyCode name ("Return", "F1", "Mouse0") or Unity's key name ("return", "1", "[enter]", "up").
		internal static KeyCode ParseKey(string name)
		{
			switch (name)
			{
				case "[enter]": return KeyCode.KeypadEnter;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "mouse 0": return KeyCode.Mouse0;
				case "mouse 1": return KeyCode.Mouse1;
				case "mouse 2": return KeyCode.Mouse2;
			}
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return KeyCode.Alpha0 + (name[0] - '0');
			if (Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void Queue(Vector3? mouse, KeyCode key) { sPending.Enqueue(new KeyValuePair<Vector3?, KeyCode>(mouse, key)); }

		// Typed text is a press of its own: KeyCode.None in the queue, its text in sTyped.
		internal static void QueueText(string text) { sTyped.Enqueue(text); Queue(null, KeyCode.None); }

		// A press lasts one frame and is released the next; the next queued press comes after the release.
		internal static void BeginFrame()
		{
			Array.Clear(sMouseDown, 0, 3);
			Array.Clear(sMouseUp, 0, 3);
			sKeysDown.Clear();
			sKeysUp.Clear();
			sInputString = "";
			bool released = false;
			for (int i = 0; i < 3; i++)
				if (sMouseHeld[i]) { sMouseHeld[i] = false; sMouseUp[i] = true; released = true; }
			foreach (KeyCode k in sKeysHeld) sKeysUp.Add(k);
			released |= sKeysHeld.Count > 0;
			sKeysHeld.Clear();
			if (released || sPending.Count == 0) return;

			KeyValuePair<Vector3?, KeyCode> press = sPending.Dequeue();
			if (press.Value == KeyCode.None) { sInputString = sTyped.Dequeue(); return; }
			if (press.Key.HasValue) sMousePosition = press.Key.Value;
			int button = press.Value - KeyCode.Mouse0;
			if (button >= 0 && button < 3) { sMouseDown[button] = true; sMouseHeld[button] = true; }
			sKeysDown.Add(press.Value);
			sKeysHeld.Add(press.Value);
		}

		internal static void Reset()
		{
			sPending.Clear();
			sTyped.Clear();
			sInputString = "";
			Array.Clear(sMouseDown, 0, 3);
			Array.Clear(sMouseHeld, 0, 3);
			Array.Clear(sMouseUp, 0, 3);
			sKeysDown.Clear();
			sKeysHeld.Clear();
			sKeysUp.Clear();
			sMousePosition = Vector3.zero;
		}
	}
}
