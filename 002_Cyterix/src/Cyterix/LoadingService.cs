/*
 * Draws a full-screen loading display through its own camera, which renders only layer 23; every
 * element this class draws is put on that layer: decor textures (animated or randomly picked), a
 * three-part progress bar with a moving spot, and optional text lines. Settings arrive through the
 * properties, and FrameList must be set before the first Show because it sizes the decor slots and
 * their timers. Show builds the decors on first use, places them and enables the camera. OnUpdate
 * then steps the animation of each slot whose type matches the current loading type. Close
 * collapses every rect to zero size and disables the camera.
 */
namespace Cyterix
{
    using System;
	using UnityEngine;

	public class LoadingService : InstanceService<LoadingService>
	{
        #region Variable

        /// <summary>
        /// Starts true, so OnUpdate does nothing and the first Show treats the display as closed,
        /// which triggers the random frame pick.
        /// </summary>
        private bool mIsClose = true;

        /// <summary>
        /// Compared with each entry of mLoadingTypeList to decide which decor slots animate and
        /// which get placed.
        /// </summary>
        private LoadingType mCurrentLoadingType;

        /// <summary>
        /// Scratch position shared by every placement. Only its z is ever changed, so x and y stay
        /// zero.
        /// </summary>
        private Vector3 mTempVector3 = Vector3.zero;

        /// <summary>
        /// Scratch rect used for the bar fill width and for the zero-size rect that Close applies.
        /// </summary>
        private Rect mTempRect;

        private GameObject mLoadingObj;
        private GameObject mGuiCameraObj;
        private Camera mGuiCamera;
		
		/// <summary>
		/// One entry per frame-list entry: [0] is the first texture index and [1] is the number of
		/// consecutive frames, both parsed in the FrameList setter.
		/// </summary>
		private int[][] mFrameCounts;
		
        private string[] mFrameList;
		private Texture[] mLoadingDecorTextures;
        private Rect[] mLoadingTextureRects;
        private int[] mLoadingTextureDepth;
		private LoadingType[] mLoadingTypeList;
		
		/// <summary>
		/// Seconds between frame changes, indexed like mFrameList.
		/// </summary>
		private float[] mFrameStepTimeList;
        private float mFrameStepTime = 1.0f;
		/// <summary>
		/// Per-slot elapsed time and current frame offset from the start index. The FrameList
		/// setter sizes both, and Show zeroes them when the loading type changes.
		/// </summary>
		private float[] mDtList;
        private int[] mCountList;

		private GameObject[] mLoadingDecorObjs;
        private GUITexture[] mLoadingDecorGuiTextures;
		
        private int mBarDepth = 0;
        private Rect mBarGuiTextureRect;
        private GameObject mBarTextureObj;
        private GUITexture mBarGuiTexture;
        private Rect mBarBaseGuiTextureRect;
        private GameObject mBarBaseTextureObj;
        private GUITexture mBarBaseGuiTexture;
        private Rect mBarTopGuiTextureRect;
        private GameObject mBarTopTextureObj;
        private GUITexture mBarTopGuiTexture;

        private GameObject mLoadingSpotObj;
        private GUITexture mLoadingSpotGuiTexture;

        private Vector2 mLoadingSpotOffset = Vector2.zero;
        private Vector2 mLoadingSpotSize = Vector2.zero;

        private LoadingTextObj[] mLoadingTextObjs;

		private bool mIsInitLoadingDecors;
		#endregion

		#region Property

		public string[] FrameList
		{
			get{ return mFrameList; }
			// Rebuilds every per-slot array from the new list, so timers and frame offsets
			// restart. Each entry is "start" or "start,end": "3,7" gives start 3 and count 7 - 3 +
			// 1 = 5 (textures 3 to 7), while "4" gives start 4 and count 1.
			set
			{
				mFrameList = value;
				mDtList = new float[mFrameList.Length];
				mCountList = new int[mFrameList.Length];
				mFrameCounts = new int[mFrameList.Length][];
				for (int i = 0; i < mFrameList.Length; i++)
                {
					mFrameCounts[i] = new int[2];
					string [] temp =  mFrameList[i].Split(',');
					int startFrame = CyterixConvert.ToInt(temp[0]);
                    int endFrame = 0;
					if (temp.Length == 1)
					{
                        endFrame = 1;
					}
					else
					{
						endFrame = CyterixConvert.ToInt(temp[1])-startFrame+1;
					}
					mFrameCounts[i][0] = startFrame;
					mFrameCounts[i][1] = endFrame;
				}
			}
		}

        public Texture[] LoadingDecorTextures
        {
            get{ return mLoadingDecorTextures; }
            set { mLoadingDecorTextures = value; }
        }

        public Rect[] LoadingTextureRects
        {
            get { return mLoadingTextureRects; }
            set { mLoadingTextureRects = value; }
        }

        public int[] LoadingTextureDepth
        {
            get { return mLoadingTextureDepth; }
            set { mLoadingTextureDepth = value; }
        }

        public LoadingType[] LoadingTypeList
        {
            get { return mLoadingTypeList; }
            set { mLoadingTypeList = value; }
        }

        public float[] FrameStepTimeList
        {
			get{ return mFrameStepTimeList; }
			set { mFrameStepTimeList = value;}
        }

        public float FrameStepTime
        {
			get { return mFrameStepTime; }
			set { mFrameStepTime = value; }
        }

        public Rect BarGuiTextureRect
        {
            get { return mBarGuiTextureRect; }
            set { mBarGuiTextureRect = value; }
        }

        public int BarDepth
        {
			get { return mBarDepth; }
			set { mBarDepth = value; }
        }

        /// <summary>
        /// The three bar texture properties need InitLoadingService to have run first. A null value
        /// is ignored, so the current texture is kept.
        /// </summary>
        public Texture BarTexture
        {
            get { return mBarGuiTexture.texture; }
            set
            {
                if (value != null)
				{
					mBarGuiTexture.texture = value;
				}
            }
        }

        public Rect BarBaseGuiTextureRect
        {
            get { return mBarBaseGuiTextureRect; }
            set { mBarBaseGuiTextureRect = value; }
        }

        public Texture BarBaseTexture
        {
            get { return mBarBaseGuiTexture.texture; }
            set
			{
                if (value != null)
				{
					mBarBaseGuiTexture.texture = value;
				}
			}
        }

        public Rect BarTopGuiTextureRect
        {
            get { return mBarTopGuiTextureRect; }
            set { mBarTopGuiTextureRect = value; }
        }

        public Texture BarTopTexture
        {
            get { return mBarTopGuiTexture.texture; }
            set
			{
                if (value != null)
				{
					mBarTopGuiTexture.texture = value;
				}
			}
        }

        public Texture LoadingSpotTexture
        {
			get
			{ 
				return mLoadingSpotGuiTexture == null ? null : mLoadingSpotGuiTexture.texture;
			}
			// The spot object is created on the first non-null assignment. Until then Show leaves
			// the spot alone and the getter returns null.
			set
			{
				if (value == null)
				{
					return;
				}
				
				InitLoadingSpot();
				
				if (mLoadingSpotGuiTexture != null)
				{
					mLoadingSpotGuiTexture.texture = value;
				}
			}
        }

        /// <summary>
        /// Spot width and height in pixels. Show centres the spot on the end of the bar fill by
        /// subtracting half of x.
        /// </summary>
        public Vector2 LoadingSpotSize
        {
			get{ return mLoadingSpotSize; }
			set { mLoadingSpotSize = value; }
        }

        public Vector2 LoadingSpotOffset
        {
			get { return mLoadingSpotOffset; }
			set { mLoadingSpotOffset = value; }
        }

        #endregion

        #region Function

        protected override void OnConstructor()
        {
            InitLoadingService();
        }

        /// <summary>
        /// Creates the root object, the camera and the three bar pieces, each marked
        /// DontDestroyOnLoad so the display survives scene loads. The bar z values use mBarDepth as
        /// it is at construction; Show later repositions them with the current BarDepth.
        /// </summary>
        private void InitLoadingService()
        {
            mTempVector3 = Vector3.zero;

            mLoadingObj = new GameObject();
            mLoadingObj.name = "LoadingUI";
            DontDestroyOnLoad(mLoadingObj);

            mGuiCameraObj = new GameObject();
            mGuiCameraObj.name = "GuiCamera";
            mGuiCameraObj.transform.parent = mLoadingObj.transform;

            mGuiCamera = (Camera)mGuiCameraObj.AddComponent(typeof(Camera));
            mGuiCameraObj.AddComponent(typeof(GUILayer));
            mGuiCamera.enabled = false;
            // The mask limits the camera to layer 23. Depth 100 with a black colour clear draws
            // the loading screen over cameras of lower depth.
            mGuiCamera.cullingMask = 1 << 23;
            mGuiCamera.depth = 100;
            mGuiCamera.backgroundColor = Color.black;
            mGuiCamera.clearFlags = CameraClearFlags.Color;

            DontDestroyOnLoad(mGuiCamera);


            mBarTextureObj = new GameObject();
            mBarTextureObj.name = "LoadingBar";
            // Zero scale makes the on-screen size of a GUITexture come only from its pixelInset,
            // which Show and Close assign.
            mBarTextureObj.transform.localScale = Vector3.zero;
            mTempVector3.z = mBarDepth;
            mBarTextureObj.transform.position = mTempVector3;
            mBarTextureObj.transform.parent = mLoadingObj.transform;
            mBarTextureObj.layer = 23;

            mBarGuiTexture = (GUITexture)mBarTextureObj.AddComponent(typeof(GUITexture));
            DontDestroyOnLoad(mBarTextureObj);


            mBarBaseTextureObj = new GameObject();
            mBarBaseTextureObj.name = "LoadingBarBase";
            mBarBaseTextureObj.transform.localScale = Vector3.zero;
            // The base sits one step behind the bar and the top one step in front (z = mBarDepth -
            // 1, mBarDepth, mBarDepth + 1). These z values order how GUILayer draws the pieces.
            mTempVector3.z = mBarDepth - 1;
            mBarBaseTextureObj.transform.position = mTempVector3;
            mBarBaseTextureObj.transform.parent = mLoadingObj.transform;
            mBarBaseTextureObj.layer = 23;

            mBarBaseGuiTexture = (GUITexture)mBarBaseTextureObj.AddComponent(typeof(GUITexture));
            DontDestroyOnLoad(mBarBaseTextureObj);


            mBarTopTextureObj = new GameObject();
            mBarTopTextureObj.name = "LoadingBarTop";
            mBarTopTextureObj.transform.localScale = Vector3.zero;
            mTempVector3.z = mBarDepth + 1;
            mBarTopTextureObj.transform.position = mTempVector3;
            mBarTopTextureObj.transform.parent = mLoadingObj.transform;
            mBarTopTextureObj.layer = 23;

            mBarTopGuiTexture = (GUITexture)mBarTopTextureObj.AddComponent(typeof(GUITexture));
            DontDestroyOnLoad(mBarTopTextureObj);
        }

        /// <summary>
        /// Creates the spot only once; later calls return at once because the GUITexture already
        /// exists. Its z of mBarDepth + 2 puts it in front of the bar top.
        /// </summary>
        private void InitLoadingSpot()
        {
			if (mLoadingSpotGuiTexture != null)
			{
				return;
			}
			
			mLoadingSpotObj = new GameObject();

			mLoadingSpotObj.name = "LoadingSpot";
			mLoadingSpotObj.transform.localScale = Vector3.zero;
			mTempVector3.z = mBarDepth + 2;
			mLoadingSpotObj.transform.position = mTempVector3;
			mLoadingSpotObj.transform.parent = mLoadingObj.transform;
			mLoadingSpotObj.layer = 23;
        
			mLoadingSpotGuiTexture = (GUITexture)mLoadingSpotObj.AddComponent(typeof(GUITexture));
			DontDestroyOnLoad(mLoadingSpotObj);
        }

        /// <summary>
        /// Builds one GUITexture per FrameList entry, and only on the first Show, so FrameList must
        /// already be set. Slot i takes its z from LoadingTextureDepth[i]. Where that array is
        /// shorter, a slot keeps the previous slot's z, because mTempVector3 is not reset inside
        /// the loop.
        /// </summary>
        private void InitLoadingDecors()
        {
			if (mIsInitLoadingDecors)
			{
				return;
			}
			
			mIsInitLoadingDecors = true;
			
			mTempVector3 = Vector3.zero;
			
            mLoadingDecorObjs = new GameObject[mFrameList.Length];
            mLoadingDecorGuiTextures = new GUITexture[mFrameList.Length];
            for (int i = 0; i < mFrameList.Length; i++)
            {
                GameObject obj = new GameObject();

                obj.name = "GuiTexture_" + i;

                if (mLoadingTextureDepth != null
                    && mLoadingTextureDepth.Length > i)
                {
                    mTempVector3.z = mLoadingTextureDepth[i];
                }

                obj.transform.position = mTempVector3;
                obj.transform.parent = mLoadingObj.transform;
                obj.layer = 23;
                obj.transform.localScale = Vector3.zero;

                mLoadingDecorGuiTextures[i] = obj.AddComponent<GUITexture>();
                DontDestroyOnLoad(obj);

                mLoadingDecorObjs[i] = obj;
            }
        }

        /// <summary>
        /// Animates decor slots while the display is open. A slot whose type equals the current
        /// type accumulates dt. Once the total reaches its step time, the timer goes back to zero
        /// and any excess is dropped, the slot shows texture start + offset, and the offset wraps
        /// at the frame count. For "3,7" with a step of 0.1, the slot cycles textures 3 to 7, one
        /// every 0.1 seconds or so. mLoadingTypeList, mFrameStepTimeList and mLoadingTextureRects
        /// are indexed without checks.
        /// </summary>
        protected override void OnUpdate(float dt)
        {
            if (!mIsClose)
            {
                for (int i = 0; i < mDtList.Length; i++)
                {
                    if (mLoadingTypeList[i] != mCurrentLoadingType)
                    {
                        continue;
                    }

                    mDtList[i] += dt;
                    if (mDtList[i] < mFrameStepTimeList[i])
                    {
                        continue;
                    }

                    mDtList[i] = 0;

                    int index = 0;
                    index = mFrameCounts[i][0] + mCountList[i];
                    mLoadingDecorGuiTextures[i].texture = mLoadingDecorTextures[index];
                    mLoadingDecorGuiTextures[i].pixelInset = mLoadingTextureRects[i];

                    mCountList[i]++;
                    if (mCountList[i] >= mFrameCounts[i][1])
                    {
                        mCountList[i] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Both reset helpers can run before FrameList is set, while their arrays are still null.
        /// </summary>
        private void ResetDtList()
        {
            if (mDtList == null)
			{
				return;
			}
			
			for (int i = 0; i < mDtList.Length; i++)
            {
                mDtList[i] = 0;
            }
        }

        private void ResetCountList()
        {
            if (mCountList == null)
			{
				return;
			}
			
			for (int i = 0; i < mCountList.Length; i++)
            {
                mCountList[i] = 0;
            }
        }

        /// <summary>
        /// Creates one text object per setup entry that has _IsShowText set. Other entries stay
        /// null, so array indexes still match the setup order that SetLoadingText and
        /// HideLoadingText use. An empty setup returns early and keeps any earlier objects. Text z
        /// is mBarDepth + 2 as it is at this call.
        /// </summary>
        private void SetLoadingTexts(LoadingText[] loadingTexts)
        {
            int length = loadingTexts.Length;
            if (length == 0)
            {
                return;
            }

            int depth = mBarDepth + 2;
            Transform parent = mLoadingObj.transform;

            mLoadingTextObjs = new LoadingTextObj[length];

            for (int i = 0; i < length; i++)
            {
                LoadingText text = loadingTexts[i];
                if (text._IsShowText)
                {
                    mLoadingTextObjs[i] = new LoadingTextObj(text, depth, parent);
                }
            }
        }

        public void SetLoadingUI(LoadingSetup setup)
        {
            SetLoadingTexts(setup._LoadingTexts);
        }

		/// <summary>
		/// Opens the display for the type, then lays out the bar only when showBar is set. The fill
		/// rect is reloaded from BarGuiTextureRect before scaling, so repeated calls do not shrink
		/// it: a 200-pixel bar at percent 0.5 becomes 100 wide. The spot x is bar x + fill width +
		/// offset x - size x / 2. With offset 0 and size 20, the spot spans bar x + 90 to bar x +
		/// 110, centred on the fill end.
		/// </summary>
		public void Show(LoadingType loadingType, float percent, bool showBar = false)
		{
            Show(loadingType);

            if (!showBar)
			{
                return;
			}

			mBarBaseGuiTexture.pixelInset = mBarBaseGuiTextureRect;
            mBarGuiTexture.pixelInset = mBarGuiTextureRect;
            mBarTopGuiTexture.pixelInset = mBarTopGuiTextureRect;

            mTempRect = mBarGuiTexture.pixelInset;
            mTempRect.width = mBarGuiTexture.pixelInset.width * percent;
			mBarGuiTexture.pixelInset = mTempRect;

            Rect spotRect = mBarGuiTextureRect;
            spotRect.x += mTempRect.width + mLoadingSpotOffset.x - mLoadingSpotSize.x / 2;
            spotRect.y += mLoadingSpotOffset.y;
            spotRect.width = mLoadingSpotSize.x;
            spotRect.height = mLoadingSpotSize.y;

            if (mLoadingSpotGuiTexture != null)
            {
                mLoadingSpotGuiTexture.pixelInset = spotRect;
            }

			// All bar pieces and the spot are repositioned on every call, so a BarDepth set after
			// construction takes effect here.
			mTempVector3.z = mBarDepth;
            mBarTextureObj.transform.position = mTempVector3;

			mTempVector3.z = mBarDepth - 1;
            mBarBaseTextureObj.transform.position = mTempVector3;

			mTempVector3.z = mBarDepth + 1;
            mBarTopTextureObj.transform.position = mTempVector3;
            
            mTempVector3.z = mBarDepth + 2;
            
            if (mLoadingSpotObj != null)
            {
                mLoadingSpotObj.transform.position = mTempVector3;
            }
        }

        /// <summary>
        /// Out-of-range indexes, and entries left null at setup, are ignored. The texts fill the
        /// entry's format string, or texts[0] is shown when the entry has none.
        /// </summary>
        public void SetLoadingText(int index, params string[] texts)
        {
            if (mLoadingTextObjs == null
                || index < 0
                || mLoadingTextObjs.Length <= index)
            {
                return;
            }

            LoadingTextObj obj = mLoadingTextObjs[index];
            if (obj != null)
            {
                obj.Show(texts);
            }
        }

        public void HideLoadingText(int index)
        {
            if (mLoadingTextObjs == null
                || index < 0
                || mLoadingTextObjs.Length <= index)
            {
                return;
            }

            LoadingTextObj obj = mLoadingTextObjs[index];
            if (obj != null)
            {
                obj.Hide();
            }
        }
        
        /// <summary>
        /// A type change closes the previous display first and restarts all timers and frame
        /// offsets. Random slots are re-picked only when the display was closed, so a repeat Show
        /// while open keeps the same picture. Main_Random slots serve Main and Scene_Random slots
        /// serve Scene; each slot gets one texture drawn with bounds start and start + count - 1 (3
        /// and 7 for "3,7").
        /// </summary>
        public void Show(LoadingType loadingType)
		{
			if (mCurrentLoadingType != loadingType)
			{
				Close();

				mCurrentLoadingType = loadingType;

				ResetDtList();
				ResetCountList();
			}

			InitLoadingDecors();

            if (mIsClose)
			{
	            for (int i = 0; i < mFrameList.Length; i++)
	            {
					// Skips slots that have no type or frame range, and random picks past the end
					// of LoadingDecorTextures.
					if (mLoadingTypeList == null
						|| mLoadingTypeList.Length <= i
						|| mFrameCounts == null
						|| mFrameCounts.Length <= i)
					{
						continue;
					}

					if ((mCurrentLoadingType == LoadingType.Main && mLoadingTypeList[i] == LoadingType.Main_Random) || (mCurrentLoadingType == LoadingType.Scene && mLoadingTypeList[i] == LoadingType.Scene_Random))
                    {
						if (mFrameCounts[i].Length < 2)
						{
							continue;
						}
						int randomFrame = CyterixUtils.Random(mFrameCounts[i][0], mFrameCounts[i][0] + mFrameCounts[i][1] - 1);

						if (mLoadingDecorTextures == null
							|| mLoadingDecorTextures.Length <= randomFrame)
						{
							continue;
						}

                        mLoadingDecorGuiTextures[i].texture = mLoadingDecorTextures[randomFrame];
					}
				}
			}

            // Slots are placed by comparing CyterixConvert.GetDescription of both types, not the
            // enum values tested above and in OnUpdate.
            for (int i = 0; i < mLoadingDecorGuiTextures.Length; i++)
            {
                if (CyterixConvert.GetDescription(mLoadingTypeList[i]) == CyterixConvert.GetDescription(mCurrentLoadingType))
                {
                    mLoadingDecorGuiTextures[i].pixelInset = mLoadingTextureRects[i];
                }
            }

            // Marking the display open lets OnUpdate animate, and makes the next Show skip the
            // random pick.
            mIsClose = false;
            mGuiCamera.enabled = true;
        }

        /// <summary>
        /// Hides the GUITextures by giving each a rect of zero width and height rather than
        /// deactivating the objects; only the text objects are deactivated. Returns at once when
        /// already closed, which makes the type-change path in Show do nothing on a closed display.
        /// After ShowMessageBox has set the flag, this call also returns without zeroing anything.
        /// </summary>
        public void Close()
        {
            if (mIsClose)
            {
                return;
            }

            mIsClose = true;

            mGuiCamera.enabled = false;

            mTempRect.width = 0;
            mTempRect.height = 0;

            mBarBaseGuiTexture.pixelInset = mTempRect;
            mBarGuiTexture.pixelInset = mTempRect;
            mBarTopGuiTexture.pixelInset = mTempRect;

            if (mLoadingSpotGuiTexture != null)
            {
                mLoadingSpotGuiTexture.pixelInset = mTempRect;   
            }

			if (mLoadingDecorGuiTextures != null)
			{
				for (int i = 0; i < mLoadingDecorGuiTextures.Length; i++)
				{
					mLoadingDecorGuiTextures[i].pixelInset = mTempRect;	
				}
			}

            if (mLoadingTextObjs != null)
            {
                for (int i = 0; i < mLoadingTextObjs.Length; i++)
                {
                    LoadingTextObj obj = mLoadingTextObjs[i];
                    if (obj != null)
                    {
                        obj.Hide();
                    }
                }
            }
		}

        /// <summary>
        /// Closing a type that is not the one currently showing does nothing.
        /// </summary>
        public void Close(LoadingType loadingType)
        {
            if (mCurrentLoadingType == loadingType)
            {
                Close();
            }
        }

        /// <summary>
        /// Marks the display closed and turns off the camera but leaves rects and texts as they
        /// are. The next Show then counts as opening from closed and re-picks random frames.
        /// </summary>
        public void ShowMessageBox()
		{
			mIsClose = true;
            mGuiCamera.enabled = false;
		}

        public bool IsShow
        {
			get { return !mIsClose; }
        }

		#endregion

        #region class

        /// <summary>
        /// Holds one GUIText line with its localized format string and length limit.
        /// SetLoadingTexts creates it, and it is kept across scene loads like the other loading
        /// objects.
        /// </summary>
        private class LoadingTextObj
        {
            private readonly GameObject mPercentTextObj;
            private readonly GUIText mPercentGuiGUIText;
            private readonly string mContent;
            private readonly int mTextCountLimit;

            public LoadingTextObj(LoadingText loadingText, int depth, Transform parent)
            {
                mPercentTextObj = NewPercentTextObj(depth, parent);
                mPercentGuiGUIText = NewPercentText(mPercentTextObj, loadingText);

                mContent = GetContent(loadingText._Contents);
                mTextCountLimit = loadingText._TextCountLimit;

                DontDestroyOnLoad(mPercentTextObj);
            }

            /// <summary>
            /// 로딩율을 퍼센트로 보여줄 Object를 생성합니다.
            /// </summary>
            private GameObject NewPercentTextObj(int depth, Transform parent)
            {
                // Placed at z = depth under the loading root, on layer 23, so that only the
                // loading camera draws it.
                return new GameObject("PercentText") {
                    transform = {
                                position = new Vector3(0, 0, depth),
                                parent = parent
                                },
                    layer = 23
                };
            }

            private GUIText NewPercentText(GameObject obj, LoadingText loadingText)
            {
                GUIText guiText = (GUIText)obj.AddComponent(typeof(GUIText));
                guiText.anchor = loadingText._TextAnchor;
                guiText.font = loadingText._Font;
                guiText.alignment = loadingText._TextAlignment;
                guiText.fontSize = GetFontSize(loadingText._TextFontSize);
                guiText.fontStyle = loadingText._TextFontStyle;
                guiText.pixelOffset = GetPixelOffset(loadingText._TextPos);
                guiText.color = loadingText._TextColor;

                return guiText;
            }

            /// <summary>
            /// Scales the configured size by the screen proportion of the zoom axis. With ZoomMode
            /// WIDTH and an x proportion of 1.5, size 20 becomes 30; the int cast truncates any
            /// fraction.
            /// </summary>
            private int GetFontSize(int value)
            {
                float multiple = InstanceService<SingletonService>.Instance.ZoomMode == ZOOM_MODE.WIDTH ? GuiService.ScreenProportion.x : GuiService.ScreenProportion.y;
                return (int)(value * multiple);
            }

            /// <summary>
            /// Scales the design-space position, then adds half the screen space left around the
            /// scaled UI resolution to centre it. A 1280-wide screen with x proportion 1 and UI
            /// width 1024 adds (1280 - 1024) / 2 = 128.
            /// </summary>
            private Vector2 GetPixelOffset(Vector2 value)
            {
                Vector2 newValue = Vector2.Scale(value, GuiService.ScreenProportion);
                newValue.x += (Screen.width - GuiService.ScreenProportion.x * InstanceService<SingletonService>.Instance.UIResolution.x) / 2;
                newValue.y += (Screen.height - GuiService.ScreenProportion.y * InstanceService<SingletonService>.Instance.UIResolution.y) / 2;
                return newValue;
            }

            /// <summary>
            /// Uses the language enum value as the index into contents, falling back to en when no
            /// SingletonService exists. A null array, or a language past its end, gives an empty
            /// string, which makes Show print texts[0] unchanged.
            /// </summary>
            private string GetContent(string[] contents)
            {
                FontService.LanguageType language = InstanceService<SingletonService>.IsNull() ? FontService.LanguageType.en : InstanceService<SingletonService>.Instance._Language;
                if (contents == null
                    || (int)language >= contents.Length)
                {
                    return string.Empty;
                }

                return contents[(int)language];
            }

            /// <summary>
            /// Reactivates an object that Hide turned off. With no format string, texts[0] is
            /// shown; otherwise texts fill the format. A positive limit cuts the result: limit 5
            /// turns "Loading" into "Loadi".
            /// </summary>
            public void Show(params string[] texts)
            {
                if (!mPercentTextObj.activeSelf)
                {
                    mPercentTextObj.SetActive(true);
                }
                
                string content = string.IsNullOrEmpty(mContent) ? texts[0] : CyterixConvert.StringFormat(mContent, texts);

                if (mTextCountLimit > 0 && content.Length > mTextCountLimit)
                {
                    content = content.Remove(mTextCountLimit);
                }

                mPercentGuiGUIText.text = content;
            }

            public void Hide()
            {
                mPercentTextObj.SetActive(false);
            }
        }

        #endregion
    }
}
