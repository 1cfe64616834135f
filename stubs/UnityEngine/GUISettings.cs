// Stand-in for UnityEngine.GUISettings: skin-wide text editing settings.
namespace UnityEngine
{
	public sealed class GUISettings
	{
		public Color cursorColor { get; set; } = Color.white;
	}
}
