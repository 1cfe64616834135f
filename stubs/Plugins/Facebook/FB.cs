// Stands in for the Facebook SDK for Unity (Facebook.Unity.FB): Init completes at once without reaching Facebook, and nobody is ever logged in.
namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		static bool sIsInitialized;
		static int sActivateAppCount;

		public static bool IsInitialized { get { return sIsInitialized; } }

		public static bool IsLoggedIn { get { return false; } }

		/// <summary>
		/// How many times ActivateApp was reported; nothing is sent anywhere.
		/// </summary>
		public static int ActivateAppCount { get { return sActivateAppCount; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			sIsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			sActivateAppCount++;
		}
	}
}
