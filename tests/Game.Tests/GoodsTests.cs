using System;
using System.Collections.Generic;
using Cyterix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The gashapon, shop, pet training and strengthening, teams, backpack and VIP purchases.
	/// </summary>
	public class GoodsTests
	{
		#region Rules (services and PetData on the shipped tables)
		/// <summary>Runs the game to the Login scene (the game services are up) and loads these static tables from Resources.</summary>
		internal static GameRun AtLogin(params Type[] tables)
		{
			GameRun run = new GameRun();
			Assert.True(run.Until(() => Application.loadedLevelName == "Login", 600), run.Log);
			foreach (Type table in tables)
			{
				// The Player's tables come from the server unless _IsUseTableAssets; these rules read the shipped files.
				TableService.Table t = InstanceService<TableService>.Instance.GetTable(table);
				t.TableAssetType = TableService.Table.AssetType.TextAsset;
				t.Load();
			}
			return run;
		}

		internal static PetData Pet(int id, int petId, int level = 1, string reinLimit = "")
		{
			player_pet.row row = new player_pet.row();
			row.id = id;
			row.pet_id = petId;
			row.level = level;
			row.attitude_id = 1;
			row.personality_id = 1;
			row.star_level = 1;
			row.rein_limit = reinLimit;
			return new PetData(row);
		}

		[Fact]
		public void PetExpWalksThePetLevelCurveAndStopsAtTheTop()
		{
			if (Fresh.Run()) return;
			using (GameRun run = AtLogin(typeof(pet), typeof(pet_level), typeof(level)))
			{
				int level, exp;
				// need_exp is 100 at level 1, 200 at 2, ... 0 at 10 (the top).
				PetData.GetLevel(1, 90, out level, out exp, 30);
				Assert.Equal(new[] { 2, 20 }, new[] { level, exp });
				PetData.GetLevel(1, 0, out level, out exp, 350);
				Assert.Equal(new[] { 3, 50 }, new[] { level, exp });
				PetData.GetLevel(9, 800, out level, out exp, 500);
				Assert.Equal(new[] { 10, 0 }, new[] { level, exp });

				PetData pet = Pet(1, 1001);
				int levelChanges = 0;
				pet.OnLevelChange += () => levelChanges++;
				pet.AddExp(150);
				Assert.Equal(2, pet.Level);
				Assert.Equal(50, pet.Exp);
				Assert.Equal(200, pet.MaxExp);
				Assert.Equal(1, levelChanges);

				// Exp may still be added below the top level, not at it.
				Assert.True(PetData.IsCanAddExp(9, 0));
				Assert.False(PetData.IsCanAddExp(10, 0));
			}
		}

		[Fact]
		public void ReinforceStopsAtTheStageCapAndExceedLimitsCountAndStage()
		{
			if (Fresh.Run()) return;
			using (GameRun run = AtLogin(typeof(pet), typeof(pet_level), typeof(reinforce_level), typeof(reinforce_pet_race), typeof(miscellaneous)))
			{
				// 1001 is a grade C beast: 30 reinforce exp per feed; each level needs 20, stage 1 ends at level 5.
				PetData pet = Pet(1, 1001);
				CyterixSTL.List<PetData> feeds = new CyterixSTL.List<PetData>();
				for (int i = 0; i < 4; i++)
				{
					feeds.Add(Pet(10 + i, 1001));
				}
				int[] levels, exps;
				pet.CalculateReinforce(out levels, out exps, new CyterixSTL.List<PetData> { feeds[0] }, ReinforceType.atk, false);
				Assert.Equal(new[] { 1, 10 }, new[] { levels[0], exps[0] });
				pet.CalculateReinforce(out levels, out exps, feeds, ReinforceType.atk, false);
				Assert.Equal(new[] { 5, 20 }, new[] { levels[0], exps[0] });
				// Breaking the limit opens stage 2 (up to level 10).
				pet.CalculateReinforce(out levels, out exps, feeds, ReinforceType.atk, true);
				Assert.Equal(new[] { 6, 0 }, new[] { levels[0], exps[0] });
				pet.CalculateReinforce(out levels, out exps, feeds, ReinforceType.all, false);
				Assert.Equal(5, levels.Length);

				// Coin: per feed base 100 plus 10 per reinforce level already reached.
				pet.SetReinforceElement(new[] { 0, 3, 0, 0, 0 }, new int[5]);
				Assert.Equal(260, pet.GetReinforceNeedResource(2, ReinforceType.atk));
				Assert.Equal(500, pet.GetExceedReinforceNeedResource(ReinforceType.atk, feeds));

				// A stat's stage stops at 3 and a pet breaks its limits 4 times in all.
				Assert.Equal(ErrorType.ReachPetReinforceExceedMaxStage, Pet(2, 1001, 1, "2,2").IsCanExceedReinforce(ReinforceType.atk, feeds[0]));
				Assert.Equal(ErrorType.ReachPetReinforceExceedMaxCount, Pet(3, 1001, 1, "1,2,3,4").IsCanExceedReinforce(ReinforceType.spd, feeds[0]));
				Assert.Equal(ErrorType.NoPetReinforceExceedBefore, pet.IsCanResetReinforce());
				Assert.Equal(ErrorType.None, Pet(4, 1001, 1, "2").IsCanResetReinforce());
			}
		}

		[Fact]
		public void SortComparersOrderByTheirStatThenLevelThenId()
		{
			if (Fresh.Run()) return;
			using (GameRun run = AtLogin(typeof(pet), typeof(pet_level)))
			{
				// 1001 Fire beast C, 1002 Water fairy C, 1003 Wood demon C, 2001 Dark walkingdead D, 2002 Earth ghost B.
				List<object> list = new List<object>();
				int id = 1;
				foreach (int[] p in new[] { new[] { 2001, 3 }, new[] { 1002, 1 }, new[] { 1001, 2 }, new[] { 1003, 5 }, new[] { 2002, 1 }, new[] { 1001, 4 } })
				{
					MonsterData data = new MonsterData();
					data.petData = Pet(id++, p[0], p[1]);
					list.Add(data);
				}
				Func<IComparer<object>, int[]> sorted = comparer =>
				{
					list.Sort(comparer);
					return list.ConvertAll(o => ((MonsterData)o).petData.PlayerPetID).ToArray();
				};
				// Fire, Wood, Earth, Water, Dark; the two Fire pets by level, higher first.
				Assert.Equal(new[] { 6, 3, 4, 5, 2, 1 }, sorted(ElementComparer.Instance));
				// Level, higher first; equal levels by id.
				Assert.Equal(new[] { 4, 6, 1, 3, 2, 5 }, sorted(LevelComparer.Instance));
				// Grade, higher first: B, then the C pets by level, then D.
				Assert.Equal(new[] { 5, 4, 6, 3, 2, 1 }, sorted(RankComparer.Instance));
				Assert.Equal(0, LevelComparer.Instance.Compare(list[0], null));
			}
		}
		#endregion

		#region Jobs (from the menu, with the server stand-in)
		static string ShownMessage()
		{
			BaseUI box = InstanceService<GuiService>.Instance.GetWidget("GameMessageBox");
			BaseUI text = box == null ? null : box.GetChild("GameMessageBoxSkin/Message_Text");
			return !InstanceService<GameMessageBox>.Instance.IsVisible || text == null ? null : ((EditText)text).Text;
		}

		static void Ok()
		{
			GameRun.Press("GameMessageBox/GameMessageBoxSkin/Ok_Button");
		}

		static int Resource(ResourceType type)
		{
			return Convert.ToInt32(InstanceService<PlayerDataService>.Instance.GetSelfResource(type));
		}

		static bool Shown(string widget)
		{
			BaseUI ui = InstanceService<GuiService>.Instance.GetWidget(widget);
			return ui != null && ui.IsVisible;
		}

		static Component[] Comps(string type)
		{
			return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(PlayerPetService).Assembly.GetType(type)), o => (Component)o);
		}

		static void Click(BaseUI ui, string child)
		{
			Button button = (Button)(child == null ? ui : ui.GetChild(child));
			// A press and release: the code listens to one or the other.
			if (button.OnMouseClick != null) button.OnMouseClick(button);
			else button.OnMouseRelease(button);
		}

		static player_item.row Item(ItemType type, int id)
		{
			return InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(type, id);
		}

		static GameRun Menu()
		{
			GameRun run = new GameRun();
			Assert.True(run.LoginToMenu(), run.Log);
			// The menu's bottom bar is up once MenuMain has built its screen.
			Assert.True(run.Until(() => Shown("MainFunctionUI_Panel"), 600), run.Log);
			return run;
		}

		/// <summary>The summon button of the menu's bottom bar: the gashapon page loads its stores; the first store's entry.</summary>
		static BaseUI OpenGashapon(GameRun run)
		{
			GameRun.Press("MainFunctionUI_Panel/Summon_Button");
			ListBox stores = null;
			Assert.True(run.Until(() => Comps("GashaponMainUIComp").Length > 0 && (stores = (ListBox)Comps("GashaponMainUIComp")[0].GetComponent<BaseUI>().GetChild("GashaponMainUI_Panel/GashaponAreaList_Listbox")).ItemCount > 0, 300), run.Log);
			run.Until(() => false, 2);
			return Array.Find(Comps("GashaponAreaListItemComp"), c => c.GetComponent<ListItem>().Index == 0).GetComponent<BaseUI>();
		}

		[Fact]
		public void GashaponDrawAddsAPetAndShowsIt()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				int pets = InstanceService<PlayerPetService>.Instance.PetDataList.Count;
				// The store's pets page by page: the second, with no magic or coop skill and an ultra skill not in the table, shows those slots empty.
				pet.row second = InstanceService<PetService>.Instance.GetPetTableRow(1002);
				second.magic_skill_id = 0;
				second.ultra_skill_id = 9999;
				second.coop_skill_id = 0;
				BaseUI store = OpenGashapon(run);
				Click(store, "GashaponAdvertisement_Button");
				ListBox infos = null;
				Assert.True(run.Until(() => Shown("GashaponDetailUI_Panel") && (infos = (ListBox)InstanceService<GuiService>.Instance.GetWidget("GashaponDetailUI_Panel").GetChild("GashaponPetInfoList_Listbox")).ItemCount == 3, 300), run.Log);
				infos.OnNextMouseDown(1);
				run.Until(() => false, 2);
				BaseUI skills = Array.Find(Comps("GashaponPetInfoListItemComp"), c => c.GetComponent<ListItem>().Index == 0).GetComponent<BaseUI>().GetChild("Skill_Panel");
				Assert.Same(second, ((PetData)infos.GetItem(infos.CurrentItemIndex)).PetRow);
				Assert.Equal("||||||False|False", string.Join("|", Array.ConvertAll(new[] { "Matk", "Ultra", "Coop" }, k => ((EditText)skills.GetChild(k + "Skill_Button/SkillName_Text")).Text + "|" + ((EditText)skills.GetChild(k + "Skill_Button/PowerValue_Text")).Text))
					+ "|" + skills.GetChild("MatkSkill_Button/RaceBorder_Image").IsVisible + "|" + skills.GetChild("UltraSkill_Button/RaceBorder_Image").IsVisible);
				GameRun.Press("GashaponMainUI_Panel/ResourceArea_Image/Return_Button");
				// The second capsule of the store: the free advance draw goes without asking.
				Click(store, "Goods2_Button");
				Assert.True(run.Until(() => InstanceService<PlayerPetService>.Instance.PetDataList.Count == pets + 1, 300), run.Log);
				Assert.True(run.Logged("gashapon draw gives pet"), run.Log);
				Assert.Equal(0, Resource(ResourceType.advance_free_gashapon));
				// The menu's summon button counts the free draws left: the normal one.
				Assert.Equal("1", ((EditText)InstanceService<GuiService>.Instance.GetWidget("MainFunctionUI_Panel").GetChild("Summon_Button/Count_Text")).Text);
				// The show page follows the reward; a click on it skips to the result page.
				Assert.True(run.Until(() => Comps("GashaponDynamicShowUIComp").Length > 0 && Comps("GashaponDynamicShowUIComp")[0].GetComponent<BaseUI>().IsVisible, 300), run.Log);
				Click(Comps("GashaponDynamicShowUIComp")[0].GetComponent<BaseUI>(), null);
				Assert.True(run.Until(() => Comps("GashaponResultUIComp").Length > 0 && Comps("GashaponResultUIComp")[0].GetComponent<BaseUI>().IsVisible, 300), run.Log);
			}
		}

		/// <summary>The menu's summon button's badge: the free draws left.</summary>
		static string FreeDrawBadge()
		{
			return ((EditText)InstanceService<GuiService>.Instance.GetWidget("MainFunctionUI_Panel").GetChild("Summon_Button/Count_Text")).Text;
		}

		/// <summary>
		/// A new player's badge counts two free draws; the free normal one used, one, also after the next
		/// login the same day (its count is checked while the countdown to the server's daily reset runs).
		/// </summary>
		[Fact]
		public void AUsedFreeDrawStaysOffTheBadgeAfterTheNextLogin()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				Assert.True(run.Until(() => FreeDrawBadge() == "2", 300), run.Log);
				Click(OpenGashapon(run), "Goods1_Button");
				Assert.True(run.Until(() => FreeDrawBadge() == "1", 300), run.Log);
				InstanceService<LoginService>.Instance.LogoutGame();
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				Assert.True(run.LoginToMenu(), run.Log);
				Assert.True(run.Until(() => Shown("MainFunctionUI_Panel") && FreeDrawBadge() != "", 600), run.Log);
				Assert.Equal("1", FreeDrawBadge());
			}
		}

		/// <summary>Opens the item shop from the world map; its stock listed.</summary>
		static void OpenShop(GameRun run)
		{
			Assert.True(run.Until(() => Comps("WorldMapUIComp").Length > 0, 120), run.Log);
			Click(Comps("WorldMapUIComp")[0].GetComponent<BaseUI>(), "BlackMagicItemShop_Button");
			Assert.True(run.Until(() => Comps("TransactionUIComp").Length > 0 && Stock().ItemCount == 2, 300), run.Log);
		}

		static ListBox Stock()
		{
			return (ListBox)Comps("TransactionUIComp")[0].GetComponent<BaseUI>().GetChild("TransactionItemList_Listbox");
		}

		/// <summary>The stock entry selling this shop item, clicked; the purchase box opens.</summary>
		static void ChooseStock(GameRun run, int shopItemId)
		{
			foreach (Component item in Comps("TransactionItemListItemComp"))
			{
				ListItem listItem = item.GetComponent<ListItem>();
				if (listItem.Index >= 0 && listItem.Index < Stock().ItemCount && ((shop_item.row)Stock().GetItem(listItem.Index)).id == shopItemId)
					Click(item.GetComponent<BaseUI>(), null);
			}
			Assert.True(run.Until(() => Shown("TransactionPurchase_Panel"), 60), run.Log);
			// The box shows how many the player owns once the backpack's items of that kind are loaded.
			shop_item.row stock = (shop_item.row)InstanceService<TableService>.Instance.GetTable(typeof(shop_item)).Find(shopItemId);
			EditText own = (EditText)InstanceService<GuiService>.Instance.GetWidget("TransactionPurchase_Panel").GetChild("Purchase/OwnNum_Text");
			Assert.True(run.Until(() => own.Text == Item(stock.item_type, stock.ref_id).GetCount().ToString(), 300), run.Log);
		}

		[Fact]
		public void ShopBuysAnItemForItsPriceAndTheBackpackSellsOne()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				OpenShop(run);
				// Shop item 1: one food (train 1) for 50 coin.
				int coin = Resource(ResourceType.coin);
				int food = Item(ItemType.train, 1).count;
				ChooseStock(run, 1);
				GameRun.Press("TransactionPurchase_Panel/Purchase/Purchase_Button");
				Assert.True(run.Until(() => Item(ItemType.train, 1).count == food + 1, 300), run.Log);
				Assert.Equal(coin - 50, Resource(ResourceType.coin));

				// The backpack's food page: the food chosen and one sold for its 10 coin.
				GameRun.Press("TransactionUI_Panel/BottomBg_Image/Return_Button");
				GameRun.Press("MainFunctionUI_Panel/Backpack_Button");
				Assert.True(run.Until(() => Comps("BackpackContentUIComp").Length > 0 && Comps("BackpackContentUIComp")[0].GetComponent<BaseUI>().IsVisible, 300), run.Log);
				GameRun.Press("BackpackUI_Panel/Bottom_Image/Train_Btn");
				Component foodItem = null;
				ListBox items = (ListBox)InstanceService<GuiService>.Instance.GetWidget("BackpackUI_Panel").GetChild("ItemList_ListBox");
				Assert.True(run.Until(() => (foodItem = Array.Find(Comps("BackpackItemComp"), c => c.GetComponent<ListItem>().Index >= 0 && c.GetComponent<ListItem>().Index < items.ItemCount && items.GetItem(c.GetComponent<ListItem>().Index) == Item(ItemType.train, 1))) != null, 300), run.Log);
				Click(foodItem.GetComponent<BaseUI>(), null);
				GameRun.Press("BackpackContentUI_Panel/Sell_Btn");
				Assert.True(run.Until(() => Shown("SellItemUI_Panel"), 60), run.Log);
				GameRun.Press("SellItemUI_Panel/Content_Panel/BackpackSell_Button");
				Assert.True(run.Until(() => Resource(ResourceType.coin) == coin - 40, 300), run.Log);
				Assert.Equal(food, Item(ItemType.train, 1).count);
				// The box's sale effect closes it, the sell button ready for the next sale.
				Assert.True(run.Until(() => !Shown("SellItemUI_Panel"), 60), run.Log);
			}
		}

		[Fact]
		public void NotEnoughCoinsStopsThePurchaseWithTheGamesOwnMessage()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				OpenShop(run);
				InstanceService<PlayerDataService>.Instance.SetSelfResource(ResourceType.coin, 49);
				ChooseStock(run, 1);
				GameRun.Press("TransactionPurchase_Panel/Purchase/Purchase_Button");
				Assert.Equal(Singleton<TextService>.Instance.GetText(TextConfig.CoinNotEnough), ShownMessage());
				Assert.Equal(49, Resource(ResourceType.coin));
				run.Until(() => false, 20);
				Assert.False(run.Logged("EVENT_BUY_STORE_ITEM"), run.Log);
			}
		}

		/// <summary>One gashapon draw from the summon page; the drawn pet.</summary>
		static PetData DrawPet(GameRun run)
		{
			PlayerPetService pets = InstanceService<PlayerPetService>.Instance;
			List<int> before = new List<int>(pets.PetDataList.Keys);
			Click(OpenGashapon(run), "Goods1_Button");
			Assert.True(run.Until(() => pets.PetDataList.Count == before.Count + 1, 300), run.Log);
			foreach (PetData pet in pets.PetDataList.Values)
				if (!before.Contains(pet.PlayerPetID)) return pet;
			return null;
		}

		static PetData MainPet()
		{
			return InstanceService<PlayerPetService>.Instance.GetPetData(InstanceService<PlayerDataService>.Instance.SelfPlayerData.MainPetId);
		}

		[Fact]
		public void PetIsFedLevelledReinforcedItsSkillRaisedAndLocked()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				PlayerItemService items = InstanceService<PlayerItemService>.Instance;
				PlayerPetService pets = InstanceService<PlayerPetService>.Instance;
				PetData pet = MainPet();
				PetData feed = DrawPet(run);

				// Two exp books (100 exp each) as the training page gives them: level 1 needs 100, level 2 needs 200.
				player_item.row book = Item(ItemType.train, 2);
				int books = book.count;
				for (int i = 0; i < 2; i++)
				{
					pet.UseExpBook(book);
					items.UsePlayerItemFromClient(book);
				}
				items.UsePlayerItemFromServer(new[] { pet }, ItemType.train);
				Assert.True(run.Until(() => pet.Level == 2, 300), run.Log);
				Assert.Equal(100, pet.Exp);
				Assert.Equal(books - 2, book.count);

				// Reinforce atk with the drawn pet: 100 coin, the feed's 30 exp gives level 1 and 10 over.
				int coin = Resource(ResourceType.coin);
				pets.ReinforcePet(pet, new CyterixSTL.List<PetData> { feed }, ReinforceType.atk);
				Assert.True(run.Until(() => pet.GetReinforceLevels()[1] == 1, 300), run.Log);
				Assert.Equal(10, pet.GetReinforceExps()[1]);
				Assert.Equal(coin - 100, Resource(ResourceType.coin));
				Assert.Null(pets.GetPetData(feed.PlayerPetID));

				// The attack skill one level up (the pet is level 2 now), kept on the server's answer: 100 + 50 x level 1 coin, on both sides.
				Assert.True(pet.IsCanAddSkillLevel(PetData.PetSkillType.atk_skill));
				pet.AddSkillLevel(PetData.PetSkillType.atk_skill, new CyterixSTL.Dictionary<SkillShowType, int>());
				Assert.True(pets.SaveAddSkillLevel(pet));
				Assert.True(run.Until(() => pet.AddSkillLevelPack.Count == 0, 300), run.Log);
				Assert.Equal(2, pet.PlayerPetRow.atk_skill_level);
				Assert.Equal(coin - 250, Resource(ResourceType.coin));
				Assert.True(run.Logged("for 150 coin, coin now " + (coin - 250)), run.Log);

				// Lock: the changed pets go to the server in one batch.
				pets.AddChangePetLock(pet.PlayerPetID);
				pets.ChangePlayerPetLock();
				Assert.True(run.Until(() => run.Logged("EVENT_LOCK_PLAYER_PET"), 300), run.Log);
				Assert.Empty(pets.PetChangedLockList);
			}
		}

		[Fact]
		public void AFoodAnAttitudeBookAndAPersonalityBookOnAPetStayAfterTheNextLogin()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				PlayerItemService items = InstanceService<PlayerItemService>.Instance;
				// The level 10 pet eats food 1 in its first slot (saved on the server), then takes an attitude book and personality 2.
				PetData pet = null;
				foreach (PetData p in InstanceService<PlayerPetService>.Instance.PetDataList.Values) if (p.Level == 10) pet = p;
				pet.TrainItem(Item(ItemType.train, 1), 0);
				Assert.True(pet.SaveTrain());
				Assert.True(run.Until(() => pet.PlayerPetRow.TrainItemIds[0] == 1, 300), run.Log);
				items.UsePlayerItemFromServer(pet, Item(ItemType.train, 3));
				Assert.True(run.Until(() => pet.AttitudeID == 2, 300), run.Log);
				items.UsePlayerItemFromServer(pet, Item(ItemType.train, 4), 2);
				Assert.True(run.Until(() => pet.PersonalityID == 2, 300), run.Log);

				InstanceService<LoginService>.Instance.LogoutGame();
				Assert.True(run.Until(() => Application.loadedLevelName == "Login", 300), run.Log);
				Assert.True(run.LoginToMenu(), run.Log);
				player_pet.row row = InstanceService<PlayerPetService>.Instance.GetPetData(pet.PlayerPetID).PlayerPetRow;
				Assert.Equal(new[] { 1, 2, 2 }, new[] { row.TrainItemIds[0], row.attitude_id, row.personality_id });
			}
		}

		[Fact]
		public void AnEquipTakenOffIsFreeAgainOnceTheServerTakesIt()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				// A new account's Iron Claw on the main pet's first slot, then taken off, each saved as the training page does.
				PetData pet = MainPet();
				player_item.row claw = Item(ItemType.equip, 1);
				Assert.Equal(claw.item_id, InstanceService<ItemService>.Instance.GetmItemEquipTableRow(claw.item_id).id);
				pet.EquipItem(claw, 0);
				Assert.True(pet.SaveTrain());
				Assert.True(run.Until(() => pet.PlayerPetRow.equipment1_id == claw.id, 300), run.Log);
				Assert.Equal(0, claw.GetCount());
				pet.UnEquipItem(0);
				Assert.True(pet.SaveTrain());
				Assert.True(run.Until(() => pet.PlayerPetRow.equipment1_id == 0, 300), run.Log);
				Assert.Equal(1, claw.GetCount());

				// The equip changer's row of a crystal shows its level (the pet's training page's first slot): the claw as a crystal at level 3.
				GameRun.Press("MainFunctionUI_Panel/PetDevelop_Button");
				Component petItem = null;
				Assert.True(run.Until(() => (petItem = Array.Find(Comps("MonsterTrainListItemComp"), c => ((MonsterTrainListItemComp)c).MonsterData != null && ((MonsterTrainListItemComp)c).MonsterData.petData == pet)) != null, 300), run.Log);
				Click(petItem.GetComponent<BaseUI>(), null);
				Assert.True(run.Until(() => Comps("MonsterTrainInfoBasicTrainUIComp").Length > 0, 300), run.Log);
				Click(Comps("MonsterTrainInfoBasicTrainUIComp")[0].GetComponent<BaseUI>(), "Equip_Panel/Equipment1_Button");
				ListBox changer = null;
				Component clawRow = null;
				Assert.True(run.Until(() => (changer = (ListBox)InstanceService<GuiService>.Instance.GetWidget("ChangeMonsterEquipUI_Panel").GetChild("ItemList_ListBox")) != null
					&& (clawRow = Array.Find(Comps("ChangeMonsterEquipListItemComp"), c => c.GetComponent<ListItem>().Index >= 0 && c.GetComponent<ListItem>().Index < changer.ItemCount && changer.GetItem(c.GetComponent<ListItem>().Index) == claw)) != null, 300), run.Log);
				((item_equip.row)claw.Item).type = ItemEquipType.crystal;
				claw.level = 3;
				changer.UpdateAllItem();
				Assert.Equal("3", ((EditText)clawRow.GetComponent<BaseUI>().GetChild("EquipLV_EditText")).Text);
			}
		}

		[Fact]
		public void TeamIsSavedAndABadTeamIsRefused()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				PlayerPetService pets = InstanceService<PlayerPetService>.Instance;
				PetData main = MainPet();
				PetData second = DrawPet(run);
				// The team page opens from the menu's bottom bar.
				GameRun.Press("MainFunctionUI_Panel/SetParty_Button");
				Assert.True(run.Until(() => Comps("TeamSelectorUIComp").Length > 0, 120), run.Log);

				pets.SavePlayerPetTeamData(1, new[] { main.PlayerPetID, second.PlayerPetID });
				Assert.True(run.Until(() => pets.GetPlayerTeam(1)[2] == second, 300), run.Log);
				Assert.Same(main, pets.GetPlayerTeam(1)[1]);

				// The same pet twice: the server refuses and the team stays as it was.
				pets.SavePlayerPetTeamData(1, new[] { second.PlayerPetID, second.PlayerPetID });
				run.Until(() => false, 60);
				Assert.Same(main, pets.GetPlayerTeam(1)[1]);
			}
		}

		/// <summary>The team page's Detail opens the chosen pet's detail page (DetailInformationUI) with its data; its Close returns to the team page.</summary>
		[Fact]
		public void TeamPageDetailShowsThePetAndClosesBack()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				PetData main = MainPet();
				GameRun.Press("MainFunctionUI_Panel/SetParty_Button");
				Assert.True(run.Until(() => Shown("TeamSelector_Panel"), 120), run.Log);
				run.Until(() => false, 10);
				Click(InstanceService<GuiService>.Instance.GetWidget("TeamSelector_Panel"), "Information_Panel/DetailInfo_Btn");
				Assert.True(run.Until(() => Shown("DetailInformation2_Panel"), 30), run.Log);
				BaseUI detail = InstanceService<GuiService>.Instance.GetWidget("DetailInformation2_Panel");
				Assert.False(Shown("TeamSelector_Panel"));
				Assert.Equal(Singleton<TextService>.Instance.GetText(main.PetRow.text), ((EditText)detail.GetChild("Information_Panel/MonsterHead_Panel/PetNameBoard/PetName_Text")).Text);
				Assert.Equal(main.PlayerPetRow.level.ToString(), ((EditText)detail.GetChild("Information_Panel/Data_Panel/DataContent_Panel/Exp_ProgressBar/LV_Value_EditText")).Text);
				// Its five skills: attack, magic, buff, ultra and coop.
				Assert.Equal(5, ((ListBox)detail.GetChild("PetInfo_ListBox")).ItemCount);
				// A skill entry pressed shows its tip and released hides it: the attack's (the first) and the magic's (the second).
				foreach (PetData.PetSkillType type in new[] { PetData.PetSkillType.atk_skill, PetData.PetSkillType.magic_skill })
				{
					Button entry = Array.Find(Comps("SkillInfoItemComp"), c => c.GetComponent<ListItem>().Index == (type == PetData.PetSkillType.atk_skill ? 0 : 1)).GetComponent<Button>();
					entry.OnMousePress(entry);
					Assert.True(detail.GetChild("SkillInfo_Tip").IsVisible, type.ToString());
					Assert.Equal(main.GetSkillInfo(type), ((EditText)detail.GetChild("SkillInfo_Tip/TipContent_EditText")).Text);
					entry.OnMouseRelease(entry);
					Assert.False(detail.GetChild("SkillInfo_Tip").IsVisible);
				}

				Click(detail, "BottomBg_Image/Close_Button");
				Assert.True(run.Until(() => Shown("TeamSelector_Panel") && !Shown("DetailInformation2_Panel"), 30), run.Log);

				// The main pet's place pressed and dragged slowly (2 px a move): 10 px from the press, its drag starts.
				ListBox places = (ListBox)InstanceService<GuiService>.Instance.GetWidget("TeamSelector_Panel").GetChild("Information_Panel/TeamBg_Image/MonsterGrid_Listbox");
				Component place = Array.Find(Comps("TeamMember_ListItemComp"), c => c.GetComponent<ListItem>().Index == 0);
				DragData data = (DragData)places.GetItem(0);
				System.Reflection.FieldInfo mouse = typeof(InputService).GetField("mMousePosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				mouse.SetValue(InputService.Instance, new Vector2(700, 600));
				place.GetComponent<Button>().OnMousePress(place.GetComponent<Button>());
				for (int x = 702; x <= 710; x += 2)
				{
					mouse.SetValue(InputService.Instance, new Vector2(x, 600));
					InputService.Instance.OnMouseMoved(0, new Vector2(x, 600));
				}
				Assert.Equal(DragItemState.be_drag, data.itemState);
			}
		}

		[Fact]
		public void VipBuysActionPointsAndBoxSpace()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				VipService vip = InstanceService<VipService>.Instance;
				int gem = Resource(ResourceType.gem);
				// The vip ActionPoint row: 30 points for 10 gem, asked first; the server's total (a new
				// player's 32 and the 30 bought) replaces the client's count.
				vip.BuyAPConfirm();
				Assert.True(run.Until(() => ShownMessage() != null, 60), run.Log);
				Ok();
				Assert.True(run.Until(() => Resource(ResourceType.action_point) == 62, 300), run.Log);
				Assert.Equal(gem - 10, Resource(ResourceType.gem));

				// The box: 5 more places for 10 gem.
				Ok();
				int box = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount;
				vip.BuyPetExpansionConfirm();
				Assert.True(run.Until(() => ShownMessage() != null, 60), run.Log);
				// After the one-button box (its OK centred), OK stands beside Cancel again.
				BaseUI skin = InstanceService<GuiService>.Instance.GetWidget("GameMessageBox").GetChild("GameMessageBoxSkin");
				Assert.True(run.Until(() => skin.GetChild("Ok_Button").Pos.x + skin.GetChild("Ok_Button").Size.x <= skin.GetChild("Cancel_Button").Pos.x, 5), run.Log);
				Ok();
				Assert.True(run.Until(() => InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount == box + 5, 300), run.Log);
				Assert.Equal(gem - 20, Resource(ResourceType.gem));
			}
		}

		[Fact]
		public void StoreAndTeamSelectorScenesOpenTheirScreens()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				Application.LoadLevel("Store");
				Assert.True(run.Until(() => Application.loadedLevelName == "Store" && Comps("StoreUIComp").Length > 0, 300), run.Log);
				Application.LoadLevel("TeamSelector");
				Assert.True(run.Until(() => Application.loadedLevelName == "TeamSelector" && Comps("TeamSelectorUIComp").Length > 0, 300), run.Log);
			}
		}

		[Fact]
		public void BackpackExpBookOpensTheTrainingPageWithThePets()
		{
			if (Fresh.Run()) return;
			using (GameRun run = Menu())
			{
				// Two kinds of items asked for before the first answer comes: each kind is answered.
				bool equips = false, tames = false;
				InstanceService<PlayerItemService>.Instance.GetPlayerItem(ItemType.equip, list => equips = true);
				InstanceService<PlayerItemService>.Instance.GetPlayerItem(ItemType.tame, list => tames = true);
				Assert.True(run.Until(() => equips && tames, 300), run.Log);
				// Backpack, its training items, the exp book chosen and "use": the training page lists the pets for it.
				GameRun.Press("MainFunctionUI_Panel/Backpack_Button");
				Assert.True(run.Until(() => Comps("BackpackContentUIComp").Length > 0 && Comps("BackpackContentUIComp")[0].GetComponent<BaseUI>().IsVisible, 300), run.Log);
				ListBox items = (ListBox)InstanceService<GuiService>.Instance.GetWidget("BackpackUI_Panel").GetChild("ItemList_ListBox");
				// The first load answered before the tab is pressed, as a player's press comes later.
				Assert.True(run.Until(() => run.Logged("LoadPlayerItemResponse") && items.ItemCount > 0, 300), run.Log);
				// The equip tab's row of a crystal shows its level: the claw as a crystal at level 3.
				player_item.row claw = Item(ItemType.equip, 1);
				((item_equip.row)claw.Item).type = ItemEquipType.crystal;
				claw.level = 3;
				items.UpdateAllItem();
				Component clawItem = Array.Find(Comps("BackpackItemComp"), c => c.GetComponent<ListItem>().Index >= 0 && c.GetComponent<ListItem>().Index < items.ItemCount && items.GetItem(c.GetComponent<ListItem>().Index) == claw);
				Assert.Equal("3", ((EditText)clawItem.GetComponent<BaseUI>().GetChild("EquipLV_EditText")).Text);
				GameRun.Press("BackpackUI_Panel/Bottom_Image/Train_Btn");
				Component bookItem = null;
				Assert.True(run.Until(() => (bookItem = Array.Find(Comps("BackpackItemComp"), c => c.GetComponent<ListItem>().Index >= 0 && c.GetComponent<ListItem>().Index < items.ItemCount && items.GetItem(c.GetComponent<ListItem>().Index) == Item(ItemType.train, 2))) != null, 300), run.Log);
				Click(bookItem.GetComponent<BaseUI>(), null);
				GameRun.Press("BackpackContentUI_Panel/Use_Btn");
				Assert.True(run.Until(() => Comps("MonsterTrainUIComp").Length > 0 && Comps("MonsterTrainUIComp")[0].GetComponent<BaseUI>().IsVisible
					&& ((ListBox)Comps("MonsterTrainUIComp")[0].GetComponent<BaseUI>().GetChild("MonsterList_Listbox")).ItemCount == InstanceService<PlayerPetService>.Instance.PetDataList.Count, 300), run.Log);
				Assert.Same(Item(ItemType.train, 2), MenuMainUIComp.Instance.SelectedPlayerItemRow);
				// A pet clicked on the page is fed the book (one spent, the exp bar runs over it); back sends the use and the server's answer raises its exp or level.
				Component petItem = null;
				Assert.True(run.Until(() => (petItem = Array.Find(Comps("MonsterTrainListItemComp"), c => ((MonsterTrainListItemComp)c).MonsterData != null && ((MonsterTrainListItemComp)c).MonsterData.petData.IsCanAddExp())) != null, 300), run.Log);
				PetData pet = ((MonsterTrainListItemComp)petItem).MonsterData.petData;
				int level = pet.Level, exp = pet.Exp, books = Item(ItemType.train, 2).GetCount();
				Click(petItem.GetComponent<BaseUI>(), null);
				Assert.Equal(books - 1, Item(ItemType.train, 2).GetCount());
				Assert.True(run.Until(() => Comps("BarRunEffectComp").Length > 0, 30), run.Log);
				GameRun.Press("MonsterTrainUI_Panel/Board_Image/Back_Btn");
				Assert.True(run.Until(() => pet.Level > level || pet.Exp > exp, 300), run.Log);
			}
		}
		#endregion
	}
}
