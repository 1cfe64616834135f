/*
 * Holds the player's adventure progress rows and loads the current account's rows into that table
 * through a coroutine query. Lookups by sub id read the first row of the matching table category,
 * and the completion and reward checks build on that lookup. LoadData skips the query when rows
 * are already present, unless a reload is requested.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// @servicebrief: 玩家冒險事件系統表相關跟
/// </summary>
public class PlayerAdventureService : InstanceService<PlayerAdventureService>
{
    private TableService.Table mPlayerAdvTable;
    /// <summary>
    /// Read from the SmartFoxService instance on every access; the value is not stored.
    /// </summary>
    public int SelfAccountId { get { return InstanceService<SmartFoxService>.Instance.AccountId; } }

    public TableService.Table PlayerTable
    {
        get { return mPlayerAdvTable; }
    }

    #region Override

    protected override void OnConstructor()
    {
        mPlayerAdvTable = TableService.Instance.GetTable(typeof(player_adventure));
    }

    #endregion
    #region loaddata
    /// <summary>
    /// The query text is the account filter followed by any extra condition. Once the select
    /// coroutine finishes, each selected row is refreshed into the table.
    /// </summary>
    protected IEnumerator WaitForLoadData(int account_id, string condition = "")//default to self
    {
        string query = CyterixConvert.StringFormat("account_id={0} {1};", account_id, condition);//建立query
        yield return StartCoroutine(PlayerTable.WaitForSelect(query));//搜尋依據無DB的table整理出服勤的rows
        foreach (TableService.TableRow row in PlayerTable.SelectRows)
        {
            PlayerTable.RefreshRow(row);
        }
    }

    /// <summary>
    /// Ends without querying when the table was never obtained, or when it already holds rows and
    /// no reload is requested.
    /// </summary>
    public IEnumerator LoadData(bool isReload = false)
    {
        if (mPlayerAdvTable == null)
            yield break;

        if (isReload == false && mPlayerAdvTable.Count > 0)
            yield break;

        yield return StartCoroutine(WaitForLoadData(SelfAccountId));
    }

    /// <summary>
    /// Yields nothing when the table is missing. Rows are produced lazily as the caller iterates.
    /// </summary>
    public IEnumerable<player_adventure.row> GetSelfDataEnumerator()
    {
        if(mPlayerAdvTable != null)
            foreach (player_adventure.row row in mPlayerAdvTable.GetAllTableRow())
            {
                yield return row;
            }
    }
    #endregion

    protected override void OnCompDestroy()
    {
    }

    #region 小紅點

    /// <summary>
    /// main 更新小紅點狀態
    /// </summary>
    /// <param name="main_id"></param>
    /// <returns></returns>
    public bool HasNew(int main_id)
    {
        if (!InstanceService<StageService>.IsNull())
            //是否有對應的地區新獎勵RedDot
            return false;
        return false;
    }

    #endregion

    #region helper
    /// <summary>
    /// 是否已經完成
    /// </summary>
    /// <param name="sub_id"></param>
    /// <returns></returns>
    public bool IsClear(int sub_id)
    {
        // A missing row counts as not cleared.
        player_adventure.row find = Find(sub_id);
        if (find != null && find.is_completed)
            return true;
        return false;
    }

    /// <summary>
    /// 是否有未領取的獎勵
    /// </summary>
    /// <returns></returns>
    public bool HasReward(int sub_id)
    {
        player_adventure.row adventure_row = Find(sub_id);
        // The result of the row overload is returned.
        return HasReward(adventure_row);
    }

    public bool HasReward(player_adventure.row row)
    {
        if (row != null && row.is_completed == true && row.is_rewarded == false)
        {
            return true;
        }
        // Returns false unless the row is completed and its reward is not yet taken.
        return false;
    }

    /// <summary>
    /// sub_id 找表
    /// </summary>
    /// <param name="sub_id"></param>
    /// <returns></returns>
    public player_adventure.row Find(int sub_id)
    {
        // Rows are categorised by sub id, and only the first row of that category is returned, or
        // null if the category is empty.
        if (mPlayerAdvTable != null)
        {
            CyterixSTL.List<TableService.TableRow> lst = mPlayerAdvTable.GetCategory(sub_id);
            if (lst != null && lst.Count > 0)
                return lst[0] as player_adventure.row;
        }
        return null;
    }

    /// <summary>
    /// 用row 去 找db
    /// </summary>
    /// <param name="player_adventure_row"></param>
    public void RefreshRow(player_adventure.row player_adventure_row)
    {
        PlayerTable.RefreshRow(player_adventure_row);
    }
    #endregion
}
