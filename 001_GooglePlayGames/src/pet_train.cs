/*
 * Maps a training id to the training item a pet may eat at each star level from 1 to 9.
 */
using Cyterix;
using static Cyterix.TableService;

public class pet_train : Table
{
	public class row : TableRow
	{
		#region db field
		public int id;									// id
		public int star1_nf;							// star1怪物可食用的养成物道具编号
		public int star2_nf;							// star2怪物可食用的养成物道具编号
		public int star3_nf;							// star3怪物可食用的养成物道具编号
		public int star4_nf;							// star4怪物可食用的养成物道具编号
		public int star5_nf;							// star5怪物可食用的养成物道具编号
		public int star6_nf;							// star6怪物可食用的养成物道具编号
		public int star7_nf;							// star7怪物可食用的养成物道具编号
		public int star8_nf;							// star8怪物可食用的养成物道具编号
		public int star9_nf;							// star9怪物可食用的养成物道具编号
		#endregion db field

		public override object GetKey()
		{
            return id;
		}
		
		public int GetTrainFoodId( int star_level )
		{
			// Stars 1 through 9 pick the matching column, so 3 returns star3_nf. Any other value,
			// including 0 or 10, returns 0.
			switch( star_level )
			{
				case 1 :
					return star1_nf;
				case 2 :
					return star2_nf;
				case 3 :
					return star3_nf;
				case 4 :
					return star4_nf;
				case 5 :
					return star5_nf;
				case 6 :
					return star6_nf;
				case 7 :
					return star7_nf;
				case 8 :
					return star8_nf;
				case 9 :
					return star9_nf;
				default :
					return 0;
			}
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
