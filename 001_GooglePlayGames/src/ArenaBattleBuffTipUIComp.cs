/*
 * Shows, before an arena battle, the win-streak buffs as a single comma-separated line. OnInit
 * reads the buff rows from ArenaService and passes them, together with the content text, to
 * SettingBuff. SettingBuff picks an effect animation from the number of rows, then builds the text
 * ordered by ArenaBuffType.
 */
using UnityEngine;
using Cyterix;
using System;

/// <summary>
/// 競技場每勝利X場 給予BUFF條件 (進入戰場前的提示訊息管理)
/// </summary>
class ArenaBattleBuffTipUIComp : CyterixComponent
{
    private BaseUI mUI;
    private EditText mArenaBuffEditText;
    private EditText mContentEditText;


    protected override void OnInit()
    {
        mUI = GetComponent<BaseUI>();
        EditText editText = (EditText)mUI.GetChild("BuffContent_Text");
        mContentEditText = editText;

        buff.row[] buffRows = InstanceService<ArenaService>.Instance.GetArenaWinBuffs();
        SettingBuff(buffRows, editText);
    }


    private void SettingBuff(buff.row[] buffRows , EditText contentEditText)
    {
        if (buffRows == null || buffRows.Length == 0)
        {
            // With no rows, no animation is played and the text keeps whatever it already showed.
            return;
        }

        string buffText = string.Empty;
        int arenaBuffTypeCount = System.Enum.GetValues(typeof(ArenaBuffType)).Length;

        //通字效
        int mainCell = (int)Math.Ceiling((float)buffRows.Length / 2);
        mUI.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + (mainCell - 1));


        for (int i = 0; i < arenaBuffTypeCount; ++i)
        {
            for (int j = 0; j < buffRows.Length; ++j)
            {
                // Rows are matched by comparing enum names as strings, so a row appears only if
                // its buff.Type name equals an ArenaBuffType name. Its label is text id 712 plus
                // the ArenaBuffType index, giving output such as "label+10%, label+5%".
                if (((ArenaBuffType)i).ToString().Equals(buffRows[j].buff_type.ToString()))
                {
                    if (buffText.Length > 0)
                    {
                        buffText += ", " + Singleton<TextService>.Instance.GetText(712 + i) + "+" + buffRows[j].buff_value + "%";
                    }
                    else
                    {
                        buffText += Singleton<TextService>.Instance.GetText(712 + i) + "+" + buffRows[j].buff_value + "%";
                    }
                }
            }
        }

        contentEditText.Text = buffText;
    }
}
