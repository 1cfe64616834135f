/*
 * Uploads the saved debug log to a URL looked up under LogServerUrl. It also forwards single
 * messages through the SmartFox service while forwarding is unlocked. Init turns on saving of
 * every log entry.
 */
using UnityEngine;

using Cyterix;
using CyterixSTL;
using System.Text;

public class DebugService : Singleton<DebugService> {

	const string LogServerTagName = "LogServerUrl";
	string mLogServerUrl;
	bool mCanLogToServer;

	public void Init() {
		CyterixDebug._AlwaysSaveLog = true;
	}

	public void SaveToServer() {
		// The lookup is cached only once it returns non-null, so a null result is retried on the
		// next call.
		if (mLogServerUrl == null)
			mLogServerUrl = Singleton<UrlService>.Instance.GetUrlPath(LogServerTagName);

		if (string.IsNullOrEmpty(mLogServerUrl)) {
			Debug.LogWarning("LogServerUrl is null or empty");
			return;
		}

		List<Pair<string, string>> Logs = CyterixDebug.FileLogs;

		if (Logs == null || Logs.Count == 0) {
			Debug.Log("no logs need to save");
			return;
		}

		Debug.Log("save logs to server...");

		StringBuilder b = new StringBuilder();

		int Cnt = Logs.Count;
		// Entries are joined with $ between them, so a, b and c become a$b$c.
		b.Append(Logs[0].Second);
		
		int i = 1;
		for (; i < Cnt; i++) {
			b.Append("$").Append(Logs[i].Second);
		}

		// The shared list is emptied before the request is sent, so entries are not sent again
		// even when the upload fails.
		Logs.Clear();

		b = b.Replace("'", "\\'"); 
		CyterixNetwork Req = new CyterixNetwork(mLogServerUrl);

		Req.AddField("account_id", InstanceService<SmartFoxService>.Instance.AccountId);
		Req.AddField("unity_console", b);
		Req.IsCheckExtraData = false;
		Req.IsUseDefaultRootUrl = false;
		Req.IsUseVerifyCode = false;

		Req.OnLoadDataCompleteCallback = this.OnComplete;
		Req.OnLoadDataFailedCallback = this.OnFailed;

		InstanceService<SmartFoxService>.Instance.StartCoroutine(Req.SendData());
	}

	void OnComplete(CyterixNetwork.WebData webData) {
		if (webData != null) {
			Debug.LogFormat("SaveToServer Complete! error:{0} msg:{1}", webData.error, webData.text);
		}
	}

	void OnFailed(CyterixNetwork.WebData webData) {
		if (webData != null) {
			Debug.LogFormat("SaveToServer Failed! error:{0} msg:{1}", webData.error, webData.text);
		}
	}

	public void LockLogToServer() {
		mCanLogToServer = false;
	}

	public void UnlockLogToServer() {
		mCanLogToServer = true;
	}

	public void LogToServer(string message) {
		// mCanLogToServer starts false, so messages are dropped until UnlockLogToServer is called.
		if (!mCanLogToServer)
			return;

		LogObject Obj = new LogObject();
		Obj.message = message;
		InstanceService<SmartFoxService>.Instance.SendServerMessage(Obj);
	}

	/// <summary>
	/// Message sent to the server; the two overrides choose its extension type and its message
	/// type.
	/// </summary>
	private class LogObject : CyterixMessageObject {
		public string message;
		
		protected override SFSXtType GetXtType() {
			return SFSXtType.PlayerLogService;
		}
		protected override MessageType GetMessageType() {
			return MessageType.EVENT_LOG_TO_SERVER;
		}
	}
}
