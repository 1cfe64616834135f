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
				Assert.Equal(atk1 + atk1 * 5 / 100, pet.Atk);
				pet.AddExp(150);
				int atk2 = PetData.MutiFormula(pet.PetRow, StatsType.ATK, 2);
				Assert.True(atk2 > atk1);
				Assert.Equal(atk2 + atk2 * 5 / 100, pet.Atk);
			}
		}

		[Fact]
		public void ARowRemovedByItsIndexLeavesTheTableAndItsCategory()
		{
			if (Fresh.Run()) return;
			using (GameRun run = GoodsTests.AtLogin(typeof(grade)))
			{
				// The grade rows are kept in categories by stats_type (HP: rows 1, 2 and 3).
				Cyterix.TableService.Table grades = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(grade));
				int count = grades.Count;
				grades.RemoveRow(0);
				Assert.Equal(count - 1, grades.Count);
				Assert.Null(grades.Find(1));
				Assert.Equal(2, grades.GetCategory(StatsType.HP).Count);
				// Loaded again, the table and its categories hold the file's rows once each.
				grades.Load();
				Assert.Equal(count, grades.Count);
				Assert.Equal(3, grades.GetCategory(StatsType.HP).Count);

				// Logged in, a refresh of one row by its key drops it when the server no longer has it,
				// also after a refresh by a column the row type does not have.
				Assert.True(run.LoginToMenu(), run.Log);
				Cyterix.TableService.Table items = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(player_item));
				int itemCount = items.Count;
				player_item.row gone = new player_item.row();
				gone.id = 999;
				items.Add(gone);
				items.Refresh("no_such_column", 1);
				items.Refresh("", 999);
				Assert.True(run.Until(() => items.Find(999) == null, 300), run.Log);
				Assert.Equal(itemCount, items.Count);
			}
		}

		[Fact]
		public void AStoryTableSelectedFromTheServerUnderItsSourceNameGetsItsReply()
		{
			if (Fresh.Run()) return;
			using (GameRun run = new GameRun())
			{
				Assert.True(run.Login(), run.Log);
				// Read from the server (as a build without _IsUseTableAssets registers it), selected as a mission's resources are.
				Cyterix.TableService.Table stories = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(adv_story_map));
				stories.TableAssetType = Cyterix.TableService.Table.AssetType.NetworkObject;
				int completes = 0;
				stories.OnSelectComplete = rows => completes++;
				Cyterix.InstanceService<Cyterix.TableService>.Instance.StartCoroutine(stories.WaitSelectLoad("group_id = 1"));
				Assert.True(run.Until(() => stories.IsLoaded, 300), run.Log);
				run.Until(() => false, 10);
				Assert.Equal(1, completes);
			}
		}
	}
}
