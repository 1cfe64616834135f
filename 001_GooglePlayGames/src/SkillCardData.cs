/*
 * Holds a skill card's texture name, buff name and used flag. BuffName starts empty and has no
 * setter, and IsUsed starts false.
 */
using UnityEngine;
using Cyterix;

public class SkillCardData
{
    /// <summary>
    /// 供CharacterBattleInfo调用，是否被使用过，用过的不可进行使用
    /// </summary>
    private bool mIsUsed = false;


    private string mTextureName;

    private string mBuffName = string.Empty;

    public string TextureName
    {
        get { return mTextureName; }
        set { mTextureName = value; }
    }
    public string BuffName
    {
        get { return mBuffName; }
    }
    public bool IsUsed
    {
        get { return mIsUsed; }
        set { mIsUsed = value; }
    }
}
