/*
 * Makes the first living opponent pet attack a chosen seat on the player's side with a fixed
 * skill. The skill is built once in the constructor. AttackPet installs a ForceAttack delegate,
 * fills the pet's AP and subscribes OnAttack, which removes the delegate and the subscription
 * after the attack. The buff group id 1 is returned to the caller.
 */
using UnityEngine;
using Cyterix;
//怪物中我方中毒
public class AttackToPoison
{
    private skill.row mSkill;

    private int mBuffGroupId = 1;

    private BattlePetComp mAttackPetComp;

    public AttackToPoison()
    {
        // The skill is built in code rather than read from a table: it targets one enemy in front,
        // with hit and buff_hit of 1000 and the class's buff group.
        mSkill = new skill.row();
        mSkill.dummy_hit = DummyLocation.Camera_front_body;
        mSkill.fx_hurt = "p_e_hit013";
        mSkill.buff_group_id = mBuffGroupId;

        mSkill.target = skill.Target.enemy;
        mSkill.direction = skill.Direction.front;
        mSkill.range = skill.Range.one;
        mSkill.count = 1;

        mSkill.interval = 0.36f;
        mSkill.hit = 1000;
        mSkill.buff_hit = 1000;
    }

    public int AttackPet(int seat_index)
    {
        var allOpponentPets = InstanceService<BattleService>.Instance.OpponentBattlePetList;
        for (int i = 0; i < allOpponentPets.Count; ++i)
        {
            var battlePet = allOpponentPets[i];
            if (battlePet.IsDead)
            {
                continue;
            }
            mAttackPetComp = battlePet;

            // Setting lazy to 0 comes before forcing the attack, so the attitude value does not
            // hold the pet back.
            mAttackPetComp.PetData.AttitudeRow.lazy = 0;
            // The target seat is resolved when the delegate runs, not when it is installed, so the
            // pet occupying that seat at attack time is hit.
            mAttackPetComp.ForceAttack = (out skill.row row, out BattlePetComp[] list) =>
            {
                row = mSkill;
                var battlePetComp = InstanceService<BattleService>.Instance.GetBattlePet(
                    BattleSide.Self, seat_index);
                list = new[] {battlePetComp};
            };
            mAttackPetComp.OnAttack += OnAttack;
            mAttackPetComp.ToFullAP();
            break;
        }

        // The buff group id is returned even when every opponent is dead and no attack was set up.
        return mBuffGroupId;
    }

    private void OnAttack()
    {
        if (null == mAttackPetComp)
        {
            return;
        }
        // The forced attack runs only once: the delegate and the handler are removed after the
        // first attack.
        mAttackPetComp.ForceAttack = null;
        mAttackPetComp.OnAttack -= OnAttack;
        mAttackPetComp = null;
    }
}
