/*
 * Tutorial variant that covers the screen with a masked background and lets clicks through only
 * inside one rectangle. OnInit turns off click-to-next, reads the base mask size and offset from
 * the background's custom properties, and replaces the next button's hit test. For each story row,
 * OnPlayerExtra scales and offsets the mask UV from the row's MaskSize and MaskPos, and stores the
 * same rectangle in mMaskHitRect, which OnCheckHit reads on every hit test. The UI sits on the top
 * popup layer.
 */
using Cyterix;
using UnityEngine;

public class TeachMaskAdvSystem : AdvSystem
{
    Image[] mUnits;
    Vector2 mMaskSize;
    Vector2 mMaskOffset;
    /// <summary>
    /// Holds x and y as the minimum corner, w as the maximum x and z as the maximum y; it stays all
    /// zero until the first row is applied.
    /// </summary>
    Vector4 mMaskHitRect;
     Image mTalkBoxImage;

    public override  void OnInit()
    {
        base.OnInit();
        mUnits = GetUnitImages();

        //设置引导教程UI不吃触控事件
        mAdvSystemMainUIComp.IsClickToNext = false;
        //背景图片遮罩大小
        mMaskSize = mAdvSystemMainUIComp.Background.GetCustomProperty<Vector2>("MaskSize");
        //背景图片遮罩坐标偏移
        mMaskOffset = mAdvSystemMainUIComp.Background.GetCustomProperty<Vector2>("MaskOffset");
        //有效点击范围
        mMaskHitRect = Vector4.zero;
        //修改背景检测碰撞关系
        mAdvSystemMainUIComp.NextBtn.OnCheckHit = OnCheckHit;
        //教程引导通用下一步按钮
        mTalkBoxImage = (Image)mUI.GetChild("talkbox");
        var NextButton = mUI.GetChild("next") as Button;
        if(null != NextButton)
        {
            NextButton.OnMouseClick += OnNextButtonClick;
        }

    }
    /// <summary>
    /// Reports no hit when the pointer is strictly inside the rectangle, and a hit everywhere else.
    /// With the zero rectangle nothing is inside, so every point counts as a hit.
    /// </summary>
    bool OnCheckHit(RaycastHit hit)
    {
        Vector2 curMousePosition = Vector2.zero;
        // On touch devices the first touch is used; otherwise the UI mouse position is converted
        // to in-game coordinates.
        if (Input.touchSupported)
        {
            curMousePosition = InstanceService<InputService>.Instance.GetTouchPosition(0);
        }
        else
        {
            curMousePosition = GuiService.ConvertToInGameRealPoint(InstanceService<MouseService>.Instance.UiMousePosition);
        }
        if (mMaskHitRect.x < curMousePosition.x && curMousePosition.x < mMaskHitRect.w &&
                mMaskHitRect.y < curMousePosition.y && curMousePosition.y < mMaskHitRect.z)
        {
            return false;
        }
        return true;
    }

    protected override string StoryLayoutFileName
    {
        get { return "TeachMaskMainUI"; }
    }

    protected override GuiLayer UiLayer
    {
        get { return GuiLayer.GUI_LAYER_POPUP_TOP; }
    }

    public override void OnPlayerExtra(adv_story_map.row storyRow)
    {
        var teachDialog = storyRow as teach_dialog.row;
        if (null == teachDialog)
        {
            return;
        }
        #region 仅背景图片遮罩大小
        Vector2 backGroundSize = mAdvSystemMainUIComp.Background.Size;
        // Scales the mask UV so the row's mask size maps to the base size; a 1000-wide background
        // with a base 200 and a row size 100 gives 2000.
        float MaskUVSizeX = backGroundSize.x * (mMaskSize.x / teachDialog.MaskSize[0]);
        float MaskUVSizeY = backGroundSize.y * (mMaskSize.y / teachDialog.MaskSize[1]);
        Vector2 MaskUVSize = new Vector2(MaskUVSizeX, MaskUVSizeY);
        mAdvSystemMainUIComp.Background.MaskUVDimensions = MaskUVSize;
        #endregion

        #region 仅背景图片遮罩坐标偏移
        // Shifts by the UV size times the mask's fractional position on the background. MaskPos
        // 300, RealPos 100 and width 1000 give 0.2, so with a UV size of 2000 the offset drops by
        // 400.
        MaskUVSizeX = mMaskOffset.x - MaskUVSize.x * ((teachDialog.MaskPos[0] - mAdvSystemMainUIComp.Background.RealPos.x) / backGroundSize.x);
        MaskUVSizeY = mMaskOffset.y - MaskUVSize.y * ((teachDialog.MaskPos[1] - mAdvSystemMainUIComp.Background.RealPos.y) / backGroundSize.y);
        Vector2 MaskUVPosition = new Vector2(MaskUVSizeX, MaskUVSizeY);
        mAdvSystemMainUIComp.Background.MaskUV = MaskUVPosition;
        #endregion

        #region 修改背景检测碰撞关系
        // Uses the same MaskPos and MaskSize as the visual mask, so the clickable area matches the
        // see-through area.
        mMaskHitRect.x = teachDialog.MaskPos[0];
        mMaskHitRect.y = teachDialog.MaskPos[1];
        mMaskHitRect.w = mMaskHitRect.x + teachDialog.MaskSize[0];
        mMaskHitRect.z = mMaskHitRect.y + teachDialog.MaskSize[1];
        #endregion

        #region 对话框背景
        if (!string.IsNullOrEmpty(teachDialog.character_l))
        {
            mTalkBoxImage.PlayEffectAnimation(GuiState.GUI_STATE_SHOW02);
        }
        else if (!string.IsNullOrEmpty(teachDialog.character_c) || !string.IsNullOrEmpty(teachDialog.character_r))
        {
            mTalkBoxImage.PlayEffectAnimation(GuiState.GUI_STATE_SHOW03);
        }
        #endregion

        #region 播放特写动画
        UpdateUnits(mUnits, teachDialog.UnitDatas);
        #endregion

        // Hides the whole tutorial UI while the login service is requesting data from the server.
        if(InstanceService<LoginService>.Instance.IsRequestingDataToServer)
        {
            mUI.IsVisible = false;
        }
    }

    void OnNextButtonClick(Button button)
    {
        if (null != GameUIEvent.OnDictionaryClick)
        {
            GameUIEvent.OnDictionaryClick();
        }
    }


    /// <summary>
    /// Only sets the main text here; the talk box is handled in OnPlayerExtra for this variant.
    /// </summary>
    public override void OnSetDialog(adv_story_map.row storyRow)
    {
        var teachDialog = storyRow as teach_dialog.row;
        if (null == teachDialog)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "TeachDialogAdvSystem => OnSetDialog : Failed To Start Teach Dialog, Row is Null");
            return;
        }
        mAdvSystemMainUIComp.SetDialogText(teachDialog.dialog_main);
    }

    public override void OnLoad(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        if (null != callback)
        {
            callback();
        }
    }

    public override void OnSetup(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        if (null != callback)
        {
            callback();
        }
    }

    public override void OnEnd(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        if (null != callback)
        {
            callback();
        }
    }
}
