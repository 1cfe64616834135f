/*
 * Pet rows hold a monster's text ids, element, race, skill ids, model and training links, and
 * implement IItem so pets can appear where items do. Text, comment, icon and tip info are built on
 * first use and cached in private fields. Each skill row property looks up the skill table by its
 * id once and caches the row it finds. Pets report sell type 0, sell value 0 and Rare.None.
 */
using Cyterix;
using static Cyterix.TableService;

public class pet : Table
{
	public pet()
	{
	}

	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	override public TableRow CreateTableRow()
	{
		return new row();
	}

	/// <summary>
	/// 该table里的行类型。
	/// </summary>
	public class row : TableRow , IItem
	{
		#region db field
		public int id = -1;
		public int text = -1;
		public int comment = 0;						//怪物介紹
		public int skill_group_id = 0;
		public Element element;						//屬性 
		public Race race = Race.none;						//種族
		public int atk_skill_id = 0;
		public int magic_skill_id = 0;
		public int buff_skill_id = 0;
		public int ultra_skill_id = 0;
		public int coop_skill_id = 0;
		public int front_special_skill_id = 0;
		public int back_special_skill_id = 0;
		public int model_id = 0;
		public int b_model_id = 0;
		public BodySize body_size = BodySize.none;						//怪物大小
		public ModelType model_type = ModelType.none;			//模型类型
		public int story_text = 0;						//故事文字
		public int pet_train_id = 0;
		public int p_group_id = 0;						//個性組別
		public int max_equip_count = 0;					//可装备卡数量上限
		public int personality_group_id = 0;			//个性的

		public GradeType _grade;						//等級
		
		#endregion db field
		
		#region IItem 成员

		ItemType IItem.Type
		{
			get { return ItemType.pet;}
		}

		string IItem.Text
		{
			get 
			{
				if (string.IsNullOrEmpty(mName))
				{
					mName = Singleton<TextService>.Instance.GetText ( text );
				}

				return mName; 
			}
		}
		string IItem.Comment(ShowCommonType showType)
		{
			// The showType argument is ignored: the same cached comment text is returned for every
			// type.
			if (string.IsNullOrEmpty(mContent))
			{
				mContent = Singleton<TextService>.Instance.GetText ( comment );
			}
			return mContent;
		}
		string IItem.Icon
		{
			get
			{
				if (string.IsNullOrEmpty(mIcon))
				{
					// The icon is derived from model_id, not id as in the item tables.
					mIcon = NameConvention.GetPetHeadTextureName(model_id);
				}
				return mIcon; 
			}
		}
        string IItem.TipInfo(int count)
        {
			// Built once and reused, so count has no effect on pet tips. The element value is
			// added to SYS_enemy_ElementType_1, and the race value minus one is added to
			// SYS_enemy_SquadType_1, so a race whose value is 1 reads the first squad-type text.
			if (string.IsNullOrEmpty(mInfo))
			{
				// e  g :　[ 無屬性 : 亡靈族 ]
				string e = Singleton<TextService>.Instance.GetText( stringKey.SYS_enemy_ElementType_1 + (int)element );
				string r = Singleton<TextService>.Instance.GetText( stringKey.SYS_enemy_SquadType_1 + (int)race - 1 );

				mInfo = string.Format( Singleton<TextService>.Instance.GetText( stringKey.SYS_PetGradeDescriptionFormat ), e, r, Grade );
			}
			return mInfo;
        }
		int IItem.ID
		{
			get
			{
				return id;
			}
		}
		int IItem.SellType 
		{ 
			get { return 0; }
		}
		int IItem.SellValue 
		{ 
			get { return 0; }
		}
		Rare IItem.Rarity 
		{ 
			get { return Rare.None; }
		}
		#endregion IItem 成员

		public override object GetKey()
		{
            return id;
		}
		
		private skill.row mAtkSkillRow;
		private skill.row mMagicSkillRow;
		private skill.row mBuffSkillRow;
		private skill.row mUltraSkillRow;
		private skill.row mCoopSkillRow;
		
		public GradeType Grade 
		{ 
			get { return _grade; } 
		}

		public int GetSpecialSkillID()
		{
			// The front special skill wins when it is non-zero. Otherwise the back id is returned,
			// and that may itself be 0.
			if (front_special_skill_id != 0) return front_special_skill_id;
			return back_special_skill_id;
		}

		#region SkillRowInterface
		public skill.row AtkSkillRow 
		{ 
			get { 
				// The skill table lookup runs once per property; if Find returns null, the lookup
				// repeats on the next read. The other skill row properties follow the same pattern
				// with their own id column.
				if( null == mAtkSkillRow )
				{
					Table table = InstanceService<TableService>.Instance.GetTable(typeof(skill));
					mAtkSkillRow = (skill.row)table.Find(atk_skill_id);
				}
				return mAtkSkillRow;
			} 
		}
		public skill.row MagicSkillRow 
		{ 
			get { 
				if( null == mMagicSkillRow )
				{
					Table table = InstanceService<TableService>.Instance.GetTable(typeof(skill));
					mMagicSkillRow = (skill.row)table.Find(magic_skill_id);
				}
				return mMagicSkillRow;
			}
		}
		public skill.row BuffSkillRow 
		{ 
			get { 
				if( null == mBuffSkillRow )
				{
					Table table = InstanceService<TableService>.Instance.GetTable(typeof(skill));
					mBuffSkillRow = (skill.row)table.Find(buff_skill_id);
				}
				return mBuffSkillRow;
			}
		}
		public skill.row UltraSkillRow 
		{ 
			get { 
				if( null == mUltraSkillRow )
				{
					Table table = InstanceService<TableService>.Instance.GetTable(typeof(skill));
					mUltraSkillRow = (skill.row)table.Find(ultra_skill_id);
				}
				return mUltraSkillRow;
			}
		}
		public skill.row CoopSkillRow 
		{ 
			get { 
				if( null == mCoopSkillRow )
				{
					Table table = InstanceService<TableService>.Instance.GetTable(typeof(skill));
					mCoopSkillRow = (skill.row)table.Find(coop_skill_id);
				}
				return mCoopSkillRow;
			}
		}
		#endregion SkillRowInterface
				
		string mName;
		string mContent;
		string mIcon;
		string mInfo;
	}
}
