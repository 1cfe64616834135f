/*
 * An editable text box that renders its text through a BillboardText component. While edit mode is
 * on, it also registers an IMGUI draw callback with GuiService that overlays a text field at the
 * element's screen rectangle. A mouse press during the update event activates the box: the
 * billboard is hidden, the box takes focus and the touch keyboard opens. The leave event
 * deactivates it and raises the finished event if the text changed. Each draw reads the typed
 * text, limits its length, strips newlines and raises the change and confirm events. Size and
 * scale changes flow into the billboard, the IMGUI style and a collider that only has a size while
 * the box is visible and editing.
 */
using System;
using UnityEngine;
using CyterixSTL;

namespace Cyterix
{

/// <summary>编辑文字框</summary>
public class EditText : BaseUI
{
  /// <summary>
  /// Raised from OnDrawGUI on each frame where the typed text differs from the stored text, and
  /// marks the session as changed for OnEditTextFinished.
  /// </summary>
  public OnEditTextEventFunPtr OnEditTextChange;
  /// <summary>
  /// Raised on the leave event only if at least one change happened since the last leave, so it
  /// fires once per editing session.
  /// </summary>
  public OnEditTextEventFunPtr OnEditTextFinished;
  /// <summary>
  /// Checked only while drawing the active field; pressing Return or KeypadEnter deactivates the
  /// box and then raises this.
  /// </summary>
  public OnEditTextEventFunPtr OnEditTextConfirm;
  /// <summary>
  /// Invoked by the IsActive setter on every assignment, even when the value is unchanged.
  /// </summary>
  public OnActiveChangeFunPtr OnActiveChange;
  /// <summary>
  /// Added the first time IsEdit becomes true and never removed; UpdateCollider zeroes its size
  /// instead, so it stops catching clicks.
  /// </summary>
  private BoxCollider mBoxCollider;
  private BillboardText mBillboardText;
  /// <summary>
  /// Holds either string type names or Type objects queued by AddUserComp; OnInit turns each entry
  /// into a component.
  /// </summary>
  private ArrayList mUserCompList;
  private TextEditor mTextEditor;
  private bool mIsSetTextAnchor;
  /// <summary>
  /// Set by every OnSizeChanged and cleared by the single-line draw path after it resets the font
  /// size.
  /// </summary>
  private bool mIsScaleChange;
  private bool mIsEdit;
  private bool mIsActive;
  private bool mIsEditChanged;
  private bool mIsFocus;
  private TouchScreenKeyboard mTouchScreenKeyboard;
  private bool mIsMutiLine;
  private bool mIsAcscII;
  private GUIStyle mStyle;
  /// <summary>
  /// Set when the draw path deactivates the box to change its font size; the next draw call
  /// reactivates it.
  /// </summary>
  private bool mTempActive;
  /// <summary>
  /// -1 means no order has been given; negative values are stored but never pushed to the
  /// billboard.
  /// </summary>
  private int mSortingOrder = -1;
  
  private int mTextId = -1;
  private string mText = "";
  private float mTextScale = 1f;
  private float mGuiTextScale = 1f;
  private bool mIsShowGuiText = true;
  /// <summary>
  /// Base billboard text scale, multiplied by Scale and sometimes ParentScale in OnScaleChanged.
  /// </summary>
  private static Vector2 mDefaultSize = new Vector2(10f, 10f);
  /// <summary>
  /// Base pixel size for the IMGUI style and for the edit-mode rounding in OnScaleChanged.
  /// </summary>
  private static int mDefaultFontSize = 20;
  private char mMaskChar = '\uffff'; //如果设为'\uffff'表示不用遮盖字符显示了;
  /// <summary>
  /// int.MaxValue leaves the length effectively unlimited.
  /// </summary>
  private int mMaxLength = int.MaxValue;
  private Rect mEditTextRect = CyterixUtils.DefaultRect;
  private Color mCursorColor = Color.black;

  public int SortingOrder
  {
    set
    {
      mSortingOrder = value;
      if (mSortingOrder < 0) return;
      if (mBillboardText != null) mBillboardText.SortingOrder = mSortingOrder;
    }
  }

  protected override void OnConstructor()
  {
    base.OnConstructor();
    // The language line below dereferences this without a check, so the object must already carry
    // a BillboardText.
    mBillboardText = (BillboardText)GetComponent(typeof(BillboardText));
    // Runs OnScaleChanged and RefreshStyle; mStyle is still null here, so RefreshStyle returns at
    // once.
    TextScale = 1f;
    // Asian grammar mode is on for every language except en.
    mBillboardText.AsiaGrammarMode = InstanceService<SingletonService>.Instance._Language != FontService.LanguageType.en;
    ResetFont();
    mUserCompList = new ArrayList();
  }

  protected override void OnInit()
  {
    base.OnInit();
    // An anchor assigned before init is kept; otherwise the text is centred.
    if (!mIsSetTextAnchor) TextAnchor = TextAnchor.MiddleCenter;
    for (int i = 0; i < mUserCompList.Count; ++i)
    {
      if (mUserCompList[i] is string)
      {
        // String entries are resolved to a Type through GuiService before being added.
        gameObject.AddComponent(GuiService.GetType((string)mUserCompList[i]));
      }
      else
      {
        gameObject.AddComponent((Type)mUserCompList[i]);
      }
    }
    OnScaleChanged();
    if (mBillboardText != null) mBillboardText.OnInitEnd();
  }

  public string ShaderName
  {
    get
    {
      if (mBillboardText != null) return mBillboardText.ShaderName;
      return "";
    }
    set {if (mBillboardText != null) mBillboardText.ShaderName = value;}
  }

  //设置文本ID;
  public int TextId
  {
    get {return mTextId;}
    set
    {
      mTextId = value;
      // Negative ids only store the id; an id of 0 or more replaces Text with the looked-up
      // string.
      if (mTextId >= 0) Text = Singleton<TextService>.Instance.GetText(mTextId);
    }
  }

  //设置文本;
  public virtual string Text
  {
    get {return mText;}
    set
    {
      mText = value;
      if (mBillboardText != null)
      {
        // mText always keeps the real input; only the billboard receives the masked form.
        if (MaskChar == '\uffff')
        {
          mBillboardText.Text = mText;
        }
        else
        {
          // Builds one mask character per input character, e.g. "abc" with '*' shows "***".
          string str = "";
          for (int i = 0; i < mText.Length; ++i)
          {
            str += MaskChar;
          }
          mBillboardText.Text = str;
        }
      }
    }
  }

  //重置字体;
  public void ResetFont() {if (mBillboardText != null) mBillboardText.ResetFont();}

  //设置字体;
  public string FontName
  {
    get {if (mBillboardText != null) return mBillboardText.FontName; return "";}
    set {if (mBillboardText != null) mBillboardText.FontName = value; RefreshStyle();}
  }

  //设置透明度层次
  public int TransparentLayer
  {
    get{if (mBillboardText != null) return mBillboardText.TransparentLayer; return 0;}
    set{if (mBillboardText != null) mBillboardText.TransparentLayer = value;}
  }

  //获取渲染层
  public int RenderQueue
  {
    get{if (mBillboardText != null) return mBillboardText.RenderQueue; return 0;}
  }

  //刷新GUI文字;
  public void RefreshGuiText() {if (mBillboardText != null) mBillboardText.RefreshGuiText();}

  //设置字体颜色;
  public Color TextColor
  {
    get {if (mBillboardText != null) return mBillboardText.TextColor; return Color.white;}
    set
    {
      if (mBillboardText != null)
      {
         Color color = value;
         // The element's Alpha overrides the alpha of the assigned colour.
         color.a = Alpha;
         mBillboardText.TextColor = color;
      }
      RefreshStyle();
    }
  }

  //设置文字停靠显示模式;
  public TextAnchor TextAnchor
  {
    get {if (mBillboardText != null) return mBillboardText.TextAnchor; return TextAnchor.LowerRight;}
    // The anchor counts as set only when a billboard exists to receive it.
    set {if (mBillboardText != null) {mIsSetTextAnchor = true; mBillboardText.TextAnchor = value;}}
  }

  //设置文字缩放;
  public float TextScale
  {
    get {return mTextScale;}
    set {mTextScale = value; OnScaleChanged(); RefreshStyle();}
  }

  //GUIText的缩放比例
  public float GuiTextScale
  {
    get{return mGuiTextScale;}
    set{mGuiTextScale = value; RefreshStyle();}
  }
  //是否使用GUI仿位图渲染使用
  public bool IsShowGuiText
  {
    get {return mIsShowGuiText;}
    set {mIsShowGuiText = value;}
  }

  protected override void OnSizeChanged()
  {
    // Tells the next single-line draw to recompute the IMGUI font size.
    mIsScaleChange = true;
    if (mBillboardText != null)
    {
      // PosSize is Size*Scale, and Size additionally includes ParentScale. For example, Size
      // (100,40), Scale (1,1) and ParentScale (2,2) give PosSize (100,40) and Size (200,80).
      Vector2 v = Vector2.zero;
      v.x = Size.x * Scale.x;
      v.y = Size.y * Scale.y;
      mBillboardText.PosSize = v;
      v.x *= ParentScale.x;
      v.y *= ParentScale.y;
      mBillboardText.Size = v;
      mBillboardText.ParentScale = ParentScale;
    }
    UpdateCollider();
    RefreshRealPosition();
  }

  protected override void OnScaleChanged()
  {
     if (mBillboardText != null)
     {
       // Sizes are refreshed first, so a scale change also updates the billboard size and the
       // collider.
       OnSizeChanged();
       Vector3 v = Vector3.zero;
       v.x = mDefaultSize.x * Scale.x;
       v.y = mDefaultSize.y * Scale.y;
       // A root object applies ParentScale here itself.
       if (transform.parent == null)
       {
         v.x *= ParentScale.x;
         v.y *= ParentScale.y;  
       }
       if (IsEdit)
       {
         // In edit mode the scale shrinks by the truncation ratio to follow a whole-number font
         // size: TextScale 1.33 gives 26.6, truncated to 26, so v is multiplied by 26/26.6 ≈
         // 0.977.
         float fonst_real_size = mDefaultFontSize * TextScale;
         int int_font_size = (int)fonst_real_size;
         v *= int_font_size / fonst_real_size;
       }
       // Fonts other than the main font also scale the billboard by mTextScale.
       if (FontName != InstanceService<FontService>.Instance.MainFontName) v *= mTextScale;
       mBillboardText.TextScale = v;
       mBillboardText.TextMeshFontScale = mTextScale;
     }
     if (mBoxCollider != null && mBillboardText.IsVisible && mIsEdit)
     {
       mBoxCollider.size = Size;
     }
  }

  protected override void OnParentScaleChanged()
  {
     OnSizeChanged();
  }

  private void UpdateCollider()
  {
     if (mBoxCollider == null) return;
     // A hidden or non-editing box gets a zero-size collider, so raycasts miss it; depth is always
     // flattened to 0.
     if (mBillboardText != null && mBillboardText.IsVisible && mIsEdit)
     {
       Vector3 v = mBoxCollider.size;
       v.x = Size.x;
       v.y = Size.y;
       v.z = 0f;
       mBoxCollider.size = v;
     }
     else
     {
       mBoxCollider.size = Vector3.zero;
     }
  }

  protected override void OnVisibleChanged()
  {
    string name = gameObject.name;
    Transform parent = transform.parent;
    if (name == "ResourceValue_EditText")
    {
     while (parent != null)
     {
       name = parent.name + "/" + name;
       parent = parent.parent;
     }
    }
    if (mBillboardText != null)
    {
      // Hiding always applies, but showing applies only when the parent is visible.
      if (IsVisible == false || IsParentVisible == true) mBillboardText.IsVisible = IsVisible;
      UpdateCollider();
    }
  }

  protected override void OnParentVisibleChanged(BaseUI parent)
  {
    string name = gameObject.name;
    Transform parent_trans = transform.parent;
    if (name == "ResourceValue_EditText")
    {
     while (parent_trans != null)
     {
       name = parent_trans.name + "/" + name;
       parent_trans = parent_trans.parent;
     }
    }
    if (mBillboardText == null) return;
    // A hidden parent forces the billboard off whatever IsVisible says.
    if (IsParentVisible == true)
    {
       mBillboardText.IsVisible = IsVisible;
    }
    else
    {
       mBillboardText.IsVisible = false;
    }
    UpdateCollider();
  }

  protected override void OnAlphaChanged()
  {
     Color color = TextColor;
     color.a = Alpha;
     // Reassigning through TextColor lets its setter apply the new Alpha and refresh the style.
     TextColor = color;
  }

  public override void OnDepthChanged(int depth)
  {
    if (mBillboardText != null)
    {
      mBillboardText.Depth = depth;
      //在gui之后渲染
      mBillboardText.SetTextMeshLayer(gameObject.layer);
    }
  }

  //设置编辑模式;
  public bool IsEdit
  {
    get {return mIsEdit;}
    set
    {
      mIsEdit = value;
      // Re-run because edit mode changes the font-size rounding in OnScaleChanged.
      OnScaleChanged();
      if (mIsEdit == true)
      {
        if (mBoxCollider == null)
        {
          mBoxCollider = (BoxCollider)gameObject.AddComponent(typeof(BoxCollider));
        }
        if (mStyle == null) InitGuiStyle();
        RefreshStyle();
        if (!InstanceService<GuiService>.IsNull())
        {
          // The draw callback is registered on GuiLayer; the else branch removes it with the same
          // layer and method.
          InstanceService<GuiService>.Instance.AddDrawGuiFun(GuiLayer, OnDrawGUI);
        }
      }
      else
      {
        if (!InstanceService<GuiService>.IsNull())
        {
          InstanceService<GuiService>.Instance.RemoveDrawGuiFun(GuiLayer, OnDrawGUI);
        }
      }
      UpdateCollider();
    }
  }

  //设置激活;
  public bool IsActive
  {
    get {return mIsActive;}
    set
    {
      mIsActive = value;
      if (mBillboardText != null)
      {
        // The billboard is hidden while active so only the IMGUI field shows. On deactivation,
        // Text is reassigned so the billboard shows the typed text, masked if needed.
        mBillboardText.IsVisible = !mIsActive;
        if (mBillboardText.IsVisible == true)
        {
           Text = mText;
           UpdateCollider();
        }
      }
      if (OnActiveChange != null) OnActiveChange(value);
    }
  }

  //是否获取焦点;
  public bool IsFocus
  {
    get {return mIsFocus;}
  }

  //复写事件;
  public override void OnEvent(GuiState state)
  {
    if (state == GuiState.update)
    {
      // Only a left-button press during the update event activates the box. The touch keyboard
      // opens without autocorrection, single-line, and secure when a mask character is set.
      if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MousePress)
      {
        IsActive = true;
        mIsFocus = true;
        mTouchScreenKeyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, MaskChar != '\uffff');
        // Seeds the keyboard with the current text so editing continues from it.
        mTouchScreenKeyboard.text = mText;
      }
    }
    else if (state == GuiState.leave)
    {
      mIsFocus = false;
      IsActive = false;
      if (mIsEditChanged)
      {
        // Cleared before the callback so the next session starts clean.
        mIsEditChanged = false;
        if (OnEditTextFinished != null) OnEditTextFinished(this);
      }
    }
  }

  //设置亚洲语法模式;
  public bool AsiaGrammarMode
  {
    get {return mBillboardText != null && mBillboardText.AsiaGrammarMode;}
    set {if (mBillboardText != null) mBillboardText.AsiaGrammarMode = value;}
  }

  //设置自动格式化显示模式;
  public bool AutoFormat
  {
    get {return mBillboardText != null && mBillboardText.AutoFormat;}
    set {if (mBillboardText != null) mBillboardText.AutoFormat = value;}
  }

  //设置多行模式;
  public bool IsMutiLine
  {
    get {return mIsMutiLine;}
    set {mIsMutiLine = value; RefreshStyle();}
  }

  //设置遮盖字符,如果设为'\uffff'表示不用遮盖字符显示了;
  public char MaskChar
  {
    get {return mMaskChar;}
    set {mMaskChar = value;}
  }

  //设置最大长度;
  public int MaxLength
  {
    get {return mMaxLength;}
    set {mMaxLength = value;}
  }
  
  //设置是否为ASCII编码,中间用刚的话两个构成一个;
  private bool IsAscII
  {
    get {return mIsAcscII;}
    set {mIsAcscII = value;}
  }

  //设置是否使用全角标点符号;
  public bool IsUseFullwidth
  {
    get {return mBillboardText != null && mBillboardText.IsUseFullwidth;}
    set {if (mBillboardText != null) mBillboardText.IsUseFullwidth = value;}
  }

  //初始化样式;
  private void InitGuiStyle()
  {
    mStyle = new GUIStyle();
  }

  //设置样式;
  private void RefreshStyle()
  {
    if (mStyle == null) return;
    if (mBillboardText != null) 
    {
      mStyle.font = mBillboardText.Font;
      // The font size is only derived for the main font, e.g. 20*1*1*1 gives 20; other fonts keep
      // their size.
      if (!InstanceService<FontService>.IsNull() && InstanceService<FontService>.Instance.MainFont == mStyle.font)
      {
        mStyle.fontSize = (int)(mDefaultFontSize * TextScale * ParentScale.x * GuiTextScale);
      }
    }
    mStyle.alignment = TextAnchor;
    mStyle.normal.textColor = TextColor;
    mStyle.wordWrap = IsMutiLine;
  }
  
  //获取或设置光标颜色;
  public Color CursorColor
  {
     get {return mCursorColor;}
     set {mCursorColor = value;}
  }

  public string ReplaceText
  {
     get
     {
        if (mBillboardText != null) return mBillboardText.ReplaceText;
        return "";
     }
     set{if (mBillboardText != null) mBillboardText.ReplaceText = value;}
  }

  //绘制Gui文字框事件;
  private void OnDrawGUI()
  {
     // Completes the temporary deactivation made when the font size was reset on an earlier draw.
     if (mTempActive == true)
     {
       IsActive = true;
       mTempActive = false;
     }
     // Nothing is drawn unless the box is editing, active and visible.
     if (!IsEdit || !IsActive || !IsVisible) return;
     GUI.skin.settings.cursorColor = CursorColor;
     mEditTextRect.x = RealPos.x;
     mEditTextRect.y = RealPos.y;
     // The rectangle uses full scale including ParentScale, then the position is converted by
     // ScreenProportion.
     mEditTextRect.width = Size.x * Scale.x * ParentScale.x;
     mEditTextRect.height = Size.y * Scale.y * ParentScale.y;
     mEditTextRect.x *= GuiService.ScreenProportion.x;
     mEditTextRect.y *= GuiService.ScreenProportion.y;

     //缩放会引起位置变化;
     float offsetX = Screen.width - InstanceService<SingletonService>.Instance.UIResolution.x * GuiService.ScreenProportion.y;
     mEditTextRect.x += offsetX / 2f;

     float offsetY = Screen.height - InstanceService<SingletonService>.Instance.UIResolution.y * GuiService.ScreenProportion.x;
     mEditTextRect.y += offsetY / 2f;

     // The control name is the game object's name and is used for refocusing below.
     GUI.SetNextControlName(name);
     string new_text = "";
     if (IsMutiLine)
     {
        GUI.skin.textArea = mStyle;
        // The multi-line path enforces only MaxLength through TextArea; newline stripping and
        // ASCII counting do not apply.
        new_text = GUI.TextArea(mEditTextRect, mText, mMaxLength);
     }
     else
     {
        //设置显示与鼠标焦点文字不乱,暂时改变再设回;
        if (mIsScaleChange)
        {
          // Deactivating shows the billboard for one frame while the font size changes, and
          // mTempActive restores activity on the next call.
          IsActive = false;
          mStyle.fontSize = (int)(TextScale * ParentScale.x * RatioScale);
          mIsScaleChange = false;
          mTempActive = true;
        }
        //隐藏GUI文字;
        if (!mIsShowGuiText && mStyle.fontSize > 1)
        {
          // With GUI text hidden, the field still takes input but draws at size 1.
          mStyle.fontSize = 1;
        }

        if (MaskChar == '\uffff')
        {
           new_text = GUI.TextField(mEditTextRect, mText, mStyle);
        }
        else
        {
           new_text = GUI.PasswordField(mEditTextRect, mText, MaskChar, mMaxLength, mStyle);
        }
        // While the touch keyboard is open, its text replaces what the IMGUI field returned.
        if (mTouchScreenKeyboard != null && mTouchScreenKeyboard.active == true)
        {
          new_text = mTouchScreenKeyboard.text;
        }
        //重新赋值和控制文字长度;
        if (IsAscII)
        {
           // Counts each character as its UTF-8 byte count capped at 2, e.g. "ab中" counts 1+1+2 =
           // 4. Over the limit, the whole edit is rejected and the old text is kept.
           int real_text_length = 0;
           for (int i = 0; i < new_text.Length; ++i)
           {
             int count = System.Text.Encoding.UTF8.GetByteCount(new_text.Substring(i, 1));
             real_text_length += count < 2 ? count : 2;
           }
           if (real_text_length > mMaxLength)
           {
             new_text = mText;
           }
        }else if (new_text.Length > mMaxLength)
        {
           // Over-length input is cut to the first MaxLength characters of the new text.
           new_text = new_text.Substring(0, mMaxLength);
        }
        //去除换行符;
        if (new_text != mText)
        {
          // Newlines are removed only when the text changed, e.g. "ab\ncd" becomes "abcd".
          string[] str = new_text.Split('\n');
          new_text = string.Join("", str);
        }
     }
     //修复按钮模式失去焦点;
     if (GUI.GetNameOfFocusedControl() != name)
     {
       GUI.FocusControl(name);
     }

     //赋值和发送事件;
     bool isTextChange = (new_text != mText);
     // The new text is stored directly, so the billboard is only refreshed when IsActive later
     // becomes false.
     mText = new_text;
     if (isTextChange == true && OnEditTextChange != null)
     {
        mIsEditChanged = true;
        OnEditTextChange(this);
     }
     //回车键确认输入
     if (OnEditTextConfirm != null)
     {
       // Either Return or the keypad Enter confirms.
       if (InstanceService<InputService>.Instance.GetKeyDown(KeyCode.Return) ||
        InstanceService<InputService>.Instance.GetKeyDown(KeyCode.KeypadEnter))
       {
          IsActive = false;
          OnEditTextConfirm(this);
       }
	 }
  }

  //添加用户组件;
  public void AddUserComp(string userComp)
  {
    // Entries take effect only if queued before OnInit runs.
    mUserCompList.Add(userComp);
  }
  public void AddUserComp(Type userComp)
  {
    mUserCompList.Add(userComp);
  }

  protected override void OnParseEnd()
  {
    if (mBillboardText != null) mBillboardText.OnParseEnd();
  }

  public Vector2 TextMeshSize {get {return mBillboardText.TextMeshSize;}}

  public bool IsParseColorCode
  {
    get {return mBillboardText.IsParseColorCode;}
    set {mBillboardText.IsParseColorCode = value;}
  }
  
  //格式化字符串;
  public string FormatString(string text)
  {
     if (mBillboardText == null) return "";
     return mBillboardText.FormatString(true);
  }
  public string FormatString(string text, bool isFixSize)
  {
     if (mBillboardText == null) return "";
     return mBillboardText.FormatString(isFixSize);
  }

  public BillboardText.OnTextMeshSizeChangedFunPtr OnTextMeshSizeChanged
  {
     set {mBillboardText.OnTextMeshSizeChanged = value;}
  }

  public float LineSpacing
  {
    get {return mBillboardText.LineSpacing;}
    set {mBillboardText.LineSpacing = value;}
  }

  public FontStyle FontStyle
  {
    get {return mBillboardText.FontStyle;}
    set {mBillboardText.FontStyle = value;}
  }

  public int LimitLine
  {
     get
     {
        if (mBillboardText == null) return 0;
        return mBillboardText.GetLimitLine();
     }
  }

  public Vector2 TextSize
  {
    get
    {
      if (mBillboardText == null) return Vector2.zero;
      return mBillboardText.TextSize;
    }
  }

  public void ShowText(int length)
  {
    if (mBillboardText != null) mBillboardText.ShowText(length);
  }

  public string RealText
  {
     get
     {
        if (mBillboardText == null) return "";
        return mBillboardText.RealText;
     }
  }

  public void CopyToClipboard()
  {
     // Mobile platforms copy through the SDK plugin; elsewhere an IMGUI TextEditor selects all of
     // the real text and copies it.
     if (Application.isMobilePlatform == true)
     {
        MobileSdkPlugin.CopyToClipboard(RealText);
        return;
     }
     if (mTextEditor == null)
     {
        // Created once and reused on later copies.
        mTextEditor = new TextEditor();
        mTextEditor.content = new GUIContent();
     }
     mTextEditor.content.text = RealText;
     mTextEditor.SelectAll();
     mTextEditor.Copy();
  }

  public delegate void OnActiveChangeFunPtr(bool isActive);
  public delegate void OnEditTextEventFunPtr(EditText editText);
}

} //namespace Cyterix
