/*
 * Holds one player item: the constructor stores its id and row, then derives the texture name from
 * the row's item_id, and read-only properties expose all three.
 */
using Cyterix;

public class ItemData
{
	/// <summary>
	/// 因為PlayerItemRow也會有ItemType, 而ItemRow則是每個item會給唯一編碼.
	/// 在這裡住存ProuectRow方便取用.
	/// </summary>
	private player_item.row mPlayerItemRow;

	/// <summary>
	/// 玩家道具ID
	/// 做為Serverside與Clientside溝通的識別.
	/// </summary>
	private int mPlayerItemID;

	private string mItemTextureName = string.Empty;

	/// <summary>
	/// This form leaves the id at zero, the row null and the texture name empty.
	/// </summary>
	public ItemData()
	{

	}

	public ItemData(int playerItemid, player_item.row playerItemRow)
	{
		mPlayerItemID = playerItemid;


		mPlayerItemRow = playerItemRow;
		// playerItemRow must be non-null here because its item_id is read.
		mItemTextureName = NameConvention.GetItemTextureName (playerItemRow.item_id);
	}

	public int PlayerItemID { get { return mPlayerItemID; } }

	public string ItemTextureName { get { return mItemTextureName; } }

	public player_item.row PlayerItemRow { get { return mPlayerItemRow; } }
}
