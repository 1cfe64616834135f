/*
 * Checks that a pet's attack equals MutiFormula at its level plus a 5% personality bonus rounded
 * down, and that both grow once AddExp(150) takes it to level 2.
 */
using Xunit;

namespace Game.Tests
{
	public class PetDataTests
	{
		[Fact]
		public void StatsFollowTheGradeCurveWithThePersonalityBonusAndGrowOnLevelUp()
		{
			if (Fresh.Run()) return;
			using (GameRun run = GoodsTests.AtLogin(typeof(pet), typeof(pet_level), typeof(level), typeof(grade), typeof(personality), typeof(miscellaneous)))
			{
				// Personality 1 adds 5% atk (personality.txt); 1001 is a grade C pet.
				PetData pet = GoodsTests.Pet(1, 1001);
				int atk1 = PetData.MutiFormula(pet.PetRow, StatsType.ATK, 1);
				Assert.True(atk1 > 0);
				// Integer maths floors the bonus: an atk1 of 47 gives 47 + 235 / 100 = 47 + 2 =
				// 49.
				Assert.Equal(atk1 + atk1 * 5 / 100, pet.Atk);
				pet.AddExp(150);
				int atk2 = PetData.MutiFormula(pet.PetRow, StatsType.ATK, 2);
				Assert.True(atk2 > atk1);
				Assert.Equal(atk2 + atk2 * 5 / 100, pet.Atk);
			}
		}
	}
}
