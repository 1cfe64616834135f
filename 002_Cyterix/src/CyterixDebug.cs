/*
 * Routes game log messages by level. Normal messages go only to the Unity console, while warnings
 * and errors are also sent to the statistics service. Console output appears only in debug builds
 * unless forced. Every overload ends in the string-type Log, which can also buffer messages in
 * memory for ExportLogs to write to a file by key. The draw helpers pass straight through to
 * Unity's debug lines and rays.
 */
using UnityEngine;
using System.Collections;

// Unity
using UnityDebug = UnityEngine.Debug;

public class CyterixDebug {

	/// <summary>
	/// Global switch: false makes Log return at once, skipping console, server and file buffering.
	/// </summary>
	public static bool _IsPrint = true;
	public static bool _AlwaysSaveLog=false;

	public enum Type {
		Info,					// Info
		System,					// System
		Network,				// Network
		Graphics,				// Graphics
		UI,						// UI
		Game,					// Game
		Table ,					// Table
		Server,					// Server
		Login,					// Login
		LoginDuplicate,			// LoginDuplicate
		PlayerLocked,			// PlayerLocked
		// Labels the game's callers use; Log only prints the name.
		All,
		Always,
		Animation,
		BATTLE,
		BATTLE_PET_COMP,
		BUFF,
		Base,
		Battle,
		BattleSceneSystem,
		CYTERIX,
		Combat,
		Common,
		Comp,
		Custom,
		Cutscene,
		Cutscne_Action,
		Cyterix,
		CyterixComponent,
		DEAL_MSG,
		DEFAULT,
		ERROR,
		ETC,
		EXCEPTION,
		EntireStage,
		GAME_LOGIC,
		GUI,
		GameLogic,
		GooglePlay,
		HREF_OLD_WARNING,
		INVITE,
		ITEM,
		Logic,
		LogicSystem,
		MenuService,
		Miscellaneous,
		NETWORK,
		NetworkService,
		NpcPetService,
		OTHER,
		Other,
		PROCEDURE,
		PVE_Battle,
		PetLogic,
		Player,
		ResourceGroup,
		STL,
		Script,
		Service,
		Sound,
		Stage,
		TAB_TEST_REWARD,
		TAB_TEST_USE_ITEM,
		TYPE_SYSTEM,
		TeachService,
		Test,
		USER_INTERFACE,
		Update,
		_Default,
		all,
		client_feedback,
		error,
		scripts,
		warning,
		UNITY,
		GAME,
	}

	/// <summary>
	/// Aliases share the values of the first three, and Log compares by value, so any alias behaves
	/// exactly as its base level.
	/// </summary>
	public enum Level
	{
		Normal,
		Warning,
		Error,

		// Other names the callers use, each one of the three levels above.
		Info = Normal,
		INFO = Normal,
		info = Normal,
		Information = Normal,
		INFORMATION = Normal,
		Log = Normal,
		LOG = Normal,
		log = Normal,
		DEBUG = Normal,
		Debug = Normal,
		MESSAGE = Normal,
		normal = Normal,
		L0 = Normal,
		Low = Normal,
		Less = Normal,
		Light = Normal,
		Min = Normal,
		T = Normal,
		AUTO = Normal,
		Assist = Normal,
		Release = Normal,
		CertainOne = Normal,
		Warn = Warning,
		Warring = Warning,
		WARNING = Warning,
		warning = Warning,
		High = Warning,
		HIGH = Warning,
		Important = Warning,
		Assert = Warning,
		ERROR = Error,
		error = Error,
		Critical = Error,
		Fatal = Error,
		Exception = Error,
		Fail = Error,
		Highest = Error,
	}

	/// <summary>
	/// Passes the enum name of type as the label, which is the only thing the type affects.
	/// </summary>
	public static void Log(CyterixDebug.Type type,CyterixDebug.Level level, object message,string logToFileType=null,
	                       bool logToServer=true,bool focePrint=false ){
		Log (type.ToString(), level, message, logToFileType,logToServer,focePrint);
	}

	public static void Log(object message){
		Log (Type.Info, Level.Normal, message);
	}

	public static void Log(CyterixDebug.Type type, object message){
		Log (type, Level.Normal, message);
	}

	/// <summary>
	/// logToServer defaults to true, so warnings and errors are sent to the statistics service in
	/// every build, even when the console line is suppressed. The event name is "Log" followed by
	/// the level's name.
	/// </summary>
	public static void Log(string type,CyterixDebug.Level level, object message,string logToFileType=null,
	                       bool logToServer=true,bool focePrint=false ){
		if (!_IsPrint) {
			return;
		}
		if (level == Level.Normal) {
			// Normal
			if(UnityEngine.Debug.isDebugBuild || focePrint){
				UnityEngine.Debug.Log(message);
			}
		}else if(level == Level.Warning){
			// Warning
			if(logToServer){
				System.Collections.Hashtable logData = new System.Collections.Hashtable();
				logData.Add("type",type);
				logData.Add("msg",message);
				Cyterix.Singleton<Cyterix.StatisticsService>.Instance.SendData("Log"+level,logData);
			}
			if(UnityEngine.Debug.isDebugBuild || focePrint){
				UnityEngine.Debug.LogWarning(message);
			}
		}else if(level==Level.Error){
			// Error
			if(logToServer){
				System.Collections.Hashtable logData = new System.Collections.Hashtable();
				logData.Add("type",type);
				logData.Add("msg",message);
				Cyterix.Singleton<Cyterix.StatisticsService>.Instance.SendData("Log"+level,logData);
			}

			if(UnityEngine.Debug.isDebugBuild || focePrint){
				UnityEngine.Debug.LogError(message);
			}
		}

		// An entry is buffered when _AlwaysSaveLog is set, or when a logToFileType key is given
		// and the game runs in the Windows or macOS editor. With _AlwaysSaveLog and no key, the
		// entry's key is null. The buffer is created on first use and grows until ExportLogs
		// removes entries.
		if(_AlwaysSaveLog || (!string.IsNullOrEmpty(logToFileType) &&(
			Application.platform==RuntimePlatform.OSXEditor || Application.platform==RuntimePlatform.WindowsEditor)
		                     ))
		{
			if(mFileLogs==null){
				mFileLogs = new CyterixSTL.List<CyterixSTL.Pair<string, string>>();
			}
			mFileLogs.Add (new CyterixSTL.Pair<string, string> (logToFileType, "[" + System.DateTime.Now + "] " + message));
		}
	}

	private static CyterixSTL.List<CyterixSTL.Pair<string, string>> mFileLogs=null;

	public static CyterixSTL.List<CyterixSTL.Pair<string, string>> FileLogs {
		get {
			return mFileLogs;
		}
	}

	/// <summary>
	/// Writes every buffered entry whose key is in saveTypes to filename, in order, and removes it
	/// from the buffer; other entries stay. With no keys or no entries, it returns before creating
	/// the file.
	/// </summary>
	public static void ExportLogs(string filename,string[] saveTypes){
		if(saveTypes==null || saveTypes.Length==0 || mFileLogs==null || mFileLogs.Count==0){
			return;
		}

		System.IO.StreamWriter sw = new System.IO.StreamWriter(filename);

		for(int i=0;i<mFileLogs.Count;){
			bool notfound = false;
			foreach(string type in saveTypes){
				if(mFileLogs[i].First == type){
					notfound = true;
					break;
				}
			}

			// notfound is true when the key matched. The index advances only for kept entries,
			// because RemoveAt shifts the next entry into slot i.
			if(!notfound){
				i++;
				continue;
			}

			sw.WriteLine(mFileLogs[i].Second);
			// remove from mFileLogs
			mFileLogs.RemoveAt(i);
		}

		sw.Close();

	}

	public static void DrawLine(Vector3 start, Vector3 end)
	{
		UnityDebug.DrawLine (start, end);
	}
	
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
		UnityDebug.DrawLine (start, end, color);
	}
	
	public static void DrawRay(Vector3 start, Vector3 dir)
	{
		UnityDebug.DrawRay (start, dir);
	}
	
	public static void DrawRay(Vector3 start, Vector3 dir, Color color)
	{
		UnityDebug.DrawRay (start, dir, color);
	}
}
