/*
 * Drives the login choice panel. OnInit reads whether a login type was remembered: if so, it shows
 * a five-second countdown that OnUpdate runs down before calling ReadyToLogin; if not, it hides
 * the countdown and defaults the type to facebook. The facebook and android buttons change only
 * the shared LoginService.LoginType and which button looks chosen. The confirm button either
 * cancels a running countdown or logs in, and on each press it saves the auto-login toggle as the
 * remembered flag. ReadyToLogin starts a direct login through LoginMain and stores the type it
 * used for the next start.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 直接登入認證UI元件...
/// </summary>
public class LoginAccSelectUIComp : AdvanceComponent
{
    private bool mIsbindLoginType;//判斷視窗狀態
    private bool mIsStartLogin;//判斷該不該直接登入

    private float mCountDown;//用來執行倒數秒數

    private Panel mUI;
    private PuzzlePanel mUIBg;
    private EditText mCountDownHint;
    private EditText mCountDownNumber;
    private Button mAutoLoginBtn;
    private Button mConfirmCancelBtn;
    private Button mFacebookLoginBtn;
    private Button mAndroidLoginBtn;

    /// <summary>
    /// 初始資訊
    /// </summary>
    protected override void OnInit()
    {
        mUI = base.GetComponent<Panel>();
        mUIBg = (PuzzlePanel)mUI.GetChild("LoginAccSelectBg");
        mCountDownNumber = (EditText)mUIBg.GetChild("CountDownNumber");
        mCountDownHint = (EditText)mUIBg.GetChild("CountDownHint");
        mAutoLoginBtn = (Button)mUI.GetChild("AutoLoginButton");
        mConfirmCancelBtn = (Button)mUI.GetChild("ConfirmCancelLogin");
        mFacebookLoginBtn = (Button)mUI.GetChild("FacebookButton");
        mAndroidLoginBtn = (Button)mUI.GetChild("AndroidButton");

        //註冊事件
        mAutoLoginBtn.OnMouseClick = OnAutoLoginClick;
        mConfirmCancelBtn.OnMouseClick = OnConfirmCancelClick;
        mFacebookLoginBtn.OnMouseClick = OnLoginButtonClick;
        mAndroidLoginBtn.OnMouseClick = OnLoginButtonClick;

        // Defaults to false when never saved, which takes the no-countdown branch below.
        mIsbindLoginType = Singleton<OptionService>.Instance.GetOption<bool>("IsBindLoginWebType",false);

        // The countdown starts at 5 seconds and runs only with a remembered type; when it reaches 0
        // OnUpdate goes to ReadyToLogin, and mIsStartLogin makes that happen only once.
        mCountDown = 5.0f;

        if (!mIsbindLoginType)
        {
            InstanceService<LoginService>.Instance.LoginType = LoginType.facebook;

            mCountDownHint.IsVisible = false;
            mCountDownNumber.IsVisible = false;
            mConfirmCancelBtn.State = GuiState.ACTIVE;
        }
        else
        {
            // Read under the same key ReadyToLogin writes; a stored none matches no case in
            // SwitchLoginButton, so the buttons keep their current states.
            InstanceService<LoginService>.Instance.LoginType = Singleton<OptionService>.Instance.GetOption<LoginType>(typeof(LoginType).ToString(), LoginType.none);
            mConfirmCancelBtn.State = GuiState.UP;
        }

        this.SwitchLoginButton(InstanceService<LoginService>.Instance.LoginType);
    }

    /// <summary>
    /// 銷毀
    /// </summary>
    protected override void OnCompDestroy()
    {

    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="dt"></param>
    protected override void OnUpdate(float dt)
    {
        if (mCountDown > 0 && mIsbindLoginType)
        {
            // The count uses Time.deltaTime rather than the dt argument; the label shows the
            // ceiling, so 4.3 s left reads 5 and 0.2 s reads 1.
            mCountDown -= Time.deltaTime;
            mCountDownNumber.Text = Mathf.CeilToInt(mCountDown).ToString();
        }
        else if (mCountDown <= 0 && !mIsStartLogin)
        {
            // Once the countdown is cancelled, mCountDown stays above zero and this branch never
            // fires; without a remembered type, the countdown never decreases at all.
            mIsStartLogin = true;
            ReadyToLogin();
        }
    }

    /// <summary>
    /// 自動登入點擊事件..
    /// </summary>
    /// <param name="button"></param>
    private void OnAutoLoginClick(Button button)
    {
        // DOWN counts as on, so a press while DOWN or ACTIVE turns the toggle off (UP), and a
        // press while UP turns it on.
        if (button.State == GuiState.DOWN || button.State == GuiState.ACTIVE)
        {
            button.State = GuiState.UP;
        }
        else if (button.State == GuiState.UP)
        {
            button.State = GuiState.ACTIVE;
        }
    }

    /// <summary>
    /// 點到按鈕事件
    /// </summary>
    /// <param name="button"></param>
    private void OnLoginButtonClick(Button button)
    {
        // Buttons are told apart by their object name; a button with any other name changes
        // nothing.
        if (button.name == "FacebookButton")
        {
            SwitchLoginButton(LoginType.facebook);
        }
        else if(button.name == "AndroidButton")
        {
            SwitchLoginButton(LoginType.android);
        }
    }

    /// <summary>
    /// 轉換登入按鈕
    /// </summary>
    private void SwitchLoginButton(LoginType type)
    {
        // The chosen type's button is set UP and the other ACTIVE; machine looks the same as
        // facebook, and any other type leaves the buttons alone.
        switch (type)
        {
            case LoginType.facebook:
                mFacebookLoginBtn.State = GuiState.UP;
                mAndroidLoginBtn.State = GuiState.ACTIVE;
                InstanceService<LoginService>.Instance.LoginType = LoginType.facebook;

                break;
            case LoginType.android:
                mFacebookLoginBtn.State = GuiState.ACTIVE;
                mAndroidLoginBtn.State = GuiState.UP;
                InstanceService<LoginService>.Instance.LoginType = LoginType.android;

                break;
            case LoginType.machine:
                mFacebookLoginBtn.State = GuiState.UP;
                mAndroidLoginBtn.State = GuiState.ACTIVE;
                InstanceService<LoginService>.Instance.LoginType = LoginType.machine;

                break;
        }   
    }

    /// <summary>
    /// 登入前的查核項目
    /// </summary>
    private void ReadyToLogin()
    {
        if (InstanceService<LoginService>.IsNull())
        {
            return;
        }
        
        // This guard keeps the countdown's call from OnUpdate and a button press from starting two
        // logins.
        if (!InstanceService<LoginService>.Instance.IsLogining && !InstanceService<LoginService>.Instance.IsLogin)
        {
            InstanceService<LoginService>.Instance.IsLogining = true;
            // The type is set to machine whatever button was chosen, and that is the value saved
            // below.
            InstanceService<LoginService>.Instance.LoginType = LoginType.machine;

            //請使用這個去做直接登入
            InstanceService<LoginMain>.Instance.DirectLogin();
            Singleton<OptionService>.Instance.SetOption<LoginType>(typeof(LoginType).ToString(), InstanceService<LoginService>.Instance.LoginType);
        }
    }

    /// <summary>
    /// 說明和確認取消事件
    /// </summary>
    /// <param name="button"></param>
    private void OnConfirmCancelClick(Button button)
    {
        // During a countdown, the first press only cancels it and shows the confirm button ACTIVE;
        // a press with no countdown logs in.
        if (mIsbindLoginType)
        {
            mIsbindLoginType = false;
            mCountDownHint.IsVisible = false;
            mCountDownNumber.IsVisible = false;
            mConfirmCancelBtn.State = GuiState.ACTIVE;
        }
        else
        {
            ReadyToLogin();
        }

        // Saved on every press, so the toggle's state at that moment decides whether the next
        // start shows the countdown; any state but UP counts as on.
        if (mAutoLoginBtn.State != GuiState.UP)
        {
            Singleton<OptionService>.Instance.SetOption<bool>("IsBindLoginWebType", true);
        }
        else
        {
            Singleton<OptionService>.Instance.SetOption<bool>("IsBindLoginWebType", false);
        }
    }
}
