/*
 * Serves adventure-story data and players. It caches the adv_story_map rows for each group id,
 * sorted by id. It keeps one AdvSystem for each AdvType, created and initialised on first request.
 * It loads the transitions layout the first time LoadStory or PlayTransitions needs it. LoadStory
 * saves the caller's callback in OnAdvOver, and AdvStoryPlayOver invokes it.
 */
using UnityEngine;
using System.Collections;
using Cyterix;

public class AdvSystemService : InstanceService<AdvSystemService>
{
    private AdvSystemTransitionsUIComp mTransitionsComp;
    // adv_story_map
    private TableService.Table mAdvStoryMapTable;
    private CyterixSTL.Dictionary<int, AdvSystem> mAdvSystemMap;
    /// <summary>
    /// Sorts story rows by ascending id. The casts throw if a row is not an adv_story_map row.
    /// </summary>
    public class AdvStoryMapComparer : System.Collections.Generic.IComparer<Cyterix.TableService.TableRow>
    {
        public static AdvStoryMapComparer Instance = new AdvStoryMapComparer();

        public int Compare(TableService.TableRow x, TableService.TableRow y)
        {
            adv_story_map.row row_x = (adv_story_map.row)x;
            adv_story_map.row row_y = (adv_story_map.row)y;
            return row_x.id.CompareTo(row_y.id);
        }
    }

    /// <summary>
    /// Sorted row lists for each group id, filled on demand by GetAdvStoryMap.
    /// </summary>
    private CyterixSTL.Dictionary<int, CyterixSTL.List<Cyterix.TableService.TableRow>> mSortDialogs;

    public AdvSystemService()
    {

    }
    
    protected override void OnConstructor()
    {
        mAdvStoryMapTable = InstanceService<TableService>.Instance.GetTable(typeof(adv_story_map));
        mAdvSystemMap = new CyterixSTL.Dictionary<int, AdvSystem>();

        mSortDialogs = new CyterixSTL.Dictionary<int, CyterixSTL.List<Cyterix.TableService.TableRow>>();
    }

    /// <summary>
    /// On the first call for a group, it fetches the group's category, sorts it and caches it.
    /// Later calls return that same list instance, so changes made by a caller persist in the
    /// cache.
    /// </summary>
    public CyterixSTL.List<Cyterix.TableService.TableRow> GetAdvStoryMap(int group_id)
    {
        CyterixSTL.List<Cyterix.TableService.TableRow> list;

        if (!mSortDialogs.TryGetValue(group_id, out list))
        {
            list = mAdvStoryMapTable.GetCategory(group_id);
            list.Sort(AdvStoryMapComparer.Instance);
            mSortDialogs.Add(group_id, list);
        }

        return list;
    }

    public void LoadStory(int group_id, bool isAutoPlay, OnAdvStoryOverFunPtr callback,AdvType advType = AdvType.none)
    {
        // Overwrites any earlier callback. AdvStoryPlayOver does not clear it, so calling
        // AdvStoryPlayOver again runs it again.
        OnAdvOver = callback;
        if (mTransitionsComp == null)
        {
            mTransitionsComp = InstanceService<LayoutService>.Instance.LoadLayout("AdvSystemTransitionsUI", null,
                string.Empty, GuiLayer.top_layer).GetComponent<AdvSystemTransitionsUIComp>();
        }
        var advsys = GetAdvSystem(advType);
        advsys.StartLoadStory(group_id, isAutoPlay);
    }

    public AdvSystem GetAdvSystem(AdvType advType)
    {
        AdvSystem resAdvSys;

        // Keyed by the enum's int value. Each type gets one instance that later calls reuse.
        if (mAdvSystemMap.TryGetValue((int)advType, out resAdvSys))
        {
            return resAdvSys;
        }

        switch (advType)
        {
            case AdvType.teach_dialog:
                resAdvSys = new TeachDialogAdvSystem();
                mAdvSystemMap[(int)advType] = resAdvSys;
                break;

            case AdvType.teach_mask:

                resAdvSys = new TeachMaskAdvSystem();
                mAdvSystemMap[(int)advType] = resAdvSys;
                break;
            default:
                resAdvSys = new AdvSystem();
                mAdvSystemMap[(int)advType] = resAdvSys;
                break;
        }

        // Only newly created instances reach this check, so each one is initialised once, before
        // its first use.
        if (!resAdvSys.IsInit)
        {
            resAdvSys.OnInit();
        }

        return resAdvSys;
    }

    /// <summary>
    /// Goes through GetAdvSystem, so closing a type never used before first creates and initialises
    /// it, then hides it.
    /// </summary>
    public void CloseStory(AdvType advType = AdvType.none)
    {
        var advsys = GetAdvSystem(advType);
        advsys.SetVisible(false);
    }

    public AdvType GetAdvType(teach.Type type)
    {
        switch (type)
        {
            case teach.Type.dialog:
                return AdvType.teach_dialog;
            // Both mask kinds share the teach_mask player. Any other kind maps to none.
            case teach.Type.mask:
            case teach.Type.u_mask:
                return AdvType.teach_mask;
            default:
                return AdvType.none;
        }
    }
    
    public delegate void OnAdvStoryOverFunPtr();
    public OnAdvStoryOverFunPtr OnAdvOver;

    public delegate void OnPlayTransitionsFinishFunPtr();
    public OnPlayTransitionsFinishFunPtr OnPlayTransitionsFinishHandle;

    public void AdvStoryPlayOver()
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.normal, "AdvSystemService : AdvStoryPlayOver");

        if (OnAdvOver != null)
        {
            OnAdvOver();
        }
    }

    public void PlayTransitions(AdvTransitionsType type, AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback = null)
    {
        if (mTransitionsComp == null)
        {
            mTransitionsComp = InstanceService<LayoutService>.Instance.LoadLayout("AdvSystemTransitionsUI", null,
                string.Empty, GuiLayer.top_layer).GetComponent<AdvSystemTransitionsUIComp>();
        }
        mTransitionsComp.Play(type, callback);
    }
}
