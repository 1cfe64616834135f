/*
 * Drives a single message box widget loaded from a layout. The Show overloads all lead into two
 * core methods, one taking a GameMessage id and one taking text. Waiting ids show no text: they
 * open the loading indicator at once or, when given a delay, from OnUpdate once the delay runs
 * out. Other ids are turned into text through the text service and shown with buttons, skin and
 * row-count animation chosen by Type and SkinType. Button clicks hide the box and call the handler
 * stored by the last text Show, and mCurrentMessage lets Hide(GameMessage) close the box only for
 * the id it recorded.
 */
using System;
using UnityEngine;
using Cyterix;

public class GameMessageBox : InstanceService<GameMessageBox>
{
  public enum Type
  {
    none,                       // 服务端消息（没有按钮）
    ok,
    cancel,
    ok_cancel,
  }

  public enum SkinType
  {
    none,
    warning,                    // 通用警告
    diconnection_warning,       // 断开连接警告
  }
  /// <summary>
  /// Static so it can be set before the instance initializes; OnInit loads the layout under this
  /// name.
  /// </summary>
  static string mLayoutName = "GameMessageBox";
  public static string LayoutName
  {
    set { mLayoutName = value; }
  }

  /// <summary>
  /// Row cap for the size animation; a message with more lines uses the five-row state.
  /// </summary>
  int mBGShowRowCount = 5;
  Panel mGameMessageBox;
  BaseUI mGameMessageBoxSkin;
  EditText mMessageText;
  Button mOkButton;
  Button mCancelButton;

  /// <summary>
  /// Seconds left before the delayed waiting indicator opens; 0 means none is pending.
  /// </summary>
  float mDelayTime;
  /// <summary>
  /// True only while this class has opened the loading indicator, so HideWaiting closes only what
  /// it opened.
  /// </summary>
  bool mIsShowWaiting;

  public delegate void OnGameMessageBoxButtonClickFunPtr (object userData);
  /// <summary>
  /// Handlers and user data are replaced on every text Show, so only the latest box's handlers
  /// fire.
  /// </summary>
  OnGameMessageBoxButtonClickFunPtr OnOkButtonClick;
  OnGameMessageBoxButtonClickFunPtr OnCancelButtonClick;
  object mUserData = null;

  /// <summary>
  /// Only Waiting and TeachWaiting stay recorded here, because other ids pass through the text
  /// Show, which resets this to None.
  /// </summary>
  GameMessage mCurrentMessage;

  protected override void OnInit ()
  {
    // The layout must be loaded before its widgets can be looked up by name; both buttons share
    // one click handler.
    InstanceService<LayoutService>.Instance.LoadLayout (mLayoutName);
    mGameMessageBox = InstanceService<GuiService>.Instance.GetWidget ("GameMessageBox") as Panel;
    mGameMessageBoxSkin = mGameMessageBox.GetChild ("GameMessageBoxSkin");
    mMessageText = (EditText)mGameMessageBoxSkin.GetChild ("Message_Text");
    mOkButton = (Button)mGameMessageBoxSkin.GetChild ("Ok_Button");
    mCancelButton = (Button)mGameMessageBoxSkin.GetChild ("Cancel_Button");

    mOkButton.OnMouseClick = OnButtonClick;
    mCancelButton.OnMouseClick = OnButtonClick;
  }
  
  /// <summary>
  /// The box is hidden before the handler runs, and the handler gets the user data passed to the
  /// Show that opened it.
  /// </summary>
  protected void OnButtonClick (Button button)
  {
    if (button == mOkButton)
    {
      Hide ();
      button.StateValue = 3;
      if (OnOkButtonClick != null)
      {
        OnOkButtonClick (mUserData);
      }
      mGameMessageBox.StateValue = 5;
    }
    else if (button == mCancelButton)
    {
      Hide ();
      if (OnCancelButtonClick != null)
      {
        OnCancelButtonClick (mUserData);
      }
      mGameMessageBox.StateValue = 4;
    }
  }
  
  public bool IsVisible
  {
    get
    {
      if (mGameMessageBox != null)
      {
        return mGameMessageBox.IsVisible;
      }
      else
      {
        return false;
      }
    }
  }

  public GameMessage CurrentMessage
  {
    get { return mCurrentMessage; }
  }
  /// <summary>
  /// Counts the delay down and opens the waiting indicator when it crosses zero: a 0.5 s delay at
  /// dt 0.2 goes 0.3, 0.1, -0.1 and opens on the third frame.
  /// </summary>
  protected override void OnUpdate (float dt)
  {
    if(mDelayTime > 0)
    {
      mDelayTime -= dt;
      if(mDelayTime <= 0)
      {
        mIsShowWaiting = true;
        // Called without a delay, so this Show takes the immediate branch and opens the loading
        // indicator.
        InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none);
        mDelayTime = 0;
      }
    }
    
  }
  public void Show (GameMessage msg, Type type = Type.none, float delayTime = 0)
  {
    Show (msg, type, SkinType.none, null, null, null, delayTime);
  }
  
  public void Show (GameMessage msg, Type type, SkinType skinType)
  {
    Show (msg, type, skinType, null, null, null);
  }

  public void Show (GameMessage msg, Type type, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick)
  {
    Show (msg, type, SkinType.none, onOkButtonClick, onCancelButtonClick, null);
  }
  
  public void Show (GameMessage msg, Type type, SkinType skinType, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick)
  {
    Show (msg, type, skinType, onOkButtonClick, onCancelButtonClick, null);
  }
  
  public void Show (GameMessage msg, Type type, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick, object userData)
  {
    Show (msg, type, SkinType.none, onOkButtonClick, onCancelButtonClick, userData); 
  }
  
  public void Show (GameMessage msg, Type type, SkinType skinType, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick, object userData, float delayTime = 0)
  {
    // A plain Waiting request is ignored while TeachWaiting is recorded, so it can't replace it.
    if (mCurrentMessage == GameMessage.TeachWaiting && msg == GameMessage.Waiting)
    {
      return;
    }
    if (type == Type.none)
    {
      mCurrentMessage = msg;
    }
    // Waiting ids never set text. The show animation below plays even when the indicator itself is
    // delayed, and a new delay overwrites any pending one.
    if (msg == GameMessage.Waiting || msg == GameMessage.TeachWaiting)
    {
      if(delayTime > 0)
      {
        mDelayTime = delayTime;
      }else
      {
        mIsShowWaiting = true;
        InstanceService<LoadingService>.Instance.Show(LoadingType.MsgBox);
      }
      
      if (mGameMessageBox != null)
      {
        mGameMessageBox.ClearAnimation();
        mGameMessageBox.PlayEffectAnimation(GuiState.MESSAGE_BOX_SKIN_SHOW);
      }      
    }
    else
    {
      Show (GetGameMessageText (msg), type, skinType, onOkButtonClick, onCancelButtonClick, userData);
    }
  }

  public void Show (string msg, Type type = Type.ok)
  {
    Show (msg, type, SkinType.none, null, null, null);
  }
  
  public void Show (string msg, Type type, SkinType skinType)
  {
    Show (msg, type, skinType, null, null, null);
  }
  
  public void Show (string msg, Type type, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick = null)
  {
    Show (msg, type, SkinType.none, onOkButtonClick, onCancelButtonClick, null);
  }
  
  public void Show (string msg, Type type, SkinType skinType, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick = null)
  {
    Show (msg, type, skinType, onOkButtonClick, onCancelButtonClick, null);
  }
  
  public void Show (string msg, Type type, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick, object userData)
  {
    Show (msg, type, SkinType.none, onOkButtonClick, onCancelButtonClick, userData);
  }
  
  /// <summary>
  /// Clears running animations, replaces handlers and user data, and resets the recorded id. It
  /// then sets skin, row size and buttons in that order; RefreshButton centers on the skin's
  /// position and size. It plays the open sound, and if the box is already visible it plays the
  /// refresh animation instead of showing it again.
  /// </summary>
  public void Show (string msg, Type type, SkinType skinType, OnGameMessageBoxButtonClickFunPtr onOkButtonClick, OnGameMessageBoxButtonClickFunPtr onCancelButtonClick, object userData)
  {
    if (mGameMessageBox != null)
    {
      mGameMessageBox.ClearAnimation();
    }
    if (mGameMessageBoxSkin != null)
    {
      mGameMessageBoxSkin.ClearAnimation();
    }
    
    mCurrentMessage = GameMessage.None;
    OnOkButtonClick = onOkButtonClick;
    OnCancelButtonClick = onCancelButtonClick;
    mUserData = userData;
    
    mMessageText.Text = msg;
    RefreshSkin (skinType);
    RefreshSizeByText(msg);
    RefreshButton (type, skinType);
    if (mGameMessageBox != null)
    {
      InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_016");
      if (!mGameMessageBox.IsVisible)
      {
        mGameMessageBox.IsVisible = true;
      }
      else
      {
        mGameMessageBox.PlayEffectAnimation(GuiState.MESSAGE_BOX_SKIN_REFRESH);
      }
    }
  }
  void RefreshSizeByText(string msg)
  {
    // msg must not be null. "A\nB\nC" gives 3 rows and state ROW_1 + 2, while eight lines cap at 5
    // and give ROW_1 + 4; this relies on the row states following MESSAGE_BOX_SKIN_ROW_1 in order.
    string[] messageArray = msg.Split('\n');
    int ballonshowrowCount = messageArray.Length <= mBGShowRowCount ? messageArray.Length : mBGShowRowCount;
    mGameMessageBoxSkin.PlayEffectAnimation(GuiState.MESSAGE_BOX_SKIN_ROW_1 + (ballonshowrowCount - 1));
    
  }
  public void Hide ()
  {
    // Does nothing when the box is not shown; the close sound is skipped for waiting ids.
    if (mGameMessageBox != null && mGameMessageBox.IsVisible)
    {
      mGameMessageBox.PlayEffectAnimation (GuiState.MESSAGE_BOX_SKIN_HIDE);
      if((mCurrentMessage != GameMessage.Waiting) && (mCurrentMessage != GameMessage.TeachWaiting))
        InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_017");
    }
  }
  
  public void Hide (GameMessage msg)
  {
    // A mismatched id leaves the box and the recorded id untouched.
    if (msg == mCurrentMessage)
    {
      if (mCurrentMessage == GameMessage.Waiting || mCurrentMessage == GameMessage.TeachWaiting)
      {
        // While messages are still waiting to go to the server, the waiting box stays up and the
        // recorded message is kept, so a later Hide(msg) still closes it.
        if (!NetworkService.Instance.IsHasMessageObjNotSendToServer)
        {
          Hide ();
          HideWaiting ();
          if (!NetworkService.Instance.IsHasMessageObjNotSendToServer)
          {
            mCurrentMessage = GameMessage.None;
          }
          return;
        }
        return;
      }
      Hide ();
      mCurrentMessage = GameMessage.None;
    }
  }

  void RefreshSkin (SkinType type)
  {
    // Any skin type without its own case falls back to the base skin animation.
    switch (type)
    {
    case SkinType.diconnection_warning:
      mGameMessageBoxSkin.PlayEffectAnimation (GuiState.MESSAGE_BOX_SKIN_SHOW);
      break;
    case SkinType.warning:
      mGameMessageBoxSkin.PlayEffectAnimation (GuiState.MESSAGE_BOX_SKIN_HIDE);
      break;
    default:
      mGameMessageBoxSkin.PlayEffectAnimation (GuiState.MESSAGE_BOX_SKIN_BASE);
      break;
    }
  }
  
  /// <summary>
  /// Type.none hides both buttons. A single button is centred on the skin and keeps its y, so with
  /// skin x 100, width 400 and button width 120 it lands at x 240. ok_cancel does not reposition,
  /// so both buttons keep their layout positions or the last centred one.
  /// </summary>
  void RefreshButton (Type type, SkinType skinType)
  {
    Vector2 pos = new Vector2 ();
    
    switch (type)
    {
    case Type.none:
      if (mOkButton.IsVisible)
      {
        mOkButton.IsVisible = false;
      }
      if (mCancelButton.IsVisible)
      {
        mCancelButton.IsVisible = false;
      }
      break;
    case Type.ok:
      if (!mOkButton.IsVisible)
      {
        mOkButton.IsVisible = true;
      }
      if (mCancelButton.IsVisible)
      {
        mCancelButton.IsVisible = false;
      }
      pos.x = mGameMessageBoxSkin.Pos.x + mGameMessageBoxSkin.Size.x / 2 - mOkButton.Size.x / 2;
      pos.y = mOkButton.Pos.y;
      mOkButton.Pos = pos;
      break;
    case Type.cancel:
      if (mOkButton.IsVisible)
      {
        mOkButton.IsVisible = false;
      }
      if (!mCancelButton.IsVisible)
      {
        mCancelButton.IsVisible = true;
      }
      pos.x = mGameMessageBoxSkin.Pos.x + mGameMessageBoxSkin.Size.x / 2 - mCancelButton.Size.x / 2;
      pos.y = mCancelButton.Pos.y;
      mCancelButton.Pos = pos;
      break;
    case Type.ok_cancel:
      mOkButton.PlayEffectAnimation (GuiState.MESSAGE_BOX_SKIN_BASE);
      if (!mOkButton.IsVisible)
      {
        mOkButton.IsVisible = true;
      }
      mCancelButton.PlayEffectAnimation (GuiState.MESSAGE_BOX_SKIN_BASE);
      if (!mCancelButton.IsVisible)
      {
        mCancelButton.IsVisible = true;
      }
      break;
    }
  }
  
  void RefreshText (GameMessage msg)
  {
    mMessageText.Text = Singleton<TextService>.Instance.GetText ((int)msg);
    // Falls back to the enum name when the text service returns an empty string.
    if (mMessageText.Text == string.Empty)
    {
      mMessageText.Text = msg.ToString ();
    }
  }

  string GetGameMessageText(GameMessage msg)
  {
      string msgText = Singleton<TextService>.Instance.GetText ((int)msg);
      // Same fallback as RefreshText, but also for null text.
      if (string.IsNullOrEmpty(msgText))
      {
          msgText = msg.ToString ();
      }
      return msgText;
  }
  void HideWaiting ()
  {
    // Clears any pending delay so the delayed indicator won't open later.
    mDelayTime = 0;
    if (mIsShowWaiting)
    {
      InstanceService<LoadingService>.Instance.Close(LoadingType.MsgBox);
      mIsShowWaiting = false;
    }
  }

  public void ChangeSortingOrder(bool isDefault)
  {
    // Sends the sorting-order event with 1 for the default order and 2 otherwise.
    mGameMessageBox.TriggerGuiEvent("Event_ChangeSortingOrder", isDefault?1:2);
  }
}
