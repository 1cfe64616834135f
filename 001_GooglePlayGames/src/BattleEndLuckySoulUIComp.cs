/// <summary>
/// Battle end lucky soul UI comp.
/// </summary>
using UnityEngine;
using Cyterix;

/// <summary>
/// 战斗结束界面lucky soul的决斗component组件类。
/// </summary>
public class BattleEndLuckySoulUIComp : AdvanceComponent {

    /// <summary>
    /// Callback type invoked from OnMyAnimationFinish with this component and the GuiState whose
    /// animation just ended.
    /// </summary>
    public delegate void OnAnimationFinishFunPtr(BattleEndLuckySoulUIComp uiComp,GuiState state);
    public OnAnimationFinishFunPtr OnAnimationFinishFunction;

    private BaseUI baseUI;

    private EditText mValueEditText;

    private bool mStartFlyIn;

    /// <summary>
    /// Elapsed fly-in time, compared against mFlyInTime in OnUpdate to decide when movement stops.
    /// </summary>
    private float mFlyInContinueTime;
    private float mFlyInTime = 0.8f;

    /// <summary>
    /// Total offset from the start position to the end position, set by SetData and spread over the
    /// fly-in frames.
    /// </summary>
    private Vector2 mDistanceVector = Vector2.zero;

    protected override void OnInit(){
        // Both OnInit and SetData initialize lazily, so whichever runs first sets up baseUI and
        // the child text.
        if( baseUI == null ){
            InitUI();
        }
    }

    /// <summary>
    /// Raises the update event.
    /// </summary>
    /// <param name="dt">Dt.</param>
    protected override void OnUpdate(float dt)
    {
        if( mStartFlyIn ){
            if( mFlyInContinueTime <= mFlyInTime ){
                // Linear motion: each frame moves the fraction dt/mFlyInTime of the whole
                // distance, e.g. distance (100,0) with dt 0.02 moves 2.5 units per frame.
                baseUI.Pos += new Vector2(dt/mFlyInTime*mDistanceVector.x , dt / mFlyInTime * mDistanceVector.y);
            }else{
                // Movement stops once elapsed time passes mFlyInTime.
                mStartFlyIn = false;
            }
            mFlyInContinueTime += dt;
        }
    }

    private void InitUI(){
        baseUI = GetComponent<BaseUI>();
        // Every BaseUI animation end is forwarded through OnMyAnimationFinish to whatever callback
        // SetData stored.
        baseUI.OnPlayAnimationFinish = OnMyAnimationFinish;
        mValueEditText = baseUI.GetChild("number") as EditText;
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="lv">Lv.</param>
    /// <param name="value">Value.</param>
    public void SetData(lucky_soul.LuckySoulEffectLV lv,int value,OnAnimationFinishFunPtr functionPtr,Vector2 startPos,Vector2 endPos){
        if( baseUI == null ){
            InitUI();
        }
        OnAnimationFinishFunction = functionPtr;
        // Each effect level picks its own animation state; a level not listed here plays no
        // animation.
        if( lv == lucky_soul.LuckySoulEffectLV.general ){
            baseUI.PlayEffectAnimation(GuiState.ShowMeasurementCommonLL);
        }else if( lv == lucky_soul.LuckySoulEffectLV.advanced ){
            baseUI.PlayEffectAnimation(GuiState.ShowMeasurementCommonL);
        }else if( lv == lucky_soul.LuckySoulEffectLV.rare ){
            baseUI.PlayEffectAnimation(GuiState.ShowMeasurementCommon);
        }
        mValueEditText.Text = "+" + value;

        // StartFlyIn relies on the displacement stored here; without a prior SetData the distance
        // stays zero and nothing moves.
        baseUI.Pos = startPos;
        mDistanceVector = endPos-startPos;
    }

    
    /// <summary>
    /// Starts the fly in.
    /// </summary>
    public void StartFlyIn(){
        baseUI.PlayEffectAnimation(GuiState.JACK_UP);

        mStartFlyIn = true;
    }

    public void StartBow(){
        baseUI.PlayEffectAnimation(GuiState.ShrinkZero);
    }

    private void OnMyAnimationFinish(GuiState state){
        if( OnAnimationFinishFunction != null ){
            OnAnimationFinishFunction(this,state);
        }
    }


}
