/*
 * Shows the player's pets in a list and renders the selected pet's model, through a dedicated
 * target camera, under an object placed at (0,1000,0). Selecting a pet calls CheckAndLoadPet,
 * which either reuses a cached model from mStandbyModels or evicts the oldest of at most five
 * cached models and starts an asynchronous asset load. LoadCharacterComplete then instantiates,
 * caches and hides the new model. OnUpdate swaps the loading placeholder for the model once the
 * load is done and mLoadingTime has reached mLimitLoadingTime. While that wait flag is set, the
 * enter, turn and interact buttons do nothing.
 */
using System;
using Cyterix;
using UnityEngine;

public class PetSelectorComp: AdvanceComponent
{
	private Panel mBaseUI;
	private ListBox mListBox;
	private Button mEnterButton;
	private Button mInterActButton;
	
	/// <summary>
	/// Two equip slots: index 0 shows the EquipPetList entry with key 1, and index 1 the entry with
	/// key 2 (see ResetCard).
	/// </summary>
	private Button[] mEquip = new Button[2] { null, null };
	private Image[] mEquipImage = new Image[2] { null, null };
	private Button mPetTurnLeft;
	private Button mPetTurnRight;
	
	private TargetCameraService.TargetCamera mPetCamera;
	// 攝影機參照到的GameObject, 請依照MainUI.yeck裡的內容
	// 需要確保ROT是0,0,0 POS是0,1000,0 SCALE是1,1,1
	// 寵物需掛在這個GameObject下面
	private GameObject mPetObj;
	// 載入的寵物    
	private GameObject mCharacter;
	// 載入中GameObject
	private GameObject mLoadingObj;
	
	// 目前選取的寵物資料參照
	private PetData mPetData;
	
	private AnimationPlayer mAnimationPlayer;
	private bool mIsLoadPetComplete;
	/// <summary>
	/// Accumulates frame deltas during a load; the model is shown only after this reaches
	/// mLimitLoadingTime and mIsLoadPetComplete is true.
	/// </summary>
	private float mLoadingTime;
	private float mLimitLoadingTime;
	
	/// <summary>
	/// Instantiated models keyed by asset file name, all parented under mPetObj; mStandbyOrder
	/// keeps insertion order so that index 0 is evicted first. Example: with five models cached,
	/// selecting a sixth pet destroys the earliest one before the load starts, so the count returns
	/// to five when the new model arrives.
	/// </summary>
	private CyterixSTL.Dictionary<string, GameObject> mStandbyModels = new CyterixSTL.Dictionary<string, GameObject>();
	private CyterixSTL.List<string> mStandbyOrder = new CyterixSTL.List<string>();
	/// <summary>
	/// Starts true, so the buttons gated on it stay inert until the first model has been shown.
	/// </summary>
	private bool mIsWaitLoadingTime = true;
	private int mLimitStandbyCount = 5;
	/// <summary>
	/// File name of the currently selected model; CheckAndLoadPet compares against it to skip a
	/// reload, and LoadCharacterComplete to recognise stale results.
	/// </summary>
	private string mNowLoadingFileName = string.Empty;
	
	/// <summary>
	/// Holds a model file name and a texture frame name pair, with read/write properties.
	/// </summary>
	public class TestData
	{
		private string mModelFileName;
		private string mModelTextureFrameName;
	    
		public TestData(string fileName, string textureFrameName)
		{
			mModelFileName = fileName;
			mModelTextureFrameName = textureFrameName;
		}
	    
		public string ModelFileName
		{
			get{ return mModelFileName; }
			set{ mModelFileName = value; }
		}
	    
		public string ModelTextureFrameName
		{
			get{ return mModelTextureFrameName; }
			set{ mModelTextureFrameName = value; }
		}
	}
	
	protected override void OnConstructor()
	{
	    mBaseUI = GetComponent<Panel>();
			
		mEnterButton = (Button)mBaseUI.GetChild("MainUI_Btn_Enter");
		mListBox = (ListBox)mBaseUI.GetChild("Pet_ListBox");
		mPetTurnLeft = (Button)mBaseUI.GetChild("PetTurnLeft");
		mPetTurnRight = (Button)mBaseUI.GetChild("PetTurnRight");
	    mInterActButton = (Button)mBaseUI.GetChild("InterActButton");
	    
		// Counts from 1 so the child paths are PetBtn_1 and PetBtn_2, while the arrays are indexed
		// 0 and 1.
		for (int i = 1; i <= mEquip.Length; ++i)
			{
		    mEquip[i-1] = (Button)mBaseUI.GetChild("Pet_Sort/PetBtn_" + i);
			mEquipImage[i-1] = (Image)mBaseUI.GetChild("Pet_Sort/PetBtn_" + i + "/Pet");
		}
	    // =============================================
	    //  設定寵物顯示攝影機
	    // =============================================
	    mPetCamera = InstanceService<TargetCameraService>.Instance.CreateTargetCamera("PetUI_Viewer");
	    mPetCamera.Camera.renderingPath = RenderingPath.Forward;
		mPetCamera.SetUILayer(TargetCameraService.UILayer.Middle);
		mPetCamera.AddLayerMask(new UnityLayerConfig[]{UnityLayerConfig.PetUIDisplay});
			
		// Normalised viewport: starts at 23% across and 25% up, and covers 55% of the width and
		// 62% of the height.
		Rect mViewportRect = new Rect( 0.23f, 0.25f, 0.55f, 0.62f );
		mPetCamera.SetViewPortRect(mViewportRect);
	
	    // 建立要攝影的GameObject
	    mPetObj = new GameObject("PetUI_Character");
		// Uses the same layer as the mask just added to the camera, so the camera renders this
		// object.
		mPetObj.layer = (int)UnityLayerConfig.PetUIDisplay;
		mPetObj.transform.position = new Vector3(0,1000,0);
		mPetCamera.SetTarget(mPetObj.gameObject, new Vector3(0.0f, 13.0f, 80), new Vector3(0, 0, 0));
		mPetCamera.Camera.fieldOfView = 30.0f;
		mPetCamera.Camera.nearClipPlane = 1.0f;
		
		// Must run after mPetObj is created, because the loading prefab is parented to it.
		LoadLoadingPrefab();
		
		mEnterButton.OnMouseClick = OnEnterBtnClick;
		mPetTurnLeft.OnMouseDown = OnPetTurnLeftBtnClick;
		mPetTurnRight.OnMouseDown = OnPetTurnRightBtnClick;
		mEquip[0].OnMouseClick = OnEquipClick_1;
		mEquip[1].OnMouseClick = OnEquipClick_2;
	    mInterActButton.OnMouseClick = OnInterActBtnClick;
	    mBaseUI.OnVisibleChange += OnVisibleChange;
	    mListBox.OnItemExecute += OnItemExecute;
	}
	
	/// <summary>
	/// Detaches the same handlers that the constructor attached, so the widgets no longer call back
	/// into this component.
	/// </summary>
	protected override void OnCompDestroy()
	{
	    mEnterButton.OnMouseClick -= OnEnterBtnClick;
		mPetTurnLeft.OnMouseDown -= OnPetTurnLeftBtnClick;
		mPetTurnRight.OnMouseDown -= OnPetTurnRightBtnClick;
		mEquip[0].OnMouseClick -= OnEquipClick_1;
		mEquip[1].OnMouseClick -= OnEquipClick_2;
	    mInterActButton.OnMouseClick -= OnInterActBtnClick;
	    mBaseUI.OnVisibleChange -= OnVisibleChange;
	    mListBox.OnItemExecute -= OnItemExecute;
	}
	
	private delegate void OnLoadPetCompleteFunPtr(GameObject obj);
	
	protected override void OnInit ()
	{
		ResetCard();
	}
	
	/// <summary>
	/// While a load is pending, ShowModel runs on the first frame where both the time limit and the
	/// completion flag are met; clearing the flag then re-enables the buttons.
	/// </summary>
	protected override void OnUpdate(float dt)
	{
	   if (mIsWaitLoadingTime)
	    {
			mLoadingTime += dt;
			if (mLoadingTime >= mLimitLoadingTime && mIsLoadPetComplete)
			{
	            ShowModel();
	            mIsWaitLoadingTime = false;
	            mLoadingTime = 0.0f;
	        }
	    }
	}
	
	/// <summary>
	/// Rebuilds the list from PetList, and only the first pet is loaded and focused. With an empty
	/// PetList nothing loads, and mPetData keeps its previous value. Each equip slot is then filled
	/// only if the lookup yields a non-null pet.
	/// </summary>
	private void ResetCard()
	{	
		bool hasFocusOne = false;
		
		mListBox.CleanItem();
		for (int i = 0; i < InstanceService<PlayerDataService>.Instance.SelfPlayerData.PetList.Count; ++i)
		{
			PetData petData = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PetList[i];
			mListBox.AddItem(petData);
			
			if (!hasFocusOne)
			{
				CheckAndLoadPet(petData);
				mListBox.FocusItem(petData);
				hasFocusOne = true;
			}
		}
		
		PetData pet;
		InstanceService<PlayerDataService>.Instance.SelfPlayerData.EquipPetList.TryGetValue(1, out pet);
		if (pet != null)
		{
			mEquip[0].IsFocus = true;
			mEquipImage[0].TextureName = pet.IconTextureName;
		}
		InstanceService<PlayerDataService>.Instance.SelfPlayerData.EquipPetList.TryGetValue(2, out pet);
		if (pet != null)
		{
			mEquip[1].IsFocus = true;
			mEquipImage[1].TextureName = pet.IconTextureName;
		}
	}
	
	/// <summary>
	/// Becoming visible refreshes the list and reloads; the pet camera and the list box follow the
	/// panel's visibility.
	/// </summary>
	private void OnVisibleChange(BaseUI baseUi, bool isVisible)
	{
		if (isVisible)
		{
		    ResetCard();
		}
		if (mPetCamera != null)
		{
		    mPetCamera.IsActive = isVisible;
		}
		mListBox.IsVisible = isVisible;
	}

	/// <summary>
	/// Only a PetData payload triggers a load.
	/// </summary>
	private void OnItemExecute(ListItem item, System.Object obj)
	{
		if (obj.GetType() == typeof(PetData))
		{
			PetData petData = (PetData)obj;
			CheckAndLoadPet(petData);
		}
	}
	
	// 進入按鈕
	private void OnEnterBtnClick(Button button)
	{
	    // Ignored until the current model is on screen.
	    if (mIsWaitLoadingTime) return;
	    
		SetPetEquip();
		
		// 進入PVP Game
		GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Battle);
		// The enemy player data is given the player's own account id before the scene changes to
		// Battle.
		InstanceService<PlayerDataService>.Instance.EnemyPlayerData.SetAccoundId(InstanceService<PlayerDataService>.Instance.AccountId);
		InstanceService<SceneService>.Instance.ChangeScene( CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Battle) );
		InstanceService<LoadingService>.Instance.Show(LoadingType.Mini);
	}
	
	/// <summary>
	/// Called whenever an animation stops, so the model always falls back to the idle loop. It is
	/// hooked only on models that LoadCharacterComplete creates.
	/// </summary>
	private void OnAnimationStop(string animName)
	{
		mAnimationPlayer.PlayAnimation("idle_01");
	}
	
	// 檢查並載入寵物
	private void CheckAndLoadPet(PetData petData)
	{
		string fileName = NameConvention.GetPetFileName(petData.PetRow.model_id);
		// Reselecting the model already in use returns here, so the wait does not restart and
		// mPetData is not updated.
		if (fileName.CompareTo(mNowLoadingFileName) == 0) return;
	    mPetData = petData;
	    
		// Reset the wait state and show the placeholder; this also disables the buttons until
		// OnUpdate calls ShowModel.
		mLoadingTime = 0.0f;
		mIsWaitLoadingTime = true;
		mIsLoadPetComplete = false;
		
		mLoadingObj.SetActive(true);
		
		// 隱藏之前的模型
		if (mStandbyModels.ContainsKey(mNowLoadingFileName))
			mStandbyModels[mNowLoadingFileName].SetActive(false);
		
		// Cache hit: completion is marked at once, but the model still appears only through
		// OnUpdate after the time limit.
		if (mStandbyModels.ContainsKey(fileName))
		{
			mNowLoadingFileName = fileName;
			mStandbyModels.TryGetValue(mNowLoadingFileName, out mCharacter);
			mAnimationPlayer = mCharacter.GetComponent<AnimationPlayer>();
			mAnimationPlayer.PlayAnimation("idle_01");	// 所有寵物直接初使化之後播放idle_01
		    mIsLoadPetComplete = true;
		}
		else
		{
			mNowLoadingFileName = fileName;
			// Eviction keeps the dictionary and the order list in step, by removing the same
			// oldest key from both.
			if (mStandbyModels.Count >= mLimitStandbyCount)
			{
				GameObject gameObject;
				mStandbyModels.TryGetValue(mStandbyOrder[0], out gameObject);
				UnityEngine.Object.Destroy(gameObject);
				mStandbyModels.Remove(mStandbyOrder[0]);
				mStandbyOrder.RemoveAt(0);
			}
			LoadCharacter();
		}
	}
	
	private void SetPetEquip()
	{
	}
	
	/// <summary>
	/// Only changes the slot's focus and icon to the currently shown pet, then refreshes the list
	/// items.
	/// </summary>
	private void OnEquipClick_1(Button button)
	{
		mEquip[0].IsFocus = true;
		mEquipImage[0].TextureName = mPetData.IconTextureName;
		mListBox.UpdateAllItem();
	}
	
	private void OnEquipClick_2(Button button)
	{
		mEquip[1].IsFocus = true;
		mEquipImage[1].TextureName = mPetData.IconTextureName;
		mListBox.UpdateAllItem();
	}
	
	// 轉頭
	private void OnPetTurnLeftBtnClick(Button button)
	{
	    if (mIsWaitLoadingTime) return;
	    // Rotates the camera target, and with it the pet, by one degree about Y on each mouse-down
	    // event.
	    mPetObj.transform.eulerAngles += new Vector3(0, 1, 0);
	}
	
	// 轉尾
	private void OnPetTurnRightBtnClick(Button button)
	{
	    if (mIsWaitLoadingTime) return;
	    mPetObj.transform.eulerAngles -= new Vector3(0, 1, 0);
	}
	
	private void OnInterActBtnClick(Button button)
	{
	    if (mIsWaitLoadingTime) return;
	    
	    // 檢查否在攻擊動作播放中
		if (mAnimationPlayer.IsPlaying("interact_01") == false)
			mAnimationPlayer.PlayAnimation("interact_01", 1.0f, WrapMode.Once);
	    else return;
	}
	
	// 載入角色
	private void LoadCharacter()
	{
		// Asynchronous; the callback receives the file name, which LoadCharacterComplete uses to
		// match the result against the current selection.
		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(AssetBundleType.AssetBundle, 
	                                                          ResourceGroupService.ResourceGroup.GameUpdate, 
	                                                          mNowLoadingFileName, 
	                                                          LoadCharacterComplete, null);
	}
	
	// 角色載入完成後Callback
	private void LoadCharacterComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		// A result for a pet the user has moved away from is discarded without caching or setting
		// the completion flag, so that pet is loaded again if it is reselected.
		if( file.CompareTo(mNowLoadingFileName) != 0 || mStandbyModels.ContainsKey(file) ) return;
		
	    mCharacter = (GameObject)UnityEngine.Object.Instantiate(InstanceService<ResourceGroupService>.Instance.LoadResource(group, file));
	    mCharacter.name = "Character_" + file;
	    mCharacter.transform.parent = mPetObj.transform;
		mCharacter.transform.localPosition = Vector3.zero;
	    mCharacter.transform.localRotation = Quaternion.identity;
		mCharacter.transform.localScale = new Vector3(mCharacter.transform.localScale.x, mCharacter.transform.localScale.y, mCharacter.transform.localScale.x);
		SetObjectLayer(mCharacter, (int)UnityLayerConfig.PetUIDisplay);
		// Stays hidden until ShowModel activates it after the wait.
		mCharacter.SetActive(false);
		
		// Animation
		mAnimationPlayer = mCharacter.GetComponent<AnimationPlayer>();
		if (mAnimationPlayer != null) {
			mAnimationPlayer.OnAnimationStop = OnAnimationStop;
			mAnimationPlayer.PlayAnimation("idle_01");	// 所有寵物直接初使化之後播放idle_01
		}
		
		// Add throws on a duplicate key; the early return above drops a result for a file that is
		// already cached.
		mStandbyModels.Add(file, mCharacter);
		mStandbyOrder.Add(file);
	    mIsLoadPetComplete = true;
	}
	
	private void LoadLoadingPrefab()
	{
		// Loaded synchronously and kept for the component's lifetime; it is toggled rather than
		// recreated on each load.
		UnityEngine.Object res = InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.GameUpdate, "loading");
		mLoadingObj = (GameObject)UnityEngine.Object.Instantiate(res);
	    mLoadingObj.name = "Loading";
	    mLoadingObj.transform.parent = mPetObj.transform;
		mLoadingObj.transform.localPosition = new Vector3(0, 0, 0);
	    mLoadingObj.transform.localRotation = Quaternion.identity;
		CyterixComponent.SetObjectLayer(mLoadingObj, (int)UnityLayerConfig.PetUIDisplay);
	}
	
	// 顯示模型
	private void ShowModel()
	{
		// The lookup succeeds because mIsLoadPetComplete is set only after mNowLoadingFileName has
		// been found in the cache or added to it.
		mLoadingObj.SetActive(false);
		mStandbyModels[mNowLoadingFileName].SetActive(true);
	}
}
