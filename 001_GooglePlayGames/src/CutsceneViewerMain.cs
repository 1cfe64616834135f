/*
 * Runs a cutscene viewer as an action service. Loading the battle map sets off loads of the player
 * prefabs, their animated models, the two pedestals with element effects, and the attack effects
 * of every queued cutscene. Four completion flags gate the start: only when both models and both
 * pedestals have reported in is the main cutscene loaded and played. Each finished cutscene then
 * loads and plays the next non-empty entry of _NextCutsceneDataList, tracked by _PlayNextCount.
 * Function events raised during playback spawn attack effects and stop pedestal effects, reading
 * the shared mCurrentCutsceneData and the pedestal objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

public class CutsceneViewerMain : CyterixService 
{ 
	/// <summary>
	/// Receives the instantiated model, or null when its asset did not load.
	/// </summary>
	private delegate void OnLoadAvatarCompleteFunPtr(GameObject obj);
	public delegate void OnLoadPedestalCompleteFunPtr();
	public delegate void OnLoadElementPedestalCompleteFunPtr(Element element, PedestalData pedestalData);

	/// <summary>
	/// One cutscene in the chain, editable in the inspector; isReverse swaps which player the
	/// cutscene is connected from, and the fx names are assets preloaded by LoadBattleFx and
	/// spawned by PlayCutsceneFxEffect.
	/// </summary>
	[Serializable]
	public class CutsceneViewData
	{
		public string fileName;
		public bool isReverse;

		public string selfAtkFx = string.Empty;
		public string enemyAtkFx = string.Empty;
	}	

	/// <summary>
	/// Holds the element pedestal's visible child and its effect component; there is one instance
	/// per side, filled in after the element pedestal loads.
	/// </summary>
	public class PedestalData
	{
		private FxComponent mFxComp;
		private GameObject mPedestalObj;

		public FxComponent FxComp { get { return mFxComp; } set { mFxComp = value; } }

		public GameObject PedestalObj { get { return mPedestalObj; } set { mPedestalObj = value; } }
	}

	/// <summary>
	/// _IsReverse and _CutsceneFileName describe the first cutscene; the chain that follows comes
	/// from _NextCutsceneDataList, which must be non-null because LoadBattleFx and LoadNextCutscene
	/// read its Length.
	/// </summary>
	public bool _IsReverse = false;
	public CutsceneViewData[] _NextCutsceneDataList = null;

	public string _BattleMapName = string.Empty;
	public AudioMusicType _BGMusicType = AudioMusicType.Battle;

	public string _CutsceneFileName = string.Empty;

	public string _SelfPlayerFileName = string.Empty;
	public Element _SelfElement = Element.Fire;
	public string _EnemyPlayerFileName = string.Empty;
	public Element _EnemyElement = Element.Fire;

	/// <summary>
	/// Index of the next chain entry to play; it skips entries with empty names and ends at Length
	/// + 1 once the chain is exhausted.
	/// </summary>
	public int _PlayNextCount = 0;

	/// <summary>
	/// Set by the model callbacks even when a model fails to load, so a missing model does not hold
	/// back the start.
	/// </summary>
	private bool mIsLoadSelfDinosaurComplete = false;
	private bool mIsLoadEnemyDinosaurComplete = false;

	private GUITexture mTexture = null;

	/// <summary>
	/// Guards the first cutscene so it plays once even if LoadCutsceneComplete runs again.
	/// </summary>
	private bool mIsPlaying = false;

	/// <summary>
	/// Filled in by LoadElementPedestal; mSelfPedestal and mEnemyPedestal hold the base pedestal
	/// objects used to orient and locate effects.
	/// </summary>
	private PedestalData mSelfData = new PedestalData();
	private PedestalData mEnemyData = new PedestalData();
	private GameObject mSelfPedestal = null;
	private GameObject mEnemyPedestal = null;

	/// <summary>
	/// The cutscene now playing; the effect event handlers read its side and fx names, so it is
	/// replaced just before each PlayCutscene call.
	/// </summary>
	private CutsceneViewData mCurrentCutsceneData = null;
	private GameObject mWorldFx = null;

	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Action);
	}

	protected override void OnPreInit()
	{
		// Registered in pre-init so both services exist before OnInit subscribes to
		// FunctionEventService events and the later steps call CutsceneService.
		Register(typeof(CutsceneService));
		Register(typeof(FunctionEventService));
	}

	protected override void OnInit()
	{
		// The loading image stays visible until the first cutscene is ready.
		mTexture = GameObject.Find("LoadingImage").GetComponent<GUITexture>();

		// Every other load in this class is chained from this map load's callback.
		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>(),
																		ResourceGroupService.ResourceGroup.SCENE, _BattleMapName, 
																		OnLoadSceneComplete, null);

		// These events fire during cutscene playback and drive the effect spawning and pedestal
		// stop below.
		InstanceService<FunctionEventService>.Instance.OnPlayCutsceneFxEffect += PlayCutsceneFxEffect;
		InstanceService<FunctionEventService>.Instance.OnStopCutsceneFxEffect += StopCutsceneFxEffect;
	}

	protected override IEnumerator OnLoadData()
	{
		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<UrlService>.Instance.OnLoadUrlConfig;
		yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources("config"));
		CyterixDebug.Log(CyterixDebug.Type.Base, CyterixDebug.Level.Info, "load config.xml finished");

		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<UrlService>.Instance.OnLoadUrlConfig;

		InstanceService<ResourceGroupService>.Instance.LoadAssetBundles(AssetBundleType.Game.ToString(), "test_version", null);

		// Yields one frame at a time until the asset bundle load reports progress of 1 or more.
		float progress = 0;
		while (progress < 1)
		{
			progress = InstanceService<ResourceGroupService>.Instance.GetLoadProgressForAssetBundles();
			yield return false;
		}
	}

	private void OnLoadSceneComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		AssetBundleType type = CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>();
		// The map is added as a scene, then the player prefabs, both pedestals and all chain
		// effects are requested; the completion flags let their callbacks arrive in any order.
		InstanceService<SceneService>.Instance.AddScene(type.GetCustomEnumString(), _BattleMapName, ResourceGroupService.ResourceGroup.SCENE, string.Empty);

		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(type, 
																		ResourceGroupService.ResourceGroup.SCENE, "p_SelfPlayer", 
																		OnLoadSelfPlayerComplete, null);

		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(type, 
																		ResourceGroupService.ResourceGroup.SCENE, "p_EnemyPlayer", 
																		OnLoadEnemyPlayerComplete, null);

		// No completion callback is passed for the friend prefab, so this class instantiates
		// nothing from it.
		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(type, 
																		ResourceGroupService.ResourceGroup.SCENE, "p_FriendPlayer", 
																		null, null);
	
		LoadBattlePedestal(EffectTargetType.self);
		LoadBattlePedestal(EffectTargetType.enemy);

		LoadBattleFx(_NextCutsceneDataList);
	}

	private void LoadBattleFx(CutsceneViewData[] dataList)
	{
		AssetBundleType type = CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>();
		// Only the chain entries' effects are preloaded; the first cutscene's record is built
		// without fx names, so no attack effect spawns while it plays.
		for (int i = 0; i < dataList.Length; i++)
		{
			if (!string.IsNullOrEmpty(dataList[i].selfAtkFx))
			{
				Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(type, 
																				ResourceGroupService.ResourceGroup.SCENE, dataList[i].selfAtkFx, 
																				OnLoadFxComplete, null);
			}

			if (!string.IsNullOrEmpty(dataList[i].enemyAtkFx))
			{
				Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(type, 
																					ResourceGroupService.ResourceGroup.SCENE, dataList[i].enemyAtkFx, 
																					OnLoadFxComplete, null);
			}
		}
	}

	private void OnLoadFxComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		CyterixDebug.Log(CyterixDebug.Type.Cutscene, CyterixDebug.Level.Info, "CutsceneViererMain : OnLoadFxComplete => file = " + file);
	}
	
	private void LoadCutsceneComplete()
	{
		// Hides the loading image; the world effect lookup and background music below run on every
		// call, not only the first.
		mTexture.enabled = false;

		if (!mIsPlaying)
		{
			mIsPlaying = true;

			// With _IsReverse the cutscene is connected from EnemyPlayer instead of SelfPlayer.
			EffectTargetType type = _IsReverse ? EffectTargetType.enemy : EffectTargetType.self;
			SetBattlePlace(type, _CutsceneFileName);

			mCurrentCutsceneData = new CutsceneViewData { fileName = _CutsceneFileName, isReverse = _IsReverse };
			
			// When this cutscene finishes, PlayStartCutsceneComplete starts the chain.
			InstanceService<CutsceneService>.Instance.PlayCutscene(_CutsceneFileName, null, PlayStartCutsceneComplete);
		}

		// mWorldFx must exist by the time effect events fire, or GetDummyTransform returns null
		// and no effect spawns.
		mWorldFx = GameObject.Find("fx_w_000");
		
		InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(_BGMusicType);
	}

	private void PlayStartCutsceneComplete()
	{
		LoadNextCutscene();
	}

	private void LoadNextCutscene()
	{
		// Stops the chain once the index has passed the last entry; with an empty list nothing
		// follows the first cutscene.
		if (_PlayNextCount >= _NextCutsceneDataList.Length)
		{
			return;
		}

		InstanceService<CutsceneService>.Instance.LoadCutscene(_NextCutsceneDataList[_PlayNextCount].fileName, LoadNextCutsceneComplete, _NextCutsceneDataList[_PlayNextCount].fileName);
	}

	private void LoadNextCutsceneComplete()
	{
		// Plays the entry at _PlayNextCount and makes it current before the index moves on;
		// LoadNextCutscene is the play-complete callback, so the next entry is loaded after this
		// one ends.
		EffectTargetType type = _NextCutsceneDataList[_PlayNextCount].isReverse ? EffectTargetType.enemy : EffectTargetType.self;
		SetBattlePlace(type, _NextCutsceneDataList[_PlayNextCount].fileName);

		mCurrentCutsceneData = _NextCutsceneDataList[_PlayNextCount];

		InstanceService<CutsceneService>.Instance.PlayCutscene(_NextCutsceneDataList[_PlayNextCount].fileName, null, LoadNextCutscene);
		_PlayNextCount++;

		// Advances to the next entry whose fileName is not the empty string. Example with Length 3
		// and names A, "", C: after playing A the index becomes 1, skips to 2 and stops on C.
		// After playing C it becomes 3, fails the first test and ends at 4, which LoadNextCutscene
		// treats as done. A null fileName is not skipped.
		while (_PlayNextCount <= _NextCutsceneDataList.Length)
		{
			if (_PlayNextCount < _NextCutsceneDataList.Length &&
			   _NextCutsceneDataList[_PlayNextCount].fileName != string.Empty)
			{
				break;
			}

			_PlayNextCount++;
		}
	}

	private void OnLoadSelfPlayerComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		// The callback's res is not used; the object is fetched again from the resource group by
		// group and file name.
		UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);
		if (loadObj == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.Cutscene, CyterixDebug.Level.Critical, "CutsceneViererMain : OnLoadSelfPlayerComplete => attleMain load SelfPlayer fail!!");
			return;
		}

		GameObject obj = (GameObject)GameObject.Instantiate(loadObj);
		// SetBattlePlace passes this name to the cutscene service as a connect object, so the two
		// must match.
		obj.name = "SelfPlayer";
		LoadModel(_SelfPlayerFileName, obj, OnLoadSelfAvatarComplete);
	}

	private void OnLoadEnemyPlayerComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);
		if (loadObj == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.Cutscene, CyterixDebug.Level.Critical, "CutsceneViererMain : OnLoadEnemyPlayerComplete => load EnemyPlayer fail!!");
			return;
		}

		GameObject obj = (GameObject)GameObject.Instantiate(loadObj);
		// Must match the "EnemyPlayer" name used in SetBattlePlace.
		obj.name = "EnemyPlayer";
		LoadModel(_EnemyPlayerFileName, obj, OnLoadEnemyAvatarComplete);
	}

	private void OnLoadFriendPlayerComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);
		if (loadObj == null)
		{
			return;
		}

		GameObject obj = (GameObject)GameObject.Instantiate(loadObj);
		obj.name = "EnemyPlayer";
	}

	/// <summary>
	/// Loads a model from the ANIM group and parents it to obj at local origin with identity
	/// rotation. The model gets an AnimationPlayer if it lacks one and starts "idle_01". The
	/// callback runs with the model, or with null when the asset did not load, so the caller's
	/// completion flag is set either way.
	/// </summary>
	private void LoadModel(string fileName, GameObject obj, OnLoadAvatarCompleteFunPtr callBack)
	{
		AssetBundleType type = CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>();
		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(type, 
																			ResourceGroupService.ResourceGroup.ANIM, fileName, 
																			(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) => 
																			{
																				UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);
																				
																				CyterixDebug.Log(CyterixDebug.Type.Cutscene, CyterixDebug.Level.Info, "CutsceneViererMain : LoadModel => loadObj = " + loadObj);

																				if (loadObj != null)
																				{
																					GameObject dinosaurObj = (GameObject)GameObject.Instantiate(loadObj);
																					dinosaurObj.transform.parent = obj.transform;

																					dinosaurObj.transform.localPosition = Vector3.zero;
																					dinosaurObj.transform.localRotation = Quaternion.identity;

																					AnimationPlayer aniCompon = dinosaurObj.GetComponent<AnimationPlayer>();
																					if (aniCompon == null)
																					{
																						aniCompon = dinosaurObj.AddComponent<AnimationPlayer>();
																					}

																					aniCompon.PlayAnimation("idle_01");
																					callBack(dinosaurObj);
																				} 
																				else
																				{
																					callBack(null);
																				}
																			}, null);
	}

	/// <summary>
	/// Unlike LoadModel, the success callback waits for the model's NpcCharacter.OnLoadComplete, so
	/// the prefab must carry that component; on a failed load it runs at once with null.
	/// </summary>
	private void LoadAvatar(string fileName, OnLoadAvatarCompleteFunPtr callBack)
	{
		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>(),
																			ResourceGroupService.ResourceGroup.ANIM, fileName,
																			(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) =>
																			{
																				UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);

																				if (loadObj != null)
																				{
																					GameObject dinosaurObj = (GameObject)GameObject.Instantiate(loadObj);

																					NpcCharacter comp = dinosaurObj.GetComponent<NpcCharacter>();
																					comp.OnLoadComplete = (() =>
																					{
																						callBack(dinosaurObj);
																					});
																				}
																				else
																				{
																					callBack(null);
																				}
																			}, null);
	}

	private void OnLoadSelfAvatarComplete(GameObject obj)
	{
		mIsLoadSelfDinosaurComplete = true;

		CheckLoadAvatarComplete();
	}

	private void OnLoadEnemyAvatarComplete(GameObject obj)
	{
		mIsLoadEnemyDinosaurComplete = true;

		CheckLoadAvatarComplete();
	}

	private bool mIsLoadSelfPedestalComplete = false;
	private bool mIsLoadEnemyPedestalComplete = false;

	/// <summary>
	/// Single gate for the main cutscene: each of the four callbacks calls it, and only the last to
	/// arrive finds every flag set and starts loading _CutsceneFileName.
	/// </summary>
	private void CheckLoadAvatarComplete()
	{
		if (mIsLoadSelfDinosaurComplete && 
			mIsLoadEnemyDinosaurComplete &&
			mIsLoadSelfPedestalComplete &&
			mIsLoadEnemyPedestalComplete)
		{
			InstanceService<CutsceneService>.Instance.LoadCutscene(_CutsceneFileName, LoadCutsceneComplete, _CutsceneFileName);
		}
	}

	/// <summary>
	/// Connects the cutscene from the acting player to the opposite one: self uses SelfPlayer as
	/// source and EnemyPlayer as the only target, enemy the reverse. An empty cutscene name does
	/// nothing.
	/// </summary>
	private void SetBattlePlace(EffectTargetType type, string playCutsceneName = "")
	{
		if (!string.IsNullOrEmpty(playCutsceneName))
		{
			Action_ConnectObject.Player connectPlayer = type == EffectTargetType.self ? Action_ConnectObject.Player.Self : Action_ConnectObject.Player.Enemy;

			string srcObj = connectPlayer == Action_ConnectObject.Player.Self ? "SelfPlayer" : "EnemyPlayer";
			string[] dstObj = connectPlayer == Action_ConnectObject.Player.Self ? new string[] { "EnemyPlayer" } : new string[] { "SelfPlayer" };
			InstanceService<CutsceneService>.Instance.ChangeConnectObject(playCutsceneName, connectPlayer, srcObj, dstObj);
		}
	}

	/// <summary>
	/// Clears the side's flag before loading, so a reload holds the main cutscene back until the
	/// new pedestal is ready; targets other than self and enemy do nothing.
	/// </summary>
	public void LoadBattlePedestal(EffectTargetType target)
	{
		switch (target)
		{
			case EffectTargetType.self:
				mIsLoadSelfPedestalComplete = false;
				LoadPedestalPrefab(target, OnLoadSelfPedestalComplete);
				break;

			case EffectTargetType.enemy:
				mIsLoadEnemyPedestalComplete = false;
				LoadPedestalPrefab(target, OnLoadEnemyPedestalComplete);
				break;
		}
	}

	private void OnLoadSelfPedestalComplete()
	{
		// Pedestals load hidden with their effect stopped; they are revealed and started here once
		// the base and element pieces are both in place.
		mSelfData.PedestalObj.SetActive(true);
		mSelfData.FxComp.Play();

		mIsLoadSelfPedestalComplete = true;

		CheckLoadAvatarComplete();
	}

	private void OnLoadEnemyPedestalComplete()
	{
		mEnemyData.PedestalObj.SetActive(true);
		mEnemyData.FxComp.Play();

		mIsLoadEnemyPedestalComplete = true;

		CheckLoadAvatarComplete();
	}

	/// <summary>
	/// Loads the side's base pedestal, records it as mSelfPedestal or mEnemyPedestal, then loads
	/// the element pedestal under it; callBack runs after the element step, or at once if the base
	/// fails to load.
	/// </summary>
	private void LoadPedestalPrefab(EffectTargetType target, OnLoadPedestalCompleteFunPtr callBack)
	{
		string fileName = target == EffectTargetType.self ? "p_SelfPedestal" : "p_EnemyPedestal";

		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>(),
																		ResourceGroupService.ResourceGroup.ANIM, fileName,
																		(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) =>
																		{
																			UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);

																			if (loadObj != null)
																			{
																				GameObject obj = (GameObject)GameObject.Instantiate(loadObj);
																				obj.name = target == EffectTargetType.self ? "SelfPedestal" : "EnemyPedestal";

																				if (target == EffectTargetType.self)
																				{
																					mSelfPedestal = obj;
																				}
																				else
																				{
																					mEnemyPedestal = obj;
																				}
																				
																				LoadElementPedestal(target, obj, callBack);
																			}
																			else
																			{
																				callBack();
																			}
																		}, null);
	}

	private void LoadElementPedestal(EffectTargetType target, GameObject parent, OnLoadPedestalCompleteFunPtr callBack)
	{
		// Picks the side's element and copies the loaded pieces into that side's PedestalData
		// before signaling completion.
		Element element = target == EffectTargetType.self ? _SelfElement : _EnemyElement;
		LoadElementPedestal(parent, element,
			(e, pedestalData) =>
			{
				PedestalData targetData = target == EffectTargetType.self ? mSelfData : mEnemyData;
				targetData.FxComp = pedestalData.FxComp;
				targetData.PedestalObj = pedestalData.PedestalObj;

				callBack();
			});
	}

	private void LoadElementPedestal(GameObject parent, Element element, OnLoadElementPedestalCompleteFunPtr callBack)
	{
		string fileName = NameConvention.GetPedestalFileName(element);

		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>(),
																		ResourceGroupService.ResourceGroup.ANIM, fileName,
																		(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) =>
																		{
																			UnityEngine.Object loadObj = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file, null);

																			if (loadObj != null)
																			{
																				GameObject obj = (GameObject)GameObject.Instantiate(loadObj);
																				// Placed at the base pedestal's origin with identity
																				// rotation, so it sits on the base.
																				obj.transform.parent = parent.transform;

																				obj.transform.localPosition = Vector3.zero;
																				obj.transform.localRotation = Quaternion.identity;

																				obj.name = file;

																				PedestalData data = new PedestalData();
																				data.FxComp = obj.GetComponentInChildren<FxComponent>();
																				// The visible child is found by the file name minus
																				// its first two characters, so a file "p_X" gives
																				// child "X"; names shorter than two characters make
																				// Substring throw.
																				data.PedestalObj = obj.transform.FindChild(file.Substring(2)).gameObject;
																				// Hidden and stopped until the side's completion
																				// handler reveals and plays it.
																				data.PedestalObj.SetActive(false);
																				data.FxComp.Stop();
																				
																				callBack(element, data);
																			}
																			else
																			{
																				callBack(element, null);
																			}
																		}, null);
	}

	public void PlayCutsceneFxEffect(string name)
	{
		// Only the name "Player1" counts as the attacker; any other name is treated as the
		// defender.
		bool isAtk = name.Equals("Player1");
		// The side from GetTarget picks which fx name is used and also the "_r" or "_l" suffix of
		// the effect's name.
		EffectTargetType targetType = GetTarget(isAtk, mCurrentCutsceneData.isReverse);

		bool isSelf = targetType == EffectTargetType.self;
		string fxName = isSelf ? mCurrentCutsceneData.selfAtkFx : mCurrentCutsceneData.enemyAtkFx;

		CyterixDebug.Log(CyterixDebug.Type.Cutscene, CyterixDebug.Level.Info, "CutsceneViererMain : PlayCutsceneFxEffect => name = " + name + "  fxName = " + fxName + "  isReverse = " + isSelf + "  targetType = " + targetType);

		if (!string.IsNullOrEmpty(fxName))
		{
			// The dummy location is fixed to World, so the effect is placed at mWorldFx, turned to
			// match one of the pedestals.
			DummyLocation dummy = DummyLocation.World;
			string attachDummyName = NameConvention.GetDummyObjectName(dummy);
			int num = 0;

			// Example: not reversed, name "Player2": isAtk is false, targetType is enemy, so
			// enemyAtkFx is used; GetFxEffectTargetName returns enemy, mWorldFx takes the enemy
			// pedestal's rotation, and the effect is named fxName_fx_w_000_0_l.
			EffectTargetType attackSelfOrEnemy = GetFxEffectTargetName(mCurrentCutsceneData.isReverse ? EffectTargetType.enemy : EffectTargetType.self, isAtk, dummy);
			Transform dummyTrans = GetDummyTransform(dummy, attackSelfOrEnemy, attachDummyName);

			if (dummyTrans != null)
			{
				GameObject obj = InstanceService<FxService>.Instance.CreateFx(fxName + "_" + dummyTrans.name + "_" + num + GetCharacterSide(targetType), fxName, null);
				obj.transform.position = dummyTrans.position;
				obj.transform.rotation = dummyTrans.rotation;
			}
		}
	}

	/// <summary>
	/// Returns self when exactly one of isAtk and isReverse is true: "Player1" unreversed gives
	/// self, "Player1" reversed gives enemy.
	/// </summary>
	private EffectTargetType GetTarget(bool isAtk, bool isReverse)
	{
		if ((isAtk && !isReverse) ||
			(!isAtk && isReverse))
		{
			return EffectTargetType.self;
		}

		return EffectTargetType.enemy;
	}

	public void StopCutsceneFxEffect(string name)
	{
		// Stops the pedestal effect of the side the current cutscene is connected from, the enemy
		// pedestal when reversed and the self one otherwise; name is not used.
		PedestalData data = mCurrentCutsceneData.isReverse ? mEnemyData : mSelfData;
		data.FxComp.Stop();
	}

	/// <summary>
	/// Starts from the side implied by the dummy: the given side for World, enemy for the four
	/// Enemy_ locations, self for all others. When isAtk is false and type is self or enemy, the
	/// result is flipped to the other side.
	/// </summary>
	private EffectTargetType GetFxEffectTargetName(EffectTargetType type, bool isAtk, DummyLocation dummy)
	{
		EffectTargetType atkObjType = type;
		switch (dummy)
		{
			case DummyLocation.Enemy_top:
			case DummyLocation.Enemy_front:
			case DummyLocation.Enemy_bottom:
			case DummyLocation.Enemy_body:
				atkObjType = EffectTargetType.enemy;
				break;

			case DummyLocation.World:
				atkObjType = type;
				break;

			default:
				atkObjType = EffectTargetType.self;
				break;
		}

		if ((type == EffectTargetType.enemy && !isAtk) ||
			(type == EffectTargetType.self && !isAtk))
		{
			atkObjType = atkObjType == EffectTargetType.self ? EffectTargetType.enemy : EffectTargetType.self;
		}

		return atkObjType;
	}

	private Transform GetDummyTransform(DummyLocation dummy, EffectTargetType attackObjType, string attachDummyName)
	{
		// For World, mWorldFx is rotated to match the chosen side's pedestal and returned; this
		// needs both pedestal objects loaded.
		Transform dummyTrans = null;
		if (dummy == DummyLocation.World)
		{
			if (mWorldFx != null)
			{
				if (attackObjType == EffectTargetType.enemy)
				{
					mWorldFx.transform.rotation = mEnemyPedestal.transform.rotation;
				}
				else
				{
					mWorldFx.transform.rotation = mSelfPedestal.transform.rotation;
				}

				dummyTrans = mWorldFx.transform;
			}
		}
		else
		{
			// Other locations look up the named child under the opposite side's pedestal: self
			// searches the enemy pedestal, and enemy searches the self one.
			dummyTrans = (attackObjType == EffectTargetType.self ? mEnemyPedestal : mSelfPedestal).transform.FindChild(attachDummyName);
		}

		// A missing dummy is logged, and the caller then skips the effect.
		if (dummyTrans == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.Cutscene, CyterixDebug.Level.Critical, "CutsceneViererMain : GetDummyTransform => dummyTrans is null !!!");
		}

		return dummyTrans;
	}

	private string GetCharacterSide(EffectTargetType type)
	{
		// self maps to "_r", and every other side maps to "_l".
		return type == EffectTargetType.self ? "_r" : "_l";
	}
}
