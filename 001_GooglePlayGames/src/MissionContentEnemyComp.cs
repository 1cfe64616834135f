using UnityEngine;
using Cyterix;

/// <summary>
/// 任務內容敵人元件
/// </summary>
class MissionContentEnemyComp : CyterixComponent
{
    /// <summary>
    /// 敵人資訊
    /// </summary>
    MissionEnemyData.EnemyInfo mEnemyInfo;
    /// <summary>
    /// 資訊按鈕
    /// </summary>
    Button mInfoButton;
    /// <summary>
    /// Boss圖示
    /// </summary>
    private Image mBossImage;
    /// <summary>
    /// 寵物圖示元件
    /// </summary>
    PetIconComp mIconComp;

    protected override void OnConstructor()
    {
        mInfoButton = GetComponent<Button>();
        mIconComp = mInfoButton.GetChild("Grid").GetComponent<PetIconComp>();
        mBossImage = (Image)mInfoButton.GetChild("BossIcon");
    }

    /// <summary>
    /// 設定敵人資訊
    /// </summary>
    /// <param name="enemyInfo"></param>
    public void SetEnemyInfo(MissionEnemyData.EnemyInfo enemyInfo)
    {
        // Kept so the info button can refer back to the shown enemy.
        mEnemyInfo = enemyInfo;
        // The boss mark shows only for enemies flagged as boss.
        mBossImage.IsVisible = mEnemyInfo.isBoss;
        mIconComp.SetPetInfo(enemyInfo);
        // Setting info always makes the slot visible; unused slots are hidden through
        // SetVisible(false).
        SetVisible(true);
    }

    /// <summary>
    /// 是否顯示
    /// </summary>
    /// <param name="isVisible"></param>
    public void SetVisible(bool isVisible)
    {
        mInfoButton.IsVisible = isVisible;
    }

}
