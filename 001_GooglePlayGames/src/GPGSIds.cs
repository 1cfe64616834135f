/*
 * Maps achievement and leaderboard names to ID strings by reading this class's public fields
 * through reflection. Names are built from a theme, a type and optional suffixes, and a missing
 * field yields an empty string, which callers use to stop or fall back.
 */
using System;
using CyterixSTL;

public class GPGSIds
{
    public const string achievement_0_bigwin_0 = "CgkInuDuwJAfEAIQCw";
    public const string achievement_0_broken = "CgkInuDuwJAfEAIQDA";
    public const string achievement_4_spin_0 = "CgkInuDuwJAfEAIQCQ";
    public const string achievement_4_spin_1 = "CgkInuDuwJAfEAIQCg";
    public const string achievement_0_login = "CgkInuDuwJAfEAIQDQ";
    public const string achievement_2_spin_0 = "CgkInuDuwJAfEAIQBw";
    public const string achievement_2_spin_1 = "CgkInuDuwJAfEAIQCA";
    public const string leaderboard_ = "CgkInuDuwJAfEAIQBA";
    public const string package_name = "test.brinelin.test";
    public const string achievement_1_spin_0 = "CgkInuDuwJAfEAIQBQ";
    public const string achievement_1_spin_1 = "CgkInuDuwJAfEAIQBg";
    public string achievement_sync_type_group;
    public string achievement_sync_on_login;
    public string theme_ids = "0";
    private List<string> idList = new List<string>();

    public string GetId(string custom)
    {
        try
        {
            // GetField finds only public fields, so an unknown name returns null and throws here;
            // the catch turns that into an empty result.
            return (string)GetType().GetField(custom).GetValue(this);
        }
        catch (Exception) { }
        return string.Empty;
    }

    public string GetLeaderboardId(int themeId)
    {
        string id = GetId("leaderboard_" + themeId);
        // For theme 3 no leaderboard_3 field exists, so the shared leaderboard_ ID is returned.
        return string.IsNullOrEmpty(id) ? GetId("leaderboard_") : id;
    }

    public string GetAchievementId(string themeId, AchievementType type,
        AchievementCustom custom = AchievementCustom.None)
    {
        return GetId(GetAchievementName(themeId, type, custom));
    }

    public string[] GetAchievementIds(string themeId, AchievementType type, AchievementCustom custom = AchievementCustom.None)
    {
        // The list is reused across calls, so it is cleared first; the caller gets a separate
        // array copy.
        idList.Clear();
        string id;

        int i = 0;
        // Indices are probed from 0 upward and the loop ends at the first missing name, so a gap
        // hides later entries.
        do
        {
            id = GetId(GetAchievementName(themeId, type, custom, i));
            if (!string.IsNullOrEmpty(id))
            {
                idList.Add(id);
                i++;
            }
        }
        while (!string.IsNullOrEmpty(id));

        return idList.ToArray();
    }

    private string GetAchievementName(string themeId, AchievementType type,
        AchievementCustom custom = AchievementCustom.None, int idx = -1)
    {
        // For theme "4", a type named spin, no custom part and index 1, this gives
        // achievement_4_spin_1.
        return "achievement_" + themeId + "_" + type +
            (custom == AchievementCustom.None ? string.Empty : "_" + custom) +
            (idx < 0 ? string.Empty : "_" + idx);
    }
}
