using Cyterix;


// 怪物属性接口
public class MonsterData
{
    /// <summary>
    /// 怪物的id
    /// </summary>
    public int monster_id;
    /// <summary>
    /// 最大血量
    /// </summary>
    public int maxHp;
    /// <summary>
    /// 现在血量
    /// </summary>
    public int nowHp;
    /// <summary>
    /// 等级
    /// </summary>
    public int lv;
    /// <summary>
    /// 稀有度(几星)
    /// </summary>
    public int rank;
    /// <summary>
    /// ui显示的时候数据比较繁琐所以用具体类型实现，这样可以代码安全
    /// </summary>
    public PetData petData;
    /// <summary>
    /// ui显示数据
    /// </summary>
    public IMonsterUiData uiData;
    /// <summary>
    /// 增加的宠物经验的数据
    /// </summary>
    public AddExpPetData addExpPetData;
    /// <summary>
    /// 宠物改性
    /// </summary>
    public ChangeAttitudeData changeAttitudeData;
    /// <summary>
    /// 初始化的时候判断是否该播放特效
    /// </summary>
    public bool isWantPlayEffect;
    /// <summary>
    /// 用来判定当前宠物是否使用中
    /// </summary>
    public bool hasJoined;
    /// <summary>
    /// 用来标示当前宠物是否被选中
    /// </summary>
    public bool isSelected;
    /// <summary>
    /// 是否屏蔽当前宠物，不允许选择
    /// </summary>
    public bool isExcludeSpecifyPet;
    /// <summary>
    /// 清除UI上的某些数据,类似强制清除
    /// </summary>
    public void ClearUIData()
    {
        // addExpPetData and changeAttitudeData must not be null before this is called.
        uiData = null;
        addExpPetData.exp = 0;
        addExpPetData.maxExp = 0;
        addExpPetData.level = 0;
        changeAttitudeData.beforeAttitudeRow = null;
    }
}
