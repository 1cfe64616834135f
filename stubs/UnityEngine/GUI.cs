// Stand-in for UnityEngine.GUI: headless IMGUI. A button reports a press when this frame's host click lies in its rect;
// text controls take keyboard focus when clicked, and the focused one takes the text typed (Input.inputString) and Backspace.
namespace UnityEngine
{
	public static class GUI
	{
		static string sNextControlName = "";
		static string sFocusedControl = "";

		public static GUISkin skin { get; set; } = new GUISkin();

		static bool Clicked(Rect position)
		{
			Vector2? click = Host.GuiClick;
			return click.HasValue && position.Contains(click.Value);
		}

		public static bool Button(Rect position, string text) { return Clicked(position); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Label(Rect position, string text) { }

		public static void SetNextControlName(string name) { sNextControlName = name ?? ""; }
		public static string GetNameOfFocusedControl() { return sFocusedControl; }
		public static void FocusControl(string name) { sFocusedControl = name ?? ""; }

		// The focused field takes this frame's typed text (Input.inputString) at its end; Backspace takes its last character off.
		static string Edit(Rect position, string text)
		{
			if (Clicked(position)) sFocusedControl = sNextControlName;
			bool focused = sNextControlName != "" && sNextControlName == sFocusedControl;
			sNextControlName = "";
			if (focused && Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) text = text.Substring(0, text.Length - 1);
			return focused ? text + Input.inputString : text;
		}
		public static string TextField(Rect position, string text) { return Edit(position, text); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Edit(position, text); }
		public static string TextArea(Rect position, string text, int maxLength) { return Edit(position, text); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Edit(position, password); }
	}
}
