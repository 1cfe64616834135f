/*
 * Plays a floating "+N" number for an exp gain. The static counter is shared by all instances and
 * cycles the text's transparent layer 56, 57, 58, 59, 55, 56 and so on, so numbers that pop up
 * close together get different layers.
 */
using Cyterix;
public class JumpNumberEffectComp : CyterixComponent
{
    #region Var
    private const int mMaxTransparentLayer = 59;
    private const int mMiniTransparentLayer = 55;
    private static int mCurrentTransparentLayer = mMiniTransparentLayer;
    private BaseUI mUI;
    private EditText mExpValueText;
    #endregion
    #region Functions
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mExpValueText = (EditText)mUI.GetChild("JumperNumberItem/EditText");
    }

    protected override void OnInit()
    {
    }

    protected override void OnCompDestroy()
    {
    }

    public void PlayAnimation(int expValue)
    {
        // The counter starts at 55, so the first call uses 56. At 59 it wraps back to 55 instead
        // of growing.
        if (mCurrentTransparentLayer >= mMaxTransparentLayer)
        {
            mCurrentTransparentLayer = mMiniTransparentLayer;
        }
        else
        {
            mCurrentTransparentLayer++;
        }

        mExpValueText.TransparentLayer = mCurrentTransparentLayer;

        // The text is put in its Focus state and set to "+" plus the value, then the whole effect
        // plays its Normal animation.
        mExpValueText.PlayEffectAnimation(GuiState.Focus);
        mExpValueText.Text = "+" + expValue.ToString();
        mUI.PlayEffectAnimation(GuiState.Normal);
    }
    #endregion
}
