/*
 * Shows long text in a fixed-size EditText by splitting the formatted text into lines and letting
 * a child Slider pick which of them appear. Setting Text or TextId stores the string and calls
 * UpdateText, which waits until layout parsing has ended. OnParseEnd sizes the text area, places
 * the slider, formats and splits the text, and RefreshText sets the slider range. Each slider
 * change rebuilds the visible text in OnSliderChanged, either as a window of LimitLine lines or,
 * in TurnPage mode, as one page. Most scroll-bar properties forward to the Slider and do nothing
 * while it is null.
 */
using UnityEngine;

namespace Cyterix
{
/// <summary>
/// 高级文本：根据内容判断是否需要滚动条/翻页
/// </summary>
 public class AdvanceText : BaseUI
{
    /// <summary>
    /// Kept locally and pushed to the slider only in OnInit; RefreshScrollBar also reads the width
    /// to shrink the text area and place the bar.
    /// </summary>
    Vector2 mScrollBarSize = Vector2.zero;
    Vector2 mScrollBarPos = Vector2.zero;
    /// <summary>
    /// Fallback texture used by the UV setters below when the slider has no texture of that kind
    /// yet.
    /// </summary>
    string mScrollUVTexture = string.Empty;

    string mText = string.Empty;
    /// <summary>
    /// A value of -1 means no text id; the TextId setter only looks up ids of 0 or more.
    /// </summary>
    int mTextId = -1;
    /// <summary>
    /// Page label format: the first argument is the current page, the second the total, both
    /// counted from 1.
    /// </summary>
    string mPageStyle = "{0}/{1}";
    Cyterix.EditText mEditText;
    Cyterix.Slider mScrollBar;
    /// <summary>
    /// Lines of the formatted text, null until UpdateText first runs after parsing; OnSliderChanged
    /// does nothing while it is null.
    /// </summary>
    string[] mTexts;
    bool mIsScrollAlwaysAppear = false;
    Cyterix.EditText mPageText;
    /// <summary>
    /// Switches the slider value from meaning the first visible line to meaning a 0-based page
    /// index.
    /// </summary>
    bool mTurnPage = false;

    #region 直接向外暴露的变量
    public Slider.Mode ScrollBarMode
    {
        get
        {
            return mScrollBar.SliderMode;
        }
        set
        {
            mScrollBar.SliderMode = value;
            // Any mode other than horizontal or vertical leaves SliderOpposite as it was.
            if (mScrollBar.SliderMode == Slider.Mode.horizontal)
            {
                mScrollBar.SliderOpposite = false;
            }
            else if (mScrollBar.SliderMode == Slider.Mode.vertical)//如果设成垂直的，则是变成反向的
            {
                mScrollBar.SliderOpposite = true;
            }
        }
    }

    public Vector2 ScrollBarSize
    {
        get { return mScrollBarSize; }
        set { mScrollBarSize = value; }
    }

    public Vector2 ScrollBarPos
    {
        get { return mScrollBarPos; }
        set { mScrollBarPos = value; }
    }

    public string ScrollBarBackground
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.BgTextureName;
            return string.Empty;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.BgTextureName = value;
        }
    }

    public string ScrollBarThumbTexture
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.ThumbTextureName;
            return string.Empty;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.ThumbTextureName = value;
        }
    }

    public Vector2 ScrollBarThumbSize
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.ThumbSize;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.ThumbSize = value;
        }
    }

    public string ScollBarPlusTexture
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.PlusTextureName;
            return string.Empty;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.PlusTextureName = value;
        }
    }

    public string ScrollBarMinusTexture
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.MinusTextureName;
            return string.Empty;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.MinusTextureName = value;
        }
    }

    public Vector2 ScrollBarTuneButtonSize
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.ShiftBtnSize;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.ShiftBtnSize = value;
        }
    }

    public string ScrollUVTexture
    {
        get { return mScrollUVTexture; }
        set { mScrollUVTexture = value; }
    }

    public Vector2 ScrollBarMinusNormalUV
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.MinusNormalUV;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
            {
                // The fallback only fills an empty texture name, so ScrollUVTexture has to be set
                // before this UV for the fallback to apply.
                if (string.IsNullOrEmpty(mScrollBar.MinusTextureName))
                    mScrollBar.MinusTextureName = mScrollUVTexture;
                mScrollBar.MinusNormalUV = value;
            }
        }
    }

    public Vector2 ScrollBarPlusNormalUV
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.PlusNormalUV;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
            {
                // Same fallback as the minus button: set ScrollUVTexture first.
                if (string.IsNullOrEmpty(mScrollBar.PlusTextureName))
                    mScrollBar.PlusTextureName = mScrollUVTexture;
                mScrollBar.PlusNormalUV = value;
            }

        }
    }

    public Vector2 ScrollBarThumbNormalUV
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.ThumbNormalUV;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
            {
                // Same fallback rule for the thumb texture.
                if (string.IsNullOrEmpty(mScrollBar.ThumbTextureName))
                    mScrollBar.ThumbTextureName = mScrollUVTexture;
                mScrollBar.ThumbNormalUV = value;
            }
        }
    }

    public Vector2 ScrollBarBgUVDimensions
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.BgUVDimensions;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
                mScrollBar.BgUVDimensions = value;
        }
    }

    public Vector2 ScrollBarBgNormalUV
    {
        get
        {
            if (mScrollBar != null)
                return mScrollBar.BgNormalUV;
            return Vector2.zero;
        }
        set
        {
            if (mScrollBar != null)
            {
                // Same fallback rule for the background texture.
                if (string.IsNullOrEmpty(mScrollBar.BgTextureName))
                    mScrollBar.BgTextureName = mScrollUVTexture;
                mScrollBar.BgNormalUV = value;
            }
        }
    }

    public string ScrollBarThumbLayout
    {
        get { return mScrollBar.ThumbLayout; }
        set { mScrollBar.ThumbLayout = value; }
    }

    public string ScrollBarPlusLayout
    {
        get { return mScrollBar.PlusLayout; }
        set { mScrollBar.PlusLayout = value; }
    }

    public string ScrollBarMinusLayout
    {
        get { return mScrollBar.MinusLayout; }
        set { mScrollBar.MinusLayout = value; }
    }

    public bool IsScrollAlwaysAppear
    {
        get { return mIsScrollAlwaysAppear; }
        set
        {
            // The stored flag decides in RefreshText whether the bar stays visible when all lines
            // fit, and OnSliderInitFinish uses it as the starting visibility.
            mIsScrollAlwaysAppear = value;
            if (mScrollBar != null)
            {
                mScrollBar.IsVisible = true;
            }
        }
    }

    public bool IsScrollAutoSetMinusPlusEnable
    {
        get { return mScrollBar.IsAutoSetMinusPlusEnable; }
        set { mScrollBar.IsAutoSetMinusPlusEnable = value; }
    }

    public string Text
    {
        get { return mText; }
        set
        {
            // Before parsing ends this only stores the string; UpdateText renders it later from
            // OnParseEnd.
            mText = value;
            UpdateText();
        }
    }

    public int TextId
    {
        get
        {
            return mTextId;
        }
        set
        {
            mTextId = value;
            // Negative ids leave Text unchanged; other ids fetch the string from TextService and
            // go through the Text setter, so the text is reformatted.
            if (mTextId >= 0)
                Text = Singleton<TextService>.Instance.GetText(mTextId);
        }
    }
    public string FontName
    {
        set
        {
            // Write-only, and ignored if the text widget was not created.
            if (mEditText != null)
                mEditText.FontName = value;
        }
    }
    public Color TextColor
    {
        get
        {
            if (mEditText != null)
                return mEditText.TextColor;
            return Color.black;
        }
        set
        {
            if (mEditText != null)
                mEditText.TextColor = value;
        }
    }

    public TextAnchor TextAnchor
    {
        get
        {
            if (mEditText != null)
                return mEditText.TextAnchor;
            return TextAnchor.UpperRight;
        }
        set
        {
            if (mEditText != null)
                mEditText.TextAnchor = value;
        }
    }

    public float TextScale
    {
        get
        {
            if (mEditText != null)
                return mEditText.TextScale;
            return 0;

        }
        set
        {
            if (mEditText != null)
                mEditText.TextScale = value;
        }
    }

    public int MaxLength
    {
        get
        {
            if (mEditText != null)
                return mEditText.MaxLength;
            return 0;
        }
        set
        {
            if (mEditText != null)
                mEditText.MaxLength = value;
        }
    }

    public bool IsParseColorCode
    {
        get
        {
            if (mEditText != null)
                return mEditText.IsParseColorCode;
            return false;
        }
        set
        {
            if (mEditText != null)
                mEditText.IsParseColorCode = value;
        }
    }

    public int TransparentLayer
    {
        get { if (mEditText != null) return mEditText.TransparentLayer; return 0; }
        set { if (mEditText != null) mEditText.TransparentLayer = value; }
    }

    #endregion

    #region 页码

    public string PageStyle
    {
        get { return mPageStyle; }
        set { mPageStyle = value; }
    }

    public Color PageTextColor
    {
        get { return mPageTextColor; }
        set { mPageTextColor = value; }
    }
    Color mPageTextColor = Color.black;

    public Vector2 PageScale
    {
        get { return mPageScale; }
        set { mPageScale = value; }
    }
    Vector2 mPageScale = Vector2.one;

    public Vector2 PagePos
    {
        get { return mPagePos; }
        set { mPagePos = value; }
    }
    Vector2 mPagePos = Vector2.zero;

    public Vector2 PageSize
    {
        get { return mPageSize; }
        set { mPageSize = value; }
    }
    Vector2 mPageSize = Vector2.zero;

    public string PageLayout
    {
        get { return mPageLayout; }
        set
        {
            mPageLayout = value;
            // Loads the layout as a child named "Page" on this widget's GuiLayer and casts the
            // result to EditText. Page colour, scale, position and size are copied onto it only in
            // OnInit, so the layout must be loaded before then.
            mPageText = (Cyterix.EditText)InstanceService<LayoutService>.Instance.LoadLayout(value, this, "Page", GuiLayer);
        }
    }
    string mPageLayout = string.Empty;

    #endregion


    public bool TurnPage
    {
        get
        {
            return mTurnPage;
        }
        set
        {
            // Only stores the flag; the slider range and the shown text change on the next
            // UpdateText.
            mTurnPage = value;
        }
    }
    protected override void OnConstructor()
    {
        base.OnConstructor();
        // Creates the two child widgets, "text" for the lines and "Slider" for the bar; the
        // slider's init callback finishes its wiring later.
        mEditText = InstanceService<GuiService>.Instance.CreateWidget(typeof(Cyterix.EditText), "text", this) as Cyterix.EditText;
        if (mEditText != null)
        {
            mEditText.TextAnchor = TextAnchor.UpperLeft;
        }
        mScrollBar = InstanceService<GuiService>.Instance.CreateWidget(typeof(Cyterix.Slider), "Slider", this) as Cyterix.Slider;
        if (mScrollBar != null)
        {
            mScrollBar.OnInitFinish = OnSliderInitFinish;
        }
    }

    protected override void OnInit()
    {
        // Applies the locally stored bar and page-label settings, which the property setters do
        // not push themselves.
        if (mScrollBar != null)
        {
            mScrollBar.Pos = mScrollBarPos;
            mScrollBar.Size = mScrollBarSize;
        }
        if (mPageText != null)
        {
            mPageText.TextColor = PageTextColor;
            mPageText.Scale = PageScale;
            mPageText.Pos = PagePos;
            mPageText.Size = PageSize;
        }
    }

    void OnSliderInitFinish()
    {
        if (mScrollBar != null)
        {
            // With the minimum fixed at 0, slider values map directly to 0-based line offsets or
            // page indices.
            mScrollBar.MinSliderValue = 0;
            mScrollBar.OnSliderChanged = OnSliderChanged;
            mScrollBar.IsVisible = mIsScrollAlwaysAppear;
        }
    }

    protected void RefreshScrollBar()
    {
        // Example: Size (300,200) with a vertical bar 20 wide gives a text area of (280,200) and
        // puts the bar at (280,0), on the right edge at the top.
        Vector2 textSize = this.Size;
        if (this.ScrollBarMode == Slider.Mode.vertical)
        {
            textSize.x -= this.ScrollBarSize.x;
        }
        mEditText.Size = textSize;

        Vector2 pos = this.Size;
        pos.x -= this.ScrollBarSize.x;
        pos.y = 0;
        mScrollBar.Pos = pos;
    }

    void UpdateText()
    {
        if (mEditText == null)
            return;
        // Skips work until layout parsing ends; OnParseEnd calls this again at that point.
        if (!IsParseEnd)
            return;
        string result = mEditText.FormatString(mText, false);
        // Each element becomes one display line, the unit LimitLine counts.
        mTexts = result.Split('\n');
        RefreshText();
    }

    void RefreshText()
    {
        if (mTexts.Length > mEditText.LimitLine)
        {
            mScrollBar.IsVisible = true;
            if(this.TurnPage)
            {
                mScrollBar.MaxSliderValue = (mTexts.Length - 1) / mEditText.LimitLine ;
            }
            else
            {
                mScrollBar.MaxSliderValue =mTexts.Length - mEditText.LimitLine;
            }
        }
        else
        {
            mScrollBar.MaxSliderValue = mScrollBar.MinSliderValue;
            if (!mIsScrollAlwaysAppear)
            {
                mScrollBar.IsVisible = false;
            }
            else
            {
                mScrollBar.MaxSliderValue = mScrollBar.MinSliderValue;
            }
        }
        // Every refresh returns to the first line or page, and calls OnSliderChanged directly so
        // the text is redrawn.
        mScrollBar.CurrentSliderValue = mScrollBar.MinSliderValue;
        OnSliderChanged(mScrollBar.MinSliderValue);
    }

    void OnSliderChanged(float value)
    {
        if(mEditText == null || mTexts == null)
            return;
        string newText = string.Empty;
        // The slider value is truncated toward zero, so a fractional value shows the line or page
        // below it.
        int beginIndex = (int)value;
        if (!this.TurnPage)
        {
            // Builds a window of up to LimitLine lines starting at the slider value, stopping
            // early at the end of mTexts and joining lines with newlines.
            for (int i = beginIndex; i < beginIndex + mEditText.LimitLine; i++)
            {
                if (i >= mTexts.Length)
                    break;
                if (i - beginIndex < mEditText.LimitLine - 1)
                    newText = newText + mTexts[i] + '\n';
                else
                    newText = newText + mTexts[i];
            }
            mEditText.Text = newText;
        }
        else
        {
            for (int i = beginIndex * mEditText.LimitLine; i < beginIndex * mEditText.LimitLine + mEditText.LimitLine ; i++)
            {
                if (i >= mTexts.Length)
                    break;
                if (i - beginIndex * mEditText.LimitLine < mEditText.LimitLine - 1)
                    newText = newText + mTexts[i] + '\n';
                else
                    newText = newText + mTexts[i];
            }
            mEditText.Text = newText;
        }
       
        if (mPageText != null)
        {
            // With a page label present, a single page hides both label and bar, whatever
            // RefreshText or IsScrollAlwaysAppear chose.
            if (GetTotalPage() == 1)
            {
                mPageText.IsVisible = false;
                mScrollBar.IsVisible = false; 
            }
            else
            {
                mPageText.IsVisible = true;
                mScrollBar.IsVisible = true; 
                mPageText.Text = GetPage();
            }
        }

    }
    public void ResetScrollBar()
    {
        if (mScrollBar != null)
        {
            // Only sets the slider value; this method does not rebuild the text itself.
            mScrollBar.CurrentSliderValue = 0;
        }
    }

	protected override void OnParseEnd()
	{
		// The text area and bar are sized before the first split and render.
		RefreshScrollBar();
		UpdateText ();
	}

	protected override void OnVisibleChanged()
	{
		if (IsVisible) 
		{
			// Rerendering also returns the view to the first line or page, because RefreshText
			// resets the slider.
			UpdateText();
		}
	}

    public string GetPage()
    {
        // Example: with PageStyle "{0}/{1}", slider value 1 and maximum 2, this returns "2/3".
        return CyterixConvert.StringFormat(PageStyle, GetCurPage(), GetTotalPage());
    }


    int GetTotalPage()
    {
        // The maximum is a 0-based index, so adding 1 gives the count; a collapsed range gives 1
        // page.
        return (int)mScrollBar.MaxSliderValue + 1;
    }

    int GetCurPage()
    {
        return (int)mScrollBar.CurrentSliderValue + 1;
    }
}

}
