/*
 * Wraps Google Play Games for Unity: sign-in and sign-out, getting a server auth code and
 * exchanging it for an OAuth access token, posting leaderboard scores against a local cache of the
 * player's own scores, and unlocking, incrementing or revealing achievements. Pending leaderboard
 * scores and achievement markers are stored through OptionService under keys built from theme ids.
 * SyncLeaderboard and SyncAchievement later push them to the service and clear them. Most public
 * calls first check IsUserAuthenticated and, when the player is signed out, call Login and retry
 * themselves after a successful sign-in. The token exchange depends on order: GetServerAuthCode
 * must store a code before IsAccessTokenReady can post it, and that post uses the code up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyterix;
using CyterixJson;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;


/// <summary>
/// 用于 Option list 存储自己的分数，key 使用 google play 的 gpgs id （for Leaderboard）
/// 用于完成新的成就等更新 UI 使用 google play 的 gpgs id （for Achievement）
/// </summary>
public class GooglePlayGameUnityService : InstanceService<GooglePlayGameUnityService>
{

    /// <summary>
    /// One queued achievement report: the Play Games achievement id and the step value.
    /// SyncNextAchievement uses the step as an increment for incremental achievements; for the
    /// others it only checks whether the step is positive.
    /// </summary>
    public class SyncoutAchievementData
    {
        public string id = string.Empty;
        public int step;
        public SyncoutAchievementData(string k, int v)
        {
            id = k;
            step = v;
        }

    }

    /// <summary>
    /// 针对 Google Play Id(Group:Leaderboard,Achievement)
    /// </summary>
    private GPGSIds mGPGSIds = new GPGSIds();
    /// <summary>
    /// Exposes the shared id table that maps theme indices and achievement types to Play Games ids.
    /// </summary>
    public GPGSIds GPGSIds { get { return mGPGSIds; } }

    //record temp user`s data to know data change...
    private CyterixSTL.Dictionary<string, long> mSelfScoreList; //for leaderboard

    protected override void OnInit()
    {
        // Starts with an empty score cache on every init. A missing key means the score is
        // unknown, and CheckScore reports that as -1.
        mSelfScoreList = new CyterixSTL.Dictionary<string, long>();

        if (!GameSettingComp.IsNull())
        {
            // The client secret is needed only for the token exchange in IsAccessTokenReady. If
            // GameSettingComp is absent it stays empty, and that exchange is then never sent.
            mClientSecret = GameSettingComp.Instance._GoogleWebAppClientSecret;
        }
    }

    protected override void OnCompDestroy()
    {

    }

    /// <summary>
    /// Set by GetServerAuthCode and cleared by IsAccessTokenReady once it has posted the code.
    /// </summary>
    private string mServerAuthCode = string.Empty;

    //Max retry.
    private int mAuthCodeRetryTimes = 3;

    private string mUserId = string.Empty;

    /// <summary>
    /// True only when the Play Games platform is the active social platform and the local user is
    /// signed in.
    /// </summary>
    public bool IsUserAuthenticated
    {
        get
        {
            return (PlayGamesPlatform.Activate() == Social.Active && Social.localUser.authenticated);
        }
    }

    //! login google play game
    public void Login(System.Action<bool> callback)
    {
        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayerGameUnityService : Login");

        //App GooglePlayGames Actived
        if (PlayGamesPlatform.Activate() != Social.Active)
        {
            // Makes Play Games the active social platform before authenticating, so
            // Social.localUser refers to the Play Games user.
            Social.Active = PlayGamesPlatform.Activate();
        }


        //Login
        Social.localUser.Authenticate
        (
            (bool success) =>
            {

                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayerGameUnityService : Login => Authenticate Is Success = " + success);


                // A success resets the counter to 3 and each failure lowers it by one. For
                // example, three failed logins in a row bring it from 3 to 0, and after that
                // GetServerAuthCode stops trying to log in and reports false. The other methods
                // that log in do not read this counter.
                mAuthCodeRetryTimes = success ? 3 : --mAuthCodeRetryTimes;


                if (null != callback)
                {
                    callback(success);
                }
            }
        );
    }

    public void Logout()
    {

        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayerGameUnityService : Logout");
        if (PlayGamesPlatform.Activate() != Social.Active)
        {
            Social.Active = PlayGamesPlatform.Activate();
        }
        // Signs out through the Play Games platform instance, after making sure it is the active
        // platform.
        PlayGamesPlatform.Activate().SignOut();
    }

    //Use to Check User Account Is Mismamtch
    public void GetServerAuthCode(System.Action<bool> callback)
    {
        if (IsUserAuthenticated)
        {
            // Requests the code only after sign-in. The callback reports success only when a
            // non-empty code came back, whatever the status code says.
            PlayGamesPlatform.Instance.GetServerAuthCode
            (
           (CommonStatusCodes stateCode, string authCode) =>
           {
               // The stored code is overwritten even when empty, so a failed request also clears
               // any earlier code.
               mServerAuthCode = authCode;
               CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayerGameUnityService : GetServerAuthCode => authCode received = " + !string.IsNullOrEmpty(authCode) + " stateCode = " + stateCode);
               if (null != callback)
               {
                   callback(!string.IsNullOrEmpty(mServerAuthCode));
               }

           }
            );
        }
        else
        {
            // While retries remain, it logs in and then calls itself again. A failed login or an
            // exhausted counter ends in callback(false).
            if (mAuthCodeRetryTimes > 0)
            {
                Login((bool success) =>
                {
                    if (success)
                    {
                        GetServerAuthCode(callback);
                    }
                    else
                    {
                        if (null != callback) { callback(false); }
                    }
                });
            }
            else
            {
                if (null != callback) { callback(false); }
            }
        }
    }


    /// <summary>
    /// 同步当前需要更新的 Leaderboard
    /// </summary>

    public void SyncLeaderboard(string configString = "")
    {
        // An empty argument falls back to the configured theme id list; if that is also empty,
        // nothing is synced.
        if (string.IsNullOrEmpty(configString)) { configString = GPGSIds.theme_ids; }

        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayerGameUnityService : SyncLeaderboard =>  leader configString = " + configString);

        if (string.IsNullOrEmpty(configString)) { return; }

        List<int> idxList = new List<int>();

        // The config string is parsed into integer leaderboard indices, which are copied into a
        // fresh list that SyncNextLeaderboard consumes.
        int[] t = CyterixConvert.ToIntArray(configString);

        for (int idx = 0; idx < t.Length; idx++)
        {
            idxList.Add(t[idx]);
        }

        SyncNextLeaderboard(idxList);
    }

    /// <summary>
    /// Works through the list one index at a time. The next index is taken only from the previous
    /// post's callback, so only one post is in flight at once. The list is changed in place.
    /// </summary>
    private void SyncNextLeaderboard(List<int> configList)
    {
        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayerGameUnityService : SyncNextLeaderboard");

        if (null != configList && configList.Count > 0)
        {
            // Removes the head before posting, so the recursive call made from the callback sees
            // the remaining indices.
            int idx = configList[0];
            configList.RemoveAt(0);

            // Pending scores are read from OptionService under "leaderboard_" plus the index,
            // defaulting to -1. Only a positive value is posted; zero or negative skips to the
            // next index.
            long score = Singleton<OptionService>.Instance.GetOption<long>("leaderboard_" + idx, -1);
            if (score > 0)
            {
                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                    "GooglePlayerGameUnityService : SyncNextLeaderboard => idx = " + idx + "  Have Sync Out Score");
                string gpgsid = GPGSIds.GetLeaderboardId(idx);

                // Posts with not_care, so the local cache does not hold back a pending score. The
                // option is deleted only when the post succeeded, so a failed post stays pending
                // for the next sync. If PostScoreToLeaderboard has to log in and that login fails,
                // the callback is not invoked and the remaining indices are not processed in this
                // run.
                PostScoreToLeaderboard(gpgsid, score, Sequence.not_care, (bool success) => { SyncNextLeaderboard(configList); if ( success ) { Singleton<OptionService>.Instance.DeleteOption("leaderboard_" + idx); } });
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                    "GooglePlayerGameUnityService : SyncNextLeaderboard => idx = " + idx + "  Have no Sync Out Score = " + score);
                SyncNextLeaderboard(configList);
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                "GooglePlayerGameUnityService : SyncNextLeaderboard => All Clear Done!!");

        }

    }

    /// <summary>
    /// Returns the cached own score for the id, or -1 when none is cached. PostScoreToLeaderboard
    /// relies on -1 to mean no score known.
    /// </summary>
    public long CheckScore(string gpgsid)
    {

        if (mSelfScoreList.ContainsKey(gpgsid))
        {
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
            "GooglePlayGameUnirtService : CheckScore => Have The Score For gpgsid = " + gpgsid + "  Score = " + mSelfScoreList[gpgsid]);

            return mSelfScoreList[gpgsid];

        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
              "GooglePlayGameUnirtService : CheckScore => The gpgsid = " + gpgsid + "   Have No Score. ");
        }

        return -1;
    }

    public void ShowLeaderboard()
    {
        if (IsUserAuthenticated)
        {
            // After a successful login the method calls itself, so the authentication check runs
            // again before the UI is shown. A failed login shows nothing.
            Social.ShowLeaderboardUI();
        }
        else
        {
            Login(
          (success) =>
          {
              if (success)
              {
                  ShowLeaderboard();
              }
          }

            );
        }
    }
    /// <summary>
    /// Fills the cache from the server. It loads the leaderboard and, on success, stores the local
    /// user's score for that id; on failure the cache stays unchanged.
    /// </summary>
    public void CheckLatestScore(string gpgsid)
    {
        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
             "GooglePlayGameUnirtService : CheckLatestScore => The gpgsid = " + gpgsid);

        // A fresh leaderboard object is created for each call; its id must be set before
        // LoadScores so the right board is queried.
        ILeaderboard lb = PlayGamesPlatform.Instance.CreateLeaderboard();
        lb.id = gpgsid;
        lb.LoadScores
        (
            (bool success) =>
            {

                if (success)
                {
                    CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
             "GooglePlayGameUnirtService : CheckLatestScore => the Leaderboard title = " + lb.title + " Self Score = " + lb.localUserScore.value);

                    // The value stored is whatever the server reports as the player's score on
                    // that board, which may differ from the score just posted.
                    mSelfScoreList.Add(gpgsid, lb.localUserScore.value);
                }
                else
                {
                    CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
            "GooglePlayGameUnirtService : CheckLatestScore => Load Leaderboard Failed");
                }

            }
        );


    }

    /// <summary>
    /// The sequence decides whether the score is worth posting compared with the cached own score.
    /// For example, with smaller_is_batter, a cached 120 and a new score of 90, the post goes ahead
    /// and on success the cache becomes 90.
    /// </summary>
    public void PostScoreToLeaderboard(string gpgsid, long score, Sequence sequence, System.Action<bool> callback)
    {

        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
             "GooglePlayGameUnirtService : PostScoreToLeaderboard => gpgsid = " + gpgsid + " score = " + score);
        if (IsUserAuthenticated)
        {

            // The cached value -1 counts as no score yet, so under either order the first score
            // is posted. A score that is not better is dropped without calling back.
            if (sequence == Sequence.larger_is_batter && CheckScore(gpgsid) < score
                || sequence == Sequence.smaller_is_batter && (CheckScore(gpgsid) < 0 || CheckScore(gpgsid) > score)
                || sequence == Sequence.not_care)
            {
                Social.ReportScore
                (
                    score,
                    gpgsid,
                    (bool success) =>
                    {
                        if (success)
                        {
                            // If no score was cached before, the server's value is fetched instead
                            // of storing the posted one. Otherwise the cache takes the posted
                            // score, which with not_care can be worse than the previous one.
                            if (CheckScore(gpgsid) < 0)
                            {
                                CheckLatestScore(gpgsid);
                            }
                            else
                            {
                                mSelfScoreList[gpgsid] = score;
                            }
                        }
                        // The callback runs for both outcomes of the report. It does not run when
                        // the score was filtered out above, or when the retry login below fails.
                        if (null != callback)
                        {
                            callback(success);
                        }
                    }
                );
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log, "GooglePlayGameUnirtService : PostScoreToLeadrboard => Not Authenticated, To Do Login then retry.");
            // Login only retries the post after a successful sign-in; a failed login leaves the
            // callback uncalled.
            Login((bool success) =>
            {

                if (success)
                {
                    PostScoreToLeaderboard(gpgsid, score, sequence, callback);
                }
            });
        }
    }

    public string GetLeaderboardGpgsid(int idx)
    {
        // Forwards to the id table; the same lookup SyncNextLeaderboard uses through the GPGSIds
        // property.
        return mGPGSIds.GetLeaderboardId(idx);
    }


    /// <summary>
    /// 同步处理当前需要处理的 Achievement
    /// </summary>
    public void SyncAchievement()
    {
        // Unlike SyncAchievementOnLogin, this method logs in and calls itself again instead of
        // giving up.
        if (!IsUserAuthenticated)
        {
            Login((success) =>
            {
                if (success)
                {
                    SyncAchievement();
                }
            });
            return;
        }

        // Covers every theme id against every achievement type listed for sync, so the number of
        // markers checked is the theme count times the type count.
        int[] idx = CyterixConvert.ToIntArray(GPGSIds.theme_ids);
        System.Enum[] eArr = CyterixConvert.ToEnumArray(typeof(AchievementType), GPGSIds.achievement_sync_type_group);
        int themID;
        AchievementType eType = AchievementType.none;
        string tempDataKey = string.Empty;
        CyterixSTL.List<SyncoutAchievementData> sAchievementList = new CyterixSTL.List<SyncoutAchievementData>();
        //! 主题
        for (int i = 0; i < idx.Length; i++)
        {
            themID = idx[i];

            for (int k = 0; k < eArr.Length; k++)
            {
                eType = (AchievementType)eArr[k];

                // The marker key is the theme id, an underscore and the enum name, for example 3
                // and a type name give "3_" plus that name. GetTempData then adds the
                // "achievement" prefix to form the option key.
                tempDataKey = themID + "_" + eType;

                // A positive marker becomes the step for every Play Games id that matches the
                // theme and type, so one marker can queue several reports.
                int tempData = GetTempData<int>(GPGSType.achievement, tempDataKey, 0);
                if (tempData > 0)
                {
                    string[] id = GetAchievementIds(themID.ToString(), eType);

                    if (id.Length > 0)
                    {
                        for (int j = 0; j < id.Length; j++)
                        {
                            sAchievementList.Add(new SyncoutAchievementData(id[j], tempData));
                        }
                    }
                }

                //! 清除标记
                SaveTempData<int>(GPGSType.achievement, tempDataKey, 0);
            }

        }

        if (sAchievementList.Count > 0)
        {
            SyncNextAchievement(sAchievementList);
        }
    }

    /// <summary>
    /// Sends every entry in a single pass, starting each report without waiting for the previous
    /// one. No callbacks are passed, so the results are not observed here.
    /// </summary>
    private void SyncNextAchievement(CyterixSTL.List<SyncoutAchievementData> waitSyncList)
    {

        SyncoutAchievementData sAchievementData = null;

        for (int i = 0; i < waitSyncList.Count; i++)
        {
            sAchievementData = waitSyncList[i];

            // The achievement's current state decides the call: incremental achievements get the
            // step added, and the others are unlocked when the step is positive or only revealed
            // otherwise.
            Achievement achievement = PlayGamesPlatform.Activate().GetAchievement(sAchievementData.id);

            if (achievement.IsIncremental)
            {
                AchievementAccumulationStep(sAchievementData.id, sAchievementData.step, null);
            }
            else
            {
                if (sAchievementData.step > 0)
                {
                    AchievementUnlock(sAchievementData.id, null);
                }
                else
                {
                    AchievementReveal(sAchievementData.id, null);
                }
            }
        }
    }

    /// <summary>
    /// 登录成功后同步当前需要处理的 Achievement
    /// </summary>
    public void SyncAchievementOnLogin()
    {
        // Returns without logging in, because this method is meant to run right after a successful
        // sign-in.
        if (!IsUserAuthenticated) { return; }

        CyterixSTL.List<SyncoutAchievementData> sAchievementList = new CyterixSTL.List<SyncoutAchievementData>();

        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
             "GooglePlayGameUnirtService : SyncAchievementOnLogin =>  achievement_sync_on_login = " + GPGSIds.achievement_sync_on_login);

        // Uses the separate list of achievement types to sync on login, not the list
        // SyncAchievement uses, and resolves one id per theme and type instead of several.
        System.Enum[] eArr = CyterixConvert.ToEnumArray(typeof(AchievementType), GPGSIds.achievement_sync_on_login);
        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
         "GooglePlayGameUnirtService : SyncAchievementOnLogin =>  theme_ids = " + GPGSIds.theme_ids);
        int[] idx = CyterixConvert.ToIntArray(GPGSIds.theme_ids);
        //! 主题
        int themID;
        AchievementType eType = AchievementType.none;
        for (int i = 0; i < idx.Length; i++)
        {
            themID = idx[i];

            for (int k = 0; k < eArr.Length; k++)
            {
                eType = (AchievementType)eArr[k];
                string id = GetAchievementId(themID.ToString(), eType);

                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
             "GooglePlayGameUnirtService : SyncAchievementOnLogin =>  theme_ids = " + themID + "  type = " + eType + " id = " + id);
                if (!string.IsNullOrEmpty(id))
                {
                    // Only a step of zero or more is queued. Zero leads to a reveal for
                    // non-incremental achievements, and a negative rate skips the pair.
                    int step = GetAchievementRate(themID, eType);
                    if (step >= 0)
                    {
                        var data = new SyncoutAchievementData(id, step);
                        sAchievementList.Add(data);
                    }
                }
            }

        }

        if (sAchievementList.Count > 0)
        {
            SyncNextAchievement(sAchievementList);
        }
    }





    private int GetAchievementRate(int themeId, AchievementType type)
    {
        int result = -1;

        return result;
    }



    /// <summary>
    /// Get Achievement Id
    /// </summary>
    /// <returns>Must Use GooglePlay Current GPGSId.</returns>
    public string GetAchievementId(string themeId, AchievementType type, AchievementCustom custom = AchievementCustom.none)
    {
        // Forwards to the id table. The custom value defaults to none when the caller gives no
        // variant.
        return mGPGSIds.GetAchievementId(themeId, type, custom);
    }
    public string[] GetAchievementIds(string themeId, AchievementType type, AchievementCustom custom = AchievementCustom.none)
    {
        // Same lookup as GetAchievementId but returns every matching id; SyncAchievement relies on
        // this to fan one marker out to several achievements.
        return mGPGSIds.GetAchievementIds(themeId, type, custom);
    }


    //! 解锁成就 (一个 step / time 的成就)

    public void AchievementUnlock(string id, System.Action<bool> callback)
    {
        if (IsUserAuthenticated)
        {
            Achievement achievement = PlayGamesPlatform.Activate().GetAchievement(id);

            // Reporting 100 percent progress unlocks the achievement. An achievement that is
            // already unlocked is only logged, and the callback is not called in that case.
            if (!achievement.IsUnlocked)
            {
                PlayGamesPlatform.Activate().ReportProgress(id, 100.0f, callback);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                    "GooglePlayGameUnirtService : AchievementUnlock =>  The Achievement is Already Unlock Before! id = " + id);
            }
        }
        else
        {
            UnityEngine.Debug.Log("UnlockAchievement : Have No Login, Will Login And Retry UnlockAchievement");
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                   "GooglePlayGameUnirtService : AchievementUnlock =>  Have No Login, Will Login And Retry UnlockAchievement");
            Login((success) =>
            {
                // After a sign-in, the call repeats from the top, so the unlocked check runs
                // against the signed-in user's state.
                if (success)
                {
                    AchievementUnlock(id, callback);
                }
                else
                {
                    if (null != callback) { callback(false); }
                }
            });
        }
    }

    //!累加当前成就记点 不需要解锁是自动处理
    public void AchievementAccumulationStep(string id, int step,System.Action<bool> callback)
    {
        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                   "GooglePlayGameUnirtService : AchievementAccumulationStep =>  id = " + id + " Step = " + step);
        if (IsUserAuthenticated)
        {
            Achievement achievement = PlayGamesPlatform.Activate().GetAchievement(id);

            if (!achievement.IsUnlocked)
            {
                // Adds step to the achievement's progress. The service unlocks it once the total
                // is reached, so no separate unlock call is needed.
                PlayGamesPlatform.Activate().IncrementAchievement(id, step, callback);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                    "GooglePlayGameUnirtService : AchievementAccumulationStep =>  The Achievement is Already Unlock Before!");
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                   "GooglePlayGameUnirtService : AchievementAccumulationStep =>  Have No Login, Will Login And Retry AccumulationAchievementStep");
            Login((success) =>
            {
                if (success)
                {
                    AchievementAccumulationStep(id, step, callback);
                }
                else
                {
                    if (null != callback) { callback(false); }
                }
            });
        }
    }

    //! 显示隐藏的成就
    public void AchievementReveal(string id, System.Action<bool> callback)
    {
        if (IsUserAuthenticated)
        {
            Achievement achievement = PlayGamesPlatform.Activate().GetAchievement(id);

            // Only a hidden, still locked achievement is changed. Reporting 0 percent progress
            // reveals it without adding any progress; otherwise the callback is not called.
            if (!achievement.IsUnlocked && !achievement.IsRevealed)
            {
                PlayGamesPlatform.Activate().ReportProgress(id, 0.0f, callback);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                    "GooglePlayGameUnirtService : AchievementReveal =>  The Achievement is Already Unlock Before or Already Revealed! id = " + id);
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                   "GooglePlayGameUnirtService : AchievementReveal =>  Have No Login, Will Login And Retry AchievementReveal");
            Login((success) =>
            {
                if (success)
                {
                    AchievementReveal(id, callback);
                }
                else
                {
                    if (null != callback) { callback(false); }
                }
            });
        }
    }

    /// <summary>
    /// 展示成就UI
    /// </summary>
    public void ShowAchievement()
    {
        if (IsUserAuthenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            // Unlike ShowLeaderboard, this calls the UI directly after login instead of repeating
            // the authentication check.
            Login((success) =>
            {
                if (success)
                {
                    Social.ShowAchievementsUI();
                }
            });
        }
    }



    /// <summary>
    /// Option keys are the enum name, an underscore and the key. GetTempData builds the same form,
    /// so the two methods pair up. Nothing is saved when OptionService has no instance.
    /// </summary>
    public void SaveTempData<T>(GPGSType type, string key, T data)
    {

        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
                "GooglePlayGameUnirtService : SaveTempData =>  Id = " + type + "_" + key);
        if (null != Singleton<OptionService>.Instance)
        {
            Singleton<OptionService>.Instance.SetOption(type + "_" + key, data);
        }

    }


    public T GetTempData<T>(GPGSType type, string key, T data)
    {

        CyterixDebug.Log(CyterixDebug.Type.GooglePlay, CyterixDebug.Level.Log,
               "GooglePlayGameUnirtService : GetTempData =>  Id = " + type + "_" + key);

        // Without an OptionService instance the result is default(T), not the fallback the caller
        // supplied. With an instance, the caller's value is passed on as GetOption's default.
        T result = default(T);
        if (null != Singleton<OptionService>.Instance)
        {
            result = Singleton<OptionService>.Instance.GetOption<T>(type + "_" + key, data);
        }

        return result;
    }




    public string UserId
    {
        get
        {
            // Empty when not signed in, so callers can treat an empty id as signed out.
            return IsUserAuthenticated ? PlayGamesPlatform.Activate().GetUserId() : string.Empty;
        }
    }

    public string UserName
    {
        get
        {
            // Prepending string.Empty turns a null display name into an empty string.
            return IsUserAuthenticated ? string.Empty + ((PlayGamesPlatform)Social.Active).GetUserDisplayName() : string.Empty;
        }
    }





    //use for token exchange
    private string mClientSecret = string.Empty;

    /// <summary>
    /// Token endpoint for the OAuth authorization-code exchange; it is a full URL, which is why the
    /// request below turns off the default root URL.
    /// </summary>
    private string mGoogleExchangeTokenUrl = "https://www.googleapis.com/oauth2/v4/token";


    private string mAccessToken;
    /// <summary>
    /// Empty after a failed exchange or an answer without a token; filled only by
    /// OnLoadDataCompleteCallback.
    /// </summary>
    public string AccessToken { get { return mAccessToken; } }

    //! 交易码获取 Token
    public void IsAccessTokenReady(System.Action<bool> callback)
    {
        // The request is sent only when both a server auth code and a client secret exist.
        // Otherwise nothing is sent and the callback is never invoked.
        if (!string.IsNullOrEmpty(mServerAuthCode) && !string.IsNullOrEmpty(mClientSecret))
        {

            string url = mGoogleExchangeTokenUrl;
            CyterixNetwork network = new CyterixNetwork(url);
            network.IsUseDefaultRootUrl = false;
            network.SendType = CyterixNetwork.WebSendType.Post;

            // The callback travels with the request as user data and is read back from
            // webData.userData in both result handlers.
            network.UserData = callback;

            network.AddField("code", mServerAuthCode);
            network.AddField("client_id", "YOUR_GOOGLE_WEB_CLIENT_ID.apps.googleusercontent.com");
            network.AddField("client_secret", mClientSecret);
            // The standard OAuth 2.0 authorization-code grant: code, client id, client secret and
            // grant type are sent as POST form fields.
            network.AddField("grant_type", "authorization_code");

            network.OnLoadDataCompleteCallback = OnLoadDataCompleteCallback;
            network.OnLoadDataFailedCallback = OnLoadDataFailedCallback;

            StartCoroutine(network.SendData());

            // The code is cleared as soon as the request starts, because an authorization code can
            // be exchanged only once. A second exchange needs a fresh GetServerAuthCode.
            mServerAuthCode = string.Empty;
        }
    }

    private void OnLoadDataCompleteCallback(CyterixNetwork.WebData webData)
    {
        if (!string.IsNullOrEmpty(webData.text))
        {
            // The response is decoded as JSON into a Hashtable. A missing or non-object body or a
            // missing access_token field leaves the token empty.
            Hashtable mapData = JSON.JsonDecode(webData.text) as Hashtable;

            mAccessToken = (null != mapData && null != mapData["access_token"]) ? mapData["access_token"].ToString() : string.Empty;
        }
        else
        {
            mAccessToken = string.Empty;
        }

        // The callback reports true only when a non-empty token was extracted.
        if (null != webData.userData)
        {
            ((System.Action<bool>)webData.userData)(!string.IsNullOrEmpty(mAccessToken));
        }
    }

    private void OnLoadDataFailedCallback(CyterixNetwork.WebData webData)
    {

        // A failed request also clears any token from an earlier exchange, so AccessToken never
        // holds a stale value after a failure.
        mAccessToken = string.Empty;
        if (null != webData.userData)
        {
            ((System.Action<bool>)webData.userData)(false);
        }
    }
}
