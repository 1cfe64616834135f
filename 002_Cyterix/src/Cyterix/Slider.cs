/*
 * Implements a scroll-bar style control built from a background button and image, a draggable
 * thumb loaded from a layout, and plus and minus step buttons loaded from their own layouts.
 * Appearance values set before a layout loads are kept in fields and pushed onto the widgets in
 * OnInit; InitUI then lays out the buttons and background along the horizontal or vertical axis.
 * The value range MinSliderValue..MaxSliderValue maps linearly onto the thumb track
 * mMinLimit..mMaxLimit, and FigureMinLimit and FigureMaxLimit recompute that track whenever sizes
 * or mode change. Step-button presses, background presses and thumb dragging in Update all end in
 * the CurrentSliderValue setter, which clamps the value, moves the thumb and raises
 * OnSliderChanged. SliderOpposite reverses the direction of that mapping and swaps the step
 * buttons.
 */
using Cyterix;
using UnityEngine;

namespace Cyterix
{

    /// <summary>
    /// Slider：类似滚动条的UI控件
    /// </summary>
    public class Slider : BaseUI
    {
        /// <summary>
        /// Raised from the CurrentSliderValue setter with the clamped value, but only once the base
        /// reports IsInited. It fires even when the value did not change.
        /// </summary>
        public delegate void OnSliderChangedPtr(float curValue);
        public OnSliderChangedPtr OnSliderChanged = null;
        /// <summary>
        /// Raised as the last step of OnInit, after the layout and the starting value are in place.
        /// </summary>
        public delegate void OnInitFinishPtr();
        public OnInitFinishPtr OnInitFinish = null;

        /// <summary>
        /// Chooses the axis the thumb travels along, and whether the limit and layout code read the
        /// x or the y components of sizes and positions.
        /// </summary>
        public enum Mode
        {
            horizontal,
            vertical
        }

        /// <summary>
        /// InitUI applies this to the background image only when it is non-zero. A zero vector
        /// leaves the image's own UV dimensions untouched.
        /// </summary>
        private Vector2 mBgUVDimensions = Vector2.zero;

        private string mThumbLayout = "";

        /// <summary>
        /// The mThumb* fields hold the thumb settings until the thumb layout is loaded, and OnInit
        /// reapplies them to the widgets.
        /// </summary>
        private bool mThumbImageIsVisible = true;
        private Vector2 mThumbPosDelta = Vector2.zero;
        private Vector2 mThumbSize = Vector2.zero;
        private Vector2 mThumbButtonPos = Vector2.zero;
        private Vector2 mThumbImageNormalUV = Vector2.zero;
        private string mThumbTextureName = "";

        /// <summary>
        /// Size of each step button. Its x (horizontal) or y (vertical) also sets the gap at each
        /// end of the thumb track through FigureMinLimit and FigureMaxLimit.
        /// </summary>
        private Vector2 mShiftBtnSize = Vector2.zero;

        private string mPlusLayout = "";
        private string mPlusTextureName = "";
        private Vector2 mPlusNormalUV = Vector2.zero;

        private string mMinusLayout = "";
        private string mMinusTextureName = "";
        private Vector2 mMinusNormalUV = Vector2.zero;

        private bool mIsAutoSetMinusPlusEnable = true;

        /// <summary>
        /// Step used by the plus and minus buttons. SetThumbPos also snaps every value to a
        /// multiple of it and divides by it.
        /// </summary>
        private float mButtonSliderSpeed = 1f;
        private Mode mSliderMode = Mode.vertical;
        /// <summary>
        /// By default the horizontal thumb coordinate grows with the value and the vertical one
        /// shrinks as the value grows. Setting this to true reverses both.
        /// </summary>
        private bool mSliderOpposite = false;


        /// <summary>
        /// Set by a press on the thumb and cleared in Update. While it is set, Update drags the
        /// thumb to the mouse and the step buttons ignore presses.
        /// </summary>
        private bool mThumbBtnDown = false;
        public bool ThumbBtnDown
        {
            get{return mThumbBtnDown;}
        }
        /// <summary>
        /// Track bounds for the thumb's leading edge along the active axis, in local coordinates.
        /// The minimum is the step-button length; the maximum leaves room for the far step button
        /// and for the thumb itself.
        /// </summary>
        private float mMinLimit = 0f;
        private float mMaxLimit = 0f;

        private Image mBgImage = null;
        private Button mBgBtn = null;
        private Button mThumbButton = null;
        private Image mThumbImage = null;
        private Button mPlusButton = null;
        private Image mPlusImage = null;
        private Button mMinusButton = null;
        private Image mMinusImage = null;

        #region UI属性

        #region Bg属性
        public string BgTextureName
        {
            get{return mBgImage.TextureName;}
            set { mBgImage.TextureName = value; }
        }
        public string BgTexturePackName
        {
            get{return (mBgImage != null) ? mBgImage.TexturePackName : "";}
            set { if(mBgImage != null) mBgImage.TexturePackName = value; }
        }
        public string BgTextureFrameName
        {
            get{return (mBgImage != null) ? mBgImage.TextureFrameName : "";}
            set { if(mBgImage != null) mBgImage.TextureFrameName = value; }
        }

        public Vector2 BgNormalUV
        {
            get{return mBgImage.NormalUV;}
            set{mBgImage.NormalUV = value;}
        }
        public Vector2 BgUVDimensions
        {
            get{return this.mBgUVDimensions;}
            set{ this.mBgUVDimensions = value;}
        }

        public Button BgBtn
        {
            get{return mBgBtn;}
        }

        /// <summary>
        /// Hides or shows the background image and its button together.
        /// </summary>
        public bool BgImageVisible
        {
            get { return mBgImage.IsVisible; }
            set 
            { 
                mBgImage.IsVisible = value;
                mBgBtn.IsVisible = value;
            }
        }

        public string BgShaderName
        {
            get { return (mBgImage != null) ? mBgImage.ShaderName : ""; }
            set { if( mBgImage != null) mBgImage.ShaderName = value; }
        }

        public int BgTransparentLayer
        {
            get { return (mBgImage != null) ? mBgImage.TransparentLayer : 0; }
            set { if(mBgImage != null) mBgImage.TransparentLayer = value; }
        }
        #endregion

        #region Thumb属性
        /// <summary>
        /// Loads the thumb layout as a top-layer child named Thumb and finds its Thumb_Image child.
        /// A value found in the layout replaces the stored one only when it is non-empty or
        /// non-zero, so earlier settings survive a layout that leaves them blank.
        /// </summary>
        public string ThumbLayout
        {
            get { return mThumbLayout; }
            set
            {
                mThumbLayout = value;
                mThumbButton = InstanceService<LayoutService>.Instance.LoadLayout(value, this, "Thumb", Cyterix.GuiLayer.Top) as Button;
                mThumbImage = mThumbButton.GetChild("Thumb_Image") as Image;
                
                if(mThumbButton != null)
                {
                    mThumbTextureName = mThumbImage.TextureName != "" ? mThumbImage.TextureName : mThumbTextureName;
                    mThumbSize = mThumbButton.Size != Vector2.zero ? mThumbButton.Size : mThumbSize;
                    mThumbButtonPos = mThumbButton.Pos != Vector2.zero ? mThumbButton.Pos : mThumbButtonPos;
                    mThumbImageNormalUV = mThumbImage.NormalUV != Vector2.zero ? mThumbImage.NormalUV : mThumbImageNormalUV;
                    // Visibility is taken from the layout only when the image there is hidden; a
                    // visible image keeps the stored flag.
                    mThumbImageIsVisible = !mThumbImage.IsVisible ? mThumbImage.IsVisible : mThumbImageIsVisible;
                }
            }
        }
        /// <summary>
        /// Stored in a field as well as pushed to the image, so OnInit can reapply it to a layout
        /// loaded later.
        /// </summary>
        public string ThumbTextureName
        {
            get{return mThumbTextureName;}
            set
            {
                mThumbTextureName = value;
                if(mThumbImage != null)
                    mThumbImage.TextureName = value;
            }
        }

        /// <summary>
        /// These pass-throughs go straight to the thumb image and return neutral defaults when it
        /// is not loaded. Unlike the stored properties, a value set before the layout loads is not
        /// kept.
        /// </summary>
        public int ThumbTransparentLayer
        {
            get { return (mThumbImage != null) ? mThumbImage.TransparentLayer : 0; }
            set { if(mThumbImage != null) mThumbImage.TransparentLayer = value; }
        }

        public string ThumbTexturePackName
        {
            get{return (mThumbImage != null) ? mThumbImage.TexturePackName : "";}
            set { if(mThumbImage != null) mThumbImage.TexturePackName = value; }
        }
        public string ThumbTextureFrameName
        {
            get{return (mThumbImage != null) ? mThumbImage.TextureFrameName : "";}
            set { if(mThumbImage != null) mThumbImage.TextureFrameName = value; }
        }

        public bool ThumbTextureIsVerticalReverse
        {
            get { return (mThumbImage != null) ?  mThumbImage.IsVerticalReverse : false; }
            set { if(mThumbImage != null) mThumbImage.IsVerticalReverse = value; }
        }
        public bool ThumbTextureIsHorizontalReverse
        {
            get{return (mThumbImage != null) ? mThumbImage.IsHorizontalReverse : false;}
            set { if(mThumbImage != null) mThumbImage.IsHorizontalReverse = value; }
        }

        public Vector3 ThumbTextureRotation
        {
            get { return (mThumbImage != null) ? mThumbImage.Rotation : Vector3.zero; }
            set { if(mThumbImage != null) mThumbImage.Rotation = value; }
        }

        public Vector2 ThumbNormalUV
        {
            get { return mThumbImageNormalUV; }
            set 
            {
                mThumbImageNormalUV = value;
                if(mThumbImage != null)
                    mThumbImage.NormalUV = value ;
            }
        }

        /// <summary>
        /// The getter reads the live image, so it returns false before the layout loads even when
        /// the stored flag is true.
        /// </summary>
        public bool ThumbImageVisible
        {
            get { return mThumbImage != null ? mThumbImage.IsVisible : false; }
            set 
            {
                mThumbImageIsVisible = value;
                if (mThumbImage != null)
                    mThumbImage.IsVisible = value;
            }
        }

        /// <summary>
        /// Resizes both the thumb button and its image and recomputes the upper limit, because the
        /// track end depends on thumb length. Before the layout loads, only the stored size
        /// changes.
        /// </summary>
        public Vector2 ThumbSize
        {
            get { return mThumbSize; }
            set 
            {
                mThumbSize = value;
                if (mThumbButton != null) 
                {
                    mThumbButton.Size = value;
                    mThumbImage.Size = value;
                    FigureMaxLimit();
                }
            }
        }
        public Vector2 ThumbPos
        {
            get{return mThumbButtonPos;}
            set
            {
                mThumbButtonPos = value;
                if (mThumbButton != null)
                    mThumbButton.Pos = value;
            }
        }
        /// <summary>
        /// Keeps an extra offset on top of ThumbPos by subtracting the previous delta before adding
        /// the new one. With ThumbPos (10,5), setting (2,0) gives (12,5); setting (3,0) next gives
        /// (13,5), not (15,5).
        /// </summary>
        public Vector2 ThumbPosDelta
        {
            get{return this.mThumbPosDelta;}
            set
            {
                ThumbPos -= mThumbPosDelta;
                ThumbPos += value;
                this.mThumbPosDelta = value;
            }
        }
        #endregion
        /// <summary>
        /// Once both step buttons are loaded, resizes them and their images and recomputes both
        /// limits. Button positions are not changed here; InitUI places them.
        /// </summary>
        public Vector2 ShiftBtnSize
        {
            get { return mShiftBtnSize;}
            set 
            {
                mShiftBtnSize = value;

                // Before both step buttons exist, only the stored size changes, and OnInit applies
                // it later.
                if (!IsInitUI)
                    return;

                mPlusButton.Size = value;
                mPlusImage.Size = value;
                mMinusButton.Size = value;
                mMinusImage.Size = value;
                FigureMaxLimit();
                FigureMinLimit();
            }
        }

        #region PlusButton
        /// <summary>
        /// Same loading scheme as ThumbLayout, for a top-layer child named Plus with a Plus_Image
        /// child.
        /// </summary>
        public string PlusLayout
        {
            get { return mPlusLayout; }
            set
            {
                mPlusLayout = value;
                mPlusButton = InstanceService<LayoutService>.Instance.LoadLayout(value, this, "Plus", Cyterix.GuiLayer.Top) as Button;
                mPlusImage = mPlusButton.GetChild("Plus_Image") as Image;
                
                if(mPlusButton != null)
                {
                    mPlusTextureName = mPlusImage.TextureName != "" ? mPlusImage.TextureName : mPlusTextureName;
                    mPlusNormalUV = mPlusImage.NormalUV != Vector2.zero ? mPlusImage.NormalUV : mPlusNormalUV;
                }
            }
        }
        public Button PlusButton
        {
            get { return mPlusButton; }
        }
        
        public string PlusTextureName
        {
            get { return mPlusTextureName; }
            set
            {
                mPlusTextureName = value;
                if (mPlusImage != null)
                    mPlusImage.TextureName = value;
            }
        }

        public int PlusTransparentLayer
        {
            get { return (mPlusImage != null) ? mPlusImage.TransparentLayer : 0; }
            set { if(mPlusImage != null) mPlusImage.TransparentLayer = value; }
        }

        public string PlusTexturePackName
        {
            get { return (mPlusImage != null) ? mPlusImage.TexturePackName : ""; }
            set { if(mPlusImage != null) mPlusImage.TexturePackName = value; }
        }
        public string PlusTextureFrameName
        {
            get { return (mPlusImage != null) ? mPlusImage.TextureFrameName : ""; }
            set { if(mPlusImage != null) mPlusImage.TextureFrameName = value; }
        }

        public bool PlusTextureIsVerticalReverse
        {
            get { return (mPlusImage != null) ? mPlusImage.IsVerticalReverse : false; }
            set { if(mPlusImage != null ) mPlusImage.IsVerticalReverse = value; }
        }
        public bool PlusTextureIsHorizontalReverse
        {
            get { return (mPlusImage != null) ? mPlusImage.IsHorizontalReverse : false; }
            set { if(mPlusImage != null ) mPlusImage.IsHorizontalReverse = value; }
        }

        public Vector2 PlusNormalUV
        {
            get { return mPlusNormalUV; }
            set
            {
                mPlusNormalUV = value;
                if (mPlusImage != null)
                    mPlusImage.NormalUV = value;
            }
        }
        #endregion

        #region MinusBtn
        /// <summary>
        /// Same loading scheme as PlusLayout, for a top-layer child named Minus with a Minus_Image
        /// child.
        /// </summary>
        public string MinusLayout
        {
            get { return mMinusLayout; }
            set
            {
                mMinusLayout = value;
                mMinusButton = InstanceService<LayoutService>.Instance.LoadLayout(value, this, "Minus", Cyterix.GuiLayer.Top) as Button;
                mMinusImage = mMinusButton.GetChild("Minus_Image") as Image;
                if(mMinusButton != null)
                {
                    mMinusTextureName = mMinusImage.TextureName != "" ? mMinusImage.TextureName : mMinusTextureName;
                    mMinusNormalUV = mMinusImage.NormalUV != Vector2.zero ? mMinusImage.NormalUV : mMinusNormalUV;
                }
            }
        }
        public Button MinusButton
        {
            get { return mMinusButton; }
        }

        public string MinusTextureName
        {
            get { return mMinusTextureName; }
            set
            {
                mMinusTextureName = value;
                if (mMinusImage != null)
                    mMinusImage.TextureName = value;
            }
        }

        public int MinusTransparentLayer
        {
            get { return (mMinusImage != null) ? mMinusImage.TransparentLayer : 0; }
            set { if(mMinusImage != null) mMinusImage.TransparentLayer = value; }
        }

        public string MinusTexturePackName
        {
            get { return (mMinusImage != null) ? mMinusImage.TexturePackName : ""; }
            set { if(mMinusImage != null) mMinusImage.TexturePackName = value; }
        }
        public string MinusTextureFrameName
        {
            get { return (mMinusImage != null) ? mMinusImage.TextureFrameName : ""; }
            set { if(mMinusImage != null) mMinusImage.TextureFrameName = value; }
        }

        public bool MinusTextureIsVerticalReverse
        {
            get { return (mMinusImage != null) ? mMinusImage.IsVerticalReverse : false; }
            set { if(mMinusImage != null) mMinusImage.IsVerticalReverse = value; }
        }
        public bool MinusTextureIsHorizontalReverse
        {
            get { return (mMinusImage != null) ? mMinusImage.IsHorizontalReverse : false; }
            set { if(mMinusImage != null) mMinusImage.IsHorizontalReverse = value; }
        }

        public Vector2 MinusNormalUV
        {
            get { return mMinusNormalUV; }
            set
            {
                mMinusNormalUV = value;
                if (mMinusImage != null)
                    mMinusImage.NormalUV = value;
            }
        }
        #endregion

        /// <summary>
        /// Ignores a value equal to the current maximum or below the minimum. After init it moves
        /// the thumb to match the new range, but it neither re-clamps the current value nor raises
        /// OnSliderChanged.
        /// </summary>
        public float MaxSliderValue
        {
            get{return mMaxSliderValue;}
            set
            {
                if (value == mMaxSliderValue)
                    return;
                if (value < mMinSliderValue)
                    return;

                this.mMaxSliderValue = value;

                if (!IsInited)
                    return;

                Vector2 pos;
                if (SliderMode == Mode.horizontal)
                {
                    pos = ThumbPos;
                    pos.x = GetSliderValueToThumbPos();
                    ThumbPos =  pos;
                }
                else if (SliderMode == Mode.vertical)
                {
                    pos = ThumbPos;
                    pos.y = GetSliderValueToThumbPos();
                    ThumbPos = pos;
                }
            }
        }
        private float mMaxSliderValue = 0f;
        /// <summary>
        /// Like MaxSliderValue, this only repositions the thumb after init. The new minimum is not
        /// compared with the maximum and does not re-clamp the current value.
        /// </summary>
        public float MinSliderValue
        {
            get { return mMinSliderValue; }
            set
            {
                if (value == mMinSliderValue)
                    return;
                this.mMinSliderValue = value;

                if(!IsInited)
                    return;

                Vector2 pos;
                if (SliderMode == Mode.horizontal)
                {
                    pos = ThumbPos;
                    pos.x = GetSliderValueToThumbPos();
                    ThumbPos =  pos;
                }
                else if (SliderMode == Mode.vertical)
                {
                    pos = ThumbPos;
                    pos.y = GetSliderValueToThumbPos();
                    ThumbPos = pos;
                }
            }
        }
        private float mMinSliderValue = 0f;

        public bool IsAutoSetMinusPlusEnable
        {
            get { return mIsAutoSetMinusPlusEnable; }
            set { this.mIsAutoSetMinusPlusEnable = value; }
        }

        /// <summary>
        /// Every change of value ends here: the input is clamped to the range, the thumb is moved
        /// and OnSliderChanged is raised. With range 0..10, setting 12 stores 10 and setting -3
        /// stores 0.
        /// </summary>
        public float CurrentSliderValue
        {
            get { return mCurrentSliderValue; }
            set
            {
                if (value < mMinSliderValue)
                    this.mCurrentSliderValue = mMinSliderValue;
                else if (value > mMaxSliderValue)
                    this.mCurrentSliderValue = mMaxSliderValue;
                else
                    this.mCurrentSliderValue = value;

                // When both step-button images are coloured black the thumb image is hidden,
                // otherwise it is shown. This runs even before init and sets the image directly,
                // bypassing ThumbImageVisible.
                if (IsInitThumbUI)
                {
                    if (mPlusImage.Color == Color.black && mMinusImage.Color == Color.black)
                    {
                        mThumbImage.IsVisible = false;
                    }
                    else
                    {
                        mThumbImage.IsVisible = true;
                    }
                }

                // Before init, only the stored value changes: the thumb does not move and no event
                // is raised.
                if (!IsInited)
                    return;

                if (IsInitThumbUI)
                {
                    Vector2 pos;
                    if (SliderMode == Mode.horizontal)
                    {
                        pos = ThumbPos;
                        pos.x = GetSliderValueToThumbPos();
                        ThumbPos =  pos;
                    }
                    else if (SliderMode == Mode.vertical)
                    {
                        pos = ThumbPos;
                        pos.y = GetSliderValueToThumbPos();
                        ThumbPos = pos;
                    }
                }
                if (OnSliderChanged != null)
                    OnSliderChanged(mCurrentSliderValue);
            }
        }
        private float mCurrentSliderValue = 0f;
        public float ShiftBtnSliderStep
        {
            get{return this.mButtonSliderSpeed;}
            set{this.mButtonSliderSpeed = value;}
        }

        /// <summary>
        /// Recomputes both limits because they read the x or y component depending on mode. The
        /// widgets are not laid out again until InitUI runs.
        /// </summary>
        public Mode SliderMode
        {
            get { return mSliderMode; }
            set 
            {
                mSliderMode = value;
                FigureMaxLimit();
                FigureMinLimit();
            }
        }

        /// <summary>
        /// On a real change with both step buttons loaded, swaps their positions so the plus button
        /// sits at the end the value now grows toward.
        /// </summary>
        public bool SliderOpposite
        {
            get { return mSliderOpposite; }
            set 
            {
                if (mSliderOpposite != value) 
                {
                    if (!IsInitUI)
                        return; 

                    Vector2 pos = PlusButton.Pos;
                    PlusButton.Pos = mMinusButton.Pos;
                    mMinusButton.Pos = pos;
                }
                mSliderOpposite = value;
            }
        }
        #endregion

        /// <summary>
        /// Upper bound for the thumb's leading edge: slider length minus one step button minus the
        /// thumb. A width of 200, a 20-wide step button and a 16-wide thumb give 164. With no thumb
        /// size yet, it returns and leaves the previous limit.
        /// </summary>
        private void FigureMaxLimit()
        {
            if (ThumbSize == Vector2.zero)
                return;

            if (SliderMode == Mode.horizontal)
            {
                mMaxLimit = Size.x - mShiftBtnSize.x - ThumbSize.x;
            }
            else if (SliderMode == Mode.vertical)
            {
                mMaxLimit = Size.y - mShiftBtnSize.y - ThumbSize.y;
            }
        }

        /// <summary>
        /// The lower bound sits just past the near step button, e.g. 20 for a 20-wide button.
        /// </summary>
        private void FigureMinLimit()
        {
            if (SliderMode == Mode.horizontal)
            {
                mMinLimit = mShiftBtnSize.x;
            }
            else if (SliderMode == Mode.vertical)
            {
                mMinLimit = mShiftBtnSize.y;
            }
        }

        /// <summary>
        /// Creates the background button as a child of the slider and the background image as a
        /// child of that button, skipping any that already exist. This gives the Bg properties
        /// targets from construction on.
        /// </summary>
        protected override void OnConstructor()
        {
            base.OnConstructor();

           if( mBgBtn == null)
               mBgBtn = InstanceService<GuiService>.Instance.CreateWidget(typeof(Button), "BgBtn", this) as Button;

           
            if (mBgImage == null)
                mBgImage = InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "BgImage", mBgBtn) as Image;
        }

        /// <summary>
        /// Pushes the stored settings onto the loaded widgets, computes the limits, wires the press
        /// handlers and lays everything out. All of this depends on both step-button layouts having
        /// been loaded before init.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();

            //ShiftButton/////////////////////////////////
            if (IsInitUI)
            {
                if (!string.IsNullOrEmpty(mPlusTextureName))
                    mPlusImage.TextureName = mPlusTextureName;
                if (mPlusNormalUV != Vector2.zero)
                    mPlusImage.NormalUV = mPlusNormalUV;

                if (!string.IsNullOrEmpty(mMinusTextureName))
                    mMinusImage.TextureName = mMinusTextureName;
                if (mMinusNormalUV != Vector2.zero)
                    mMinusImage.NormalUV = mMinusNormalUV;

                // A stored step-button size wins over the layout. With none set, the plus button's
                // own size becomes the shared size, so later limit and layout maths have a value.
                if (mShiftBtnSize != Vector2.zero)
                {
                    mPlusButton.Size = mShiftBtnSize;
                    mPlusImage.Size = mShiftBtnSize;
                    mMinusButton.Size = mShiftBtnSize;
                    mMinusImage.Size = mShiftBtnSize;
                }
                else if (mPlusButton != null)
                {
                    mShiftBtnSize = mPlusButton.Size;
                }

                // The limits must be known before the thumb is placed below, because placement
                // reads them.
                FigureMaxLimit();
                FigureMinLimit();
                //ShiftButton/////////////////////////////////


                //Thumb///////////////////////////////////////
                if (IsInitThumbUI)
                {
                    // Going through the setters reapplies the stored values to the freshly loaded
                    // thumb; ThumbSize also refreshes the upper limit.
                    ThumbSize = mThumbSize;
                    ThumbPos = mThumbButtonPos;
                    // The stored UV and texture name are reapplied only when the image has no
                    // texture frame name.
                    if (mThumbImage != null && string.IsNullOrEmpty(mThumbImage.TextureFrameName))
                    {
                        ThumbNormalUV = mThumbImageNormalUV;
                        ThumbTextureName = mThumbTextureName;
                    }
                    ThumbImageVisible = mThumbImageIsVisible;


                    // Each press handler is added once here and removed in OnCompDestroy.
                    mThumbButton.OnMousePress += new Button.OnButtonEventFunPtr(OnThumbBtnPress);
                }
                //Thumb///////////////////////////////////////

                mPlusButton.OnMousePress += new Button.OnButtonEventFunPtr(OnPlusBtnPress);
                mMinusButton.OnMousePress += new Button.OnButtonEventFunPtr(OnMinusBtnPress);
                mBgBtn.OnMousePress += new Button.OnButtonEventFunPtr(OnBgBtnPress);

                InitUI();
            }

            // The default of 0 is replaced by the minimum. This runs the setter, so the thumb is
            // placed and OnSliderChanged may fire during init.
            if(CurrentSliderValue == 0f)
                CurrentSliderValue = MinSliderValue;

            if (OnInitFinish != null)
                OnInitFinish();
        }

        /// <summary>
        /// Removing newly created delegates works because C# delegates with the same target and
        /// method compare equal.
        /// </summary>
        protected override void OnCompDestroy()
        {
            base.OnCompDestroy();

            if (mThumbButton != null)
                mThumbButton.OnMousePress -= new Button.OnButtonEventFunPtr(OnThumbBtnPress);
            if (mPlusButton != null)
                mPlusButton.OnMousePress -= new Button.OnButtonEventFunPtr(OnPlusBtnPress);
            if (mMinusButton != null)
                mMinusButton.OnMousePress -= new Button.OnButtonEventFunPtr(OnMinusBtnPress);
            if (mBgBtn != null)
                mBgBtn.OnMousePress -= new Button.OnButtonEventFunPtr(OnBgBtnPress);
        }

        /// <summary>
        /// Each update ends a drag when the left mouse button is released, when a mask layer is
        /// active and does not cover this control's layer, or when the Mouse0 key comes up. While a
        /// drag is still active, the thumb follows the mouse.
        /// </summary>
        protected void Update()
        {
            if (mIsInited == false)
                return;

            if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MouseRelease)
                mThumbBtnDown = false;
            if (InstanceService<GuiService>.Instance.HasMaskLayer &&
                !InstanceService<GuiService>.Instance.IsCollisionMask(this._GuiLayer))
                mThumbBtnDown = false;

            if (InstanceService<InputService>.Instance.GetKeyUp(KeyCode.Mouse0))
                mThumbBtnDown = false;
            if (mThumbBtnDown)
                SetMouseToThumbPos();
        }

        /// <summary>
        /// The limits are refreshed before InitUI, so the thumb placement there uses the new size.
        /// </summary>
        protected override void OnSizeChanged()
        {
            FigureMaxLimit();
            FigureMinLimit();

            if (IsInited)
                InitUI();
        }

        /// <summary>
        /// Here InitUI runs before the limits are refreshed, so its thumb placement uses the limits
        /// as they were before this call.
        /// </summary>
        protected override void OnPositionChanged()
        {
            if (IsInited)
                InitUI();

            FigureMaxLimit();
            FigureMinLimit();
        }

        /// <summary>
        /// Lays out along the active axis. Horizontally, with width 200 and 20x20 step buttons:
        /// background at (20,0) sized (160,20), minus at (0,0) and plus at (180,0), swapped when
        /// SliderOpposite is set. Vertically the same is done on y, with minus at the far end and
        /// plus at zero by default. The thumb is then moved to match the current value.
        /// </summary>
        private void InitUI()
        {
            Vector2 pos = this.mShiftBtnSize;
            if (SliderMode == Mode.horizontal)
            {
                pos.y = 0f;
                mBgBtn.Pos = pos;

                pos.x = Size.x - mShiftBtnSize.x;
                if (this.SliderOpposite == false)
                {
                    mMinusButton.Pos = Vector2.zero;
                    mPlusButton.Pos = pos;
                }
                else
                {
                    mMinusButton.Pos = pos;
                    mPlusButton.Pos = Vector2.zero;
                }
                
                pos = this.mShiftBtnSize;
                pos.x = Size.x - mShiftBtnSize.x * 2;
                mBgImage.Size = pos;
                mBgBtn.Size = pos;


                if (IsInitThumbUI)
                {
                    pos = ThumbPos;
                    pos.x = GetSliderValueToThumbPos();
                    ThumbPos =  pos;
                }
            }
            else if (SliderMode == Mode.vertical)
            {
                pos.x = 0f;
                mBgBtn.Pos = pos;

                // The far end here uses the minus button's own height rather than the stored step
                // size.
                pos.y = Size.y - mMinusButton.Size.y;
                if (this.SliderOpposite == false)
                {
                    mMinusButton.Pos = pos;
                    mPlusButton.Pos = Vector2.zero;
                }
                else
                {
                    mMinusButton.Pos = Vector2.zero;
                    mPlusButton.Pos = pos;
                }
                pos = this.mShiftBtnSize;
                pos.y = Size.y - mShiftBtnSize.y * 2;
                mBgImage.Size = pos;
                mBgBtn.Size = pos;


                if (IsInitThumbUI)
                {
                    pos = ThumbPos;
                    pos.y = GetSliderValueToThumbPos();
                    ThumbPos = pos;
                }
            }

            if (BgUVDimensions != Vector2.zero)
                mBgImage.UVDimensions = BgUVDimensions;
        }

        /// <summary>
        /// True once both step-button layouts have loaded; most of the layout code is skipped until
        /// then.
        /// </summary>
        public bool IsInitUI
        {
            get { return mPlusButton != null && mMinusButton != null; }
        }
        public bool IsInitThumbUI
        {
            get { return mThumbButton != null; }
        }

        /// <summary>
        /// Places the step buttons flush against the background: minus one button length before its
        /// start, plus right after its end, measured by the image size. The start comes from the
        /// image when it has a texture name, otherwise from the background button.
        /// </summary>
        public void SetShiftBtnPos()
        {
            if (!IsInitUI)
                return;
            if (SliderMode == Mode.horizontal)
            {
                Vector2 pos = string.IsNullOrEmpty(mBgImage.TextureName) ? mBgBtn.Pos : mBgImage.Pos;
                pos.x -= mShiftBtnSize.x;
                mMinusButton.Pos = pos;

                pos = string.IsNullOrEmpty(mBgImage.TextureName) ? mBgBtn.Pos : mBgImage.Pos;
                pos.x += mBgImage.Size.x;
                mPlusButton.Pos = pos;
            }
            else if (SliderMode == Mode.vertical)
            {
                Vector2 pos = string.IsNullOrEmpty(mBgImage.TextureName) ? mBgBtn.Pos : mBgImage.Pos;
                pos.y -= mShiftBtnSize.y;
                mMinusButton.Pos = pos;

                pos = string.IsNullOrEmpty(mBgImage.TextureName) ? mBgBtn.Pos : mBgImage.Pos;
                pos.y += mBgImage.Size.y;
                mPlusButton.Pos = pos;
            }
        }

        /// <summary>
        /// Starts a drag. Update moves the thumb each frame until it clears the flag.
        /// </summary>
        private void OnThumbBtnPress(Button button)
        {
            mThumbBtnDown = true;
        }

        /// <summary>
        /// Maps the current value linearly onto the track. With limits 20..164 and range 0..10,
        /// value 2.5 gives 20 + 0.25*144 = 56 in the forward direction and 164 - 36 = 128 in the
        /// reversed one. An empty range leaves the thumb at the start end, and the result is
        /// clamped to the limits.
        /// </summary>
        private float GetSliderValueToThumbPos()
        {
            float pos = 0f;
            if ((SliderMode == Mode.horizontal && SliderOpposite == false)
                 || (SliderMode == Mode.vertical && SliderOpposite == true))
            {
                float value = MaxSliderValue - MinSliderValue;
                pos = mMinLimit;
                if (value != 0f)
                    pos += ((CurrentSliderValue - MinSliderValue) / value) * (mMaxLimit - mMinLimit);
            }
            else if ((SliderMode == Mode.vertical && SliderOpposite == false)
                     || (SliderMode == Mode.horizontal && SliderOpposite == true))
            {
                float value = MaxSliderValue - MinSliderValue;
                pos = mMaxLimit;
                if (value != 0f)
                    pos -= ((CurrentSliderValue - MinSliderValue) / value) * (mMaxLimit - mMinLimit);
            }

            if (pos > mMaxLimit)
                return mMaxLimit;
            if (pos < mMinLimit)
                return mMinLimit;

            return pos;
        }

        /// <summary>
        /// Inverse of GetSliderValueToThumbPos. With the same limits and range, a forward thumb at
        /// x 92 gives 0 + (72/144)*10 = 5. A zero-length track returns the minimum or the maximum,
        /// depending on direction.
        /// </summary>
        private float GetThumbPosToSliderValue()
        {
            float pos = 0f;
            if (SliderMode == Mode.horizontal)
            {
                pos = ThumbPos.x;
            }
            else if (SliderMode == Mode.vertical)
            {
                pos = ThumbPos.y;
            }
            if ((SliderMode == Mode.horizontal && SliderOpposite == false)
                 || (SliderMode == Mode.vertical && SliderOpposite == true))
            {
                float value = mMaxLimit - mMinLimit;
                if (value != 0f)
                    return MinSliderValue + ((pos - mMinLimit) / value) * (MaxSliderValue - MinSliderValue);

                return MinSliderValue;
            }
            else if ((SliderMode == Mode.vertical && SliderOpposite == false)
                     || (SliderMode == Mode.horizontal && SliderOpposite == true))
            {
                float value = mMaxLimit - mMinLimit;
                if (value != 0f)
                    return MaxSliderValue - ((pos - mMinLimit) / value) * (MaxSliderValue - MinSliderValue);

                return MaxSliderValue;
            }

            // Reached only when the mode is neither horizontal nor vertical.
            CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Warning, "Mode Error in Slider");

            return 0f;
        }

        /// <summary>
        /// Turns the mouse position into a value. It is made relative to the slider, divided by the
        /// screen proportion, offset by half the thumb so the cursor lands on its centre, and
        /// shifted by the lower limit. Horizontally with proportion 1, thumb 16, limits 20..164 and
        /// range 0..10, a relative x of 100 gives 100 - 8 - 20 = 72, i.e. value 5. Positions past
        /// either end clamp to the range.
        /// </summary>
        private void SetMouseToThumbPos()
        {
            // With an empty range the mouse is ignored.
            if (MaxSliderValue == MinSliderValue)
                return;
            float sliderPos = 0f;
            Vector2 pos = InstanceService<MouseService>.Instance.UiMousePosition - RealPos;
            if (SliderMode == Mode.horizontal)
            {
                pos.x = pos.x / GuiService.ScreenProportion.x - ThumbSize.x / 2;
                pos.x -= mMinLimit;
                // Flipping the offset makes the value grow from the other end, matching the
                // reversed mapping in GetSliderValueToThumbPos.
                if (SliderOpposite == true)
                    pos.x = (mMaxLimit - mMinLimit) - pos.x;
                if (pos.x < 0f)
                {
                    sliderPos = mMinSliderValue;
                }
                else if (pos.x > mMaxLimit - mMinLimit)
                {
                    sliderPos = mMaxSliderValue;
                }
                else
                {
                    sliderPos = MinSliderValue + (pos.x / (mMaxLimit - mMinLimit)) * (MaxSliderValue - MinSliderValue);
                }
            }
            else if (SliderMode == Mode.vertical)
            {
                pos.y = pos.y / GuiService.ScreenProportion.y - ThumbSize.y / 2;
                pos.y -= mMinLimit;
                // Vertical is flipped by default and left as is when opposite, the reverse of the
                // horizontal case.
                if (SliderOpposite == false)
                    pos.y = (mMaxLimit - mMinLimit) - pos.y;
                if ( pos.y < 0f)
                {
                    sliderPos = mMinSliderValue;
                }
                else if(pos.y > mMaxLimit - mMinLimit)
                {
                    sliderPos = mMaxSliderValue;
                }
                else
                { 
                    sliderPos = MinSliderValue + (pos.y / (mMaxLimit - mMinLimit)) * (MaxSliderValue - MinSliderValue);
                }
            }
            // Passing the difference lets SetThumbPos pick the snapping direction from its sign.
            SetThumbPos(sliderPos - CurrentSliderValue);
        }

        /// <summary>
        /// Snaps the target value to a multiple of the step counted from zero. Moving up truncates
        /// and moving down rounds up, so for positive values the result stays on the near side of
        /// the target. With step 1 and value 3.4, +1 gives 4.4 and snaps to 4, while -1 gives 2.4
        /// and snaps to 3.
        /// </summary>
        private void SetThumbPos(float delta)
        {
            float value = CurrentSliderValue + delta;
            int index = 0;
            if(delta >= 0)
                index = (int) (value / ShiftBtnSliderStep);
            else if(delta < 0)
                index = Mathf.CeilToInt((value / ShiftBtnSliderStep));
            CurrentSliderValue = index * ShiftBtnSliderStep;
        }

        /// <summary>
        /// The step buttons act only while no thumb drag is in progress.
        /// </summary>
        private void OnPlusBtnPress(Button button)
        {
            if( mThumbBtnDown == false)
                SetThumbPos(ShiftBtnSliderStep);
        }

        private void OnMinusBtnPress(Button button)
        {
            if (mThumbBtnDown == false)
                SetThumbPos(-ShiftBtnSliderStep);
        }

        /// <summary>
        /// A background click jumps the value to the mouse only when the background image has a
        /// texture name.
        /// </summary>
        private void OnBgBtnPress(Button button)
        {
            if (string.IsNullOrEmpty(mBgImage.TextureName))
                return;
            SetMouseToThumbPos();
        }
    }
}
