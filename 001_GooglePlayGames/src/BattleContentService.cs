/*
 * Holds the state a battle is set up from: the stage, the player team ID, the pets taking part,
 * the supporting friend and its leader pet, formula parameters built on first use, and the
 * speed-up rates. OnInit registers OnBattleStartResponse with SmartFoxService and reads the rates,
 * and OnCompDestroy removes the handler. BattleStartRequest sends the start request. Its response
 * either raises OnStartBattle with the friend ID from the server or shows the error text.
 * StartBattle switches to the battle scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cyterix;

public class BattleContentService : InstanceService<BattleContentService>
{
    public delegate void OnSelectBattleFriendFunPtr(PlayerFriendService.playerFriendBasicInfo basicInfo);
    public OnSelectBattleFriendFunPtr OnSelectBattleFriend;//選擇支援魔物後的表現回傳

    public delegate void OnStartBattleFunPtr(int battle_friend_id);
    public OnStartBattleFunPtr OnStartBattle;//要開始戰鬥的表現回傳

    RegionalLevel mRegional;
    float[] mAcceleratedRates;
    int mMaxAcceleratedIndex;

    PlayerFriendService.playerFriendBasicInfo mFriendInfo;//支援魔物的訊息

    public string LogComment = null; //測試

    public RegionalLevel RegionalType//關卡資料 
    {
        get { return mRegional; }
        set { mRegional = value; }
    }
    public int MaxAcceleratedIndex
    {
        get { return mMaxAcceleratedIndex; }
    }
    public float GetAcceleratedRate(int index)
    {
        // Out-of-range indices fall back to a rate of 1; with rates "1,1.5,2", index 2 gives 2 and
        // index 3 gives 1.
        if(index < 0 || index >= mAcceleratedRates.Length)
        {
            return 1;
        }

        return mAcceleratedRates[index];
    }
    public PlayerFriendService.playerFriendBasicInfo FriendInfo//好友資料
    {
        get { return mFriendInfo; }
    }

    public int NumberOfPetDie//死亡魔物的數量
    {
        get; set;
    }

    PetData mFriendBattlePet;//隊友的魔寵資料
    CyterixSTL.List<PetData> mPetDataList = new CyterixSTL.List<PetData>();//魔寵資料
    public CyterixSTL.List<PetData> BattlePetDataList//魔寵資料
    {
        get { return mPetDataList; }
    }
    public PetData FriendBattlePet//隊友魔寵的資料
    {
        get { return mFriendBattlePet; }
    }

    public void Clear()//清空戰鬥資料
    {
        // Only the pet list is emptied; the friend pet and friend info stay until UnSetFriendData.
        mPetDataList.Clear();
    }
    public void AddBattlePetData(PetData petData)//加入戰鬥的魔寵
    {
        mPetDataList.Add(petData);
    }
    public void AddFriendBattlePetData(PetData petData)//加入隊友魔寵
    {
        mFriendBattlePet = petData;
    }

    public void SetFriendData(PlayerFriendService.playerFriendBasicInfo frinedInfo)//設置好友資料
    {
        // The log reads frinedInfo.leader_pet.pet_id, so both the info and its leader pet must be
        // non-null here.
        CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Min, "BattleContentService : SetFriendData " + "=>Friend Account Id = " + frinedInfo.account_id + " petId = " +frinedInfo.leader_pet.pet_id+ "  leader pet = "+ frinedInfo.leader_pet);

        // The friend's leader pet is wrapped with PetAscription.self, so it joins the player's
        // side, and it replaces any earlier friend pet.
        PetData petData = new PetData(frinedInfo.leader_pet, PetAscription.self);
        mFriendBattlePet = petData;
        mFriendInfo = frinedInfo;
    }
    public void UnSetFriendData()//取消設置好友資料
    {
        mFriendBattlePet = null;
        mFriendInfo = null;
    }

    FormulaParameters mFormulaParas = null;//數值用的參數
    public FormulaParameters FormulaParas
    {
        get
        {
            // Built on first access and then reused, so the config values are read once per
            // service instance.
            if(mFormulaParas == null)
            {
                mFormulaParas = new FormulaParameters();
            }

            return mFormulaParas;
        }
    }
    

    int mBattlePlayerTeamID = 1;//進入戰鬥的隊伍ID
    public int BattlePlayerTeamID
    {
        get { return mBattlePlayerTeamID; }
        set { mBattlePlayerTeamID = value; }
    }

    public CyterixSTL.Dictionary<int, PetData> BattlePetDatas //取得戰鬥隊伍的PetDta資料
    {
        get
        {
            // The tutorial team ID selects the tutorial's team; any other ID, 1 by default, looks
            // up the player's own team.
            if (mBattlePlayerTeamID == TeachService.TeachMissionTeam)
            {
                return InstanceService<TeachService>.Instance.GetTeachBattleTeam();
            }
            else
            {
                return InstanceService<PlayerPetService>.Instance.GetPlayerTeam(mBattlePlayerTeamID);
            }
        }
    }

	protected override void OnInit()
    {
        // The handler is registered only if SmartFoxService exists; OnCompDestroy checks the same
        // condition before unregistering.
        if(!InstanceService<SmartFoxService>.IsNull())
        {
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_BATTLE_START.ConvertCustomEnum<MessageType>(), OnBattleStartResponse);
        }

        InitAccelerateRates();
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_BATTLE_START.ConvertCustomEnum<MessageType>(), OnBattleStartResponse);
        }
    }

    public void StartBattle(RegionalLevel regionalLevel)
    {
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Battle);
        mRegional = regionalLevel;

        LoadingService.Instance.Show(LoadingType.Circle, 0, false);
        LoadingService.Instance.SetLoadingText(0, "0");

        // The scene changes only when the battle scene is not already current, so calling this
        // inside a battle does not reload it.
        if (SceneService.Instance.CurrentScene != CustomSceneConfig.Battle.ConvertCustomEnum<SceneConfig>().ToString())
        {
            SceneService.Instance.ChangeScene(CustomSceneConfig.Battle.ConvertCustomEnum<SceneConfig>());
        }
    }

    public void BattleStartRequest(int battle_friend_id, bool isFriend)
    {
        // Without a network service nothing is sent and no response arrives, so OnStartBattle does
        // not fire.
        if (!InstanceService<INetworkService>.IsNull())
        {
            BattleStartRequest msg = new BattleStartRequest();
            msg.battle_friend_id = battle_friend_id;
            msg.is_friend = isFriend;

            NetworkService.Instance.SendServerMessage(msg);
        }

    }

    public void OnBattleStartResponse(CyterixMessageObject mo)
    {
        // The waiting box is hidden for every response, whether it succeeded or not.
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        BattleStartResponse msg = (BattleStartResponse)mo;
        if (msg != null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Min, "BattleContentService : OnBattleStartResponse => error_code = " + msg.error_code);
            // Error code 0 means success; any other code is shown as a warning box with the
            // matching message text and an OK button.
            if (msg.error_code == 0)
            {
                if (OnStartBattle != null)
                {
                    OnStartBattle(msg.battle_friend_id);
                }
            }
            else
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(msg.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }
    
    public void SelectBattleFriend(PlayerFriendService.playerFriendBasicInfo basicinfo)//選擇支援魔物
    {
        CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Min, "BattleContentService : SelectBattleFriend");
        if (OnSelectBattleFriend != null)
        {
            OnSelectBattleFriend(basicinfo);
        }
    }

    void InitAccelerateRates()
    {
        string rates = Singleton<MiscellaneousService>.Instance.GetValue<string>(MiscellaneousConfig.BattleRates);

        if (String.IsNullOrEmpty(rates))
        {
            // Without a configured value there are two speeds, normal at 1 and fast at 1.75.
            mMaxAcceleratedIndex = 1;
            mAcceleratedRates = new float[] { 1f, 1.75f };
            return;
        }

        var split = rates.Split(',');
        int count = split.Length;
        // The maximum index is set before the loop reuses count as its index; "1,abc,2" gives
        // rates {1, 0, 2} with max index 2.
        mMaxAcceleratedIndex = count - 1;
        mAcceleratedRates = new float[count];
        float val;
        for (count--; count >= 0; count--)
        {
            // Invariant culture makes "1.5" parse with a dot on every device locale; an entry that
            // fails to parse becomes rate 0.
            var ret = float.TryParse(split[count], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val);
            mAcceleratedRates[count] = ret ? val : 0; 
        }
    }
}
