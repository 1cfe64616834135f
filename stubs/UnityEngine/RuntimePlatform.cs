// Stand-in for UnityEngine.RuntimePlatform (Unity's values).
namespace UnityEngine
{
	/// <summary>
	/// Fewer members than Unity's enum.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}
}
