// Stand-in for UnityEngine.TouchScreenKeyboard: there is no on-screen keyboard here, so an opened one is never active.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		TouchScreenKeyboard(string text) { this.text = text; }

		public string text { get; set; }
		public bool active { get { return false; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			return new TouchScreenKeyboard(text);
		}
	}
}
