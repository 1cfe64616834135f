/*
 * Builds a progress bar from child Image widgets: a background, a bar and a frame, created in
 * OnConstructor, plus an optional spot image with a text label that is created when a spot
 * property is first set. The background and frame sizes follow the control's Size plus their own
 * offsets, and OnSizeChanged reapplies them. Percent scales the stored full bar size along the
 * axis of the current mode and moves the spot to the bar's tip. Setters that must force a
 * recompute set mPercent to -1 before assigning Percent again, so that its equality shortcut is
 * skipped.
 */
namespace Cyterix
{
	using System;
	using UnityEngine;

	/// <summary>
	/// 进度条
	/// 进度条的位置与尺寸保存在其子类BarImage中，而非本类中
	/// 本类中存储Bg和Frame的偏移。如不需要bg、frame，可将其设置为为本类大小
	/// 启用IsAutoSetBarSize为true时，Bar的尺寸会与Bg尺寸保持一致。
	/// </summary>
	public class ProgressBar : BaseUI
	{
		/// <summary>
		/// 进度条进度模式
		/// vertical:垂直
		/// horizontal:水平
		/// </summary>
		public enum ProgressBarMode
		{
			vertical,
			horizontal,
		}

		#region private 和changed保存变量
		/// <summary>
		/// Horizontal is the default; the mode is read each time Percent is set.
		/// </summary>
		private ProgressBarMode mProgressMode = ProgressBarMode.horizontal;

		//-- Bg
		private Image mBgImage;

		/// <summary>
		/// Added to the control's Size to get the background size, and subtracted again when auto
		/// bar sizing recovers the bar size.
		/// </summary>
		private Vector2 mBgSizeOffset = Vector2.zero;

		//-- 进度条和遮罩
		private Image mBarImage;

		private bool mIsReverse;

		/// <summary>
		/// When true, the BarPos and BarSize setters only store their values, and the bar follows
		/// the background in OnInit and OnSizeChanged.
		/// </summary>
		private bool mIsAutoSetBarSize;

		/// <summary>
		/// The bar mask UV.
		/// </summary>
		private Vector2 mBarMaskUV = Vector2.zero;

		/// <summary>
		/// The bar normal U.
		/// </summary>
		private Vector2 mBarNormalUV = Vector2.zero;

		//-- Frame
		private Image mFrameImage;

		private Vector2 mFrameSizeOffset = Vector2.zero;

		private float mMaskPercent = 1.0f;

		/// <summary>
		/// Always kept within [0,1] by the Percent setter, which is what lets -1 serve as a value
		/// that never matches.
		/// </summary>
		private float mPercent = 1.0f;

		private Vector2 mBarPos = Vector2.zero;

		/// <summary>
		/// Full-length bar size; Percent scales from this value, not from the bar image's current
		/// size.
		/// </summary>
		private Vector2 mBarSize = Vector2.zero;

		//-- spot
		private Image mSpotImg;

		/// <summary>
		/// Added to the bar's current extent along the progress axis when the spot is placed.
		/// </summary>
		private Vector2 mSpotOffset = Vector2.zero;

		/// <summary>
		/// Created together with mSpotImg in CreateSpot, so a non-null mSpotImg means this is
		/// non-null too.
		/// </summary>
		private EditText mSpotEditText;
		#endregion

		#region open get set
		/// <summary>
		/// 设置进度条模式
		/// </summary>
		public ProgressBarMode ProgressMode
		{
			get { return mProgressMode; }
			set { mProgressMode = value; }
		}

		/// <summary>
		/// 进度背景图片名称
		/// 需纹理大小与整个UI大小相符合
		/// </summary>
		public string BgImageTextureName
		{
			get { return mBgImage.TextureName; }
			set { mBgImage.TextureName = value; }
		}

		/// <summary>
		/// 进度背景图片坐标
		/// </summary>
		public Vector2 BgImageUV
		{
			get { return mBgImage.NormalUV; }
			set { mBgImage.NormalUV = value; }
		}

		/// <summary>
		/// Sets the dimensions.
		/// </summary>
		/// <value>
		/// The dimensions.
		/// </value>
		public Vector2 BgDimensions
		{
			get { return mBgImage.UVDimensions; }
			set { mBgImage.UVDimensions = value; }
		}

		/// <summary>
		/// Sets the shader name.
		/// </summary>
		/// <value>
		/// The name of the shader.
		/// </value>
		public string BgShaderName
		{
			get { return mBgImage.ShaderName; }
			set { mBgImage.ShaderName = value; }
		}

		/// <summary>
		/// Sets the transparent layer.
		/// </summary>
		/// <value>
		/// The transparent layer.
		/// </value>
		public int BgTransparentLayer
		{
			get { return mBgImage.TransparentLayer; }
			set { mBgImage.TransparentLayer = value; }
		}

		/// <summary>
		/// 进度背景图片使用图集名称
		/// </summary>
		public string BgTexturePackName
		{
			get { return mBgImage.TexturePackName; }
			set { mBgImage.TexturePackName = value; }
		}

		/// <summary>
		/// 进度背景图片使用图集成员名称
		/// </summary>
		public string BgTextureFrameName
		{
			get { return mBgImage.TextureFrameName; }
			set { mBgImage.TextureFrameName = value; }
		}

		/// <summary>
		/// 进度背景图片偏移
		/// </summary>
		public Vector2 BgPosOffset
		{
			get { return mBgImage.Pos; }
			set { mBgImage.Pos = value; }
		}

		/// <summary>
		/// 进度背景大小偏移
		/// </summary>
		public Vector2 BgSizeOffset
		{
			get { return mBgSizeOffset; }
			set
			{
				mBgSizeOffset = value;
				// Example: Size (200,20) with offset (4,4) gives a background of (204,24).
				mBgImage.Size = Size + mBgSizeOffset;
			}
		}

		/// <summary>
		/// 进度背景图片渲染颜色
		/// </summary>
		public Color BgImgTexColor
		{
			get { return mBgImage.Color; }
			set { mBgImage.Color = value; }
		}

		/// <summary>
		/// 进度条图片名称
		/// </summary>
		public string BarImgTexName
		{
			get { return mBarImage.TextureName; }
			set { mBarImage.TextureName = value; }
		}

		/// <summary>
		/// Sets the name of the shader.
		/// </summary>
		/// <value>
		/// The name of the shader.
		/// </value>
		public string BarShaderName
		{
			get { return mBarImage.ShaderName; }
			set { mBarImage.ShaderName = value; }
		}

		/// <summary>
		/// 进度条图片渲染颜色
		/// </summary>
		public Color BarImgTexColor
		{
			get { return mBarImage.Color; }
			set { mBarImage.Color = value; }
		}

		/// <summary>
		/// Sets the transparent layer.
		/// </summary>
		/// <value>
		/// The transparent layer.
		/// </value>
		public int BarTransparentLayer
		{
			get { return mBarImage.TransparentLayer; }
			set { mBarImage.TransparentLayer = value; }
		}

		/// <summary>
		/// 进度条遮罩图片名称
		/// 需保证遮罩图片在进度条图片范围内
		/// </summary>
		public string BarImgMaskTexName
		{
			get { return mBarImage.MaskTextureName; }
			set { mBarImage.MaskTextureName = value; }
		}

		/// <summary>
		/// 进度条图片UV的大小
		/// </summary>
		public Vector2 BarUVDimensions
		{
			get { return mBarImage.UVDimensions; }
			set { mBarImage.UVDimensions = value; }
		}

		/// <summary>
		/// 进度条遮罩图片UV的大小
		/// </summary>
		public Vector2 BarMaskUVDimensions
		{
			get { return mBarImage.MaskUVDimensions; }
			set { mBarImage.MaskUVDimensions = value; }
		}

		/// <summary>
		/// 进度条遮罩图片坐标
		/// </summary>
		public Vector2 BarMaskUV
		{
			get { return mBarMaskUV; }
			set
			{
				mBarMaskUV = value;
				mBarImage.MaskUV = value;
			}
		}

		/// <summary>
		/// 进度条图片坐标
		/// </summary>
		public Vector2 BarNormalUV
		{
			get { return mBarNormalUV; }
			set
			{
				mBarNormalUV = value;
				mBarImage.NormalUV = value;
			}
		}

		/// <summary>
		/// 进度框图片名称
		/// </summary>
		public string FrameTextureName
		{
			get { return mFrameImage.TextureName; }
			set { mFrameImage.TextureName = value; }
		}

		/// <summary>
		/// 进度框图片坐标
		/// </summary>
		public Vector2 FrameUV
		{
			get { return mFrameImage.NormalUV; }
			set { mFrameImage.NormalUV = value; }
		}

		/// <summary>
		/// 进度框图片坐标范围信息
		/// </summary>
		public Vector2 FrameUVDimensions
		{
			get { return mFrameImage.UVDimensions; }
			set { mFrameImage.UVDimensions = value; }
		}

		/// <summary>
		/// Sets the name of the shader.
		/// </summary>
		/// <value>
		/// The name of the shader.
		/// </value>
		public string FrameShaderName
		{
			get { return mFrameImage.ShaderName; }
			set { mFrameImage.ShaderName = value; }
		}

		/// <summary>
		/// Sets the transparent layer.
		/// </summary>
		/// <value>
		/// The transparent layer.
		/// </value>
		public int FrameTransparentLayer
		{
			get { return mFrameImage.TransparentLayer; }
			set { mFrameImage.TransparentLayer = value; }
		}

		/// <summary>
		/// 进度框图片使用图集名称
		/// </summary>
		public string FrameTexturePackName
		{
			get { return mFrameImage.TexturePackName; }
			set { mFrameImage.TexturePackName = value; }
		}

		/// <summary>
		/// 进度框图片使用图集成员名称
		/// </summary>
		public string FrameTextureFrameName
		{
			get { return mFrameImage.TextureFrameName; }
			set { mFrameImage.TextureFrameName = value; }
		}

		/// <summary>
		/// 进度框图片偏移
		/// </summary>
		public Vector2 FramePosOffset
		{
			get { return mFrameImage.Pos; }
			set { mFrameImage.Pos = value; }
		}

		/// <summary>
		/// 进度框大小偏移
		/// </summary>
		public Vector2 FrameSizeOffset
		{
			get { return mFrameSizeOffset; }
			set
			{
				mFrameSizeOffset = value;
				// Same rule as the background: frame size is Size plus this offset, and
				// OnSizeChanged reapplies it.
				mFrameImage.Size = Size + mFrameSizeOffset;
			}
		}

		/// <summary>
		/// 是否反向进度
		/// </summary>
		public bool IsReverse
		{
			get { return mIsReverse; }
			set
			{
				mIsReverse = value;
				// mPercent is set to -1 so the Percent setter does not return early for an
				// unchanged value, and the bar is laid out again for the new direction.
				float percent = mPercent;
				mPercent = -1.0f;
				this.Percent = percent;
			}
		}

		/// <summary>
		/// 设置遮罩进度
		/// 限制在[0,1]范围内
		/// </summary>
		public float MaskPercent
		{
			get { return mMaskPercent; }
			set
			{
				// Out-of-range values are clamped instead of rejected.
				if (value > 1f)
					value = 1f;
				else if (value < 0f)
					value = 0f;

				Vector2 v = Vector2.zero;
				// The mask shifts along x only, whatever the mode. Example: mask width 0.5 and
				// value 0.8 give an offset of 0.1, or -0.1 when reversed.
				if (mIsReverse)
					v.x = mBarImage.MaskUVDimensions.x * (1.0f - value) * -1.0f;//需取负
				else
					v.x = mBarImage.MaskUVDimensions.x * (1.0f - value);
				// Keeps the mask's current y so only the x position changes.
				v.y = mBarImage.MaskUV.y;
				mBarImage.MaskUV = v;

				mMaskPercent = value;
			}
		}

		/// <summary>
		/// 进度
		/// 限制在[0,1]范围内
		/// 逻辑位置情况，与反向切换无关
		/// </summary>
		public float Percent
		{
			get { return mPercent; }
			set
			{
				// Changes smaller than 0.0001 return at once, so callers that need a relayout set
				// mPercent to -1 first.
				if (Math.Abs(mPercent - value) < 0.0001f)//浮点数判等
				{
					return;
				}

				if (value > 1f)
					mPercent = 1f;
				else if (value < 0f)
					mPercent = 0f;
				else
					mPercent = value;

				var barSize = Vector2.zero;
				var temp = Vector2.zero;
				if (mProgressMode == ProgressBarMode.horizontal)//水平方向
				{
					// Example: BarSize (200,20) at 0.25 gives a bar of (50,20); when reversed, the
					// opposite offset becomes 150 on x.
					barSize.x = BarSize.x * mPercent;
					barSize.y = BarSize.y;
					mBarImage.Size = barSize;

					if (mIsReverse)//逆进度条，从右到左变化
					{
						temp.x = BarSize.x - barSize.x;
					}
					// A zero offset is written when not reversed, which clears any offset left by
					// an earlier reversed layout.
					mBarImage.AnimOppositePos = temp;

					// Runs after the bar size is set, because the spot position is read from
					// mBarImage.Size.
					RefreshSpot();
				}
				else //垂直方向
				{
					barSize.x = BarSize.x;
					barSize.y = BarSize.y * mPercent;
					mBarImage.Size = barSize;
					if (mIsReverse)//逆进度条，从下到上变化
					{
						// Example: BarSize (20,200) at 0.5 gives a bar height of 100, and when
						// reversed the offset on y is 100.
						temp.y = BarSize.y - barSize.y;
					}
					mBarImage.AnimOppositePos = temp;

					RefreshSpot();
				}
			}
		}

		/// <summary>
		/// 此Bar对应进度条的相对父中的坐标
		/// </summary>
		public Vector2 BarPos
		{
			get { return mBarPos; }
			set
			{
				mBarPos = value;
				// With auto sizing on, the value is only stored and OnInit places the bar at the
				// background position instead.
				if (!IsAutoSetBarSize)
				{
					mBarImage.Pos = value;
				}
			}
		}


		/// <summary>
		/// 此Bar对应进度条的大小尺寸
		/// </summary>
		public Vector2 BarSize
		{
			get { return mBarSize; }
			set
			{
				mBarSize = value;
				if (!IsAutoSetBarSize)
				{
					// This sets the full size; the next Percent change or OnSizeChanged scales the
					// bar again.
					mBarImage.Size = value;
				}
			}
		}

		/// <summary>
		/// 是否自动设置bar尺寸为bg+偏移的尺寸
		/// </summary>
		public bool IsAutoSetBarSize
		{
			get { return mIsAutoSetBarSize; }
			set { mIsAutoSetBarSize = value; }
		}

		/// <summary>
		/// Spot的图片名称
		/// </summary>
		public string SpotTextureName
		{
			// Spot getters return defaults while no spot exists and never create one.
			get { return null != mSpotImg ? mSpotImg.TextureName : ""; }
			set
			{
				// Spot setters create the spot image and its text when first used.
				if (null == mSpotImg)
					CreateSpot();
				mSpotImg.TextureName = value;
			}
		}

		/// <summary>
		/// Spot的图片UV的大小
		/// </summary>
		public Vector2 SpotUVDimensions
		{
			get { return null != mSpotImg ? mSpotImg.UVDimensions : Vector2.zero; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotImg.UVDimensions = value;
			}
		}

		/// <summary>
		/// Spot图片尺寸
		/// </summary>
		public Vector2 SpotSize
		{
			get { return null != mSpotImg ? mSpotImg.Size : Vector2.zero; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotImg.Size = value;
			}
		}

		/// <summary>
		/// Spot的相对进度条的偏移坐标
		/// </summary>
		public Vector2 SpotOffset
		{
			get { return mSpotOffset; }
			// Only stored here; the new offset takes effect at the next RefreshSpot, which runs
			// when Percent changes.
			set { mSpotOffset = value; }
		}

		/// <summary>
		/// Spot对应的Shader名称
		/// </summary>
		public string SpotShaderName
		{
			get { return null != mSpotImg ? mSpotImg.ShaderName : ""; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotImg.ShaderName = value;
			}
		}

		/// <summary>
		/// Spot的文本控件的文本内容
		/// </summary>
		public string SpotText
		{
			get { return null != mSpotEditText ? mSpotEditText.Text : ""; }
			set
			{
				// Checks mSpotImg, not the text, because CreateSpot always creates both together.
				if (null == mSpotImg)
					CreateSpot();
				mSpotEditText.Text = value;
			}
		}

		/// <summary>
		/// Spot文本坐标
		/// </summary>
		public Vector2 SpotTextPos
		{
			get { return null != mSpotEditText ? mSpotEditText.Pos : Vector2.zero; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotEditText.Pos = value;
			}
		}

		/// <summary>
		/// Spot文本尺寸
		/// </summary>
		public Vector2 SpotTextSize
		{
			get { return null != mSpotEditText ? mSpotEditText.Size : Vector2.zero; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotEditText.Size = value;
			}
		}

		/// <summary>
		/// Spot文本颜色
		/// </summary>
		public Color SpotTextColor
		{
			get { return null != mSpotEditText ? mSpotEditText.TextColor : Color.black; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotEditText.TextColor = value;
			}
		}

		/// <summary>
		/// Spot文本尺寸缩放
		/// </summary>
		public float SpotTextScale
		{
			get { return null != mSpotEditText ? mSpotEditText.TextScale : 1.0f; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotEditText.TextScale = value;
			}
		}

		/// <summary>
		/// Spot文本的字体名称
		/// </summary>
		public string SpotTextFontName
		{
			get { return null != mSpotEditText ? mSpotEditText.FontName : ""; }
			set
			{
				if (null == mSpotImg)
					CreateSpot();
				mSpotEditText.FontName = value;
			}
		}
		#endregion

		protected override void OnConstructor()
		{
			base.OnConstructor();
			// The three images are created as children of this control and sized from Size right
			// away; their offsets are still zero at this point unless set earlier.
			mBgImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "BgImage", this);
			mBarImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "BarImage", this);
			mFrameImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "FrameImage", this);

			mBgImage.Size = Size + mBgSizeOffset;
			mFrameImage.Size = Size + mFrameSizeOffset;
		}

		protected override void OnInit()
		{
			base.OnInit();

			// Example: with Size (200,20) and offset (4,4), the background is (204,24), so the bar
			// gets (200,20) back at the background's position.
			if (IsAutoSetBarSize && null != mBarImage && null != mBgImage)
			{
				mBarImage.Pos = mBgImage.Pos;
				mBarImage.Size = mBgImage.Size - mBgSizeOffset;
			}
		}

		/// <summary>
		/// 创建进度条的尖端相关
		/// </summary>
		private void CreateSpot()
		{
			// Returns early so repeated calls keep the spot that already exists.
			if (null != mSpotImg)
				return;

			mSpotImg = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "SpotImage", this);
			mSpotEditText = (EditText)InstanceService<GuiService>.Instance.CreateWidget(typeof(EditText), "SpotEditText", this);
			// Parenting the spot to the bar's transform makes it move with the bar, and the text
			// moves with the spot.
			mSpotImg.transform.parent = mBarImage.transform;
			mSpotEditText.transform.parent = mSpotImg.transform;
		}

		/// <summary>
		/// 刷新进度条的尖端
		/// </summary>
		private void RefreshSpot()
		{
			// Does nothing until a spot property has created the spot.
			if (null == mSpotImg)
				return;

			if (mProgressMode == ProgressBarMode.horizontal)//进度条水平方向
			{
				var pos = Vector3.zero;
				// Example: offset (-5,0) with a bar width of 50 puts the spot at x 45, on the
				// bar's leading edge.
				pos.x = mSpotOffset.x + mBarImage.Size.x;
				pos.y = mSpotOffset.y;
				mSpotImg.Pos = pos;
			}
			else  //进度条垂直方向
			{
				var pos = Vector3.zero;
				pos.x = mSpotOffset.x;
				// In vertical mode the spot follows the bar height instead of its width.
				pos.y = mSpotOffset.y + mBarImage.Size.y;
				mSpotImg.Pos = pos;
			}
		}

		/// <summary>
		/// 当bg尺寸变化时
		/// </summary>
		protected override void OnSizeChanged()
		{
			// The background and frame are always resized, whichever sizing mode is in use.
			mBgImage.Size = Size + mBgSizeOffset;
			mFrameImage.Size = Size + mFrameSizeOffset;

			if (IsAutoSetBarSize)
			{
				if (null != mBarImage && null != mBgImage)
				{
					// Background size minus its offset equals the new Size, so the bar matches the
					// control.
					mBarImage.Size = mBgImage.Size - mBgSizeOffset;
				}
			}
			else
			{
				if (null != mBarImage)
				{
					// Restores the full bar size and then reapplies the current percent through
					// the -1 trick, because the equality check would otherwise leave the bar at
					// full length.
					mBarImage.Size = mBarSize;
					float percent = mPercent;
					mPercent = -1.0f;
					this.Percent = percent;
				}
			}
		}
	}
}
