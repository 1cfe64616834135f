/*
 * Reports game activity to Unity Analytics through AnalyticsService. OnInit subscribes handlers to
 * events of the login, stage, player, pet, gashapon, transaction and VIP services, skipping any
 * service that does not exist, and also to GameUIEvent. OnCompDestroy removes the same handlers.
 * Each handler first makes sure AnalyticsInit has succeeded, either directly or through
 * AnalyticsSpend. It then refills the shared mParamMap and sends one named event. Spending actions
 * go through AnalyticsSpend, which sends a SpentPoint event with a single key/value pair.
 */
using UnityEngine;

using Cyterix;

public class AnalyticsUnityService : Cyterix.InstanceService<AnalyticsUnityService> 
{
    private bool mIsAnalyticsInit =false;

    public AnalyticsUnityService()
    {
    }

    protected override void OnInit()
    {
        if (!InstanceService<LoginService>.IsNull())
        {
            InstanceService<LoginService>.Instance.OnLoginFinished += OnLoginFinished;
        }
        
        if (!InstanceService<StageService>.IsNull())
        {
            InstanceService<StageService>.Instance.OnPlayerMissionsComplete += OnPlayerMissionsComplete;
        }

        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnCreatePlayer += OnCreatePlayer;
            // The handler is attached to the SelfPlayerData present at init time.
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange += OnPlayerLevelChange;
        }
    
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnPetExceed += OnPetExceed;
            InstanceService<PlayerPetService>.Instance.OnPetReExceed += OnPetReExceed;
            InstanceService<PlayerPetService>.Instance.OnPetSkillUp += OnPetSkillUp;
            InstanceService<PlayerPetService>.Instance.OnPetStrengthen += OnPetStrengthen;
        }

        if (!InstanceService<PlayerGashaponService>.IsNull())
        {
            InstanceService<PlayerGashaponService>.Instance.OnBuyGashaponNotFree += OnBuyGashapon;
        }

        if (!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnBuyItemEnd += OnBuyItemEnd;
            InstanceService<TransactionService>.Instance.OnRefreshStoreItemEnd += OnRefreshStoreItem;
        }

        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.OnBuyActionPoint += OnBuyActionPoint;
        }

        GameUIEvent.OnTriggerTeach += OnTriggerTeach;
        GameUIEvent.OnSkipAdv += OnSkipAdv;
        GameUIEvent.OnSelectDownload += OnSelectDownload;
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<LoginService>.IsNull())
        {
            InstanceService<LoginService>.Instance.OnLoginFinished -= OnLoginFinished;
        }

        if (!InstanceService<StageService>.IsNull())
        {
            InstanceService<StageService>.Instance.OnPlayerMissionsComplete -= OnPlayerMissionsComplete;
        }

        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnCreatePlayer -= OnCreatePlayer;
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= OnPlayerLevelChange;
        }
    
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnPetExceed -= OnPetExceed;
            InstanceService<PlayerPetService>.Instance.OnPetReExceed -= OnPetReExceed;
            InstanceService<PlayerPetService>.Instance.OnPetSkillUp -= OnPetSkillUp;
            InstanceService<PlayerPetService>.Instance.OnPetStrengthen -= OnPetStrengthen;
        }
        
        if (!InstanceService<PlayerGashaponService>.IsNull())
        {
            InstanceService<PlayerGashaponService>.Instance.OnBuyGashaponNotFree -= OnBuyGashapon;
        }

        if (!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnBuyItemEnd -= OnBuyItemEnd;
            InstanceService<TransactionService>.Instance.OnRefreshStoreItemEnd -= OnRefreshStoreItem;
        }

        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.OnBuyActionPoint -= OnBuyActionPoint;
        }

        GameUIEvent.OnTriggerTeach -= OnTriggerTeach;
        GameUIEvent.OnSkipAdv -= OnSkipAdv;
        GameUIEvent.OnSelectDownload -= OnSelectDownload;
    }

    /// <summary>
    /// A successful init is cached. After a failure, every later event tries again and logs the
    /// warning again.
    /// </summary>
    private bool AnalyticsInit()
    {
        if (mIsAnalyticsInit)
        {
            return mIsAnalyticsInit;
        }

        // Player info is built from the account id with fixed remaining values.
        var player = new AnalyticsPlayerInfo (InstanceService<PlayerDataService>.Instance.AccountId.ToString (), 1999, AnalyticsGender.male);
        UnityAnalyticsIntegration unityAnalytics = new UnityAnalyticsIntegration();
        mIsAnalyticsInit = Singleton<AnalyticsService>.Instance.Init(unityAnalytics, 
            GetAnalyticsToolId(AnalyticsToolName.Unity),
            player, AnalyticsToolLogLevel.Info);
        if (mIsAnalyticsInit)
        {
            // The dictionary exists only after a successful init. Each handler calls AnalyticsInit
            // before touching it, so it is never used while null.
            mParamMap = new CyterixSTL.Dictionary<string, object>();
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.warning,
                "AnalyticsUnityService : AnalyticsInit => Analytics Init Failed!!!!!");
        }
        return mIsAnalyticsInit;
    }

    /// <summary>
    /// Returns the key of the first configured tool with a matching name, or string.Empty when none
    /// matches.
    /// </summary>
    private string GetAnalyticsToolId(AnalyticsToolName toolName)
    {
        for (int i = 0; i < InstanceService<SingletonService>.Instance._AnalyticsConfigs.Length; ++i)
        {
            if (InstanceService<SingletonService>.Instance._AnalyticsConfigs[i]._ToolName == toolName)
                return InstanceService<SingletonService>.Instance._AnalyticsConfigs[i]._Key;
        }
        return string.Empty;
    }

    public void AnalyticsTransaction (TransactionVerifyResponse response, TransactionVerifyService.TransactionInfo info)
    {
        // Only successful purchase verifications are reported.
        if (!AnalyticsInit () || response.result_type != TransactionResultType.success)
        {
            return;
        }

        mParamMap.Clear();
        mParamMap.Add ("productId", info.productId);
        int price = CyterixConvert.ToInt (info.price);
        // The parsed price is scaled by 0.01 and truncated. For example, a price of 250 is
        // reported as 2.
        price = (int)(price * 0.01);
        mParamMap.Add ("price", price);
        mParamMap.Add ("currency", InstanceService<GameSettingComp>.Instance._CurrentType.ToString ());
        string[] receipts = CyterixConvert.ToStringArray (info.receipt);
        // Receipt and signature are added only when the receipt splits into at least two parts.
        // Otherwise the event has no receipt fields.
        if (receipts.Length >= 2)
        {
            mParamMap.Add ("receipt", receipts [0]);
            mParamMap.Add ("signature", receipts [1]);
        }
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.transaction.ToString (), mParamMap);

        // A second IAP event follows. It is keyed by the product id and carries the unconverted
        // price string.
        mParamMap.Clear ();
        mParamMap.Add (info.productId, info.price);
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.IAP.ToString (), mParamMap);
    }

    private void AnalyticsSpend(string consumption, string value)
    {
        if (!AnalyticsInit())
        {
            return;
        }

        // The shared map is cleared before each event, so no keys carry over from the previous
        // event.
        mParamMap.Clear();
        mParamMap.Add(consumption, value);
        Singleton<AnalyticsService>.Instance.SendEvent(AnalyticsEvent.SpentPoint.ToString(), mParamMap);
    }

    private void OnLoginFinished()
    {
        if (!AnalyticsInit ())
        {
            return;
        }

        mParamMap.Clear();
        mParamMap.Add ("LoginType", InstanceService<LoginService>.Instance.LoginType.ToString ());
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.login.ToString (), mParamMap);
    }

    private void OnCreatePlayer()
    {
        if (!AnalyticsInit ())
        {
            return;
        }

        mParamMap.Clear();
        mParamMap.Add ("loginType", InstanceService<LoginService>.Instance.LoginType.ToString ());
        mParamMap.Add ("gender", (GenderType)InstanceService<PlayerDataService>.Instance.SelfPlayerData.Gender);
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.FirstTimeUserExperience.ToString (), mParamMap);
    }

    private void OnPlayerMissionsComplete(player_mission.row row, bool is_show_battle_clearing_ui, bool is_raids)
    {
        if (row == null || !AnalyticsInit ())
        {
            return;
        }

        // Raids send a spend event first. The progression event after it is sent for every
        // completed mission.
        if (is_raids)
        {
            AnalyticsSpend(Consumption.Raids.ToString(), string.Format("MissionId_{0}", row.mission_id));
        }

        mParamMap.Clear();
        // The key combines the mission type with "_MissionCompleted", and the value holds the id.
        // For example, mission 12 gives "MissionId_12".
        mParamMap.Add (row.MissionRow.mission_type + "_MissionCompleted", string.Format("MissionId_{0}", row.mission_id));
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.MissionProgression.ToString (), mParamMap);
    }

    private void OnPlayerLevelChange(int level)
    {
        if (!AnalyticsInit ())
        {
            return;
        }

        mParamMap.Clear();
        mParamMap.Add ("PlayerLevel", string.Format("Level_{0}", level));
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.LevelProgression.ToString (), mParamMap);
    }

    private void OnTriggerTeach(int mission_id, int teach_id)
    {
        if (!AnalyticsInit ())
        {
            return;
        }

        mParamMap.Clear();
        mParamMap.Add (string.Format("TeachMission_{0}", mission_id), string.Format("TeachId_{0}", teach_id));
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.TutorialSteps.ToString (), mParamMap);
    }

    private void OnBuyGashapon(int gashapon_id, ResourceType resource_type)
    {
        AnalyticsSpend(Consumption.Gashapon.ToString(), string.Format("GashaponId_{0}_{1}", gashapon_id, resource_type));
    }

    private void OnRefreshStoreItem(shop_store.ShopStoreType shopStoreType, bool is_refresh_manually,
        ResourceType resource_type)
    {
        // Automatic store refreshes are not reported, only ones the player triggers.
        if (!is_refresh_manually)
            return;

        AnalyticsSpend(Consumption.ResetStore.ToString(),
            string.Format("StoreId_{0}_{1}", (int)shopStoreType, resource_type));
    }

    private void OnPetReExceed(int pet_id)
    {
        AnalyticsSpend(Consumption.ResetExceed.ToString(), string.Format("PetId_{0}", pet_id));
    }

    private void OnPetStrengthen(int pet_id)
    {
        AnalyticsSpend(Consumption.Strengthen.ToString(), string.Format("PetId_{0}", pet_id));
    }

    private void OnPetExceed(int pet_id)
    {
        AnalyticsSpend(Consumption.Exceed.ToString(), string.Format("PetId_{0}", pet_id));
    }

    private void OnPetSkillUp(int pet_id)
    {
        AnalyticsSpend(Consumption.SkillUp.ToString(), string.Format("PetId_{0}", pet_id));
    }

    private void OnBuyItemEnd(shop_store.ShopStoreType storetype, RewardInfo rewardinfo, int shop_item_id)
    {
        shop_item.row row = InstanceService<TransactionService>.Instance.GetShopItemRow(shop_item_id);
        // The purchase is skipped when the shop item id has no row. Otherwise the row's currency
        // type is cast to ResourceType so its name appears in the value.
        if (row != null)
            AnalyticsSpend(string.Format("StoreId_{0}", (int)storetype), string.Format("ShopItemId_{0}_{1}", shop_item_id, (ResourceType)row.currency_type));
    }

    private void OnBuyActionPoint(int times_buy_ap)
    {
        AnalyticsSpend(Consumption.BuyAP.ToString(), string.Format("Times_{0}", times_buy_ap));
    }

    private void OnSelectDownload(bool is_download_all)
    {
        if (!AnalyticsInit ())
        {
            return;
        }

        mParamMap.Clear();
        // The choice sits in the key, for example "IsDownloadAll_True", and the value is empty.
        mParamMap.Add (string.Format("IsDownloadAll_{0}", is_download_all), string.Empty);
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.SelectDownload.ToString (), mParamMap);
    }

    private void OnSkipAdv (int mission_id, int adv_story_id)
    {
        if (!AnalyticsInit ())
        {
            return;
        }
        mParamMap.Clear ();
        mParamMap.Add (string.Format ("MissionId_{0}", mission_id), string.Format ("AdvStoryId_{0}", adv_story_id));
        Singleton<AnalyticsService>.Instance.SendEvent (AnalyticsEvent.SkipAdv.ToString (), mParamMap);
    }

    /// <summary>
    /// One dictionary shared by every event. It is cleared and refilled each time, so events must
    /// be sent one after another.
    /// </summary>
    private CyterixSTL.Dictionary<string, object> mParamMap;
}
