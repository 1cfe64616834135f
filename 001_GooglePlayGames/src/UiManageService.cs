/*
 * Tracks which menu page is current and switches pages, either by firing GUI events or, for Battle
 * and Adventure, by loading a separate scene. ChangeUiPage and its variants close the current page
 * first. If that close reloads the scene remembered in mPreScene, opening the new page is deferred
 * until OnChangedSceneComplete sees the Menu scene. A coroutine then waits for IsReady and
 * CyterixService.IsStartEnd before hiding ContestUI and showing mCurentUi. IsReady is only set
 * from outside and is cleared on each scene change this class starts.
 */
using UnityEngine;
using System.Collections;
using CyterixSTL;
using Cyterix;

public class UiManageService : InstanceService<UiManageService>
{
    public delegate void OnSendPetDataFunPtr(SortPetData PetList);
    /// <summary>
    /// Raised by SendDataToPetStrengthenUI in SelectMainPet mode with the first entry of the list.
    /// </summary>
    public OnSendPetDataFunPtr OnSendPetData;

    public delegate void OnSendPetDataListFunPtr(List<SortPetData> PetList);
    /// <summary>
    /// Raised in SelectMeterialPet mode with the whole list.
    /// </summary>
    public OnSendPetDataListFunPtr OnSendPetDataList;

    //=================
    PlayerEquipPetIndex mPetEquipmentIndex = PlayerEquipPetIndex.Pet_1;
    public PlayerEquipPetIndex PetEquipmentIndex
    {
        get { return mPetEquipmentIndex; }
        set { mPetEquipmentIndex = value; }
    }

    //=================
    bool mPetListInitial = false;
    public bool IsPetListInit
    {
        get { return mPetListInitial; }
        set { mPetListInitial = value; }
    }

    //=================
    SubPetEquipUIMode mSubPetEquipUIModeState = SubPetEquipUIMode.SelectMainPet;
    public SubPetEquipUIMode SubPetEquipUIModeState
    {
        get { return mSubPetEquipUIModeState; }
        set { mSubPetEquipUIModeState = value; }
    }

    //=================
    UiName mPreviouUiName = UiName.ContestUI;
    public UiName PreviousUiName
    {
        get { return mPreviouUiName; }
        set { mPreviouUiName = value; }
    }
    //=================
    UiName mCurentUi = UiName.ContestUI;
    /// <summary>
    /// Already names the new page while a scene reload is pending, so the post-load coroutine knows
    /// which page to open.
    /// </summary>
    public UiName CurentUiName
    {
        get { return mCurentUi; }
        set { mCurentUi = value; }
    }
    //=================
    string mPreScene = null;
    bool mIsReady = false;
    public bool IsReady
    {
        set { mIsReady = value; }
    }

    //===========
    protected override void OnChangedSceneComplete()
    {
        // Only the Menu scene with a page other than ContestUI needs restoring; other cases keep
        // whatever the scene shows.
        if ( Application.loadedLevelName == CustomSceneConfig.Menu.ToString() && mCurentUi != UiName.ContestUI )
        {
            StartCoroutine ( SetUIAfterChangeScene() );
        }
    }

    //===========
    IEnumerator SetUIAfterChangeScene()
    {
        // Polls once per frame, so it keeps waiting until something outside this class sets
        // IsReady.
        while (!mIsReady || !CyterixService.IsStartEnd)
        {
            yield return false ;
        }
        // mPreScene is null after the reload, so this call only hides ContestUI before the stored
        // page is shown.
        this.CloseUiPage(UiName.ContestUI);
        this.OpenUiPage ( mCurentUi );
    }

    //=================
    bool CloseUiPage(UiName targetUi)
    {
        // A non-empty mPreScene means Battle or Adventure was opened as a scene. Closing it
        // reloads the stored scene and returns true so callers skip opening the target, which the
        // post-load coroutine opens instead.
        if (!string.IsNullOrEmpty ( mPreScene ))
        {
            SceneService.Instance.ChangeScene ( mPreScene );
            mPreScene = null;
            mIsReady = false;
            return true;
        }
        this.SetUIVisible ( targetUi, false );
        return false;
    }

    void OpenUiPage(UiName targetUi)
    {
        // Battle and Adventure load a scene named after the enum value; if SceneService does not
        // exist, nothing happens and mPreScene stays unset.
        if ( targetUi == UiName.Battle || targetUi == UiName.Adventure )
        {
            if (!SceneService.IsNull ())
            {
                mPreScene = Application.loadedLevelName;
                SceneService.Instance.ChangeScene ( targetUi.ToString () );
                mIsReady = false;
            }
        }
        else
        {
            this.SetUIVisible ( targetUi );
        }
    }


    void SetUIVisible(UiName targetUi, bool isVisible = true)
    {
        if ( isVisible )
        {
            // Showing sends 1 and hiding sends 2 to the page's event; PetStrengthenUI also sends
            // the opposite value to the main title bottom bar.
            GuiService.Instance.TriggerGuiEvent ( "Event_" + targetUi.ToString () , 1 , true);
            switch ( targetUi )
            {
                case UiName.PetStrengthenUI:
                    GuiService.Instance.TriggerGuiEvent ( "Event_MainTitleBottomUI" , 2 , true );
                    break;

            }
        }
        else
        {
            GuiService.Instance.TriggerGuiEvent ( "Event_" + targetUi.ToString () , 2 , true);
            switch ( targetUi )
            {
                case UiName.PetEquipmentUI:
                    if (!InstanceService<UiManageService>.IsNull ())
                    {
						InstanceService<UiManageService>.Instance.IsPetListInit = true;
                    }
                    break;
                case UiName.PetStrengthenUI:
                    GuiService.Instance.TriggerGuiEvent ( "Event_MainTitleBottomUI" , 1 , true );
                    break;


            }
        }
    }

    //=================
    public void ChangeUiPage(UiName targetUi)
    {
        // Reselecting the current page is ignored, so mPreviouUiName is never overwritten with the
        // current page.
        if ( targetUi == mCurentUi )
        {
            return;
        }

        bool _reload = this.CloseUiPage ( mCurentUi );
        this.mPreviouUiName = mCurentUi;
        this.mCurentUi = targetUi;

        if (!_reload)
        {
            this.OpenUiPage ( targetUi );
        }
    }
    //=================
    public void PreviousUiPage()
    {
        if ( mPreviouUiName == mCurentUi )
        {
            return;
        }

        bool _reload = CloseUiPage ( mCurentUi );
        // mPreviouUiName is left unchanged, so it now equals mCurentUi and a second call returns
        // early; only one step back is possible.
        this.mCurentUi = this.mPreviouUiName;
        if (!_reload)
        {
            OpenUiPage ( mPreviouUiName );
        }
    }
    //=================
    public void ChangeUiAndSetMode(UiName targetUi, object operate)
    {
        if ( targetUi == mCurentUi )
        {
            return;
        }

        // As in ChangeUiPage, the target is opened only when closing did not start a scene reload.
        bool _reload = CloseUiPage ( mCurentUi );
        this.mPreviouUiName = mCurentUi;
        this.mCurentUi = targetUi;

        // Only a SubPetEquipUIMode value changes the mode; any other object, including null,
        // leaves it unchanged.
        if ( operate is SubPetEquipUIMode )
        {
            this.mSubPetEquipUIModeState = (SubPetEquipUIMode) operate;
        }

        if (!_reload)
        {
            OpenUiPage ( targetUi );
        }
    }

    //===========
    public void SendDataToPetStrengthenUI(List<SortPetData> PetList, SubPetEquipUIMode mode)
    {
        // SelectMainPet passes only PetList[0], so the list needs at least one entry; other modes
        // with no subscriber send nothing.
        if ( mode == SubPetEquipUIMode.SelectMainPet )
        {
            if ( OnSendPetData != null )
            {
                OnSendPetData ( PetList[ 0 ] );
            }
        }
        else if ( mode == SubPetEquipUIMode.SelectMeterialPet && OnSendPetDataList != null )
        {
            OnSendPetDataList ( PetList );
        }
    }
}
