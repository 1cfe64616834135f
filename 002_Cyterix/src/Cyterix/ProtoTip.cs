/*
 * Builds a three-piece stretchable bar: a first and last cap image with a middle image stretched
 * to a given length along the horizontal or vertical axis. The three child images are created at
 * construction. RefreshProtoTip then places the middle piece after the first and the last after
 * the middle, and sets the widget's own Size to the combined scaled size. The length can come from
 * a caller, from the Length setter, or from an EditText named by DependEditTextUiName, whose
 * size-change callback re-runs the layout. The per-image and shared properties forward to the
 * child images and do nothing while those are absent.
 */
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// 九宫格（三部分组成横竖条）
    /// 
    /// 流程
    /// 1 在HD界面初始化的时候调用RefreshProtoTip(float length)重设尺寸
    /// 2 在letter界面初始化的时候由于尺寸变化需要再次调用RefreshProtoTip(float length)重设尺寸
    /// </summary>
    public class ProtoTip : BaseUI
    {
        public enum ProtoTipChangeTpye
        {
            vertical,
            horizontal,
        }

        private ProtoTipChangeTpye mProtoTipType = ProtoTipChangeTpye.horizontal;
        public ProtoTipChangeTpye ProtoTipType { set { mProtoTipType = value; } get { return mProtoTipType; } }

        //条/块间间距
        private float mInterval = 0f;
        /// <summary>
        /// Added to every requested length in RefreshProtoTip before truncation.
        /// </summary>
        public float Interval { set { mInterval = value; } get { return mInterval; } }

        private Image mFirstImage;
        public string FirstImageName { set { if (mFirstImage != null) mFirstImage.TextureName = value; } get { return mFirstImage == null ? "" : mFirstImage.TextureName; } }
        public Vector2 FirstImagePos { set { if (mFirstImage != null) mFirstImage.Pos = value; } get { return mFirstImage == null ? Vector2.zero : mFirstImage.Pos; } }
        public Vector2 FirstImageSize { set { if (mFirstImage != null)  mFirstImage.Size = value; } get { return mFirstImage == null ? Vector2.zero : mFirstImage.Size; } }
        public Vector2 FirstImageNormalUV { set { if (mFirstImage != null) mFirstImage.NormalUV = value; } get { return mFirstImage == null ? Vector2.zero : mFirstImage.NormalUV; } }

        private Image mSecondImage;
        public string SecondImageName { set { if (mSecondImage != null) mSecondImage.TextureName = value; } get { return mSecondImage == null ? "" : mSecondImage.TextureName; } }
        public Vector2 SecondImagePos { set { if (mSecondImage != null) mSecondImage.Pos = value; } get { return mSecondImage == null ? Vector2.zero : mSecondImage.Pos; } }
        /// <summary>
        /// Unlike the other two images, the middle image's size property maps to UVDimensions. The
        /// layout methods read that value as the bar's thickness, while the stretched Size is
        /// written by the layout itself.
        /// </summary>
        public Vector2 SecondImageSize { set { if (mSecondImage != null)  mSecondImage.UVDimensions = value; } get { return mSecondImage == null ? Vector2.zero : mSecondImage.UVDimensions; } }
        public Vector2 SecondImageNormalUV { set { if (mSecondImage != null) mSecondImage.NormalUV = value; } get { return mSecondImage == null ? Vector2.zero : mSecondImage.NormalUV; } }

        private Image mLastImage;
        public string LastImageName { set { if (mLastImage != null) mLastImage.TextureName = value; } get { return mLastImage == null ? "" : mLastImage.TextureName; } }
        public Vector2 LastImagePos { set { if (mLastImage != null) mLastImage.Pos = value; } get { return mLastImage == null ? Vector2.zero : mLastImage.Pos; } }
        public Vector2 LastImageSize { set { if (mLastImage != null) mLastImage.Size = value; } get { return mLastImage == null ? Vector2.zero : mLastImage.Size; } }
        public Vector2 LastImageNormalUV { set { if (mLastImage != null) mLastImage.NormalUV = value; } get { return mLastImage == null ? Vector2.zero : mLastImage.NormalUV; } }

        /// <summary>
        /// ShaderName
        /// </summary>
        public string ShaderName { set { if (mFirstImage != null) mFirstImage.ShaderName = value; if (mSecondImage != null) mSecondImage.ShaderName = value; if (mLastImage != null) mLastImage.ShaderName = value; } }

        /// <summary>
        /// 透明层
        /// </summary>
        public int TransparentLayer { set { if (mFirstImage != null) mFirstImage.TransparentLayer = value; if (mSecondImage != null) mSecondImage.TransparentLayer = value; if (mLastImage != null) mLastImage.TransparentLayer = value; } }

        /// <summary>
        /// 构造时创建进度条
        /// </summary>
        protected override void OnConstructor()
        {
            base.OnConstructor();

            CreateProtoTip();
        }

        /// <summary>
        /// 创建进度条
        /// </summary>
        void CreateProtoTip()
        {
            // The widget is moved to the tooltip layer before its children are created under it,
            // and all later layout code assumes these three images exist.
            this.GuiLayer = GuiLayer.Tooltip;
            mFirstImage  = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "FirstImage", this);
            mLastImage  =  (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "LastImage", this);
            mSecondImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "SecondImage", this);
        }

        /// <summary>
        /// 横向模式
        /// </summary>
        /// <param name="length">滑块长度</param>
        private void HorizontalMode(float length)
        {
            Vector2 pos = mSecondImage.Pos;
            // Horizontal example: a first image 10 wide and a length of 50 put the middle piece at
            // x = 10 with width 50 and height from its UVDimensions.y. The last piece goes to x =
            // 60 at the first piece's y.
            pos.x = mFirstImage.Size.x;//horizontal 水平模式 第一张图宽度 == 水平
            mSecondImage.Pos = pos;
            pos.x = length;
            pos.y = mSecondImage.UVDimensions.y;//height value
            mSecondImage.Size = pos;

            //最后一张图
            pos.x = mSecondImage.Pos.x + mSecondImage.Size.x;//公用宽度
            pos.y = mFirstImage.Pos.y;
            mLastImage.Pos = pos;
        }

        /// <summary>
        /// 纵向模式
        /// </summary>
        /// <param name="length">滑块长度</param>
        private void VerticalMode(float length)
        {
            Vector2 pos = mSecondImage.Pos;
            // Vertical mode mirrors the horizontal layout along y: the middle starts at the first
            // piece's height, and the last piece sits at first height plus middle height.
            pos.y = mFirstImage.Size.y;//vertical 垂直模式 第一张图长度 == 垂直
            mSecondImage.Pos = pos;
            pos.x = mSecondImage.UVDimensions.x;//width value
            pos.y = length;
            mSecondImage.Size = pos;

            //最后一张图
            pos.x = mFirstImage.Pos.x;
            pos.y = mFirstImage.Size.y + mSecondImage.Size.y;
            mLastImage.Pos = pos;
        }

        public float Length
        {
            get
            {
                // Returns the middle piece's stretched extent on the active axis, or 0 before the
                // images exist. The value already includes Interval and the truncation from the
                // last refresh.
                if (mSecondImage != null)
                {
                    if (mProtoTipType == ProtoTipChangeTpye.horizontal)
                        return mSecondImage.Size.x;
                    else
                        return mSecondImage.Size.y;
                }
                else
                    return 0;
            }
            set
            {
                RefreshProtoTip(value);
            }
        }

        /// <summary>
        /// 刷新进度条
        /// </summary>
        /// <param name="length">滑块长度</param>
        public void RefreshProtoTip(float length)
        {
            // Example: a length of 37.8 with Interval 2 becomes 39.8, which is truncated toward
            // zero to 39, so the pieces land on whole units.
            length += mInterval;
            int temp = (int)length;
            length = temp;

            if (mProtoTipType == ProtoTipChangeTpye.horizontal)
                HorizontalMode(length);
            else
                VerticalMode(length);

            // Setting the widget Size last keeps it matching the images that were just laid out.
            Size = ProtoTipSize;
        }

        /// <summary>
        /// 进度条整体尺寸
        /// </summary>
        public Vector2 ProtoTipSize
        {
            get {
                Vector2 size = Vector2.zero;
                if (mFirstImage != null && mSecondImage != null && mLastImage != null)
                {
                    // Example: sizes (10,20), (50,20) and (10,20) sum to (70,60). The cross axis
                    // is then reset to the first piece's 20, giving (70,20), and a first-image
                    // scale of 2 yields (140,40).
                    size = mFirstImage.Size + mSecondImage.Size + mLastImage.Size;
                }
                //--长宽合一
                if (mProtoTipType == ProtoTipChangeTpye.horizontal)
                    size.y = mFirstImage.Size.y;
                else
                    size.x = mFirstImage.Size.x;

                //--计算缩放后的尺寸
                size.x = size.x * mFirstImage.Scale.x;
                size.y = size.y * mFirstImage.Scale.y;
                return size;
            }
        }

        private string mDependEditTextUiName = "";
        /// <summary>
        /// 跟随文本的UI名称
        /// </summary>
        public string DependEditTextUiName
        {
            get { return mDependEditTextUiName; }
            set { 
                mDependEditTextUiName = value;

                // The name is looked up among this widget's children first, then among all GUI
                // widgets.
                BaseUI dependUi = GetChild(mDependEditTextUiName) ?? InstanceService<GuiService>.Instance.GetWidget(mDependEditTextUiName);

                // Only the exact EditText type passes this check, whereas the parameterless
                // RefreshProtoTip uses an 'as' cast and also accepts subclasses.
                if(dependUi != null && dependUi.GetType() == typeof(EditText))
                {
                    EditText editText = dependUi as EditText;
                    float length = mProtoTipType == ProtoTipChangeTpye.horizontal ?
                                                                    editText.TextMeshSize.x : editText.TextMeshSize.y;

                    if (length > 0)
                        RefreshProtoTip(length);

                    // Assignment replaces any handler already on the EditText, so only the last
                    // bar bound to it follows its size changes.
                    editText.OnTextMeshSizeChanged = this.OnDependEditTextTextSizeChanged;
                }
            }
        }

        void OnDependEditTextTextSizeChanged(Vector2 size)
        {
            float length = mProtoTipType == ProtoTipChangeTpye.horizontal ?
                                                        size.x : size.y;

            // Non-positive sizes leave the current layout untouched.
            if (length > 0)
                RefreshProtoTip(length);
        }

        /// <summary>
        /// 立即刷新一次进度条
        /// </summary>
        public void RefreshProtoTip()
        {
            if (string.IsNullOrEmpty(mDependEditTextUiName)) return;
            EditText editText = GetChild(mDependEditTextUiName) as EditText ?? InstanceService<GuiService>.Instance.GetWidget(mDependEditTextUiName) as EditText;
            if (editText == null) return;

            // This path measures TextSize, whereas the binding setter and its callback use
            // TextMeshSize.
            float length = mProtoTipType == ProtoTipChangeTpye.horizontal ?
                                                                editText.TextSize.x : editText.TextSize.y;

            if (length > 0)
                RefreshProtoTip(length);
        }

        protected override void OnScaleChanged()
        {
            // Both scale hooks act only when the bar follows an EditText, and neither calls the
            // base behaviour.
            if (mDependEditTextUiName == "") return;
            base.transform.localScale = new Vector3(Scale.x, Scale.y, 1);
        }

        protected override void OnParentScaleChanged()
        {
            if (mDependEditTextUiName == "") return;
            //设置相对位置
            RefreshRealPosition();
        }

        /*工具类可能会使用 缩放*/
        private Vector2 ImageScale
        {
            set
            {
                mFirstImage.Scale = value;
                mSecondImage.Scale = value;
                mLastImage.Scale = value;

                //以缩放中心为准
                RefreshPos();
            }
        }
        private Vector2 FirstImageScale { set { mFirstImage.Scale = value; } }
        private Vector2 SecondImageScale { set { mSecondImage.Scale = value; } }
        private Vector2 LastImageScale { set { mLastImage.Scale = value; } }

        private void RefreshPos()
        {
            //当改变缩放时  为了锚点仍是中心 
            Vector2 v = mFirstImage.Pos;
            // Shifts the anchor by half the growth so scaling stays centred: a piece 10 wide
            // scaled by 2 moves by 10 * (2 - 1) / 2 = 5. All three pieces then receive this same
            // position.
            v.x += mFirstImage.Size.x * (mFirstImage.Scale.x - 1.0f) / 2.0f;
            v.y += mFirstImage.Size.y * (mFirstImage.Scale.y - 1.0f) / 2.0f;
            mFirstImage.Pos = v;
            mSecondImage.Pos = v;
            mLastImage.Pos = v;
        }
    }
}
