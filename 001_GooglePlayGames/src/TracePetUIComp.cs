/*
 * Drives the chase round's on-screen parts. It finds its child widgets by name, mirrors the
 * manager's time, score and evaluation events, and feeds animation results back into
 * TracePetManager. After preparation it closes the loading screen, and the rule panel's OK button
 * plays the countdown animation on the times-up image; when that finishes, the state becomes Done
 * and the round starts. Times up plays the end animation on that same image, whose finish ends the
 * round, and the fade panel's close then hands the pet, probability and score to TamePetService.
 */
using UnityEngine;

public class TracePetUIComp : Cyterix.AdvanceComponent 
{
    #region UIElement

    Cyterix.EditText mTimeText;

    Cyterix.Image mEvaluationImage;
    enum EvaluationState
    {
        Close,
        Open,
        FadeOut
    }
    EvaluationState mEvaluationState;

    Cyterix.Image mTimesUpImage;

    Cyterix.Button mSkipButton;

    Cyterix.EditText mHitCountEditText;
    Cyterix.Image[] mInformationTextBgImages;

    Cyterix.BaseUI mFadeout_Panel;

    PetIconComp mIconComp;
    Cyterix.BaseUI mGameRulePanel;
    #endregion

    private int mLastTime;

    #region State

    public enum State
    {
        Prepare,
        ReadyCountDown,
        Done,
        Pause,
    }

    State mState;
    State mStateBeforePause;
    #endregion 

    /// <summary>
    /// Scores above this stop updating the counter, which then keeps showing 999.
    /// </summary>
    private int mMaxScore = 999;

    #region Method

    #region Override
    protected override void OnConstructor()
    {
    }

    protected override void OnInit()
    {
        Cyterix.BaseUI rootUI = GetComponent<Cyterix.BaseUI>();
        Cyterix.Panel timePanel = (Cyterix.Panel)rootUI.GetChild("TimePanel");
        mTimeText = timePanel.GetChild("Time_Text") as Cyterix.EditText;

        mEvaluationImage = rootUI.GetChild("Evaluation_Image") as Cyterix.Image;

        Cyterix.Panel hitPanel = (Cyterix.Panel)rootUI.GetChild("HitPanel");
        mHitCountEditText = hitPanel.GetChild("Hit_Count_Text") as Cyterix.EditText;

        mTimesUpImage = rootUI.GetChild("Timesup_Image") as Cyterix.Image;
        // This image plays both the countdown and the times-up animation, so one callback handles
        // both.
        mTimesUpImage.OnPlayAnimationFinish = OnTimeUpAnimationFinish;

        mGameRulePanel = rootUI.GetChild("GameRule_Panel");
        mIconComp = mGameRulePanel.GetChild("Grid").GetComponent<PetIconComp>();
        Cyterix.Button okButton = mGameRulePanel.GetChild("Ok_Button") as Cyterix.Button;
        okButton.OnMouseClick = OnOkButtonClick;

        mSkipButton = rootUI.GetChild("Skip_Button") as Cyterix.Button;
        mSkipButton.OnMouseClick += OnSkipButtonClick;

        mFadeout_Panel = rootUI.GetChild("Fadeout_Image");
        mFadeout_Panel.OnPlayAnimationFinish = OnGameEndFadeoutEnd;

        TracePetManager.Instance.OnPrepareTrace += OnPrepareTrace;
        TracePetManager.Instance.OnSetReadyCountDownTime += OnSetReadyCountDownTime;
        TracePetManager.Instance.OnSetGameTime += OnSetGameTime;
        TracePetManager.Instance.OnResumeGame += OnResumeGame;
        TracePetManager.Instance.OnScoreChange += OnScoreChange;
        TracePetManager.Instance.OnSetEvaluation += OnSetEvaluation;
        TracePetManager.Instance.OnGameTimesUp += OnGameTimesUp;
        TracePetManager.Instance.OnGameEnd += OnGameEnd;

        // If the trace data arrived before this component initialized, OnPrepareTrace runs now
        // instead of waiting for an event that already fired.
        if(TracePetManager.Instance.TracePet != null)
            OnPrepareTrace();
    }

    /// <summary>
    /// Fills in the time and pet icon, then closes loading, which also makes one ReadyCountDown
    /// call on the manager.
    /// </summary>
    void OnPrepareTrace()
    {
        SetInitData();
        CloseLoadingUI();
    }

    protected override void OnCompDestroy()
    {
        mSkipButton.OnMouseClick -= OnSkipButtonClick;

        TracePetManager.Instance.OnPrepareTrace -= OnPrepareTrace;
        TracePetManager.Instance.OnSetReadyCountDownTime -= OnSetReadyCountDownTime;
        TracePetManager.Instance.OnSetGameTime -= OnSetGameTime;
        TracePetManager.Instance.OnScoreChange -= OnScoreChange;
        TracePetManager.Instance.OnSetEvaluation -= OnSetEvaluation;
        TracePetManager.Instance.OnGameTimesUp -= OnGameTimesUp;
        TracePetManager.Instance.OnGameEnd -= OnGameEnd;
        TracePetManager.Instance.OnResumeGame -= OnResumeGame;
    }
    #endregion
    void CloseLoadingUI()
    {
        Cyterix.InstanceService<Cyterix.LoadingService>.Instance.Close();

        TracePetManager.Instance.ReadyCountDown();
    }
    void SetInitData()
    {
        // Shows the configured round length before the countdown starts.
        OnSetGameTime((int)TracePetManager.Instance.GameTime);       

        OnSetTargetPet(TracePetManager.Instance.TracePet);
    }

    void OnSetReadyCountDownTime()
    {
        ChangeState(State.ReadyCountDown);
    }

    void OnSetGameTime(int time)
    {
        mTimeText.Text = time.ToString();
    }

    void OnScoreChange(int score)
    {
        if(score <= mMaxScore)
            mHitCountEditText.Text = score.ToString();
    }

    void OnSetTargetPet(pet.row petRow)
    {
        if (mIconComp != null)
        {
            mIconComp.SetPetInfo(petRow);
        }
    }

    void OnSetEvaluation(int text)
    {
        string evaluationSoundID = "ui_act_033";
        Cyterix.InstanceService<GameAudioService>.Instance.PlayEffectAudio(evaluationSoundID, false);

        // Maps the 1-based text id onto consecutive animation states: 1 plays EVALUATION_1, 2 the
        // one after it, and so on.
        mEvaluationImage.PlayEffectAnimation((Cyterix.GuiState)((int)TracePetUI.EVALUATION_1 + text - 1));
    }

    void OnGameTimesUp()
    {
        if (Cyterix.InstanceService<Cyterix.SmartFoxService>.Instance.IsLogin)
        {
            Cyterix.InstanceService<GameMessageBox>.Instance.Hide();
        }
        // The end animation's finish reaches ReadyCountDownFinish and ends the game.
        mTimesUpImage.PlayEffectAnimation((Cyterix.GuiState)TracePetUI.GAME_END_APPEAR);
    }

    void OnGameEnd()
    {
        Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_FadeImageShow", 1, true);
        
        mFadeout_Panel.IsVisible = true;

        Cyterix.InstanceService<GameAudioService>.Instance.StopBackGroundMusic();	
    }

    void OnGameEndFadeoutEnd(Cyterix.GuiState state)
    {
        if (state == (Cyterix.GuiState)TracePetUI.FADEOUT_CLOSE)
        {
            // The final chance is the base from StageService plus the table percent for this
            // score; for example, 20 plus 10 gives 30.
            float probability = TracePetManager.Instance.TameProbability + TracePetManager.Instance.getTraceResultProbability();

            // -1 stands for no current mission event.
            int missionEventId = Cyterix.Singleton<MissionEventService>.Instance.RealCurrentMissionEvent == null ? -1 : Cyterix.Singleton<MissionEventService>.Instance.RealCurrentMissionEvent.id;
             
            Cyterix.InstanceService<TamePetService>.Instance.StartTamePet(TracePetManager.Instance.TracePet, probability, Cyterix.InstanceService<StageService>.Instance.TraceSceneIndex, TracePetManager.Instance.Score, missionEventId);
        }
    }

    /// <summary>
    /// Skipping works only after the countdown animation has finished (Done) and while the manager
    /// is neither paused, timed up nor ended. It pauses the manager, which opens the confirm box,
    /// and then this UI.
    /// </summary>
    void OnSkipButtonClick(Cyterix.Button button)
    {
        if (TracePetManager.Instance.State == TraceGameState.Pause ||
            TracePetManager.Instance.State == TraceGameState.TimesUp ||
            TracePetManager.Instance.State == TraceGameState.EndGame)
            return;

        if (mState != State.Done)
            return;

        TracePetManager.Instance.PauseGame();
        GamePause();
    }

    void GamePause()
    {
        mStateBeforePause = mState;
        ChangeState(State.Pause);
    }

    /// <summary>
    /// Restores the state saved in GamePause; after a skip the UI stays in Pause.
    /// </summary>
    void OnResumeGame()
    {
        ChangeState(mStateBeforePause);
    }

    void ChangeState(State state)
    {
        mState = state;
    }

    void OnTimeUpAnimationFinish(Cyterix.GuiState state)
    {
        // Only the two states played on this image are handled. Done is set only for the countdown
        // finish, and both states are passed to the manager.
        switch((TracePetUI)state)
        {
            case TracePetUI.READY_COUNT_DOWN_FINISH:
            case TracePetUI.GAME_END_APPEAR:
                if (state == (Cyterix.GuiState)TracePetUI.READY_COUNT_DOWN_FINISH)
                    ChangeState(State.Done);

                TracePetManager.Instance.ReadyCountDownFinish(state);
            break;
        }
    }

    /// <summary>
    /// Hides the rules and plays the countdown animation, whose finish starts the round.
    /// </summary>
    void OnOkButtonClick(Cyterix.Button button)
    {
        mGameRulePanel.IsVisible = false;
        mTimesUpImage.PlayEffectAnimation((Cyterix.GuiState)TracePetUI.READY_COUNT_DOWN_FINISH);
    }
    #endregion
}
