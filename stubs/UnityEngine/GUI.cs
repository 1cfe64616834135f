// Stand-in for UnityEngine.GUI: headless IMGUI. A button reports a press when this frame's host click lies in its rect;
// text controls return their text unchanged and take keyboard focus when clicked.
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

		static string Edit(Rect position, string text)
		{
			if (Clicked(position)) sFocusedControl = sNextControlName;
			sNextControlName = "";
			return text;
		}
		public static string TextField(Rect position, string text) { return Edit(position, text); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Edit(position, text); }
		public static string TextArea(Rect position, string text, int maxLength) { return Edit(position, text); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Edit(position, password); }
	}
}
