/*
 * Debug hooks fired by number keys on release. Key 1 adds items 1 and 2 to the Reward_List widget,
 * key 2 refreshes its items and key 3 fires the Test1 GUI event. Key 4 and the other overrides are
 * empty.
 */
using UnityEngine;
using Cyterix;

public class TestComp : AdvanceComponent
{
	protected override void OnConstructor()
	{
	}

	private void OnPlayAnimationFinish( GuiState state )
	{
	}

	protected override void OnInit()
	{
	}

	protected override void OnUpdate( float dt )
	{
		if( Input.GetKeyUp( "1" ) )
		{
			// The cast requires the widget to be a ListBox.
			ListBox tItemList = (ListBox) InstanceService< GuiService >.Instance.GetWidget( "Reward_List" );
			tItemList.AddItem( 1 );
			tItemList.AddItem( 2 );
		}

		if( Input.GetKeyUp( "2" ) )
		{
			ListBox tItemList = (ListBox) InstanceService< GuiService >.Instance.GetWidget( "Reward_List" );
			tItemList.UpdateAllItem();
		}

		if( Input.GetKeyUp( "3" ) )
		{
			InstanceService< GuiService >.Instance.TriggerGuiEvent( "Test1", 1, true );
		}

		if( Input.GetKeyUp( "4" ) )
		{
		}
	}
}
