/*
 * Wraps outgoing server messages so that each request expecting a reply is tracked until its
 * matching response arrives. If SmartFox isn't logged in, the message is parked and a re-login
 * starts; after a successful login OnLoginResponse resends the queued messages. A request that
 * waits for a reply is stored in mNeedCheckMo, and a 10-second countdown, advanced in OnUpdate,
 * runs while it is pending. OnReceiveMo clears it only when the type matches and the mission-end
 * and player-data waits are also done. The resulting flags drive AllMessageRecive and
 * CanStartProcessMsg, and the waiting box is hidden once both are clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

public partial class NetworkService : INetworkService
{
	/// <summary>
	/// Hides the base Instance and casts it, so callers get this subclass directly.
	/// </summary>
	static public new NetworkService Instance { get { return (NetworkService)INetworkService.Instance; } }

    /// <summary>
    /// Both flags are set false when a mission-end wait starts and are part of CanStartProcessMsg,
    /// which the waiting box waits on before hiding.
    /// </summary>
    public bool CanMissionEndMsgProcess = true;
    public bool CanMainMsgProcess = true;
	int mRetryCount;
	int mRetryCountInit = 2 ;

	CountDownTimer mWaitTimer = new CountDownTimer();

	/// <summary>
	/// Messages that need no reply, held while logged out and flushed in order after login.
	/// </summary>
	List<CyterixMessageObject> mMessageObjList = new List<CyterixMessageObject>();
	bool mWaitMissionEnd = false ;
    private bool mWaitLoadPlayerDataPlayerInfo;
	private bool mWaitLoadPlayerDataOnlyTable;

    public float WaitTime { get { return 10f; } }

	/// <summary>
	/// Only one reply-awaiting message is tracked; parking or sending another replaces the previous
	/// one.
	/// </summary>
	CyterixMessageObject mNeedCheckMo = null;
	public CyterixMessageObject NeedCheckMo{get{ return mNeedCheckMo;}}
	public bool IsHasMessageObjNotSendToServer{ get { return mMessageObjList.Count > 0 || mNeedCheckMo != null;} }

    Dictionary<MessageType , MessageType> mExtraMessageType = null; 


	public bool WaitMissionEnd{ get {return mWaitMissionEnd ;}}
    public bool WaitLoadPlayerData { get { return mWaitLoadPlayerDataOnlyTable || mWaitLoadPlayerDataPlayerInfo;} }

	public override bool AllMessageRecive{get{  return mNeedCheckMo == null && mWaitMissionEnd == false && WaitLoadPlayerData == false;}}
    public bool CanStartProcessMsg { get { return AllMessageRecive && CanMissionEndMsgProcess && CanMainMsgProcess; } }
	

	protected override void OnInit()
	{		
		// The countdown length is WaitTime, 10 seconds, and OnTimeUp runs when it reaches zero.
		mWaitTimer.OnCountDownFinish = OnTimeUp;
		mWaitTimer.SetTime(WaitTime);
		mRetryCount = mRetryCountInit;

		if( !SmartFoxService.IsNull())
		{
			SmartFoxService.Instance.RegisterMessageHandler( MessageType.EVENT_LOGIN_SERVER_END , OnLoginResponse);
			SmartFoxService.Instance.OnReceiveMo += OnReceiveMo ; 
		}

        TableService.Instance.OnLoadTableTimeOutEvent += OnLoadTableTimeOutEvent; 
	}

    protected override void OnCompDestroy()
    {
        if (!SmartFoxService.IsNull())
        {
            // Mirrors the registrations in OnInit so the handlers don't outlive this component.
            SmartFoxService.Instance.UnRegisterMessageHandler(MessageType.EVENT_LOGIN_SERVER_END, OnLoginResponse);
            SmartFoxService.Instance.OnReceiveMo -= OnReceiveMo;
        }

        if (!TableService.IsNull()) 
            TableService.Instance.OnLoadTableTimeOutEvent -= OnLoadTableTimeOutEvent;
    }
    public void SendServerLoadPlayerDataMessage(CyterixMessageObject mo , bool isNeedShowWaiting = false)
    {
        // Both flags are set so that two LoadPlayerDataResponse replies are needed, one table-only
        // and one not, before WaitLoadPlayerData turns false.
        mWaitLoadPlayerDataOnlyTable = true;
        mWaitLoadPlayerDataPlayerInfo = true;
        SendServerMessage(mo , isNeedShowWaiting);
    }


    public override void SendServerMessage(CyterixMessageObject mo , bool isNeedShowWaiting = true , bool waitMissionEnd = false)
	{		
		if( SmartFoxService.Instance.IsLogin == false )
		{
			LoginService.Instance.IsNotifyConnectFail = true;	
			LoginService.Instance.IsRequestingDataToServer = true;
            LoginService.Instance.ReLogin(false);

            // While logged out, a reply-awaiting message takes the single parked slot and any
            // other message joins the resend queue.
            if (mo.IsWaitForResponse)
				mNeedCheckMo = mo;
			else 
				mMessageObjList.Add(mo);

			if( waitMissionEnd == true )
			{
				mWaitMissionEnd = waitMissionEnd;
                StageService.Instance.IsWaitMissionEndResponse = true; 
                CanMainMsgProcess = false;        
                CanMissionEndMsgProcess = false;
			}


			// The timer is stopped rather than restarted, since no request is in flight until the
			// login completes.
			mRetryCount = mRetryCountInit;
			mWaitTimer.Stop();			
		}
		else
		{
			if( isNeedShowWaiting )
			{
				// The waiting box is shown only here, for a live send; a parked message shows
				// nothing new.
				GameMessageBox.Instance.Show( GameMessage.Waiting, GameMessageBox.Type.none, GameSettingComp.Instance._WaitingDelayTime );
			}

			if( mo.IsWaitForResponse )
			{
				mWaitMissionEnd = waitMissionEnd;
				if( mWaitMissionEnd ) { StageService.Instance.IsWaitMissionEndResponse = true; CanMainMsgProcess = false ; CanMissionEndMsgProcess = false;}
				mNeedCheckMo = mo;
                // The countdown starts from the full 10 seconds for each tracked request.
                mWaitTimer.Restart();
			}			
		
            SmartFoxService.Instance.SendServerMessage(mo ); 
		}
	}

    void OnLoginResponse(Cyterix.CyterixMessageObject mo)
	{
        if (mo.MSGType == MessageType.EVENT_LOGIN_SERVER_END)
        {
            LoginEndResponse response = mo as LoginEndResponse;

            if (response.success == true)
            {
                LoginService.Instance.IsNotifyConnectFail = false;
                LoginService.Instance.IsRequestingDataToServer = false;

                for (int i = 0; i < mMessageObjList.Count; i++)
                    SmartFoxService.Instance.SendServerMessage(mMessageObjList[i]);

                mMessageObjList.Clear();

				// The box is closed only when no reply-awaiting message is parked; otherwise it
				// stays until that reply arrives.
				if( mNeedCheckMo == null )	StartCoroutine("CloseGameMessageBox");                
                // Queued messages are resent here; the parked mNeedCheckMo is resent by OnTimeUp.
                OnTimeUp();
            }
        }
    }

    /// <summary>
    /// Maps a request type to another type whose response also satisfies it. The first mapping for
    /// a key is kept and later ones are ignored.
    /// </summary>
    public void AddExtraMessageType(MessageType a , MessageType b )
    {
        if (mExtraMessageType == null)
            mExtraMessageType = new Dictionary<MessageType, MessageType>();
        
        if (!mExtraMessageType.ContainsKey(a))
            mExtraMessageType[a] = b; 
    }

    bool IsMessageTypeEqual(MessageType a, MessageType b)
    {
        if (a == b)
            return true; 
        else if (mExtraMessageType != null && mExtraMessageType.ContainsKey(a))
        {
            // The first argument is the pending request's type and the second the received type,
            // so a mapping a→b accepts a reply of type b for request a.
            return mExtraMessageType[a] == b ; 
        }
        return false; 
    }

    void OnReceiveMo(Cyterix.CyterixMessageObject mo)
	{
		// Responses arriving while nothing is tracked are ignored here.
		if( mNeedCheckMo != null )
        {
            if (mo.GetType() == typeof(MissionEndResponse))          
                mWaitMissionEnd = false;
            else if (mo.GetType() == typeof(LoadPlayerDataResponse))
            {
                LoadPlayerDataResponse load_player_data_response = mo as LoadPlayerDataResponse;
                if (load_player_data_response.is_only_table)
                    mWaitLoadPlayerDataOnlyTable = false;
                else
                    mWaitLoadPlayerDataPlayerInfo = false;
            }
          

            // A matching reply clears the tracked request only when the other waits are also over.
            // Example: with a load-player-data request pending, the first of the two replies
            // leaves it set and the second clears it.
            if ( IsMessageTypeEqual(mNeedCheckMo.MSGType, mo.MSGType) && mWaitMissionEnd == false && WaitLoadPlayerData == false )
			{

				mNeedCheckMo = null;
				mRetryCount = mRetryCountInit;
				mWaitTimer.Stop();		

                StartCoroutine("CloseGameMessageBox");
			}
        }
	}

	IEnumerator CloseGameMessageBox()
	{	
		while( CanStartProcessMsg == false ) yield return false ; 		

		if ( !GameMessageBox.IsNull() && GameMessageBox.Instance.IsVisible)
			GameMessageBox.Instance.Hide();
	}

	void OnLoadTableTimeOutEvent()
	{
		if (!LoadingService.IsNull())
		{
			LoadingService.Instance.Close();
		}

        string msg = LoginService.Instance.ConnectionFailedTxt;
        // A table-load timeout closes the loading screen and shows the connection-failed text as a
        // warning.
        GameMessageBox.Instance.Show(msg , GameMessageBox.Type.none , GameMessageBox.SkinType.warning);

		CyterixDebug.Log(CyterixDebug.Type.NetworkService, CyterixDebug.Level.error, "NetWorkService : OnLoadTableTimeOutEvent => Table Load Time out!");
	}

	protected override void OnUpdate(float dt)
	{
		if( NeedCheckMo != null )
		{
			if (mWaitTimer.IsTimeUp() == false)
			{
				// A long frame advances the wait timer by at most 0.1 s, so a 2-second stall
				// counts as 0.1 s toward the 10-second limit.
				if (dt > 0.1f) dt = 0.1f;
				mWaitTimer.Update(dt);

			}
		}
	}
}
