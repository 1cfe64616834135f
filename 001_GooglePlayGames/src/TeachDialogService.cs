/*
 * Loads the teach_dialog table, caches each group's rows sorted with the story comparer, and opens
 * teaching dialogs through AdvSystemService. mIsLoaded becomes 2 when the table's select callback
 * fires. GetDialogs answers at once after that, or waits in a LoadTable coroutine first.
 * OpenTeachDialog shows a waiting box while nothing is loaded, and a pending LoadTable hides it
 * once loading finishes.
 */
using System.Collections;
using Cyterix;
using CyterixSTL;

public class TeachDialogService : InstanceService<TeachDialogService>
{
	public delegate void OnDialogCloseFunPtr();
	public delegate void OnGetDialogsFunPtr(List<TableService.TableRow> list);
	
	TableService.Table mTeachDialogTable;
	Dictionary<int, List<TableService.TableRow>> mSortDialogs;
	/// <summary>
	/// 0 until the table's OnSelectComplete callback sets it to 2; the code here never sets any
	/// other value.
	/// </summary>
	int mIsLoaded = 0;
	bool mIsShowWait = false;
	
	protected override void OnConstructor()
	{
		mTeachDialogTable = InstanceService<TableService>.Instance.GetTable(typeof(teach_dialog));
		mTeachDialogTable.OnSelectComplete = delegate(List<TableService.TableRow> list){
			mIsLoaded = 2;
		};		
		mSortDialogs = new Dictionary<int, List<TableService.TableRow>>();
	}
	
	public IEnumerator LoadTable(int group_id = -1, OnGetDialogsFunPtr dialogs_call = null)
	{
		// Waits one frame at a time until the table finishes loading.
		while(mIsLoaded != 2)
		{
			yield return false;
		}
		
		if(mIsShowWait)
		{
			mIsShowWait = false;
			InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
		}
		
		if(dialogs_call != null)
		{
			OnLoadTableFinish(group_id, dialogs_call);
		}
	}
	
	void OnLoadTableFinish(int group_id, OnGetDialogsFunPtr call)
	{		
		List<TableService.TableRow> list;
		// The first request for a group fetches and sorts its category and caches it; later
		// requests get the same cached list.
		if(!mSortDialogs.TryGetValue(group_id, out list))
		{
			list = mTeachDialogTable.GetCategory(group_id);
			list.Sort(AdvSystemService.AdvStoryMapComparer.Instance);
			mSortDialogs.Add(group_id, list);
		}
		
		if(call != null)
		{
			call(list);
		}
	}
	
	public void GetDialogs(int group_id, OnGetDialogsFunPtr call)
	{
		if(mIsLoaded != 2)
		{
			StartCoroutine(LoadTable(group_id, call));
		}
		else
		{
			OnLoadTableFinish(group_id, call);
		}
	}
	
	public void OpenTeachDialog(int group_id, OnDialogCloseFunPtr before_close_call = null, OnDialogCloseFunPtr after_close_call = null)
	{
		if(mIsLoaded == 0)
		{
			mIsShowWait = true;
			InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none);
		}
		
		// On finish this runs before_close_call, closes the teach_dialog story, then runs
		// after_close_call.
		InstanceService<AdvSystemService>.Instance.LoadStory(group_id, true, delegate(){
			if(before_close_call != null)
			{
				before_close_call();
			}
			InstanceService<AdvSystemService>.Instance.CloseStory(AdvType.teach_dialog);
			if(after_close_call != null)
			{
				after_close_call();
			}
		}, AdvType.teach_dialog);
	}
}
