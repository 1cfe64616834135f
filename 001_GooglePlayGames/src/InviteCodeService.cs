/*
 * Runs the client side of invite codes: it submits a code the player typed, claims invite rewards
 * and looks up a player by invite code. Each public request method builds a request object and
 * sends it through NetworkService. The server's replies arrive in handlers that OnInit registers
 * with SmartFoxService and OnCompDestroy removes. Each handler hides the waiting box, updates the
 * local player record in PlayerDataService and notifies the UI through the public delegate fields,
 * which are called only when set. Player searches look in PlayerFriendService's cache first and go
 * to the server only when the cache has no match.
 */
using UnityEngine;
using System;
using Cyterix;

public class InviteCodeService : InstanceService< InviteCodeService >
{
    public const int InviteCodeLength = 9;
    public const int InviteCodeSplitMaxLength = 3;

    public delegate void OnSearchPlayerFunptr( PlayerFriendService.playerFriendBasicInfo result_player_basic_info );
    /// <summary>
    /// Called from two places: straight away on a cache hit in SearchPlayerByInviteCode, and later
    /// from the server reply in OnSearchPlayerByInviteCode.
    /// </summary>
    public OnSearchPlayerFunptr OnSearchPlayerEnd;
    public delegate void OnSendInviteCodeFunPtr();
    public OnSendInviteCodeFunPtr OnSendInviteCodeEnd;
    public delegate void OnGetInviteRewardFunPtr(int invite_reward_id);
    public OnGetInviteRewardFunPtr OnGetInviteRewardEnd;
    public delegate void OnOpenInputInviteCodeUIFupPtr(string inviteCode, InputInviteCodeUIComp.OnOkButtonClickFunPtr OnOkButtonClick);

    /// <summary>
    /// The service never builds this UI itself; OpenInputInviteCodeUI only forwards to whoever set
    /// this field, so with no subscriber that call does nothing.
    /// </summary>
    public OnOpenInputInviteCodeUIFupPtr OnOpenInputInviteCodeUI;
    public delegate void OnChangeInviteSuccessCountFunPtr();
    /// <summary>
    /// Fires only when a reward claim fails with InviteSucceessCountNotEnough and the server also
    /// sends the current count.
    /// </summary>
    public OnChangeInviteSuccessCountFunPtr OnChangeInviteSuccessCount;


  protected override void OnInit()
  {
    // When no SmartFoxService instance exists, registration is skipped and none of the three reply
    // handlers below will ever run.
    if ( !InstanceService< SmartFoxService >.IsNull() )
    {
      SmartFoxService.Instance.RegisterMessageHandler( CyterixConvert.ConvertCustomEnum< MessageType >( CustomMessageType.EVENT_SEND_INVITE_CODE ), OnSendInviteCode );
      SmartFoxService.Instance.RegisterMessageHandler( CyterixConvert.ConvertCustomEnum< MessageType >( CustomMessageType.EVENT_GET_INVITE_REWARD ), OnGetInviteReward);
      SmartFoxService.Instance.RegisterMessageHandler( CyterixConvert.ConvertCustomEnum< MessageType >( CustomMessageType.EVENT_SEARCH_PLAYER_BY_INVITE_CODE ), OnSearchPlayerByInviteCode);
    }
  }

  protected override void OnCompDestroy()
  {
    // Removes the same three handlers OnInit added, so no reply reaches this service after it is
    // destroyed.
    if ( !InstanceService< SmartFoxService >.IsNull() )
    {
      SmartFoxService.Instance.UnRegisterMessageHandler( CyterixConvert.ConvertCustomEnum< MessageType >( CustomMessageType.EVENT_SEND_INVITE_CODE ), OnSendInviteCode );
      SmartFoxService.Instance.UnRegisterMessageHandler( CyterixConvert.ConvertCustomEnum< MessageType >( CustomMessageType.EVENT_GET_INVITE_REWARD ), OnGetInviteReward );
      SmartFoxService.Instance.UnRegisterMessageHandler( CyterixConvert.ConvertCustomEnum< MessageType >( CustomMessageType.EVENT_SEARCH_PLAYER_BY_INVITE_CODE ), OnSearchPlayerByInviteCode );
    }
  }

  public void SendInviteCode( string InviteCode)
  {
        // When no network service exists, the request is dropped without any message, and no reply
        // or callback follows.
        if(!InstanceService< INetworkService >.IsNull())
        {
            var obj = new SendInviteCodeRequest();
            obj.player_invite_code = InviteCode;
            NetworkService.Instance.SendServerMessage(obj);
        }

  }

  void OnSendInviteCode( CyterixMessageObject mo)
  {
        // The waiting box is hidden before the type check, so it closes on success, on errors and
        // even on a reply of an unexpected type.
        GameMessageBox.Instance.Hide( GameMessage.Waiting );
        var obj = mo as SendInviteCodeResponse;
        if(obj != null)
        {
           switch(obj.error_code)
           {
           // On success, listeners are told first, then the reward window shows the count and the
           // resource text from RewardService. Last, the accepted code and the granted resource
           // are written into the local player record.
           case 0:
            {
                if (OnSendInviteCodeEnd != null)
                {
                    OnSendInviteCodeEnd();
                }
		        var rewardItem = RewardService.Instance.GetRewardInfo( ItemType.resource, (int)obj.type );
		        var text = NameConvention.GetMessageStr( TextConfig.SuccessInputInviteCode, false, obj.count, rewardItem.Text );

		        ReceiveRewardWindowComp.Instance().ShowRewardData( rewardItem, text, GuiState.zoom_in_small_to_normal_enable, null );

                PlayerDataService.Instance.SelfPlayerData.PlayerMisc.inputted_invite_code = obj.player_invite_code;
		        PlayerDataService.Instance.AddSelfResource( obj.type, obj.count );
            }
            break;
           default:
           {
                // 60023 is the only error code that also fires OnSendInviteCodeEnd. Every error
                // shows a warning whose text is looked up by the error code.
                if (obj.error_code == 60023 && OnSendInviteCodeEnd != null)
                {
                    OnSendInviteCodeEnd();
                }
                GameMessageBox.Instance.Show( NameConvention.GetMessageStr( obj.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning );
           }
            break;
            }
        }
  }

  public void GetInviteReward( int inviteRewardId)
  {
        if(!InstanceService< INetworkService >.IsNull())
        {
            var obj = new GetInviteRewardRequest();
            obj.invite_reward_id = inviteRewardId;
            NetworkService.Instance.SendServerMessage(obj );
        }
  }

  void OnGetInviteReward( CyterixMessageObject mo )
  {
        GameMessageBox.Instance.Hide( GameMessage.Waiting );
        var obj = mo as GetInviteRewardResponse;
        if(obj != null)
        {
            // error_code comes as a comma-separated string. Element 0 is the result (a value of 0
            // means success). For InviteSucceessCountNotEnough, element 1 carries the player's
            // current success count.
            var errorCode = CyterixConvert.ToIntArray(obj.error_code, ',');
            if(errorCode[0] == 0)
            {
                if(OnGetInviteRewardEnd != null)
                {
                    OnGetInviteRewardEnd(obj.invite_reward_id);
                }
                // The invite_reward row supplies the reward type and display count, while
                // obj.value is passed to GetRewardInfo. A row of type invalid shows no message,
                // but the id is still recorded as claimed.
                var table = TableService.Instance.GetTable( typeof( invite_reward ) );
                var row = (invite_reward.row)table.Find( obj.invite_reward_id);

                var item = RewardService.Instance.GetRewardInfo( row.type, obj.value );

                if(row.type != ItemType.invalid)
                {
                    var text = NameConvention.GetMessageStr( TextConfig.SuccessGetInviteReward, false, row.value_count, item.Text );
                    GameMessageBox.Instance.Show( text, GameMessageBox.Type.ok);
                }

                // receive_invite_reward is a comma-separated list of claimed ids, and a comma is
                // added only when the list is not empty. For example, "" becomes "3", and then
                // "3,7".
                if(PlayerDataService.Instance.SelfPlayerData.PlayerMisc.receive_invite_reward.Length > 0)
                {
                    PlayerDataService.Instance.SelfPlayerData.PlayerMisc.receive_invite_reward += ",";
                }

                PlayerDataService.Instance.SelfPlayerData.PlayerMisc.receive_invite_reward += obj.invite_reward_id;
            }
            else
            {
                switch((ErrorType)errorCode[0])
                {
                // An already-claimed reward still counts as done for listeners, so the UI can mark
                // it claimed; the warning below is still shown.
                case ErrorType.HasGetThisInviteReward:
                    {
                        if(OnGetInviteRewardEnd != null)
                        {
                            OnGetInviteRewardEnd(obj.invite_reward_id);
                        }
                    }
                    break;
                case ErrorType.InviteSucceessCountNotEnough:
                    {
                        // The local count is overwritten only when the server sent a second
                        // number.
                        if(errorCode.Length > 1)
                        {
                            PlayerDataService.Instance.SelfPlayerData.PlayerMisc.invite_success_count = errorCode[1];
                            if( OnChangeInviteSuccessCount != null)
                            {
                                OnChangeInviteSuccessCount();
                            }
                        }
                    }
                    break;
                }
                // Shown for every nonzero code, including the two cases handled above.
                GameMessageBox.Instance.Show( NameConvention.GetMessageStr( errorCode[0]), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning );
            }

        }
  }

  public void SearchPlayerByInviteCode( string playerInviteCode )
  {
        // Searching for your own code shows a warning and sends no request.
        if(PlayerDataService.Instance.SelfPlayerData.CurrentPlayerData.invite_code.Equals(playerInviteCode))
        {
            GameMessageBox.Instance.Show( NameConvention.GetMessageStr( TextConfig.InviteCodeIsSelf, false ), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning );
        }
        else
        {
            // A cached result answers at once, with no server round trip.
            var playerInfo = PlayerFriendService.Instance.GetSearchedPlayerBasicInfo(playerInviteCode);
            if(playerInfo != null)
            {
                if(OnSearchPlayerEnd != null)
                {
                    OnSearchPlayerEnd( playerInfo );
                }
            }
            else if(!InstanceService< INetworkService >.IsNull())
            {
                var obj = new SearchPlayerByInviteCodeRequest();
                obj.player_inviter_code = playerInviteCode;
                NetworkService.Instance.SendServerMessage( obj );
            }
        }
  }

  void OnSearchPlayerByInviteCode( CyterixMessageObject mo)
  {
      GameMessageBox.Instance.Hide( GameMessage.Waiting );
      var obj = mo as SearchPlayerByInviteCodeResponse;
      if(obj != null)
      {
        switch(obj.error_code)
        {
        case 0:
            {
                // The result is cached only when a listener is set. With no listener it is thrown
                // away, and the next search for that code goes to the server again.
                if(OnSearchPlayerEnd != null)
                {
                    PlayerFriendService.Instance.SearchedPlayerBasicInfo = obj.result_player_basic_info;
                    PlayerFriendService.Instance.AddSearchedPlayerBasicInfo( obj.result_player_basic_info );
                    OnSearchPlayerEnd( obj.result_player_basic_info );
                }
            }
            break;
        // Error 60010 gets its own fixed text instead of the text looked up by error code.
        case 60010:
            {
                GameMessageBox.Instance.Show( NameConvention.GetMessageStr( TextConfig.InviteCodeHasNoPlayer, false ), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning );
            }
            break;
        default:
            {
                GameMessageBox.Instance.Show( NameConvention.GetMessageStr( obj.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning );
            }
            break;
        }
      }
  }

  public void OpenInputInviteCodeUI( string inviteCode, InputInviteCodeUIComp.OnOkButtonClickFunPtr onOkButtonClick)
  {
         if(OnOpenInputInviteCodeUI != null)
         {
             OnOpenInputInviteCodeUI(inviteCode, onOkButtonClick);
         }
  }
}
