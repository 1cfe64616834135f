/*
 * Registers every data table type with TableService in three groups, which differ in
 * DownloadAction and in how the AssetType is chosen. Each registration passes TableService a table
 * type, a DownloadAction and an AssetType. The static and half-static groups pick the AssetType
 * from SingletonService.Instance._IsUseTableAssets, so SingletonService must exist before Register
 * is called. The per-player group always uses USE_TABLE_FILE_NAME.
 */
using UnityEngine;
using Cyterix;

public class RegisterTable
{
    /// <summary>
    /// RegisterTable holds no state; every registration lands in the TableService instance reached
    /// through InstanceService&lt;Cyterix.TableService&gt;.Instance, in the order static,
    /// per-player, half-static.
    /// </summary>
    public static void Register()
    {
        RegisterStaticTable();
        RegisterDynamicTable();
        RegisterHalfStaticTable();
    }
    //静态表
    private static void RegisterStaticTable()
    {
        // If _IsUseTableAssets is true, every table in this method gets USE_UNITY_ASSETS;
        // otherwise each gets USE_TABLE_FILE_NAME.
        TableService.Table.AssetType assetType = SingletonService.Instance._IsUseTableAssets ? TableService.Table.AssetType.USE_UNITY_ASSETS : TableService.Table.AssetType.USE_TABLE_FILE_NAME;

        // All fifty tables in this method are registered with DownloadAction REALTIME_GET_CLIENT
        // and the same assetType; only the type passed to typeof changes. A new table of this kind
        // needs one more line of the same form.
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(buff), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(buff_group), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(pet), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(pet_create), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(pet_level), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(level), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(grade), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(grade_list), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        // The comment lines in this method only group the registrations; every line still uses the
        // same action and asset type.
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(iap), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(currency), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(skill), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(resource), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(miscellaneous), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(text_language), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        //新增
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(rank_reward), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(lucky_soul), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(daily_reward), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(invite_reward), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(item_tame), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(trace_pet_result), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(trace_pet_evaluation), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(pet_star_level), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(item_equip), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(item_fighting), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(item_train), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(active_function), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        //位置
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(area), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(place), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        //冒险
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(mission), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(mission_event), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(mission_reward), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(vip), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(npc_pet_param), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        //宠物特性
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(personality), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(personality_group), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(attitude), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(attitude_grade), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        //战斗
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(battle), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(item_location), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(scene), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(shop_store), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(shop_store_content), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(shop_item), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(pet_train), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(pet_train_food), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(skill_upgrade), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(buff_upgrade), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(reinforce_level), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(reinforce_pet_race), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
        // mission_assetbundles is the last static registration and follows the same pattern as the
        // rest.
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(mission_assetbundles), TableService.Table.DownloadAction.REALTIME_GET_CLIENT, assetType);
    }
    /// <summary>
    /// The fifteen per-player tables all use SET_DATA_WHEN_LOGIN with a hard-coded
    /// USE_TABLE_FILE_NAME, so _IsUseTableAssets has no effect on them.
    /// </summary>
    private static void RegisterDynamicTable()
    {
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_content), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_data), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_friend), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_item), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_pet), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_adventure), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_misc), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_pet_team), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        // player_mission's nested row type, player_mission.row, is the first argument
        // BattleFinishService receives in OnPlayerMissionsComplete.
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_mission), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_letter), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_announce), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        // gashapon_store, gashapon and active_ads have no player_ prefix, but they are registered
        // here, so they take SET_DATA_WHEN_LOGIN like the player tables.
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(gashapon_store), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(gashapon), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(player_shop_store), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(active_ads), TableService.Table.DownloadAction.SET_DATA_WHEN_LOGIN, TableService.Table.AssetType.USE_TABLE_FILE_NAME);
    }
    /// <summary>
    /// These four tables use REALTIME_GET_SERVER and the same asset-type choice as the static
    /// group.
    /// </summary>
    private static void RegisterHalfStaticTable()
    {
        // The flag is read again here rather than shared with RegisterStaticTable, so both groups
        // agree only while _IsUseTableAssets keeps the same value across the whole Register call.
        TableService.Table.AssetType assetType = SingletonService.Instance._IsUseTableAssets ? TableService.Table.AssetType.USE_UNITY_ASSETS : TableService.Table.AssetType.USE_TABLE_FILE_NAME;

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(adv_story_map), TableService.Table.DownloadAction.REALTIME_GET_SERVER, assetType);

        // teach and teach_dialog are registered in this group, so they take REALTIME_GET_SERVER
        // and not the REALTIME_GET_CLIENT used for the static tables.
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(teach), TableService.Table.DownloadAction.REALTIME_GET_SERVER, assetType);
        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(teach_dialog), TableService.Table.DownloadAction.REALTIME_GET_SERVER, assetType);

        InstanceService<Cyterix.TableService>.Instance.RegisterTable(typeof(game_world_data), TableService.Table.DownloadAction.REALTIME_GET_SERVER, assetType);
    }
}
