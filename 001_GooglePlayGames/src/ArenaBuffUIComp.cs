/*
 * Shows the player's arena win streak and the percentage buff for each stat on the arena main
 * screen. OnInit binds five stat texts into a fixed array. When the streak is above zero it shows
 * the streak image and applies the buff rows from ArenaService. Otherwise it hides the image and
 * shows "--" for every stat.
 */
using System;
using Cyterix;

/// <summary>
/// 競技場每勝利X場 給予BUFF條件 (競技場主畫面使用)
/// </summary>
class ArenaBuffUIComp : CyterixComponent
{
    private Image mKeepWinImage;
    private EditText mKeepWinEditText;
    /// <summary>
    /// Index order: 0 MaxHp, 1 Atk, 2 MAtk, 3 Def, 4 Spd. The assignments in OnInit and the switch
    /// in SettingBuff both follow this order.
    /// </summary>
    private EditText[] mArenaBuffEditTextList = new EditText[5];

    protected override void OnInit()
    {
        BaseUI ui = GetComponent<BaseUI>();

        // 連勝訊息
        mKeepWinImage = (Image)ui.GetChild("KeepWin_Image");
        mKeepWinEditText = (EditText)mKeepWinImage.GetChild("KeepWin_Text");

        // Buff訊息
        mArenaBuffEditTextList[0] = (EditText)ui.GetChild("Hp_Buff_Text");
        mArenaBuffEditTextList[1] = (EditText)ui.GetChild("Atk_Buff_Text");
        mArenaBuffEditTextList[4] = (EditText)ui.GetChild("Spd_Buff_Text");
        mArenaBuffEditTextList[3] = (EditText)ui.GetChild("Def_Buff_Text");
        mArenaBuffEditTextList[2] = (EditText)ui.GetChild("MAtk_Buff_Text");

        int winCount = InstanceService<PlayerDataService>.Instance.SelfPlayerData.ArenaCWinCount;

        if (winCount > 0)
        {
            mKeepWinImage.IsVisible = true;
            mKeepWinEditText.Text = winCount.ToString();

            buff.row[] buffRows = InstanceService<ArenaService>.Instance.GetArenaWinBuffs();
            SettingBuff(buffRows);
        }
        else
        {
            mKeepWinImage.IsVisible = false;
            SettingBuff(null);
        }
    }

    private void SettingBuff(buff.row[] buffRows)
    {
        // Every text is reset first, so a stat without a row shows "--". With duplicate rows for
        // one type, the later row wins; types other than these five are ignored.
        for (int i = 0; i < mArenaBuffEditTextList.Length; ++i)
        {
            mArenaBuffEditTextList[i].Text = "--";
        }

        if (buffRows == null || buffRows.Length == 0)
        {
            return;
        }

        for (int i = 0; i < buffRows.Length; ++i)
        {
            buff.row buffRow = buffRows[i];
            switch (buffRow.buff_type)
            {
                case buff.Type.Atk:
                    // Example: an Atk row with value 10 shows "10%".
                    mArenaBuffEditTextList[1].Text = buffRow.buff_value + "%";
                    break;

                case buff.Type.Def:
                    mArenaBuffEditTextList[3].Text = buffRow.buff_value + "%";
                    break;

                case buff.Type.Spd:
                    mArenaBuffEditTextList[4].Text = buffRow.buff_value + "%";
                    break;

                case buff.Type.MAtk:
                    mArenaBuffEditTextList[2].Text = buffRow.buff_value + "%";
                    break;

                case buff.Type.MaxHp:
                    mArenaBuffEditTextList[0].Text = buffRow.buff_value + "%";
                    break;
            }
        }
    }


}
