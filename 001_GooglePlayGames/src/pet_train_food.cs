/*
 * Lists the training foods a pet may eat: five single id columns, food1 to food5, and a
 * comma-separated list in food6. isOkToTrain checks an id against one slot. GetTrainFoodData
 * resolves slots 0 to 4 to item_train rows through ItemService and caches each one in a five-slot
 * array.
 */
using Cyterix;
using static Cyterix.TableService;

public class pet_train_food : Table
{
	public class row : TableRow
	{
		#region db field
		public int id;
		public int food1 = 0;							//可以品嚐的糧食編號1
		public int food2 = 0;							//可以品嚐的糧食編號2
		public int food3 = 0;							//可以品嚐的糧食編號3
		public int food4 = 0;							//可以品嚐的糧食編號4
		public int food5 = 0;							//可以品嚐的糧食編號5
		public string food6;							//可以品嚐的糧食
		
		int[] mFoodIds;
		item_train.row[] mItemTrainRows = new item_train.row[5];
		#endregion db field

		public override object GetKey()
		{
            return id;
		}
		
		public int[] FoodIds
		{
			get
			{
				if( null == mFoodIds )
				{
					// Parsed once on first read, with each token read by int.Parse. Example:
					// "12,15" gives [12, 15]. An empty food6 leaves FoodIds null.
					if( false == string.IsNullOrEmpty(food6) )
					{
						string[] arrayToken = food6.Split(',');
						int length = arrayToken.Length;
						mFoodIds = new int[length];
						for( int i = 0; i < length; ++i )
						{
							mFoodIds[i] = int.Parse(arrayToken[i]);
						}
					}
				}
				
				return mFoodIds;
			}
		}
		
		public bool isOkToTrain( int item_train_id , int index ) 
		{
			switch( index)
			{
				case 0	: return item_train_id == food1;
				case 1	: return item_train_id == food2;
				case 2	: return item_train_id == food3;
				case 3	: return item_train_id == food4;
				case 4	: return item_train_id == food5; 
				case 5	:
					// Slot 5 checks the food6 list. It returns false up front when food6 is empty,
					// before FoodIds is touched.
					if( string.IsNullOrEmpty(food6) )
						return false;
					int length = FoodIds.Length;
					for( int i = 0; i < length; ++i)
					{
						if( FoodIds[i] == item_train_id)
							return true;
					}
					return false;
				default : return false;
			}
		}

		public int GetTrainFoodId( int idx )
		{
			switch( idx )
			{
				case 0 :
					return food1;
				case 1 :
					return food2;
				case 2 :
					return food3;
				case 3 :
					return food4;
				case 4 :
					return food5;
				default :
					return 0;
			}
		}

		public item_train.row GetTrainFoodData( int idx )
		{
			// Indexes 5 and above return null, since slot 5 has no single id and is not cached. A
			// null lookup result is fetched again on the next call.
			if( idx >= mItemTrainRows.Length )
				return null;

			if( null == mItemTrainRows[ idx ] )
				mItemTrainRows[ idx ] = InstanceService<ItemService>.Instance.GetmItemTrainTableRow( GetTrainFoodId(idx) );
			return mItemTrainRows[idx];
		}
	}

	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	public override TableRow CreateTableRow()
	{
		return new row();
	}
}
