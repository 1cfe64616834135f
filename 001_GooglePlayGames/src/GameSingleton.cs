/*
 * Registers the game-wide services under PROJECT_GAME: twenty-eight covering skills, pets, items,
 * player data, rewards, stages, transactions, friends, letters, arena and ads.
 * AnalyticsUnityService is added as well when the analytics flag is set.
 */
using UnityEngine;
using Cyterix;

[AddComponentMenu("Essential/GameSingleton")]
public class GameSingleton : CyterixService
{
    protected override void OnConstructor()
    {
        base.SetServiceType(Cyterix.ServiceType.PROJECT_GAME);
    }

    protected override void OnPreInit()
    {
        base.Register(typeof(SkillService));
        base.Register(typeof(ResourceService));
        base.Register(typeof(PickService));
        base.Register(typeof(ContestService));
        base.Register(typeof(RankingService));
        base.Register(typeof(PetService));
        base.Register(typeof(NpcPetService));
        base.Register(typeof(ItemService));
        base.Register(typeof(PlayerDataService));
        base.Register(typeof(PlayerGashaponService));
        base.Register(typeof(PlayerItemService));
        base.Register(typeof(PlayerPetService));
        base.Register(typeof(RewardService));
        base.Register(typeof(UiManageService));
        base.Register(typeof(SkillCardService));
        base.Register(typeof(PlayerSkillCardService));
        base.Register(typeof(TransactionService));
        base.Register(typeof(TransactionVerifyService));
        base.Register(typeof(StageService));
        base.Register(typeof(VipService));
        base.Register(typeof(PlayerAdventureService));
        base.Register(typeof(BattleContentService));
        base.Register(typeof(PlayerFriendService));
        base.Register(typeof(InviteCodeService));
        base.Register(typeof(PlayerLetterService));
        base.Register(typeof(TeachDialogService));
        base.Register(typeof(ArenaService));
        base.Register(typeof(ActiveAdService));

        // The flag comes from SingletonService.Instance, so that instance must already exist when
        // OnPreInit runs; otherwise this access fails instead of skipping analytics.
        if (SingletonService.Instance._UseAnalytics)
        {
            base.Register(typeof(AnalyticsUnityService));
        }
    }
}
