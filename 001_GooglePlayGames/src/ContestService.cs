/*
 * Requests contest data from the server and passes the answers to listeners through two delegate
 * fields. AskContestJoin sends the join request. OnContestJoin refreshes the table rows received,
 * stores the enemy account id, shows any error text and then tells the listener whether the join
 * succeeded. Contest list replies go to OnContestListFinish, or show a warning when the list is
 * null.
 */
using Cyterix;
using UnityEngine;
using System.Collections.Generic;

public class ContestService : InstanceService<ContestService>
{
	public class ContestListItem
	{
		public int contest_id;
		public string name;
		public string content;
		public int action_point;
	}

	public delegate void OnContestListFinishFunPtr(ContestListItem contests);
	public delegate void OnContestJoinFinishFunPtr(bool succeed);

	/// <summary>
	/// Created in OnInit, so AskContestJoin must not run before init. Its ids are sent as
	/// ignore_account.
	/// </summary>
	private List<int> mIgnoreAccount;
	public OnContestListFinishFunPtr OnContestListFinish;
	public OnContestJoinFinishFunPtr OnContestJoinFinish;

	protected override void OnConstructor ()
	{
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( CustomMessageType.ContestList ), OnContestList);
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( CustomMessageType.ContestJoin ), OnContestJoin );
	}

	protected override void OnInit ()
	{
		mIgnoreAccount = new List<int>();
	}

	private void OnContestList( CyterixMessageObject mo )
	{
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);

		ContestListResponse response = (ContestListResponse) mo;

		// A null contests field is the only case that shows the warning, and the listener is not
		// called then.
		if( response.contests != null )
		{
			if( OnContestListFinish != null )
			{
				OnContestListFinish( response.contests );
			}
		}
		else
		{
			InstanceService<GameMessageBox>.Instance.Show("Cant find another Opponent!!!", GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
		}
	}

	private void OnContestJoin( CyterixMessageObject mo )
	{
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
		MonoBehaviour.print("ContestService - OnContestJoin");
		ContestJoinResponse response = (ContestJoinResponse) mo;

		// Success depends only on error_message. A value of -1 leaves it true, and any other value
		// makes it false, even when player data arrived.
		bool bSucceed = true;
		if( response.player_info != null )
		{
			foreach( TableService.TableInfo a_tb in response.player_info )
			{
				TableService.Table tb = a_tb.GetTable();
				foreach( TableService.TableRow row in a_tb.GetTableRows() )
				{
					tb.RefreshRow(row);
				}
			}
			InstanceService<PlayerDataService>.Instance.EnemyPlayerData.SetAccoundId(response.enemy_id);
		}
		if( response.error_message != -1 )
		{
			bSucceed = false;
			InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(response.error_message), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
		}
		
		if( OnContestJoinFinish != null )
		{
			OnContestJoinFinish( bSucceed );
		}
	}

	public void AskContestJoin(int ContestID)
	{
		ContestJoinRequest mo = new ContestJoinRequest();
		mo.contest_id = ContestID;
		mo.player_level = 1;
		mo.ignore_account = mIgnoreAccount.ToArray();
		NetworkService.Instance.SendServerMessage( mo );
	}
}
