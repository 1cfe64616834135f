// Stand-in for the Android activity (com.unity3d.player.UnityPlayer.currentActivity) with the game's Java plug-in behind MobileSdkPlugin:
// the device has a store, and the store answers every purchase unpaid (failed, no receipt) unless a test's own call sets it paid.
namespace UnityEngine
{
	public class UnityPlayerActivity : AndroidJavaObject
	{
		public const string PlayerClassName = "com.unity3d.player.UnityPlayer";
		public static readonly UnityPlayerActivity Current = new UnityPlayerActivity();

		// getBuyState answers in MobileSdkPlugin.SKPaymentTransactionState order.
		const int Purchased = 1, Failed = 2, UnKnow = 4;

		static string sPaidReceipt;
		int mBuyState = UnKnow;
		string mReceipt = "";

		UnityPlayerActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

		/// <summary>Test hook: the store's next purchases are paid, with this receipt; null makes them unpaid again.</summary>
		public static void SetPaid(string receipt) { sPaidReceipt = receipt; }

		public override void Call(string methodName, params object[] args)
		{
			base.Call(methodName, args);
			if (methodName == "buyItem")
			{
				mReceipt = sPaidReceipt ?? "";
				mBuyState = sPaidReceipt != null ? Purchased : Failed;
			}
		}

		public override T Call<T>(string methodName, params object[] args)
		{
			base.Call<T>(methodName, args);
			switch (methodName)
			{
				case "canMakePayments": return (T)(object)true;
				case "getBuyState": return (T)(object)mBuyState;
				case "getReceipt": return (T)(object)mReceipt;
			}
			return default(T);
		}
	}
}
