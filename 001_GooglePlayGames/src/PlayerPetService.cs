/*
 * Keeps the local player's pets and pet teams in memory and keeps them in step with the game
 * server. Pet data is built lazily from the player_pet table rows of the current account. Team
 * rows come from the player_pet_team table once player data has loaded, or from server replies,
 * and are keyed by team id. Requests for team saves, skill upgrades, reinforce, exceed, reset,
 * arena team and lock changes go out through NetworkService, and their replies come back to
 * handlers registered in OnConstructor. Coin or gem is deducted locally before a request is sent
 * and refunded when an error reply arrives; results reach the UI through the delegate fields and
 * events.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;
using Cyterix;

public class PlayerPetService : InstanceService<PlayerPetService>
{
    #region Prarm
    /// <summary>
    /// Holds a single entry: MainPetId returns element 0, while IsMainStoryPet scans the whole
    /// array.
    /// </summary>
    private static readonly int[] mMainStoryPetIds = { 22 };

    /// <summary>
    /// OnAddPet receives the PetData that AddPet has just created and inserted into the pet list.
    /// </summary>
    public delegate void OnAddPetFunPtr(PetData petData);
    public delegate void OnGetPlayerPetTeamDataFptr();
    /// <summary>
    /// Raised by RefreshPlayerPetTeamData after the team dictionary has been rebuilt, whether the
    /// rows came from the local table or from a server reply.
    /// </summary>
    public event OnGetPlayerPetTeamDataFptr OnGetPlayerPetTeamData = null;
    /// <summary>
    /// OnRemovePet is invoked by RemovePet even when the id was not in the list, and once per
    /// consumed feed pet in the reinforce and exceed success replies.
    /// </summary>
    public delegate void OnRemovePetFunPtr(int player_pet_id);
    public OnAddPetFunPtr OnAddPet = null;
    public OnRemovePetFunPtr OnRemovePet = null;
    /// <summary>
    /// These events are given petData.PetId of the source pet after a successful strengthen,
    /// exceed, reset or skill-up reply.
    /// </summary>
    public delegate void OnPetDataChangeFptr(int pet_id);
    public event OnPetDataChangeFptr OnPetStrengthen = null;
    public event OnPetDataChangeFptr OnPetExceed = null;
    public event OnPetDataChangeFptr OnPetReExceed = null;
    public event OnPetDataChangeFptr OnPetSkillUp = null;
    /// <summary>
    /// For these callbacks isError is true when the first parsed error value is above zero (for
    /// reset, when the error string is not "0"). On failure the PetData argument is null.
    /// </summary>
    public delegate void OnReinforcePetFptr(bool isError, PetData petData, ReinforceType type);
    public delegate void OnExceedReinforcePetFptr(bool isError, PetData petData, ReinforceType exceed_type, ReinforceType reinforce_type);
    public delegate void OnResetReinforcePetFptr(bool isError, PetData petData);
    public OnReinforcePetFptr OnReinforce = null;
    public OnExceedReinforcePetFptr OnExceedReinforce = null;
    public OnResetReinforcePetFptr OnResetReinforcePet = null;
    /// <summary>
    /// Receives the affected pet for PetLevelNotEnough from the skill reply, and null from
    /// ReinforceAndExceedErrorProcess for every error that does not return early.
    /// </summary>
    public delegate void OnErrorChangeFunPtr(ErrorType errorType, PetData petData);
    public OnErrorChangeFunPtr OnErrorChange = null;

    /// <summary>
    /// Team dictionary key of the arena team. It equals TotalTeamCount, and HasArenaTeam and
    /// AddArenaTeam both test for this key.
    /// </summary>
    public const int ArenaTeamIndex = 7;
    public const int TeamCount = 6; // Max Pet Team Count //
    /// <summary>
    /// Member slots in each team's Members dictionary are keyed 1 to TeamMemberCount.
    /// RemoveTeamMember loops 1..6, and the force and save code use index i + 1.
    /// </summary>
    public const int TeamMemberCount = 6;   // Max Member Count In A Team //
    public static int MainPetId { get { return mMainStoryPetIds[0]; } }
    /// <summary>
    /// Becomes true after the first RefreshPlayerPetTeamData or AddArenaTeam, and stays true
    /// because later refreshes clear and reuse the dictionary instead of dropping it.
    /// </summary>
    public bool HasTeamData { get { return mPlayerPetTeamData != null; } }
    /// <summary>
    /// Built on first read from the table rows of the account id current at that moment, then
    /// cached. AddPet and RemovePet work on the backing field directly, so they expect this
    /// property to have been read at least once.
    /// </summary>
    public CyterixSTL.Dictionary<int, PetData> PetDataList // Players Set Pet Resource //
    {
        get
        {
            if (mPetDataList == null)
                CreatePetDataList();
            return mPetDataList;
        }
    }
    /// <summary>
    /// Set by SavePlayerPetTeamData and cleared by the reply coroutine once NetworkService reports
    /// that all messages have been received.
    /// </summary>
    public bool IsWaitSavePlayerPetTeamDataResponse { get { return mIsWaitSavePlayerPetTeamDataResponse; } }  // 是否在等待保存寵物隊伍數據的回應 //
    public int TotalTeamCount { get { return 7; } }
    /// <summary>
    /// Looks up the main pet id held by PlayerDataService. It returns null when that id is not
    /// among the owned pets, and reading it may trigger the first build of PetDataList.
    /// </summary>
    public PetData SelfMainPet
    {
        get
        {
            if (PetDataList.ContainsKey(PlayerDataService.Instance.SelfPlayerData.MainPetId))
                return PetDataList[PlayerDataService.Instance.SelfPlayerData.MainPetId];
            else
                return null;
        }
    }
    /// <summary>
    /// A cached value of 0 means not loaded yet. If the config also yields 0, the value becomes 100
    /// and an error is logged; because 100 is then cached, the config is not read again.
    /// </summary>
    public int MaxPetLevel
    {
        get
        {
            if (mMaxPetLevel == 0)
            {
                mMaxPetLevel = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Max_Pet_Level);
                if (mMaxPetLevel == 0)
                {
                    mMaxPetLevel = 100;
                    CyterixDebug.Log(CyterixDebug.Type.DEAL_MSG, CyterixDebug.Level.ERROR, "PlayerPetService : MaxPetLevel => Get Max Pet Level From MiscellaneousService Failed. Set To " +
                        "Defalut Value = " + 100);
                }
            }
            return mMaxPetLevel;
        }
    }
    public bool IsMainPet(int playerPetId) { return PlayerDataService.Instance.SelfPlayerData.MainPetId == playerPetId; }
    /// <summary>
    /// These limits are static and writable, so they are shared by every instance and any caller
    /// can change them.
    /// </summary>
    public static int MaxTrainFoodCount = 6;    // 最大同時訓練加經驗的寵物隻數 //
    public static int MaxReinforceSacrificeCount = 10;   // 最大進化祭品隻數 //
    public static int TotalReinforceLimit = 4;
    public static int ReinforceStageLimit = 3;
    /// <summary>
    /// Decides whether a pet of a given star count may be fed, using a per-star minimum level
    /// parsed once from the config string. If parsing returns null, the call answers false and the
    /// next call tries parsing again.
    /// </summary>
    public bool IsCanFeedFood(int petStar, int petLevel)
    {
        if (mPetStarUpgradeLevelLimmit == null)
        {
            string limmitStr = MiscellaneousService.Instance.GetValue<string>(MiscellaneousConfig.Pet_Star_Upgrade_Level_Limmit);
            mPetStarUpgradeLevelLimmit = CyterixConvert.ToIntArray(limmitStr);
            if (mPetStarUpgradeLevelLimmit == null)
                return false;
        }

        // Stars run from 1 to the array length. A star of 0, a negative star, or one past the end
        // is rejected instead of indexing out of range.
        if (petStar > mPetStarUpgradeLevelLimmit.Length || petStar <= 0)
            return false;
        // With a hypothetical limit array {10, 20, 30}, star 2 and level 25 read index 1 and
        // compare 25 >= 20, which gives true.
        return petLevel >= mPetStarUpgradeLevelLimmit[petStar - 1];
    }
    /// <summary>
    /// Does not load the limit array itself. Until IsCanFeedFood has parsed it, every star is
    /// reported as not allowed, with an error log and -1.
    /// </summary>
    public int GetFeedLimmitLevel(int petStar)
    {
        if (petStar <= 0 || mPetStarUpgradeLevelLimmit == null || petStar > mPetStarUpgradeLevelLimmit.Length)
        {
            CyterixDebug.Log(CyterixDebug.Type.DEAL_MSG, CyterixDebug.Level.ERROR, "GetFeedLimmitLevel : Error With Not Allow PetStar = " + petStar);
            return -1;
        }
        return mPetStarUpgradeLevelLimmit[petStar - 1];
    }
    #endregion

    #region Pet Data Func
    /// <summary>
    /// Caches the player_pet table and subscribes each server reply handler and the
    /// player-data-loaded callback. A service that does not exist yet is skipped without error.
    /// </summary>
    protected override void OnConstructor()
    {
        // Every row lookup and row removal in this class uses this cached table.
        mPlayerPetTable = InstanceService<TableService>.Instance.GetTable(typeof(player_pet));
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_PET_TEAM_DATA), OnGetPlayerPetTeamDataResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SAVE_PLAYER_PET_ITEM_DATA), OnSavePlayerPetTeamDataResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_PLAYER_PET_SKILL_LEVEL), OnSaveAddSkillLevelResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REINFORCE_PLAYER_PET), OnReinforcePetResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_EXCEED_PLAYER_PET), OnExceedReinforceLimit);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_RESET_EXCEED_PLAYER_PET), OnResetReinforce);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ARENA_TEAM), OnGetArenaTeamResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOCK_PLAYER_PET), OnChangePlayerPetLock);
        }

        if(!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnLoadDataComplete += OnLoadPlayerDataComplete;
        }
    }
    /// <summary>
    /// Undoes each registration made in OnConstructor with the same message types and handlers, so
    /// a destroyed service no longer receives replies.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_PET_TEAM_DATA), OnGetPlayerPetTeamDataResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SAVE_PLAYER_PET_ITEM_DATA), OnSavePlayerPetTeamDataResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_PLAYER_PET_SKILL_LEVEL), OnSaveAddSkillLevelResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REINFORCE_PLAYER_PET), OnReinforcePetResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_EXCEED_PLAYER_PET), OnExceedReinforceLimit);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_RESET_EXCEED_PLAYER_PET), OnResetReinforce);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ARENA_TEAM), OnGetArenaTeamResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOCK_PLAYER_PET), OnChangePlayerPetLock);
        }

        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnLoadDataComplete -= OnLoadPlayerDataComplete;
        }
    }

    /// <summary>
    /// Wraps each table row as a self-owned PetData keyed by row.id, the player pet id that
    /// GetPetData and RemovePet later use.
    /// </summary>
    private void CreatePetDataList()
    {
        mPetDataList = new CyterixSTL.Dictionary<int, PetData>();
        foreach (var row in GetPlayerPetEnumerator(PlayerDataService.Instance.AccountId))
        {
            mPetDataList.Add(row.id, new PetData(row, PetAscription.self));
        }
    }
    /// <summary>
    /// Filters the table by account id through GetCategory. When there are no rows (null or empty)
    /// it yields nothing, and because this is an iterator, the lookup only runs when the caller
    /// starts enumerating.
    /// </summary>
    public IEnumerable<player_pet.row> GetPlayerPetEnumerator(int account_id)
    {
        var tableRiw = mPlayerPetTable.GetCategory(account_id);
        if (tableRiw == null || tableRiw.Count == 0)
            yield break;
        foreach (var riw in tableRiw)
            yield return (player_pet.row)riw;
    }

    /// <summary>
    /// Swaps the stored row that has the same id for the given row and then lets SelfPlayerData
    /// refresh its pets. If no row matches, the new row is not added. PetDataList is left untouched
    /// here.
    /// </summary>
    public void UpdateSelfPet(player_pet.row row)
    {
        foreach (player_pet.row riw in mPlayerPetTable.GetAllTableRow())
        {
            if (riw.id == row.id)
            {
                // The loop breaks right after removing and adding, so iteration does not continue
                // over a table that has just changed.
                mPlayerPetTable.RemoveRow(riw);
                mPlayerPetTable.Add(row);
                break;
            }
        }
        PlayerDataService.Instance.SelfPlayerData.UpdatePlayerPet();
    }

    /// <summary>
    /// Inserts into the backing dictionary keyed by the player pet id, then tells OnAddPet
    /// listeners about it.
    /// </summary>
    public void AddPet(player_pet.row player_pet_row)
    {
        UnityEngine.Debug.Log(">>>>>>>>>  player_pet_row.id = " + player_pet_row.id);
        PetData petData = new PetData(player_pet_row, PetAscription.self);
        mPetDataList.Add(player_pet_row.id, petData);
        if (OnAddPet != null)
            OnAddPet.Invoke(petData);
    }

    /// <summary>
    /// Removes only the cached PetData; the table row and any team slots holding this pet stay as
    /// they are. Listeners are told even when the id was not present.
    /// </summary>
    public void RemovePet(int player_pet_id)
    {
        if (mPetDataList.ContainsKey(player_pet_id))
            mPetDataList.Remove(player_pet_id);
        if(OnRemovePet != null)
            OnRemovePet.Invoke(player_pet_id);
    }

    /// <summary>
    /// The counterpart of RemovePet: it removes the table row and tells SelfPlayerData, but leaves
    /// mPetDataList as it is.
    /// </summary>
    public void RemoveSelfPetCard(int id)
    {
        foreach (player_pet.row riw in mPlayerPetTable.GetAllTableRow())
        {
            if (riw.id == id)
            {
                mPlayerPetTable.RemoveRow(riw);
                break;
            }
        }
        PlayerDataService.Instance.SelfPlayerData.RemovePlayerPet(id);
    }
    #endregion

    #region Player Pet Team Func
    /// <summary>
    /// Runs when PlayerDataService finishes loading. It rebuilds the team dictionary from the
    /// locally loaded player_pet_team rows of the current account.
    /// </summary>
    private void OnLoadPlayerDataComplete()
    {
        TableService.Table playerPetTeamTable = InstanceService<TableService>.Instance.GetTable(typeof(player_pet_team));
        var playerPetData = playerPetTeamTable.GetCategory(PlayerDataService.Instance.AccountId);
        RefreshPlayerPetTeamData(playerPetData);
    }
    /// <summary>
    /// Send Player Pet Team Data //
    /// </summary>
    /// <param name="account_id"></param>
    public void GetPlayerPetTeamData(int account_id = 0)
    {
        // The reply arrives in OnGetPlayerPetTeamDataResponse, which hides the waiting box and
        // rebuilds the team dictionary from the returned rows.
        var data = new GetPlayerPetTeamDataRequest();
        data.IsWaitForResponse = true;
        NetworkService.Instance.SendServerMessage(data);
    }
    /// <summary>
    /// Save Player Pet Team Data //
    /// </summary>
    /// <param name="team_id"></param>
    /// <param name="playerPetTeamDataList"></param>
    public void SavePlayerPetTeamData(int team_id, int[] playerPetTeamDataList)
    {
        // The wait flag is set before sending, so the reply handler will accept the answer. The
        // team id and pet id array are stored so the reply coroutine can apply them to the local
        // team only if the server reports success.
        var packet = new SavePlayerPetTeamDataRequest();
        packet.team_id = team_id;
        packet.pet_id_list = playerPetTeamDataList;
        packet.IsWaitForResponse = true;
        mIsWaitSavePlayerPetTeamDataResponse = true;
        // The third argument is true only while a TeachService exists and reports that teaching is
        // in progress.
        NetworkService.Instance.SendServerMessage(packet, true, !InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching());
        // Only the array reference is stored, so if the caller changes the array before the reply
        // arrives, the changed contents are what get applied.
        mChangePlayerPetTeamData = playerPetTeamDataList;
        mChangePlayerTeamID = team_id;
    }
    public void OnGetPlayerPetTeamDataResponse(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        GetPlayerPetTeamDataResponse response = (GetPlayerPetTeamDataResponse)mo;
        RefreshPlayerPetTeamData(response.playerPetTeamRows);
    }
    /// <summary>
    /// The existing dictionary is cleared and reused. Rows are keyed by team_id, so a refresh whose
    /// rows lack ArenaTeamIndex drops the arena team, after which SendGetArenaTeam will ask for it
    /// again.
    /// </summary>
    private void RefreshPlayerPetTeamData(System.Collections.IEnumerable playerPetTeamRows)
    {
        if (mPlayerPetTeamData == null)
            mPlayerPetTeamData = new CyterixSTL.Dictionary<int, player_pet_team.row>();
        else
            mPlayerPetTeamData.Clear();
        var enumerator = playerPetTeamRows.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Each element is cast to a player_pet_team row, so the rows passed in must all be of
            // that type.
            player_pet_team.row riw = (player_pet_team.row)enumerator.Current;
            mPlayerPetTeamData.Add(riw.team_id, riw);
        }
        if (OnGetPlayerPetTeamData != null)
            OnGetPlayerPetTeamData();
    }
    public bool HasArenaTeam()
    {
        if (mPlayerPetTeamData == null)
            return false;
        return mPlayerPetTeamData.ContainsKey(ArenaTeamIndex);
    }
    /// <summary>
    /// The arena team is requested only when it is not cached. Its reply goes to
    /// OnGetArenaTeamResponse.
    /// </summary>
    public void SendGetArenaTeam()
    {
        if (HasArenaTeam())
            return;

        GetArenaTeamRequest packet = new GetArenaTeamRequest();
        NetworkService.Instance.SendServerMessage(packet);
    }
    /// <summary>
    /// A null row is ignored, and so is any row that arrives while an arena team is already stored,
    /// so the first arena row is kept until a refresh clears the dictionary.
    /// </summary>
    public void AddArenaTeam(player_pet_team.row player_pet_team_row)
    {
        if (player_pet_team_row == null || HasArenaTeam())
            return;

        if (mPlayerPetTeamData == null)
            mPlayerPetTeamData = new CyterixSTL.Dictionary<int, player_pet_team.row>();
        mPlayerPetTeamData.Add(ArenaTeamIndex, player_pet_team_row);
    }
    /// <summary>
    /// The reply is read with as, so a message of another type only hides the waiting box and
    /// changes nothing.
    /// </summary>
    private void OnGetArenaTeamResponse(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);

        GetArenaTeamResponse response = mo as GetArenaTeamResponse;
        if (response == null)
            return;

        AddArenaTeam(response.player_pet_team_row);
    }
    /// <summary>
    /// 從隊伍裡移除petData
    /// </summary>
    /// <param name="petData"></param>
    private void RemoveTeamMember(PetData petData)
    {
        // Matching slots are set to null by reference comparison instead of being removed, so
        // every team keeps its slot keys 1 to 6. This needs the team dictionary to exist and every
        // Members dictionary to hold all six keys, because the indexer is used.
        foreach (var team in mPlayerPetTeamData.Values)
        {
            Dictionary<int, PetData> members = team.Members;
            for (int i = 1; i <= TeamMemberCount; i++)
                if (members[i] == petData)
                    members[i] = null;
        }
    }
    /// <summary>
    /// When the team id is missing, an empty row with that id is created and stored. Calling this
    /// with ArenaTeamIndex therefore makes HasArenaTeam report true from then on.
    /// </summary>
    public CyterixSTL.Dictionary<int, PetData> GetPlayerTeam(int teamID)
    {
        player_pet_team.row peaTeam;
        if (mPlayerPetTeamData.ContainsKey(teamID))
            peaTeam = mPlayerPetTeamData[teamID];
        else
        {
            peaTeam = new player_pet_team.row();
            peaTeam.team_id = teamID;
            mPlayerPetTeamData.Add(teamID, peaTeam);
        }
        return peaTeam.Members;
    }
    /// <summary>
    /// Searches every stored team, the arena team included, so a pet in any team is reported as a
    /// member.
    /// </summary>
    public bool IsTeamOfMember(PetData petData)
    {
        foreach (var team in mPlayerPetTeamData.Values)
            if (team.Members.ContainsValue(petData))
                return true;
        return false;
    }
    /// <summary>
    /// Compares against the table pet id; ReinforcePet passes PetRow.id here, not the player pet
    /// id.
    /// </summary>
    public bool IsMainStoryPet(int petId)
    {
        for (int i = 0; i < mMainStoryPetIds.Length; i++)
            if (mMainStoryPetIds[i] == petId)
                return true;
        return false;
    }
    /// <summary>
    /// Looks up by player pet id and returns null when the player does not own that id.
    /// </summary>
    public PetData GetPetData(int petID)
    {
        if (PetDataList.ContainsKey(petID))
            return PetDataList[petID];
        else
            return null;
    }
    /// <summary>
    /// Replies that arrive when no save is pending are ignored. Stopping by name before starting
    /// keeps a single processing coroutine, and a newer reply restarts it with the newer message.
    /// </summary>
    private void OnSavePlayerPetTeamDataResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitSavePlayerPetTeamDataResponse)
            return;
        StopCoroutine("SavePlayerPetTeamDataResponse");
        StartCoroutine("SavePlayerPetTeamDataResponse", mo);
    }
    private IEnumerator SavePlayerPetTeamDataResponse(CyterixMessageObject mo)
    {
        // Returning false from the coroutine simply waits one frame. Processing holds until
        // NetworkService has received all messages, then allows main message processing and waits
        // until processing may start.
        while (!NetworkService.Instance.AllMessageRecive) { yield return false; }
        mIsWaitSavePlayerPetTeamDataResponse = false;
        NetworkService.Instance.CanMainMsgProcess = true;
        while (!NetworkService.Instance.CanStartProcessMsg) { yield return false; }
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        SavePlayerPetTeamDataResponse response = (SavePlayerPetTeamDataResponse)mo;
        // On success the stored ids fill slots 1 onward: for team 2 with ids {5, 9}, slot 1 gets
        // pet 5 and slot 2 gets pet 9. Ids not owned become null, and slots past the array length
        // keep their old pets. On failure nothing changes locally.
        if (response.isSuccess)
        {
            var petTeam = GetPlayerTeam(mChangePlayerTeamID);
            for (int i = 0; i < mChangePlayerPetTeamData.Length; i++)
            {
                petTeam[i + 1] = GetPetData(mChangePlayerPetTeamData[i]);
            }
            InstanceService<StageService>.Instance.RefreshAdventurePreparation();
        }
    }

    #endregion

    #region Misc

    /// <summary>
    /// Counts the owned pets whose PetRow.id equals the given id, that is, how many player pets
    /// share that pet row.
    /// </summary>
    public int GetPlayerPetCount(int petID)
    {
        int count = 0;
        foreach (var pet in PetDataList.Values)
        {
            if (pet.PetRow.id == petID)
                count++;
        }
        return count;
    }
    /// <summary>
    /// Uses &gt;=, so a player who holds exactly the maximum number of pets is already at the
    /// limit.
    /// </summary>
    public bool IsPlayerPetLimit()
    {
        return PetDataList.Count >= PlayerDataService.Instance.SelfPlayerData.PlayerMaxPetCount;
    }
    /// <summary>
    /// Takes a comma-separated list of player pet ids. Ids the player does not own are skipped.
    /// </summary>
    public void UpgradePetAttitude(string pets)
    {
        int[] ids = CyterixConvert.ToIntArray(pets, ',');
        for (int i = 0; i < ids.Length; i++)
        {
            var pet = GetPetData(ids[i]);
            if (pet != null)
                pet.UpgradeAttitude();
        }
    }
    #endregion

    #region Petguid
    /// <summary>
    /// A value type, so code that changes an entry of PetIds must write the copy back, as
    /// ViewedNewPet does.
    /// </summary>
    public struct PlayerPetGuide
    {
        public int pet_id;
        public bool is_viewed;

        public PlayerPetGuide(int pet_id, bool is_viewed = false)
        {
            this.pet_id = pet_id;
            this.is_viewed = is_viewed;
        }
    }


    /// <summary>
    /// Loaded once from the pet_record option, keyed by the server prefix followed by the account
    /// id, and then cached. Every stored id is loaded as already viewed, so only ids added during
    /// this session can count as new.
    /// </summary>
    public CyterixSTL.List<PlayerPetGuide> PetIds
    {
        get
        {
            if (mPetIds != null)
                return mPetIds;

            mPetIds = new CyterixSTL.List<PlayerPetGuide>();
            string petInfo = OptionService.Instance.GetOption<string>(
                LoginService.Instance.SelectedGameSV.GetSVIdForOption() + PlayerDataService.Instance.AccountId.ToString(), OptionService.Option.pet_record,
                string.Empty);
            if (string.IsNullOrEmpty(petInfo))
                return mPetIds;

            // Each comma-separated entry becomes one viewed entry; for example the string "3,8"
            // gives ids 3 and 8, both marked viewed.
            string[] datas = petInfo.Split(',');
            for (int i = 0, count = datas.Length; i < count; i++)
            {
                mPetIds.Add(new PlayerPetGuide(CyterixConvert.ToInt(datas[i]), true));
            }
            return mPetIds;
        }
    }

    /// <summary>
    /// 是否第一次購買此卡
    /// </summary>
    /// <param name="pet_id"></param>
    /// <returns></returns>
    public bool IsNewPet(int pet_id)
    {
        // An id that was never recorded counts as new. An id added during this session stays new
        // until ViewedNewPet is called, and becomes viewed on the next load.
        var count = PetIds.Count;
        for (int i = 0; i < count; i++)
        {
            var temp = PetIds[i];
            if (temp.pet_id == pet_id)
                return !temp.is_viewed;
        }

        return true;
    }

    /// <summary>
    /// Changes only the in-memory list. Nothing needs saving, because stored ids are always loaded
    /// as viewed.
    /// </summary>
    public void ViewedNewPet(int pet_id)
    {
        var count = PetIds.Count;
        for (int i = 0; i < count; i++)
        {
            var temp = PetIds[i];
            if (temp.pet_id == pet_id)
            {
                temp.is_viewed = true;
                PetIds[i] = temp;
                break;
            }
        }
    }

    /// <summary>
    /// Ignores ids already in the list. Otherwise it adds the id as not viewed and appends it to
    /// the stored option string: a stored "3" plus 8 becomes "3,8", and an empty string plus 8
    /// becomes "8".
    /// </summary>
    public void AddNewPetId(int pet_id)
    {
        var count = PetIds.Count;
        for (int i = 0; i < count; i++)
        {
            var temp = PetIds[i];
            if (temp.pet_id == pet_id)
            {
                return;
            }
        }
        PetIds.Add(new PlayerPetGuide(pet_id));
        // The key is built the same way as in the PetIds getter: the server prefix followed by the
        // account id, joined as text.
        string key = LoginService.Instance.SelectedGameSV.GetSVIdForOption() + PlayerDataService.Instance.AccountId;
        string petInfo = OptionService.Instance.GetOption<string>(key, OptionService.Option.pet_record, string.Empty);
        petInfo += ((string.IsNullOrEmpty(petInfo) ? string.Empty : ",") + pet_id);
        OptionService.Instance.SetOption<string>(key, OptionService.Option.pet_record, petInfo);
    }
    #endregion

    #region Pet Summary Stats
    /// <summary>
    /// Sends the queued skill upgrades of one pet. It returns false when nothing is queued or when
    /// no network service exists. The queue is cleared only when the reply coroutine finishes.
    /// </summary>
    public bool SaveAddSkillLevel(PetData petData)
    {
        if (petData.AddSkillLevelPack == null || petData.AddSkillLevelPack.Count == 0)
            return false;

        if (!InstanceService<INetworkService>.IsNull())
        {
            AddPlayerPetSkillRequest packet = new AddPlayerPetSkillRequest();
            packet.player_pet_id = petData.PlayerPetID;
            packet.addSkills = petData.AddSkillLevelPack.ToArray();
            packet.IsWaitForResponse = true;
            // Without this flag OnSaveAddSkillLevelResponse ignores the reply.
            mIsWaitAddPlayerPetSkillResponse = true;
            NetworkService.Instance.SendServerMessage(packet, true, !InstanceService<TeachService>.IsNull() && TeachService.Instance.IsTeaching());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Follows the same single-coroutine pattern as the team save reply: replies are ignored unless
    /// a skill save is pending.
    /// </summary>
    private void OnSaveAddSkillLevelResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitAddPlayerPetSkillResponse)
            return;
        StopCoroutine("SaveAddSkillLevelResponse");
        StartCoroutine("SaveAddSkillLevelResponse", mo);
    }
    private IEnumerator SaveAddSkillLevelResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
            yield return false;
        mIsWaitAddPlayerPetSkillResponse = false;
        NetworkService.Instance.CanMainMsgProcess = true;
        while (!NetworkService.Instance.CanStartProcessMsg)
            yield return false;
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        AddPlayerPetSkillResponse response = (AddPlayerPetSkillResponse)mo;
        if (response != null)
        {
            CyterixDebug.Log(CyterixDebug.Type.DEAL_MSG, CyterixDebug.Level.DEBUG, "PlayerPetService : OnSaveAddSkillLevel => error_code = " + response.error_code);
            // The error string is parsed into integers. Element 0 is the code, with 0 meaning
            // success, and any further elements carry data for that code.
            var error_code = CyterixConvert.ToIntArray(response.error_code, ',');
            // use_count holds skill points spent locally but not yet committed. It is committed
            // after the reply, unless the revert has reduced it.
            PlayerResource playerSkillPoint = PlayerDataService.Instance.GetPlayerResource(ResourceType.skill_point);
            PetData petData = GetPetData(response.player_pet_id);
            if (error_code[0] == 0)
            {
                petData.PlayerPetRow.SaveLevelBonus();
                if (OnPetSkillUp != null)
                    OnPetSkillUp(petData.PetId);
            }
            else
            {
                // The queued upgrades are rolled back and refunded first, so the error-specific
                // fixups below work on the reverted pet.
                RevertPetSkillLevelAndRefund(petData, playerSkillPoint, response.addSkills, error_code);
                ErrorType errorType = (ErrorType)error_code[0];
                if (error_code.Length > 1)
                {
                    switch (errorType)
                    {
                        case ErrorType.PlayerPetDoesNotExist:
                            RemovePet(error_code[1]);
                            break;
                        // Expects at least three values: the code, the server's skill point count,
                        // and the new value for the remaining-skill-point field.
                        case ErrorType.SkillPointNotEnough:
                            PlayerDataService.Instance.SetSelfResource(ResourceType.skill_point, error_code[1]);
                            PlayerDataService.Instance.SelfPlayerData.PlayerMisc._skill_point_remain = error_code[2];
                            break;
                        case ErrorType.CoinNotEnoughError:
                            PlayerDataService.Instance.SetSelfResource(ResourceType.coin, error_code[1]);
                            break;
                        case ErrorType.PetLevelNotEnough:
                            petData.Level = error_code[1];
                            if (OnErrorChange != null)
                                OnErrorChange(ErrorType.PetLevelNotEnough, petData);
                            break;
                    }
                }
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(error_code[0]), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }

            // For example, with two queued upgrades use_count is 2. On success both points are
            // consumed. On a revert other than SkillPointNotEnough, use_count drops to 0 and
            // nothing is consumed.
            if (playerSkillPoint.use_count > 0)
            {
                PlayerDataService.Instance.ConsumeSelfResource(ResourceType.skill_point, playerSkillPoint.use_count);
                playerSkillPoint.use_count = 0;
            }

            petData.AddSkillLevelPack.Clear();
        }
    }
    /// <summary>
    /// Every positive entry of addSkills is cast to a skill type; that skill level is lowered by
    /// one and its upgrade cost is added to a coin refund. Zero or negative entries are skipped,
    /// and a skill that appears twice is lowered twice.
    /// </summary>
    public void RevertPetSkillLevelAndRefund(PetData petData, PlayerResource playerResource, int[] addSkills, int[] error_code)
    {
        int refund = 0;
        for (int i = 0; i < addSkills.Length; i++)
        {
            if (addSkills[i] > 0)
            {
                PetData.PetSkillType petSkillType = (PetData.PetSkillType)addSkills[i];
                switch (petSkillType)
                {
                    case PetData.PetSkillType.atk_skill:
                        petData.PlayerPetRow.atk_skill_level -= 1;
                        refund += petData.GetAddSkillLevelRequireCost(PetData.PetSkillType.atk_skill);
                        break;
                    case PetData.PetSkillType.magic_skill:
                        petData.PlayerPetRow.magic_skill_level -= 1;
                        refund += petData.GetAddSkillLevelRequireCost(PetData.PetSkillType.magic_skill);
                        break;
                    case PetData.PetSkillType.buff_skill:
                        petData.PlayerPetRow.buff_skill_level -= 1;
                        refund += petData.GetAddSkillLevelRequireCost(PetData.PetSkillType.buff_skill);
                        break;
                    case PetData.PetSkillType.ultra_skill:
                        petData.PlayerPetRow.ultra_skill_level -= 1;
                        refund += petData.GetAddSkillLevelRequireCost(PetData.PetSkillType.ultra_skill);
                        break;
                }
            }

        }
        if (refund > 0)
            PlayerDataService.Instance.AddSelfResource(ResourceType.coin, refund);

        // For SkillPointNotEnough the handler sets the skill point count from the server, so
        // use_count is not reduced here. Otherwise it drops by one for each positive entry; three
        // upgrades reduce it by 3.
        if (error_code == null || error_code[0] != (int)ErrorType.SkillPointNotEnough)
        {
            int total_resource_cost = 0;
            for (int i = 0; i < addSkills.Length; i++)
                if (addSkills[i] > 0)
                    total_resource_cost++;
            playerResource.use_count -= total_resource_cost;
        }

        // Level bonuses are worked out again from the pet row after the levels have been lowered.
        petData.PlayerPetRow.ReUpdateLevelBonus(petData.PetRow);

        // Only a caller that passes null error codes while the teaching mission runs gets the
        // queue cleared here. The reply coroutine clears it on its own.
        if (error_code == null && StageService.Instance.IsStartTeachMission())
        {
            petData.AddSkillLevelPack.Clear();
        }
    }
    #endregion

    #region Pet Reinforce
    /// <summary>
    /// Checks run in order: are all targeted stats at the top, are the feed pets allowed, is there
    /// enough coin. Coin is then deducted locally before sending, and an error reply refunds it
    /// through ReinforceAndExceedErrorProcess.
    /// </summary>
    public void ReinforcePet(PetData srcPet, CyterixSTL.List<PetData> feedPets, ReinforceType type)
    {
        reinforce_level.row[] rows = null;
        switch (type)
        {
            case ReinforceType.all:
                // The all type checks the current row of each of the five stats, in the order hp,
                // atk, matk, def, spd.
                rows = new reinforce_level.row[5]
                {
                        PetService.Instance.GetReinforceLevelRow(ReinforceType.hp, srcPet.PlayerPetRow.GetReinforceLevel(ReinforceType.hp)),
                        PetService.Instance.GetReinforceLevelRow(ReinforceType.atk, srcPet.PlayerPetRow.GetReinforceLevel(ReinforceType.atk)),
                        PetService.Instance.GetReinforceLevelRow(ReinforceType.matk, srcPet.PlayerPetRow.GetReinforceLevel(ReinforceType.matk)),
                        PetService.Instance.GetReinforceLevelRow(ReinforceType.def, srcPet.PlayerPetRow.GetReinforceLevel(ReinforceType.def)),
                        PetService.Instance.GetReinforceLevelRow(ReinforceType.spd, srcPet.PlayerPetRow.GetReinforceLevel(ReinforceType.spd))
                };
                break;
            default:
                rows = new reinforce_level.row[1] { PetService.Instance.GetReinforceLevelRow(type, srcPet.PlayerPetRow.GetReinforceLevel(type)) };
                break;
        }
        // Counts the rows that are both at the max level of their stage and at the pet's max
        // stage. Rows missing from the max-level maps are skipped, not counted, so they keep
        // reinforcement allowed. With all, five topped rows block the request, while four let it
        // go on.
        int reachTop = 0;
        for (int i = 0; i < rows.Length; i++)
        {
            if (rows[i] == null || !PetService.Instance.ReinforceStageMaxLevelMap.ContainsKey(rows[i].type)
                || !PetService.Instance.ReinforceStageMaxLevelMap[rows[i].type].ContainsKey(rows[i].stage))
                continue;
            reinforce_level.row maxRow = PetService.Instance.ReinforceStageMaxLevelMap[rows[i].type][rows[i].stage];
            if (maxRow == null)
                continue;
            if (rows[i].level >= maxRow.level && rows[i].stage >= srcPet.PlayerPetRow.GetReinforceMaxStage(rows[i].type))
                reachTop++;
        }
        if (reachTop >= rows.Length)
        {
            InstanceService<GameMessageBox>.Instance.Show(TextService.Instance.GetText(TextConfig.ReinforceReachmax), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        // Null entries are skipped. The first disallowed feed pet stops the whole request with its
        // message, checked in the order main pet, story pet, team member.
        for (int i = 0; i < feedPets.Count; i++)
        {
            if (feedPets[i] == null)
                continue;
            if (IsMainPet(feedPets[i].PlayerPetID))
            {
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.CanNotUseMainPet), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
            else if (IsMainStoryPet(feedPets[i].PetRow.id))
            {
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.CanNotUseMainStoryPet), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
            else if (IsTeamOfMember(feedPets[i]))
            {
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.CanNotUseMemberOfTeam), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }

        // The cost is based on feedPets.Count, which includes null entries.
        int costCoin = srcPet.GetReinforceNeedResource(feedPets.Count, type);
        if (PlayerDataService.Instance.SelfPlayerData.Coin < costCoin)
        {
            InstanceService<GameMessageBox>.Instance.Show(
                TextService.Instance.GetText(TextConfig.Not_Enough_Gold_For_No_Transform_Stage_3)
                , GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning,
                InstanceService<TransactionService>.Instance.OnBuyCoin, null, ActiveFuctionType.buycoin);
            return;
        }

        PlayerDataService.Instance.ConsumeSelfResource(ResourceType.coin, costCoin);
        if (!InstanceService<INetworkService>.IsNull())
        {
            ReinforcePlayerPetRequest packet = new ReinforcePlayerPetRequest();
            packet.src_player_pet_id = srcPet.PlayerPetID;
            // Only non-null feed pets are sent, by player pet id.
            System.Collections.Generic.List<int> feedIds = new System.Collections.Generic.List<int>();
            for (int i = 0; i < feedPets.Count; i++)
                if (feedPets[i] != null)
                    feedIds.Add(feedPets[i].PlayerPetID);
            packet.feed_player_pet_ids = feedIds.ToArray();
            packet.reinforce_type = type;
            NetworkService.Instance.SendServerMessage(packet);
        }
    }
    /// <summary>
    /// On success the returned levels and experience overwrite the pet's arrays, and each consumed
    /// feed pet is removed from the table, the pet list and every team. On failure the cost charged
    /// locally is worked out again and refunded. OnReinforce is called in both cases.
    /// </summary>
    public void OnReinforcePetResponse(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        ReinforcePlayerPetResponse response = (ReinforcePlayerPetResponse)mo;
        if (response != null)
        {
            PetData petData = null;
            CyterixDebug.Log(CyterixDebug.Type.DEAL_MSG, CyterixDebug.Level.DEBUG, "PlayerPetService : OnReinforcePetResponse => error_code = " + response.error_code);
            var error_code = CyterixConvert.ToIntArray(response.error_code, ',');
            // Success is decided by the raw string being "0", while the callback's isError uses
            // the first parsed value.
            if (response.error_code.Equals("0"))
            {
                petData = GetPetData(response.src_player_pet_id);
                int[] levels = petData.GetReinforceLevels();
                int[] exps = petData.GetReinforceExps();
                switch (response.reinforce_type)
                {
                    case ReinforceType.all:
                        // For all, the server arrays are read in the same order as the pet's own
                        // level and experience arrays.
                        for (int i = 0; i < levels.Length; i++)
                        {
                            levels[i] = response.reinforce_levels[i];
                            exps[i] = response.reinforce_exps[i];
                        }
                        break;
                    default:
                        // Single stat types map to array index value minus 1, so the single types
                        // start at 1; a type whose value is 2 writes index 1.
                        int index = (int)response.reinforce_type - 1;
                        levels[index] = response.reinforce_levels[0];
                        exps[index] = response.reinforce_exps[0];
                        break;
                }
                petData.SetReinforceElement(levels, exps);

                int length = response.feed_player_pet_ids == null ? 0 : response.feed_player_pet_ids.Length;
                for (int i = 0; i < length; i++)
                {
                    PetData pet = GetPetData(response.feed_player_pet_ids[i]);
                    if (pet != null)
                    {
                        // Removal goes table row, then pet list, then team slots, then
                        // notification. Listeners therefore see the pet already gone from every
                        // collection.
                        mPlayerPetTable.RemoveRow(pet.PlayerPetRow);
                        PetDataList.Remove(response.feed_player_pet_ids[i]);

                        //把要進化主力的從隊伍移除 //
                        RemoveTeamMember(pet);
                        if (OnRemovePet != null)
                            OnRemovePet.Invoke(pet.PlayerPetID);
                    }
                }
                if (OnPetStrengthen != null)
                    OnPetStrengthen.Invoke(petData.PetId);
            }
            else
            {
                PetData src_pet = GetPetData(response.src_player_pet_id);
                if (src_pet == null)
                    CyterixDebug.Log(CyterixDebug.Type.DEAL_MSG, CyterixDebug.Level.DEBUG, "PlayerPetService : OnReinforcePetResponse => srcPet is null !!!!");
                int feedCount = response.feed_player_pet_ids == null ? 0 : response.feed_player_pet_ids.Length;
                // Worked out again from the current pet and the number of returned feed ids. For
                // the refund to match the deduction, this must give the same value ReinforcePet
                // charged.
                int costCoin = src_pet == null ? 0 : src_pet.GetReinforceNeedResource(feedCount, response.reinforce_type);

                ReinforceAndExceedErrorProcess(error_code, ResourceType.coin, costCoin, src_pet);
            }
            if (OnReinforce != null)
                OnReinforce(error_code[0] > 0, petData, response.reinforce_type);
        }
    }
    /// <summary>
    /// Gated by the player having unlocked exceed/reset and by exactly one feed pet. Any error type
    /// not listed in the switch, not only None, falls through to the coin check, the local
    /// deduction and the send.
    /// </summary>
    public void ExceedReinforceLimit(PetData srcPet, ReinforceType exceedType, CyterixSTL.List<PetData> feedPets)    // feedPets 現在只能單隻 //
    {
        if (!PlayerDataService.Instance.CanOpenFunction(ActiveFuctionType.exceed_reset_reinforce))
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.PlayerLevelNotEnough, false,
                PlayerDataService.Instance.GetOpenFunctionLevel(ActiveFuctionType.exceed_reset_reinforce)),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        if (feedPets == null || feedPets.Count != 1)
            return;

        ErrorType errorType = srcPet.IsCanExceedReinforce(exceedType, feedPets[0]);
        switch (errorType)
        {
            case ErrorType.ReachPetReinforceExceedMaxCount:
            case ErrorType.ReachPetReinforceExceedMaxStage:
            case ErrorType.CanNotUseMainPet:
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.CanNotUseMainPet), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            case ErrorType.CanNotUseMainStoryPet:
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.CanNotUseMainStoryPet), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            case ErrorType.CanNotUseMemberOfTeam:
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.CanNotUseMemberOfTeam), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            case ErrorType.NotTheSameRaceOrGrade:
                // For this error the message box shows the enum name and its number as plain text.
                InstanceService<GameMessageBox>.Instance.Show(errorType.ToString() + "," + (int)errorType, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            default:
                int costCoin = srcPet.GetExceedReinforceNeedResource(exceedType, feedPets);
                if (costCoin > PlayerDataService.Instance.SelfPlayerData.Coin)
                {
                    InstanceService<GameMessageBox>.Instance.Show(
                        TextService.Instance.GetText(TextConfig.Not_Enough_Gold_For_No_Transform_Stage_3)
                        , GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning,
                        InstanceService<TransactionService>.Instance.OnBuyCoin, null, ActiveFuctionType.buycoin);
                    break;
                }
                PlayerDataService.Instance.ConsumeSelfResource(ResourceType.coin, costCoin);
                if (!InstanceService<INetworkService>.IsNull())
                {
                    ExceedPlayerPetRequest packet = new ExceedPlayerPetRequest();
                    packet.exceed_type = exceedType;
                    packet.src_player_pet_id = srcPet.PlayerPetID;
                    packet.feed_player_pet_ids = new int[feedPets.Count];
                    for (int i = 0; i < feedPets.Count; i++)
                        packet.feed_player_pet_ids[i] = feedPets[i].PlayerPetID;

                    NetworkService.Instance.SendServerMessage(packet);
                }
                break;
        }     
    }
    /// <summary>
    /// Handled like the reinforce reply, except that on success the pet's max stage for the exceed
    /// type is raised before the levels are written, and every returned feed id is expected to be
    /// an owned pet.
    /// </summary>
    public void OnExceedReinforceLimit(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        ExceedPlayerPetResponse response = (ExceedPlayerPetResponse)mo;
        CyterixDebug.Log(CyterixDebug.Type.DEAL_MSG, CyterixDebug.Level.DEBUG, "PlayerOetService : OnExceedReinforceLimit => errror_code = " + response.error_code);
        var error_code = CyterixConvert.ToIntArray(response.error_code, ',');
        if (response != null)
        {
            PetData petData = null;
            if (response.error_code.Equals("0"))
            {
                petData = GetPetData(response.src_player_pet_id);
                // The stage limit is raised first, so later level updates and checks see the new
                // stage.
                petData.PlayerPetRow.addReinforceMaxStage(response.exceed_type);
                int[] levels = petData.GetReinforceLevels();
                int[] exps = petData.GetReinforceExps();
                switch (response.reinforce_type)
                {
                    case ReinforceType.all:
                        for (int i = 0; i < levels.Length; i++)
                        {
                            levels[i] = response.reinforce_levels[i];
                            exps[i] = response.reinforce_exps[i];
                        }
                        break;
                    default:
                        int index = (int)response.reinforce_type - 1;
                        levels[index] = response.reinforce_levels[0];
                        exps[index] = response.reinforce_exps[0];
                        break;
                }
                petData.SetReinforceElement(levels, exps);
                if (response.feed_player_pet_ids != null && response.feed_player_pet_ids.Length > 0)
                {
                    for (int i = 0; i < response.feed_player_pet_ids.Length; i++)
                    {
                        PetData pet = GetPetData(response.feed_player_pet_ids[i]);

                        mPlayerPetTable.RemoveRow(pet.PlayerPetRow);
                        PetDataList.Remove(response.feed_player_pet_ids[i]);

                        //把要進化主力的從隊伍移除 //
                        RemoveTeamMember(pet);
                        if (OnRemovePet != null)
                            OnRemovePet.Invoke(pet.PlayerPetID);
                    }
                }
                if (OnPetExceed != null)
                    OnPetExceed.Invoke(petData.PetId);
            }
            else
            {
                if (error_code != null && error_code.Length > 0)
                {
                    PetData src_pet = GetPetData(response.src_player_pet_id);
                    // Works out the cost again from the first returned feed pet, matching the
                    // single-feed rule of ExceedReinforceLimit, then refunds it.
                    int exceedCost = src_pet.GetExceedReinforceNeedResource(response.exceed_type, new CyterixSTL.List<PetData>() { GetPetData(response.feed_player_pet_ids[0]) });
                    ReinforceAndExceedErrorProcess(error_code, ResourceType.coin, exceedCost, src_pet);
                }
            }
            if (OnExceedReinforce != null)
                OnExceedReinforce(error_code[0] > 0, petData, response.exceed_type, response.reinforce_type);
        }
    }

    /// <summary>
    /// Gated by the same unlock as exceed. It needs IsCanResetReinforce to return None and enough
    /// gem. Gem is deducted locally before sending and refunded by the error process if the server
    /// rejects the request.
    /// </summary>
    public void ResetReinforce(PetData srcPet)
    {
        if (!PlayerDataService.Instance.CanOpenFunction(ActiveFuctionType.exceed_reset_reinforce))
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.PlayerLevelNotEnough, false,
                PlayerDataService.Instance.GetOpenFunctionLevel(ActiveFuctionType.exceed_reset_reinforce)), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        ErrorType errorType = srcPet.IsCanResetReinforce();
        if (errorType != ErrorType.None)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)errorType), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        int costGem = srcPet.GetResetReinforceNeedResource();
        if (costGem > PlayerDataService.Instance.SelfPlayerData.Gem)
        {
            InstanceService<GameMessageBox>.Instance.Show(
                TextService.Instance.GetText(TextConfig.Not_enough_Gem_for_Pet_Reinforce),
                GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning,
                InstanceService<TransactionService>.Instance.OnBuyGem);
            return;
        }

        PlayerDataService.Instance.ConsumeSelfResource(ResourceType.gem, costGem);
        if (!InstanceService<INetworkService>.IsNull())
        {
            ResetExceedPlayerPetRequest packet = new ResetExceedPlayerPetRequest();
            packet.src_player_pet_id = srcPet.PlayerPetID;
            NetworkService.Instance.SendServerMessage(packet);
        }
    }
    /// <summary>
    /// On success the pet's stage is reset, each returned type's level is written at index type
    /// value minus 1, and its experience is set to 0. On failure the gem cost is refunded through
    /// the shared error process.
    /// </summary>
    public void OnResetReinforce(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        ResetExceedPlayerPetResponse response = (ResetExceedPlayerPetResponse)mo;
        if (response != null)
        {
            PetData petData = null;
            if (response.error_code.Equals("0"))
            {
                petData = GetPetData(response.src_player_pet_id);
                petData.ResetStage();
                int[] levels = petData.GetReinforceLevels();
                int[] exps = petData.GetReinforceExps();
                for (int i = 0; i < response.reinforce_types.Length; i++)
                {
                    levels[((int)response.reinforce_types[i]) - 1] = response.reinforce_levels[i];
                    exps[((int)response.reinforce_types[i]) - 1] = 0;
                }
                petData.SetReinforceElement(levels, exps);
                if (OnPetReExceed != null)
                    OnPetReExceed(petData.PetId);
            }
            else
            {
                PetData src_pet = GetPetData(response.src_player_pet_id);
                int costGem = src_pet.GetResetReinforceNeedResource();
                int[] error_code = CyterixConvert.ToIntArray(response.error_code, ',');
                ReinforceAndExceedErrorProcess(error_code, ResourceType.gem, costGem, src_pet);
            }
            if (OnResetReinforcePet != null)
                OnResetReinforcePet(!response.error_code.Equals("0"), petData);
        }
    }
    /// <summary>
    /// Refunds the locally deducted amount of the given resource, unless the error is not enough
    /// coin or gem; in that case the server count is set directly. Coin, gem and player-level
    /// errors show their own box and return. The other codes sync local state from the values after
    /// the code, then notify OnErrorChange with null and show the generic message.
    /// </summary>
    private void ReinforceAndExceedErrorProcess(int[] error_code, ResourceType type, int costCoin, PetData petData = null)
    {
        ErrorType errorType = (ErrorType)error_code[0];
        if (errorType != ErrorType.CoinNotEnoughError && errorType != ErrorType.GemNotEnoughError)
            PlayerDataService.Instance.AddSelfResource(type, costCoin);
        switch (errorType)
        {
            case ErrorType.CoinNotEnoughError:
                PlayerDataService.Instance.SetSelfResource(ResourceType.coin, error_code[1]);
                InstanceService<GameMessageBox>.Instance.Show(
                        TextService.Instance.GetText(TextConfig.Not_Enough_Gold_For_No_Transform_Stage_3)
                        , GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning,
                        InstanceService<TransactionService>.Instance.OnBuyCoin, null, ActiveFuctionType.buycoin);
                return;
            case ErrorType.ReachPetReinforceExceedMaxCount:
            case ErrorType.ReachPetReinforceExceedMaxStage:
            case ErrorType.NoPetReinforceExceedBefore:
                // Every value after the code forms the new stage limits: "code,1,2,3" gives {1, 2,
                // 3}.
                int[] stage = new int[error_code.Length - 1];
                for (int i = 1; i < error_code.Length; i++)
                    stage[i - 1] = error_code[i];
                if (petData != null)
                    petData.PlayerPetRow.SetReinLimit(stage);
                break;
            case ErrorType.PlayerLevelNotEnough:
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)ErrorType.PlayerLevelNotEnough, false,
                    PlayerDataService.Instance.GetOpenFunctionLevel(ActiveFuctionType.exceed_reset_reinforce)), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            case ErrorType.PlayerPetDoesNotExist:
                // Every value after the code is treated as a player pet id to drop from the pet
                // list.
                for (int i = 1; i < error_code.Length; i++)
                    RemovePet(error_code[i]);
                break;
            // Expects six values: the code and then the levels of hp, atk, matk, def and spd, in
            // that order.
            case ErrorType.ReinforceReachMaxLevel:
                if (petData == null)
                    break;
                petData.PlayerPetRow.SetReinforceLevel(ReinforceType.hp, error_code[1]);
                petData.PlayerPetRow.SetReinforceLevel(ReinforceType.atk, error_code[2]);
                petData.PlayerPetRow.SetReinforceLevel(ReinforceType.matk, error_code[3]);
                petData.PlayerPetRow.SetReinforceLevel(ReinforceType.def, error_code[4]);
                petData.PlayerPetRow.SetReinforceLevel(ReinforceType.spd, error_code[5]);
                break;
            case ErrorType.CanNotUseMainPet:
                PlayerDataService.Instance.SelfPlayerData.MainPetId = error_code[1];
                if (PlayerDataService.Instance.OnChangeMainPetNickName != null)
                    PlayerDataService.Instance.OnChangeMainPetNickName();
                break;
            // Expects eight values: the code, the team id, and six pet ids;
            // "code,2,11,12,13,14,15,16" sets team 2 pet1_id to 11 through pet6_id to 16. The team
            // id must already be in the dictionary.
            case ErrorType.CanNotUseMemberOfTeam:
                player_pet_team.row updatePTData = mPlayerPetTeamData[error_code[1]];
                updatePTData.pet1_id = error_code[2];
                updatePTData.pet2_id = error_code[3];
                updatePTData.pet3_id = error_code[4];
                updatePTData.pet4_id = error_code[5];
                updatePTData.pet5_id = error_code[6];
                updatePTData.pet6_id = error_code[7];
                break;
            case ErrorType.GemNotEnoughError:
                PlayerDataService.Instance.SetSelfResource(ResourceType.gem, error_code[1]);
                InstanceService<GameMessageBox>.Instance.Show(
                        TextService.Instance.GetText(TextConfig.Not_enough_Gem_for_Pet_Reinforce)
                        , GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning,
                        InstanceService<TransactionService>.Instance.OnBuyGem, null, ActiveFuctionType.buycoin);
                return;
        }
        if (OnErrorChange != null)
            OnErrorChange(errorType, null);
        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(error_code[0]), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
    }
    #endregion

    #region Pet Force
    /// <summary>
    /// Adds up the five stats, the power of each skill, and each skill level times its config
    /// weight. Skill levels are updated first so the stats are current. A null pet counts as 0, and
    /// the weights are read from config on every call.
    /// </summary>
    public int GetForce(PetData pet)
    {
        if (pet == null)
            return 0;
        pet.UpdatePetSkillLevel();

        int abilityForce = pet.Hp + pet.Atk + pet.MAtk + pet.Def + pet.Speed;
        int skillForce = GetPower(pet, PetData.PetSkillType.atk_skill, pet.PetRow.AtkSkillRow) +
            GetPower(pet, PetData.PetSkillType.magic_skill, pet.PetRow.MagicSkillRow) +
            GetPower(pet, PetData.PetSkillType.buff_skill, pet.PetRow.BuffSkillRow) +
            GetPower(pet, PetData.PetSkillType.ultra_skill, pet.PetRow.UltraSkillRow);
        int atkSkillForPer = pet.PlayerPetRow.atk_skill_level * MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Force_Param_ATK_Skill);
        int magicSkillForPer = pet.PlayerPetRow.magic_skill_level * MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Force_Param_Magic_Skill);
        int buffSkillForPer = pet.PlayerPetRow.buff_skill_level * MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Force_Param_Buff_Skill);
        int ultraSkillForPer = pet.PlayerPetRow.ultra_skill_level * MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Force_Param_Ultra_Skill);
        return abilityForce + skillForce + atkSkillForPer + magicSkillForPer + buffSkillForPer + ultraSkillForPer;
    }
    /// <summary>
    /// A pet or skill row that is missing gives 0. Otherwise the absolute power is multiplied by
    /// the row's count: a power of -30 with count 2 gives 60.
    /// </summary>
    private int GetPower(PetData petData, PetData.PetSkillType skillType, skill.row skillRow)
    {
        if (petData == null || skillRow == null)
            return 0;
        int power = petData.CalculateFinalSkiller(skillType, SkillShowType.power);
        return Math.Abs(power) * skillRow.count;
    }
    /// <summary>
    /// Null entries add 0 through the single-pet overload, and a null array gives 0.
    /// </summary>
    public int GetForce(PetData[] pets)
    {
        if (pets == null)
            return 0;
        int force = 0;
        for (int i = 0; i < pets.Length; i++)
            force += GetForce(pets[i]);
        return force;
    }
    /// <summary>
    /// Adds up slots 1 to 6 of the team. GetPlayerTeam creates and stores an empty team when the id
    /// is missing, and slots that are absent or hold null add nothing.
    /// </summary>
    public int GetForce(int team_id)
    {
        var teamData = GetPlayerTeam(team_id);
        int count = TeamMemberCount;      // 玩家隊員數量
        int force = 0;
        for (int i = 0; i < count; i++)
        {
            PetData petData;
            if (teamData != null && teamData.TryGetValue(i + 1, out petData))
                force += GetForce(petData);
        }

        return force;
    }
    #endregion

    #region New Player Pet Lock
    /// <summary>
    /// Player pet ids whose lock state should flip. AddChangePetLock toggles entries, so adding 5,
    /// then 7, then 5 leaves only 7.
    /// </summary>
    private CyterixSTL.List<int> mPetChangedLockList = new CyterixSTL.List<int>();
    public CyterixSTL.List<int> PetChangedLockList { get { return mPetChangedLockList; } }
    public void AddChangePetLock(int playerPetId)
    {
        if (!mPetChangedLockList.Contains(playerPetId))
            mPetChangedLockList.Add(playerPetId);
        else
            mPetChangedLockList.Remove(playerPetId);
    }
    public void ClearChangePetLockList() { mPetChangedLockList.Clear(); }
    /// <summary>
    /// Sends only when the list is not empty and a network service exists. The list is cleared
    /// right after sending, without waiting for the reply.
    /// </summary>
    public void ChangePlayerPetLock()
    {
        if (mPetChangedLockList.Count > 0 && !InstanceService<INetworkService>.IsNull())
        {
            LockPlayerPetRequest packet = new LockPlayerPetRequest();
            packet.player_pet_ids = mPetChangedLockList.ToArray();
            NetworkService.Instance.SendServerMessage(packet);
            ClearChangePetLockList();
        }
    }
    /// <summary>
    /// The reply only hides the waiting box; no local state changes.
    /// </summary>
    public void OnChangePlayerPetLock(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        LockPlayerPetResponse response = (LockPlayerPetResponse)mo;
        if (response != null)
        {

        }
    }
    #endregion
    #region Private Property
    #region 寵物資料
    /// <summary>
    /// Cached in OnConstructor; all reads and writes of player pet rows go through it.
    /// </summary>
    private TableService.Table mPlayerPetTable;
    /// <summary>
    /// Keyed by team id, with ArenaTeamIndex for the arena team. It stays null until the first
    /// refresh or arena row.
    /// </summary>
    private CyterixSTL.Dictionary<int, player_pet_team.row> mPlayerPetTeamData;
    /// <summary>
    /// Keyed by player pet id and built lazily through PetDataList.
    /// </summary>
    private CyterixSTL.Dictionary<int, PetData> mPetDataList;
    #endregion

    #region 寵物隊伍資訊
    /// <summary>
    /// Each flag is set when a request is sent and cleared by its reply coroutine. A reply that
    /// arrives while its flag is false is ignored.
    /// </summary>
    private bool mIsWaitSavePlayerPetTeamDataResponse;
    private bool mIsWaitAddPlayerPetSkillResponse;
    #endregion

    #region 其他設定
    /// <summary>
    /// 暫存準備要更換的隊伍資料, 用在OnSavePlayerPetTeamDataResponse確認是否更動成功 //
    /// </summary>
    private int[] mChangePlayerPetTeamData;
    /// <summary>
    /// The team id that goes with mChangePlayerPetTeamData. It is applied only when the save reply
    /// reports success.
    /// </summary>
    private int mChangePlayerTeamID;
    /// <summary>
    /// 0 means not yet loaded; see MaxPetLevel.
    /// </summary>
    private int mMaxPetLevel;
    /// <summary>
    /// Null until IsCanFeedFood parses the config, and indexed by star count minus 1.
    /// </summary>
    private int[] mPetStarUpgradeLevelLimmit;
    #endregion
    #endregion

    #region Pet Guide
    /// <summary>
    /// Null until PetIds is first read, then kept for the rest of the session.
    /// </summary>
    private CyterixSTL.List<PlayerPetGuide> mPetIds;
    #endregion
}
