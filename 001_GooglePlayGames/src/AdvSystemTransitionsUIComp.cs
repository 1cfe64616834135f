/*
 * Plays the adventure scene's transition effects using two children of the attached panel: a fade
 * image and a scene-change panel. Play stores the caller's callback in one of two handler fields,
 * chosen by the transition type, and then starts the effect. Fade types play an effect animation
 * on the fade image. Scene-change types only change the panel's visibility. When either child
 * reports through OnPlayAnimationFinish, the listener for that child calls whichever handler is
 * stored. OnConstructor wires both children and must run before Play.
 */
using Cyterix;
using UnityEngine;

/// <summary>
/// 場景轉換的效果 for AdvScene
/// </summary>
public class AdvSystemTransitionsUIComp : CyterixComponent
{
    /// <summary>
    /// Signature for the completion callbacks that Play accepts; they take no arguments.
    /// </summary>
    public delegate void OnTransitionsFinishFunPtr();

    private Cyterix.Panel mUI;

    private Cyterix.Image mFade;//過場動畫

    private Cyterix.BaseUI mChangeSceneEffect;//過場動畫


    /// <summary>
    /// Completion callback for the scene-change panel; each Show/HideChangeSceneEffect call
    /// overwrites it, so only the most recent caller is notified.
    /// </summary>
    public OnTransitionsFinishFunPtr OnTransitionsChangeSceneFinishHandle = null;

    /// <summary>
    /// Completion callback for the fade image; every fade-type Play call replaces it, so starting a
    /// new fade before the last one finishes drops the earlier callback.
    /// </summary>
    public OnTransitionsFinishFunPtr OnTransitionsFadeFinishHandle = null;



    protected override void OnConstructor()
    {
        mUI = GetComponent<Cyterix.Panel>();

        // The cast requires the child "Fade" to be an Image; the hook routes every animation
        // finish on it to OnFadeShowFinish.
        mFade = (Cyterix.Image)mUI.GetChild("Fade");
        mFade.OnPlayAnimationFinish = OnFadeShowFinish;


        // The child is cast to Panel but kept as BaseUI, because only its visibility and finish
        // hook are used here.
        mChangeSceneEffect = (Cyterix.Panel)mUI.GetChild("AdvChangeSceneTransitions_Panel");
		mChangeSceneEffect.OnPlayAnimationFinish = OnChangeSceneEffectFinish;

    }

    protected override void OnInit()
    {

    }

    protected override void OnCompDestroy()
    {
   
    }

    //------------------- Function -------------------
    public void Play(AdvTransitionsType type , OnTransitionsFinishFunPtr callback)
    {
        // A type not listed here stores no callback and starts nothing.
        switch (type)
        {
            case AdvTransitionsType.ShowChangeSceneEffect:
                OnTransitionsChangeSceneFinishHandle = callback;
                mChangeSceneEffect.IsVisible = true;
                break;

            case AdvTransitionsType.HideChangeSceneEffect:
                OnTransitionsChangeSceneFinishHandle = callback;
                // The callback is stored even when the panel is already hidden; visibility is
                // changed only if it is currently shown.
                if (mChangeSceneEffect.IsVisible == true)
                {
                    mChangeSceneEffect.IsVisible = false;
                }
                break;


            // The fade types use animation offsets from AdvSceneGuiStateUpdate in case order:
            // ShowBlack 0, HideBlack 1, ShowBlackFade 2, HideBlackFade 3, ShowWhite 4, HideWhite
            // 5, ShowWhiteFade 6, HideWhiteFade 7.
            case AdvTransitionsType.ShowBlack:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 0);
                break;

            case AdvTransitionsType.HideBlack:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 1);
                break;

            case AdvTransitionsType.ShowBlackFade:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 2);
                break;

            case AdvTransitionsType.HideBlackFade:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 3);
                break;

            case AdvTransitionsType.ShowWhite:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 4);
                break;

            case AdvTransitionsType.HideWhite:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 5);
                break;

            case AdvTransitionsType.ShowWhiteFade:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 6);
                break;

            case AdvTransitionsType.HideWhiteFade:
                OnTransitionsFadeFinishHandle = callback;
                mFade.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 7);
                break;
        }
    }

    //  ------------------- Listener -------------------

    void OnFadeShowFinish(GuiState state)
    {
        // The state argument is ignored, and the handler is never cleared after it runs, so any
        // later animation finish on the fade image calls the same handler again.
        if (OnTransitionsFadeFinishHandle != null)
        {
            OnTransitionsFadeFinishHandle();
        }
    }

    void OnChangeSceneEffectFinish(GuiState state)
    {
        // Works like the fade listener: the stored handler stays set after it is called and fires
        // for any animation finish on the scene-change panel.
        if (OnTransitionsChangeSceneFinishHandle != null)
        {
            OnTransitionsChangeSceneFinishHandle();
        }


    }

    //------------------------------------------------
}
