/*
 * Shows floating text at named screen locations. Positions are parsed from a layout's custom
 * properties and cached per layout name. Text items come from a free-list pool that is preloaded
 * on init; ShowJumperNumber takes an item from the pool, and the item returns to it when its
 * animation ends. Items shown at the same location get rising layer offsets, so the newest draws
 * on top. Shows with a delay wait in a queue that OnUpdate ticks down.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class JumperNumberUIService : InstanceService< JumperNumberUIService >
{
	/// <summary>
	/// Update returns true once the delay has run out, and it triggers the show exactly once as the
	/// delay crosses zero. For example, with delay 0.5 and dt 0.3 the delay drops to 0.2 and the
	/// entry stays; the next 0.3 takes it to -0.1, so the text is shown and the entry is removed.
	/// </summary>
	public class WaitShowJumperUI{
		public JumperNumberLocation location;
		public string text;
		public JumperUIType type;
		public float delay;

		public bool Update(float dt){
			if(delay > 0){
				delay -= dt;
				if(delay <= 0){
					InstanceService<JumperNumberUIService>.Instance.ShowJumperNumber(location, text, type, 0);
				}
			}
			return delay <= 0;
		}
	}

	/// <summary>
	/// Wraps one loaded layout. A show runs in two stages: the EditText setup animation plays, then
	/// its finish sets the text and plays the whole layout's animation, and that animation's finish
	/// reports back through OnShowFinish.
	/// </summary>
	private class JumperNumberItem{
		
		public delegate void OnJumperNumberItemShowFinishPtr(JumperNumberItem item);
		public OnJumperNumberItemShowFinishPtr OnShowFinish;

		private BaseUI mUI;
		private string mText = string.Empty;
		private EditText mEditText;
		private int mDefaultLayer, mLayerAddition;
		private JumperNumberLocation mLocation;
		
		public JumperNumberItem(string layoutName, BaseUI parent){
			mUI = InstanceService<LayoutService>.Instance.LoadLayout(layoutName, parent);
			mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;

			// Each image's base layer is saved in CustomValue, so SetData can recompute the layer
			// from the base on every reuse instead of adding onto earlier offsets.
			var imgs = mUI.GetComponentsInChildren<Image>();
			for(int i = 0; i < imgs.Length; ++i){
				imgs[i].CustomValue = imgs[i].TransparentLayer;
			}

			mEditText = (EditText)mUI.GetChild("EditText");
			mDefaultLayer = mEditText.TransparentLayer;
			mEditText.OnPlayAnimationFinish = OnEditTextSetupFinish;
		}

		public int LayerAddition{
			get{
				return mLayerAddition;
			}

			set{
				mLayerAddition = value;
			}
		}

		public JumperNumberLocation Location{
			get{
				return mLocation;
			}
			set{
				mLocation = value;
			}
		}

		public void SetData(Vector2 pos, string text, GuiState state){

			mUI.Pos = pos;

			var imgs = mUI.GetComponentsInChildren<Image>();
			for(int i = 0; i < imgs.Length; ++i){
				// Each stacked item uses two layers: its images sit at base + 2*addition - 1 and
				// its text at default + 2*addition. With addition 2, for example, images sit at
				// base+3 and text at default+4.
				imgs[i].TransparentLayer = imgs[i].CustomValue + mLayerAddition * 2 - 1;
			}
			
			mEditText.TransparentLayer = mDefaultLayer + mLayerAddition * 2;
			
			mText = text;
			// The text is not set here. mText holds it until OnEditTextSetupFinish applies it
			// after the setup animation.
			mEditText.PlayEffectAnimation(state);
		}

		void OnEditTextSetupFinish(GuiState state){
			mEditText.Text = mText;
			mUI.PlayEffectAnimation(state);
		}

		void OnPlayAnimationFinish(GuiState state){
			if(OnShowFinish != null){
				OnShowFinish(this);
			}
		}
	}

	/// <summary>
	/// Each Vector4 holds a position range: w..y for x and x..z for y. When y and z are both zero,
	/// (w, x) is a fixed point.
	/// </summary>
	Dictionary< JumperNumberLocation, Vector4 > mPosList;
	BaseUI mUI;

	/// <summary>
	/// Free pools, one per item layout name, so switching layouts and back reuses the earlier
	/// items.
	/// </summary>
	Dictionary< string, List< JumperNumberUIService.JumperNumberItem > > mPreFreeTextLists;
	List< JumperNumberUIService.JumperNumberItem > mFreeTextList;

	Dictionary< string, Dictionary< JumperNumberLocation, Vector4 > > mPrePosLists;
	Dictionary< string, BaseUI > mPrePosBaseUIList;

	string mNowPosLayoutName = "JumperNumberPos";
	string mJumperNumberItemLayoutName = "JumperNumberItem";

	int mPresetCount = 15;

	List<WaitShowJumperUI> mWaitShowJumperUIList;
	/// <summary>
	/// A scratch list, so finished entries are removed after the loop over mWaitShowJumperUIList
	/// instead of during it.
	/// </summary>
	List<WaitShowJumperUI> mRemoveWaitShowJumperUIList;

	/// <summary>
	/// The items currently on screen at each location, in show order; the last item's LayerAddition
	/// sets the next one.
	/// </summary>
	Dictionary< JumperNumberLocation, List< JumperNumberUIService.JumperNumberItem >> mUsingJumperItem;

	protected override void OnConstructor(){
		mPrePosLists = new Dictionary<string, Dictionary<JumperNumberLocation, Vector4>>();
		mPrePosBaseUIList = new Dictionary<string, BaseUI>();
		mPreFreeTextLists = new Dictionary<string, List<JumperNumberItem>>();
		mFreeTextList = new List<JumperNumberItem>();
		mWaitShowJumperUIList = new List<WaitShowJumperUI>();
		mRemoveWaitShowJumperUIList = new List<WaitShowJumperUI>();
		mUsingJumperItem = new Dictionary<JumperNumberLocation, List<JumperNumberItem>>();
	}

	protected override void OnInit()
	{
		// SetPosList must run first, because it sets mUI, which CreateItem uses as the parent of
		// every preset item.
		SetPosList(mNowPosLayoutName);
		SetJumperItem(mJumperNumberItemLayoutName);
		PresettingItem();
	}

	protected override void OnUpdate (float dt)
	{
		if(mWaitShowJumperUIList != null && mWaitShowJumperUIList.Count > 0){
			UpdateWaittingJumperUI(dt);
		}
	}
	
	protected override void OnCompDestroy()
	{
	}

	void UpdateWaittingJumperUI(float dt){
		mRemoveWaitShowJumperUIList.Clear();
		for(int i = 0; i < mWaitShowJumperUIList.Count; ++i){
			if(mWaitShowJumperUIList[i].Update(dt)){
				mRemoveWaitShowJumperUIList.Add(mWaitShowJumperUIList[i]);
			}
		}

		for(int j = 0; j < mRemoveWaitShowJumperUIList.Count; ++j){
		    mWaitShowJumperUIList.Remove(mRemoveWaitShowJumperUIList[j]);
		}
	}

	public void SetPosList( string layoutName)
	{
		CyterixDebug.Log( "JumperNumberUIService : SetPosList => layoutName = " + layoutName );
		// Each "Pos_i" property has the form "Name;w,x" or "Name;w,x;y,z", where Name is a
		// JumperNumberLocation value. For example, "Name;100,200;150,250" gives x in 100..150 and
		// y in 200..250. Entries with any other number of parts are skipped. A layout is cached
		// only when at least one entry parsed.
		if ( !mPrePosLists.ContainsKey( layoutName ) )
        {
		  mUI = InstanceService< LayoutService >.Instance.LoadLayout( layoutName, null );
		  if(mUI != null)
		  {
		  mPosList = new Dictionary< JumperNumberLocation, Vector4 > (); 
		 	
		  var size = mUI.CustomValue;
		  for(int i = 0; i < size; ++i)
		  {
              string[] datas = mUI.GetCustomProperty<string>( "Pos_" + i).Split(';');
				if(datas != null)
				{
					if(datas.Length == 2 || datas.Length == 3)
					{
						var loc = (JumperNumberLocation)System.Enum.Parse(typeof(JumperNumberLocation),datas[0]);
						var vec = new Vector4();

						var splitdata = datas[1].Split( ',');
						vec.w = float.Parse(splitdata[0]);
						vec.x = float.Parse(splitdata[1]);

						if(datas.Length == 3)
						{
							splitdata = datas[2].Split( ',');
							vec.y = float.Parse(splitdata[0]);
							vec.z = float.Parse(splitdata[1]);
						}

						mPosList.Add(loc, vec);
					}
				}
		  }
			
		  if( mPosList.Count > 0 )
		  {    
                mPrePosLists.Add( layoutName, mPosList );
			    mPrePosBaseUIList.Add( layoutName, mUI );
		  }
		  }
		  else
		  {
		  	CyterixDebug.Log( "JumperNumberUIService : SetPosList => Can't Load Target Layout LayoutName = " + layoutName);
		  }
        }
        else
        {
		    mPosList = mPrePosLists[ layoutName ];
		    mUI = mPrePosBaseUIList[ layoutName ];
        }

        // This resets stacking at every location. Items still on screen are still returned to the
        // free list when they finish, because the finish handler adds them whether or not they are
        // tracked here.
        mUsingJumperItem.Clear();

		if( mPosList.Count == 0)
		{
			CyterixDebug.Log( "JumperNumberUIService : SetPosList => Have No Pos Data In List, Please Check\tLayout is Correct !? " );
		}
	}

	public void SetJumperItem( string layoutName )
	{
      // This only selects the pool and the layout name that later CreateItem calls will use; it
      // does not preload any items.
      if ( mPreFreeTextLists.ContainsKey( layoutName ) )
	  {
	      mFreeTextList = mPreFreeTextLists[ layoutName ];
	  }
	  else
	  {
	      mFreeTextList = new List< JumperNumberItem >();
	      mPreFreeTextLists.Add( layoutName, mFreeTextList );
	  }

	  mJumperNumberItemLayoutName = layoutName;
	}

	public void ShowJumperNumber(JumperNumberLocation location, string text, JumperUIType type, float delay = 0)
	{
		// An unknown location is ignored before the delay check, so it is never queued either.
		if( !mPosList.ContainsKey( location) )
		{
			return;
		}

		if(delay > 0){
			WaitShowJumperUI ui = new WaitShowJumperUI();
			ui.location = location;
			ui.text = text;
			ui.type = type;
			ui.delay = delay;
			mWaitShowJumperUIList.Add(ui);
			return;
		}

		JumperNumberItem dct = null;
		// Takes the oldest free item, or creates a new one when the pool is empty, so the pool can
		// grow past mPresetCount.
		if( mFreeTextList.Count > 0 )
		{
		   dct = mFreeTextList[ 0 ];
		   mFreeTextList.RemoveAt( 0 );
		}
		else
		{
		   dct = CreateItem();
		}

		dct.Location = location;
		if(mUsingJumperItem.ContainsKey( location )){
			var list = mUsingJumperItem[location];
			// For example, with items at additions 0 and 1 still showing, the next one gets 2.
			// Once every item at a location has finished, the count starts again at 0.
			dct.LayerAddition = list.Count > 0 ? list[list.Count - 1].LayerAddition + 1 : 0;
			list.Add( dct );
		}else{
			dct.LayerAddition = 0;
			var list= new List<JumperNumberItem>();
			list.Add( dct );
			mUsingJumperItem.Add( location, list );
		}
		
		Vector2 pos = GetJumperNumberPos( location );
		// The type is added to zoom_in_small_to_normal_enable to pick the animation state, so the
		// order of the GuiState values matters here.
		dct.SetData(pos, text, GuiState.zoom_in_small_to_normal_enable + (int)type);
	}

	JumperNumberUIService.JumperNumberItem CreateItem()
	{
	    JumperNumberUIService.JumperNumberItem dct = new JumperNumberUIService.JumperNumberItem( mJumperNumberItemLayoutName, mUI );
		dct.OnShowFinish += OnJumperNumberItemShowFinish;
		return dct;
	}

	void PresettingItem()
	{
		for ( int i = 0; i < mPresetCount; ++i )
		{
		      mFreeTextList.Add( CreateItem() );
		}
	}

	void OnJumperNumberItemShowFinish( JumperNumberItem item )
	{
		// Stops tracking the finished item for stacking and puts it back in the current free pool.
		if(mUsingJumperItem.ContainsKey(item.Location)){
			var list = mUsingJumperItem[item.Location];
			if(list.Contains(item)){
				list.Remove(item);
			}
		}
		
		mFreeTextList.Add( item );
	}

	Vector2 GetJumperNumberPos( JumperNumberLocation location )
	{
		     var target = Vector2.zero;
              
	        // When only one of y and z is zero, the random range still uses that zero as a bound.
	        if( mPosList[ location ].y == 0)
		    {
		    	if( mPosList[ location ].z == 0 )
		    	{
		            target.x = mPosList[ location ].w;
		            target.y = mPosList[ location ].x;
		            return target;  
		    	}
		    }

			var x = CyterixUtils.Random(mPosList[ location ].w, mPosList[ location ].y);
			var y = CyterixUtils.Random(mPosList[ location ].x, mPosList[ location ].z);
			
			target.x = x;
			target.y = y;

		return target;
	}

	void OnJumperNumberShow(JumperNumberLocation location, string text, JumperUIType state)
	{
	   ShowJumperNumber( location, text, state );
	}

	/// <summary>
	/// Only the stored names are reset; the current positions, parent layout and pool stay in use
	/// until SetPosList or SetJumperItem is called again.
	/// </summary>
	public void ResetDefaultLayout()
	{
		mNowPosLayoutName = "JumperNumberPos";
		mJumperNumberItemLayoutName = "JumperNumberItem";
	}

  

}
