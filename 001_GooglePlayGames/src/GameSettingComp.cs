using System;
using UnityEngine;
using Cyterix;

/// <summary>
/// 一些遊戲中用的變數, ie. GameServerIP
/// 方便Game Artist做調整用.
/// </summary>
[AddComponentMenu("Essential/GameSettingComp")]
public class GameSettingComp : Cyterix.InstanceService<GameSettingComp>
{
	/// <summary>
	/// NPC avatars pass this version when they load.
	/// </summary>
	public string _Version = string.Empty;
	public LoginService.LoginFlow _LoginFlow;

	/// <summary>
	/// 伺服器IP.
	/// </summary>
	public string _ServerIP;

	/// <summary>
	/// 伺服器Port.
	/// </summary>
	public int _ServerPort;

	/// <summary>
	/// 是否使用聊天室UI
	/// </summary>
	public bool _IsUseChatUI = true;

	public bool IsUseChatUI()
	{
		return _IsUseChatUI;
	}

	/// <summary>
	/// 目前支援的LOG跑到File的類型
	/// </summary>
	public string[] _LogToFileType;

	/// <summary>
	/// 此字串為TokenManager.cs內的 ZONE字串, 改字串會影響USER登入到hadoop cassandra的zone, 
	/// 然後被做user data分檔.
	/// </summary>
	public string _LoginZone = "dvsp";

	/// <summary>
	/// 中控靠這個時間來計算user的token是不是失效了.
	/// </summary>
	public long _LoginTokenRemainTime = 3600;

	/// <summary>
	/// 是否有使用聲音
	/// </summary>
	public bool _IsUseAudio = false;

	public float _WaitingDelayTime = 0.5f;

	/// <summary>
	/// 特定觀看者模式
	/// </summary>
	public bool _IsViewerMode = false;

	/// <summary>
	/// 目前選用的幣別
	/// [NOTE]：未登入時，請使用currency.Type.TWD(TW的Local Address)
	/// </summary>
	public currency.Type _CurrentType = currency.Type.TWD;

	/// <summary>
	/// 是否可以跳過劇情
	/// </summary>
	public bool _CanSkipAdv = false;

	/// <summary>
	/// 長按滑鼠時間
	/// </summary>
	private float mMouseLongPressTime = 1.0f;
	public float MouseLongPressTime { get { return mMouseLongPressTime; } }

	/// <summary>
	/// 是否使用自己的伺服器版的GD、UE
	/// </summary>
	public bool _UseSelfGameServerData = false;

	/// <summary>
	/// 是否為VIP
	/// </summary>
	public bool _IsVIP = false;

	/// <summary>
	/// 自動登入Google
	/// </summary>
	public bool _IsAutoLoginGoogle;

	/// <summary>
	/// 指定使用的付款方式
	/// </summary>
	public PaymentType _PaymentType;

	/// <summary>
	/// 強制帳號
	/// </summary>
	public bool _IsForceUseTestAccount = false;

	public string _TestAccount = "Test";

	/// <summary>
	/// Google web client secret
	/// For Google++
	/// </summary>
	public string _GoogleWebAppClientSecret;

	public int _player_item_id;

	public ItemType _item_type;

	public int _player_pet_id;

	protected override void OnConstructor ()
	{
		SetServiceType (ServiceType.GLOBAL);
	}
}
