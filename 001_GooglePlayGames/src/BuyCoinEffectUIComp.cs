/*
 * Plays the reward effect for one or more coin purchases. SetEffectAndPlayerAnimation grows a pool
 * of BuyCoinInfo rows to the array length and fills in their amount and bonus texts. It creates
 * firework images as needed, sorts UI depth, then starts one animation per row plus one for the
 * whole panel. mPlayAnimationCount counts each started animation and every finish handler
 * decrements it. When the count reaches zero, PlayerEffectFinishInital hides the panel and
 * detaches the row handlers. OnPlayAnimFinish fires when the panel's own animation ends.
 */
using System;
using UnityEngine;
using Mono.Xml;
using CyterixSTL;
using Cyterix;

/// <summary>
/// </summary>
public class BuyCoinEffectUIComp : CyterixComponent
{
    /// <summary>
    /// Handles for one pooled reward row: its layout, amount text and bonus text.
    /// </summary>
    private struct BuyCoinInfoForBuyCoinEffect
    {
        public BaseUI UI;
        public EditText BuyCoin;
        public EditText BuyCoinBouns;

        public BuyCoinInfoForBuyCoinEffect(BaseUI baseUI, EditText buyCoinEditTest, EditText buyCoinBounsEditText)
        {
            UI = baseUI;
            BuyCoin = buyCoinEditTest;
            BuyCoinBouns = buyCoinBounsEditText;
        }
    }

    public delegate void OnPlayAnimFinishFunPtr();

    public OnPlayAnimFinishFunPtr OnPlayAnimFinish;

    BaseUI mUI;

    /// <summary>
    /// One firework is used for a single purchase and all four otherwise.
    /// </summary>
    private const int mFireWorkCount = 4;
    Image[] mFireWorkImages;

    List<BuyCoinInfoForBuyCoinEffect> mBuyCoinInfoList;
    /// <summary>
    /// Animations started but not yet finished; the panel hides only when this is zero.
    /// </summary>
    private int mPlayAnimationCount;
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mBuyCoinInfoList = new List<BuyCoinInfoForBuyCoinEffect>();
        mFireWorkImages = new Image[mFireWorkCount];
    }

    protected override void OnInit()
    {
    }

    public void SetEffectAndPlayerAnimation(BuyCoinInformation[] buyCoinInformations)
    {
        // The pool only grows. Existing rows are reused and new ones are named "s" plus their
        // index.
        if (buyCoinInformations.Length > mBuyCoinInfoList.Count)
        {
            // The layout XML is loaded once and passed to each new copy.
            SecurityParser buyCoinInformationSecurityParser = InstanceService<LayoutService>.Instance.LoadLayoutToXml("BuyCoinInfo");
            for (int i = mBuyCoinInfoList.Count; i < buyCoinInformations.Length; i++)
            {
                BaseUI baseUI = InstanceService<LayoutService>.Instance.LoadLayout("BuyCoinInfo", buyCoinInformationSecurityParser.ToXml(), mUI, "s" + i, false, true, mUI.GuiLayer);
                EditText buyCoinEditTest = (EditText)baseUI.GetChild("money");
                EditText buyCoinBounsEditText = (EditText)baseUI.GetChild("bouns");

                mBuyCoinInfoList.Add(new BuyCoinInfoForBuyCoinEffect(baseUI, buyCoinEditTest, buyCoinBounsEditText));
            }
        }

        for (int i = 0; i < buyCoinInformations.Length; i++)
        {
            mBuyCoinInfoList[i].BuyCoin.Text = "+" + buyCoinInformations[i].GetCoinCount;
            // The bonus is shown only when DoubleRate is above 1. Otherwise it is cleared so a
            // reused row keeps no old text.
            if (buyCoinInformations[i].DoubleRate > 1)
            {
                mBuyCoinInfoList[i].BuyCoinBouns.Text = buyCoinInformations[i].DoubleRate.ToString();
                // Places the bonus to the right of the amount at 21 units per character; "+500"
                // has 4 characters, so it moves 84 to the right.
                mBuyCoinInfoList[i].BuyCoinBouns.Pos = new Vector2(mBuyCoinInfoList[i].BuyCoin.Pos.x + mBuyCoinInfoList[i].BuyCoin.Text.Length * 21, mBuyCoinInfoList[i].BuyCoinBouns.Pos.y);
            }
            else
            {
                mBuyCoinInfoList[i].BuyCoinBouns.Text = string.Empty;
            }
        }

        SecurityParser fireWorkImageSecurityParser = InstanceService<LayoutService>.Instance.LoadLayoutToXml("FireworkImage");
        int useFireWorkCount = (buyCoinInformations.Length == 1 ? 1 : mFireWorkCount);

        for (int i = 0; i < useFireWorkCount; i++)
        {
            if (mFireWorkImages[i] == null)
            {
                // A slot is filled only while empty, so later calls reuse the images.
                mFireWorkImages[i] = (Image)InstanceService<LayoutService>.Instance.LoadLayout("FireworkImage", fireWorkImageSecurityParser.ToXml(), mUI, "s" + i, false, true, mUI.GuiLayer);
            }
        }

        // Depth is sorted after any new layouts are added.
        InstanceService<GuiService>.Instance.SortUiDepth();

        for (int i = 0; i < buyCoinInformations.Length; i++)
        {
            // Each row's finish handler decrements the count and tries the final cleanup with the
            // same array.
            mBuyCoinInfoList[i].UI.OnPlayAnimationFinish = (GuiState guiState) =>
            {
                mPlayAnimationCount--;
                PlayerEffectFinishInital(buyCoinInformations);
            };

            // Each row plays its own state, offset by its index from EffectPlay_2_0.
            mBuyCoinInfoList[i].UI.PlayEffectAnimation(GuiState.EffectPlay_2_0 + i);
            mPlayAnimationCount++;
        }

        // Sounds and fireworks play only for 1 or 10 purchases; any other count plays neither.
        if (buyCoinInformations.Length == 1)
        {
            mFireWorkImages[0].PlayEffectAnimation(GuiState.EffectPlay_2_0);
            InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_092", false);
        }
        else if (buyCoinInformations.Length == 10)
        {
            InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_093", false);

            for (int i = 0; i < useFireWorkCount; i++)
            {
                mFireWorkImages[i].PlayEffectAnimation(GuiState.EffectPlay_2_1 + i);
            }
        }

        mUI.PlayEffectAnimation(GuiState.EffectPlay_2_0);
        mPlayAnimationCount++;

        // The panel's handler notifies OnPlayAnimFinish before the shared cleanup check.
        mUI.OnPlayAnimationFinish = (GuiState GuiState) =>
        {
            mPlayAnimationCount--;
            if (OnPlayAnimFinish != null)
            {
                OnPlayAnimFinish();
            }
            PlayerEffectFinishInital(buyCoinInformations);
        };
    }

    private void PlayerEffectFinishInital(BuyCoinInformation[] buyCoinInformations)
    {
        // Requiring IsVisible makes the hide-and-detach step run once even if several handlers
        // reach a zero count.
        if (mPlayAnimationCount == 0 && mUI.IsVisible)
        {
            mUI.IsVisible = false;

            for (int i = 0; i < buyCoinInformations.Length; i++)
            {
                mBuyCoinInfoList[i].UI.OnPlayAnimationFinish = null;
            }
        }
    }
}
