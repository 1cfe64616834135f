/*
 * Runs debug cheats by name. CheatFunction hands a method name and string arguments to
 * SendMessage, which reaches one of the private cheat methods below. Two of those methods build a
 * CheatRequest and send it to the server, and the replies of both kinds go to OnCheat, which only
 * hides the waiting box. The remaining cheat methods only log. The configured mInfo entries are
 * copied into DefaultCheat when the service is constructed, and the cheat button layout is loaded
 * on init.
 */
using Cyterix;
using UnityEngine;
using System;
using System.Collections.Generic;

public class CheatService : InstanceService<CheatService>
{
	[Serializable]
	public class CheatData
	{
		public string comment;
		public string value;
	}

	public enum CheatType
	{
		UnLimit = 0,
		Limit = 1,
	}

	[Serializable]
		public class CheatInfo
	{
		public string ButtonName = string.Empty;
		public string FunctionName = string.Empty;
		public string Comment	= string.Empty;
		public CheatType Type	= CheatType.Limit;
		public bool Active		= false;
		public CheatData[] Params;
	}

	public class ParamInfo
	{
		public string Parameter		= string.Empty;
		public bool IsFocus			= false;

		public ParamInfo( string param, bool isFocus )
		{
			Parameter	= param;
			IsFocus		= isFocus;
		}
	}

	/// <summary>
	/// Cheat entries set up outside this code. They are read once in OnConstructor, so later
	/// changes here do not reach DefaultCheat.
	/// </summary>
	public CheatService.CheatInfo[] mInfo;
	private CyterixSTL.List<CheatService.CheatInfo> mDefaultCheat = new CyterixSTL.List<CheatService.CheatInfo>();
	public CyterixSTL.List<CheatService.CheatInfo> DefaultCheat { 	
		get{ return mDefaultCheat; }
		set{ mDefaultCheat = value; } 
	}

	protected override void OnConstructor ()
	{
		DefaultCheat.Clear();
		DefaultCheat.AddRange(mInfo);
		
		// Both cheat message types share one handler, since nothing in the reply is read.
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( CustomMessageType.EVENT_CHEAT_ADDRESOURCE ), OnCheat);
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( CustomMessageType.EVENT_CHEAT_ADDPET ), OnCheat);
	}

	protected override void OnInit ()
	{
		InstanceService<LayoutService>.Instance.LoadLayout("Cheat_Button");
	}

	/// <summary>
	/// functionName must match a method here that takes one string[], for example "CheatAddPet"
	/// with the array {"5"}.
	/// </summary>
	public void CheatFunction(string functionName, string[] parameters)
	{
		SendMessage( functionName, parameters );
	}

	#region cheat function
	private void CheatAddResource(string[] param)
	{
		// Exactly four arguments are required. Any other count is dropped silently and no request
		// is sent.
		if( param.Length != 4 )
			return;

		CheatRequest mo	= new CheatRequest( CustomMessageType.EVENT_CHEAT_ADDRESOURCE ); 
		mo.stringParam = new string[4];
		for( int i = 0; i < param.Length; ++i )
			mo.stringParam[i] = param[i];
		
		NetworkService.Instance.SendServerMessage( mo );
	}

	private void CheatAddPet(string[] param)
	{
		// Takes exactly one argument, which is copied into a one-element request array.
		if( param.Length != 1 )
			return;

		CheatRequest mo	= new CheatRequest( CustomMessageType.EVENT_CHEAT_ADDPET ); 
		mo.stringParam = new string[1];
		mo.stringParam[0] = param[0];

		NetworkService.Instance.SendServerMessage( mo );
	}

	private void CheatLevelUp(string[] param)
	{
		CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "CheatService : CheatLevelUp" );
	}

	private void CheatAddItems(string[] param)
	{
		CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "CheatService : CheatAddItems => CheatTestTwice");
		
		for( int i = 0; i < param.Length; ++i )
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "CheatService : CheatAddItems => param = param[" + i + "] = " + param[i]);
		}
	}

	private void CheatUnLimit_Size(string[] param)
	{
		CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "CheatService : CheatUnLimit_Size => CheatTestListInput");

		for( int i = 0; i < param.Length; ++i )
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "CheatService : CheatUnLimit_Size => param = param[" + i + "] = " + param[i]);
		}
	}

	#endregion

	private void OnCheat( CyterixMessageObject mo )
	{
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
	}
}
