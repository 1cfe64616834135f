/*
 * Mission rows hold the stored mission columns and derive related data lazily: monster atlas and
 * enemy data objects, the scene row, the place image name, the boss pet row and the display name.
 * Each derived value is computed on first read and cached in a private field. HasTeachEvent is the
 * exception: it walks the mission event chain through MissionEventService on every read. Name
 * depends on BossPetRow, which depends on GetEnemyData.
 */
using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// 任务表
/// </summary>
public class mission : Table
{
    public mission()
    {
    }
    /// <summary>
    /// TableRow是该表格中行的基类型。<p>
    /// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
    /// </summary>
    override public TableRow CreateTableRow() { return new row(); }

    /// <summary>
    /// 该table里的行类型。
    /// </summary>
    public class row : TableRow
    {
        #region db field
        public int id;
        public int place_id;
        public MissionType mission_type;
        public int start_event_id;
        public int reward_id;
        public int action_point;
        public MissionLimitType limit_type;
        public int limit_count;
        public string progress;
        public int text_id;
        public string ref_value;
        public int scene_id;

        #endregion db field

        private MonsterAtlas mMonsterAtlas;

        /// <summary>
        /// 怪物图鉴数据
        /// </summary>
        public MonsterAtlas GetMonsterAtlas()
        {
            // Built once from ref_value and reused, so later changes to ref_value are not
            // reflected.
            mMonsterAtlas = mMonsterAtlas ?? new MonsterAtlas(ref_value);
            return mMonsterAtlas;
        }

        private MissionEnemyData mEnemyData;
        /// <summary>
        /// 获取任务关卡敌人数据
        /// </summary>
        public MissionEnemyData GetEnemyData()
        {
            // Created once from id and start_event_id. BossPetRow reads its LastBoss entry.
            mEnemyData = mEnemyData ?? new MissionEnemyData( id , start_event_id );
            return mEnemyData;
        }

        /// <summary>
        /// 判断任务中是否存在教学对白（新手引导）
        /// </summary>
        public bool HasTeachEvent
        {
            get { 
                // Starts from the event returned for this mission and follows GetNextMissionEvent
                // until it returns null. Returns true as soon as a Teach event is seen.
                mission_event.row ev = Singleton<MissionEventService>.Instance.GetNextMissionEvent(this);
                int breakSize = 0;
                while( ev != null )
                {
                    if (ev.type == MissionEventType.Teach)
                    {
                        return true;
                    }

                    ev = Singleton<MissionEventService>.Instance.GetNextMissionEvent(ev);
                    breakSize++;
                    // After more than 1000 steps the walk logs an error and stops, and the
                    // property returns false. This keeps a looping event chain from hanging.
                    if( breakSize > 1000 ){
                        CyterixDebug.Log( CyterixDebug.Type.Script , CyterixDebug.Level.Error , "mission id: " + id + " mission event over 1000" , null , true , false );
                        break;
                    }
                }
                    
                return false;
            }
        }

		public override object GetKey()
		{
            return id;
		}

        private scene.row mSceneRow;
        /// <summary>
        /// 获取场景行数据.
        /// </summary>
        public scene.row SceneRow
        {
            get
            {
                if (null == mSceneRow)
                {
                    Table table = InstanceService<TableService>.Instance.GetTable(typeof(scene));  
                    // The as cast gives null when the row is missing or of another type, and a
                    // null result is looked up again on the next read.
                    mSceneRow = table.Find(scene_id) as scene.row;
                }
                return mSceneRow;
            }
        }

        private string mPlaceImage = string.Empty;
        /// <summary>
        /// 取得所标示地点的贴图名称
        /// </summary>
        public string PlaceImage
        {
            get { 
                // ELITE missions skip the lookup and return an empty string. Example: area_id 3
                // and place_id 12 give "i_class03_12", with each number zero-padded to at least
                // two digits.
                if( string.IsNullOrEmpty (mPlaceImage) && mission_type != MissionType.ELITE )
                {
                    Table table = InstanceService<TableService>.Instance.GetTable( typeof(place) );
                    place.row row = ( place.row )table.Find( place_id );
                    mPlaceImage = string.Format( "i_class{0:00}_{1:00}" , row.area_id , place_id );
                }
                return mPlaceImage;
            }
        }

        private pet.row mBossPetRow;
        public pet.row BossPetRow
        {
            get 
            {
                if ( null == mBossPetRow )
                {
                    // Uses the pet id of the last boss in this mission's enemy data.
                    MissionEnemyData.EnemyInfo enemy_info = GetEnemyData().LastBoss;
                    mBossPetRow = InstanceService<PetService>.Instance.GetPetTableRow ( enemy_info.petId );
                }
                return mBossPetRow;
            }
        }

        private string mName = string.Empty;
        /// <summary>
        /// 任务名稱
        /// </summary>
        public string Name
        {
            get {
                if (string.IsNullOrEmpty(mName))
                {
                    // An ELITE mission without a text id takes the boss pet's localized name, or
                    // an empty string when no boss pet row is found. An empty name is rebuilt on
                    // every read.
                    if ( mission_type == MissionType.ELITE && text_id == 0 )
                    {
                        pet.row col = BossPetRow;
                        mName = col != null ? Singleton<TextService>.Instance.GetText(col.text) : string.Empty;
                    }
                    else
                    {
                        mName = Singleton<TextService>.Instance.GetText(text_id);
                    }
                }
              
                return mName;
            }
        }

    }
}
