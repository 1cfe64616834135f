/*
 * Makes a clickable shelter that hops when tapped and breaks after enough taps. A state enum
 * drives it, and TracePetManager's start, times-up, pause and resume events move it between
 * states. The shelter starts in ReadyCountDown, the enum's default, and accepts taps only after
 * OnStartGame puts it in Idle. Each tap in Idle either starts a Jump, which OnUpdate animates on
 * the parent object and which ends back in Idle, or, on the last tap, runs Broken, which hands
 * straight off to FadeOut until the parent is deactivated. The parent object, not this one, is
 * what the manager registers, moves and hides.
 */
using UnityEngine;

public class ShelterHitComp : Cyterix.AdvanceComponent 
{
    #region State

    public enum StateEnum
    {
        ReadyCountDown,
        Idle,
        Jump,
        Broken,
        FadeOut,
        Destroy,
        Pause,
        Stop
    }

    #endregion

    #region Field

    /// <summary>
    /// Number of taps that breaks the shelter. It is compared for equality with the tap count, so a
    /// value of 1 breaks the shelter on its first tap.
    /// </summary>
    public int DestroyHitQuantity { get { return mDestroyHitQuantity; } set { mDestroyHitQuantity = value; } }
    int mDestroyHitQuantity = 10;

    /// <summary>
    /// Jump peak in world units and vertical speed in units per second. The sign of mJumpSpeed
    /// marks rising or falling, and with 10 and 200 the rise and the fall each take about 0.05
    /// seconds.
    /// </summary>
    float mJumpHeight = 10;
    float mJumpSpeed = 200;

    /// <summary>
    /// Seconds for alpha to fall from 1 to 0; at 0.8 each frame subtracts dt/0.8 from it.
    /// </summary>
    public float _FadeoutTime = 0.8f;

    StateEnum mState;
    StateEnum mStateBeforePause;

    int mHitCount;

    /// <summary>
    /// Offset already climbed in the current jump, tracked apart from the parent's actual position.
    /// </summary>
    float mCurrentJumpHiehgt;

    Renderer mQuadRenderer;

    public Texture _BrokenImage;

    #endregion

    #region Method

    #region Override

    protected override void OnInit()
    {
        mHitCount = 0;
        mQuadRenderer = gameObject.GetComponent<Renderer>();
        // Registers the parent object, which the pet-hiding and skip lists also use to identify
        // this shelter.
        TracePetManager.Instance.AddShelter(transform.parent.gameObject);

        TracePetManager.Instance.OnStartGame += OnStartGame;
        TracePetManager.Instance.OnGameTimesUp += OnGameTimesUp;
        TracePetManager.Instance.OnGamePause += OnGamePause;
        TracePetManager.Instance.OnResumeGame += OnResumeGame;
    }

    protected override void OnCompDestroy()
    {
        TracePetManager.Instance.OnStartGame -= OnStartGame;
        TracePetManager.Instance.OnGameTimesUp -= OnGameTimesUp;
        TracePetManager.Instance.OnGamePause -= OnGamePause;
        TracePetManager.Instance.OnResumeGame -= OnResumeGame;
    }

    /// <summary>
    /// Only Jump and FadeOut animate, so Idle, Pause, Stop and the other states leave the object
    /// still, and pausing freezes a jump or fade midway.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        switch(mState)
        {
            case StateEnum.Jump:
                if (mJumpSpeed > 0)
                {
                    if (mCurrentJumpHiehgt >= mJumpHeight)
                        mJumpSpeed *= -1;                    
                }
                else
                {
                    // Falling ends once the offset reaches or passes 0. The speed is made positive
                    // again for the next jump, the offset is reset, and break skips this frame's
                    // move.
                    if (mCurrentJumpHiehgt <= 0)
                    {
                        mJumpSpeed *= -1;
                        ChangeState(StateEnum.Idle);
                        mCurrentJumpHiehgt = 0;
                        break;
                    }
                }

                GameObject parentObj = transform.parent.gameObject;
                Vector3 pos = parentObj.transform.position;
                pos.y += mJumpSpeed * dt;
                parentObj.transform.position = pos;

                mCurrentJumpHiehgt += mJumpSpeed * dt;
            break;

            case StateEnum.FadeOut:
                Color quadAlpha = mQuadRenderer.material.color;
                quadAlpha.a -= (dt / _FadeoutTime);
                mQuadRenderer.material.color = quadAlpha;

                // Once fully transparent, the parent is hidden and the state set to Destroy, which
                // OnUpdate ignores, so the fade finishes only once.
                if (quadAlpha.a <= 0)
                {
                    GameObject parentObj2 = transform.parent.gameObject;
                    parentObj2.gameObject.SetActive(false);
                    mState = StateEnum.Destroy;
                }
            break;
        }
    }

    #endregion 

    void OnStartGame()
    {
        ChangeState(StateEnum.Idle);
    }

    void OnGameTimesUp()
    {
        ChangeState(StateEnum.Stop);
    }

    /// <summary>
    /// Unity calls this on a press over this object's collider. Taps in any state but Idle still
    /// play the hit sound but change nothing.
    /// </summary>
    void OnMouseDown()
    {       
        if(mState == StateEnum.Idle)
        {
            mHitCount++;

            if(mDestroyHitQuantity == mHitCount)
            {
                // Clears the pet's target if it was this shelter, before the shelter also goes to
                // the manager's skip list.
                if (PetHideComp.Instance.TargetShelter != null && PetHideComp.Instance.TargetShelter == transform.parent.gameObject)
                    PetHideComp.Instance.TargetShelter = null;

                ChangeState(StateEnum.Broken);

                TracePetManager.Instance.AddSkipShelter(transform.parent.gameObject);
            }
            else
            {
                ChangeState(StateEnum.Jump);
            }
        }
        string soundID = NameConvention.GetShelterHitSoundEffect();
        Cyterix.InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundID, false);
    }

    void OnGamePause()
    {
        // Keeps the current state so that resuming returns to a jump or fade already in progress.
        mStateBeforePause = mState;
        ChangeState(StateEnum.Pause);
    }

    void OnResumeGame()
    {
        ChangeState(mStateBeforePause);
    }

    /// <summary>
    /// Broken is transient: it plays the break sound, swaps the main texture if a broken image is
    /// set, then recurses into FadeOut, so mState ends as FadeOut within the same call.
    /// </summary>
    void ChangeState(StateEnum state)
    {
        mState = state;

        switch (state)
        {
            case StateEnum.Broken:
                string soundID = NameConvention.GetShelterBrokenSoundEffect();
                Cyterix.InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundID, false);
                if(_BrokenImage != null)
                    mQuadRenderer.material.SetTexture("_MainTex", _BrokenImage);
                ChangeState(StateEnum.FadeOut);    
            break;
        }
    }

    #endregion
}
