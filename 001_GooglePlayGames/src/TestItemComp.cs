/*
 * Item component whose constructor, data-refresh and update hooks are all empty.
 */
using UnityEngine;
using Cyterix;

public class TestItemComp : AdvanceComponent
{

	protected override void OnConstructor()
	{
	}

	private void OnRefreshData( object obj )
	{
	}
	
	protected override void OnUpdate( float dt )
	{
	}
}
