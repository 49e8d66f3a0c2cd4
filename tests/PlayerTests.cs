// The play screen, inventory, crafting, building, trees and rocks; then the rules they rest on.
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	const string MainPanel = "UI Root/Controls/MainPanel";
	const string PauseMenu = "UI Root/Controls/PauseMenu";
	const string Help = "UI Root/Controls/HelpWindow";
	const string Window = "UI Root/Controls/InventoryWindow";
	const string Crafting = Window + "/CraftingPane";
	const string Grid = Crafting + "/Scrollview/UIGrid/";
	const string Helpers = "AdvancedPlayer/FPSCamera/";
	const string Tile = "TERRAIN/Terrain3/Terrain_028/";
	const string Ore = "(Stone|Iron Ore|Sulfur Ore)";

	static bool Active(string path) { return Find(path).activeSelf; }

	static string IconCount(string item) { return Find(HotbarIcon + item).transform.GetChild(0).GetComponent<UILabel>().text; }

	static bool CraftEnabled { get { return Get<UIButton>(Crafting + "/CraftButton").isEnabled; } }

	static string[] GridItems()
	{
		Transform grid = Find(Grid.TrimEnd('/')).transform;
		return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name).ToArray();
	}

	// Picks an item in the crafting list and returns its recipe text.
	string Recipe(string item)
	{
		Do("click " + Grid + item);
		return Text(Crafting + "/RecipeLabel");
	}

	[Fact]
	public void PauseMenuHelpPagesAndMap()
	{
		StartGame();
		GameObject map = Find("UI Root/MapCamera");
		Do("click " + MainPanel + "/PauseButton");
		Assert.True(Active(PauseMenu));
		Assert.False(Active(MainPanel));
		Assert.False(Active("UI Root/Controls/Inventory"));
		Assert.False(map.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Do("click " + PauseMenu + "/Continue");
		Assert.False(Active(PauseMenu));
		Assert.True(Active(MainPanel));
		Assert.True(map.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		Do("click " + MainPanel + "/MapButton");
		Assert.False(map.GetComponent<Camera>().enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowMap"));
		Do("click " + MainPanel + "/MapButton");
		Assert.True(map.GetComponent<Camera>().enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("ShowMap"));

		Do("click " + MainPanel + "/Help");
		for (int page = 1; page <= 6; page++) {
			Assert.True(Active(Help));
			Assert.False(Active(MainPanel));
			for (int i = 1; i <= 6; i++)
				Assert.Equal(i == page, Active(Help + "/HelpText" + i));
			Do("click " + Help + "/Next");
		}
		Assert.False(Active(Help));
		Assert.True(Active(Help + "/HelpText1"));
		Assert.True(Active(MainPanel));
	}

	[Fact]
	public void SaveAndContinueRestoreInventoryWorldAndCar()
	{
		StartGame();
		Do("go 40 1 56", "go 64 1 56", "use Car", "send " + Tile + "Rocks/0 DamageStonePickaxe 1");
		string wood = IconCount("Wood"), wheels = IconCount("14' Wheel");
		Get<vp_FPPlayerEventHandler>("AdvancedPlayer").Health.Set(42f);
		Do("go 80 1 70", "click " + MainPanel + "/PauseButton", "click " + PauseMenu + "/Save");
		Assert.Contains("ALERT: Attention! | Game successfully saved! | [OK]", Out);
		Do("alert OK", "click " + MainPanel + "/PauseButton", "click " + PauseMenu + "/QuitToMainMenu", "alert Quit to main menu");
		Assert.Equal(2, Host.Level);
		Do("click UI Root/Load", "wait 0.1");
		Assert.Equal(4, Host.Level);
		Assert.Equal(wood, IconCount("Wood"));
		Assert.Equal(wheels, IconCount("14' Wheel"));
		Assert.Equal(98f, Get<Rock>(Tile + "Rocks/0").currentHealth);
		Assert.True(Active("Car/FrontLeftWheel"));
		Assert.False(Active("Car/FrontRightWheel"));
		Assert.Equal(new Vector3(80f, 1f, 70f), Find("AdvancedPlayer").transform.position);
		Assert.Equal(42f, Get<vp_FPPlayerEventHandler>("AdvancedPlayer").Health.Get());
	}

	[Fact]
	public void InventoryWindowTabsAndBagTabs()
	{
		StartGame();
		Do("go 40 1 56", "click " + MainPanel + "/InventoryButton");
		Assert.True(Active(Window));
		Assert.False(Active(MainPanel));
		Assert.True(Active(Window + "/InventoryPane"));
		Assert.False(Active(Crafting));
		Do("click " + Window + "/Crafting");
		Assert.True(Active(Crafting));
		Assert.False(Active(Window + "/InventoryPane"));
		Do("click " + Window + "/Protection");
		Assert.True(Active(Window + "/ProtectionPane"));
		Assert.False(Active(Crafting));

		// Bag tab 2 shows rows 6-10: the wood dropped on its first cell goes to row 6 and hides on tab 1.
		Do("click " + Window + "/Inventory", "click " + Window + "/InventoryPane/2", "drag " + OnScreen(HotbarIcon + "Wood") + " 417.5 538");
		GameObject wood = Find(Window + "/InventoryPane/Background/Wood");
		Assert.Equal("6;0", wood.transform.GetChild(0).name);
		Assert.True(wood.activeSelf);
		Do("click " + Window + "/InventoryPane/1");
		Assert.False(wood.activeSelf);
		Do("click " + Window + "/InventoryPane/2");
		Assert.True(wood.activeSelf);

		Do("click " + Window + "/Close");
		Assert.False(Active(Window));
		Assert.True(Active(MainPanel));
	}

	[Fact]
	public void WalkingOntoAPickupTakesIt()
	{
		StartGame();
		Do("go 40 1 56");
		Assert.Contains("HUD: Picked up 50 Wood", Out);
		Assert.Equal(50, Units("Wood"));
		Assert.Equal("50", IconCount("Wood"));
		Assert.True(Host.Find("PICKUPS/Wood") == null);
	}

	[Fact]
	public void HotbarDragArmourSlotsDiscardAndProtection()
	{
		StartGame();
		Do("go 73 1 56", "go 82 1 56");		// a Cloth Helmet and a Stone Hatchet, drawn at once
		Assert.Equal("StoneHatchet", Player.CurrentWeaponName.Get());
		string helmetSlot = OnScreen(HotbarIcon + "Cloth Helmet"), hatchetSlot = OnScreen(HotbarIcon + "Stone Hatchet");
		TapHotbar("Rock");
		Assert.Equal("Rock", Player.CurrentWeaponName.Get());
		Assert.True(Active(HotbarIcon + "Cursor"));

		// The start wears the cloth vest, pants and boots: 15% each, armour 3 of 4.
		Assert.Equal(75f, Player.Armor.Get());
		Do("click " + MainPanel + "/InventoryButton", "click " + Window + "/Protection", "drag " + helmetSlot + " 509.5 537.5");
		GameObject helmet = Find(Window + "/ProtectionPane/Background/Cloth Helmet");
		Assert.Equal("16;0", helmet.transform.GetChild(0).name);
		Assert.Equal("\n\n[1f241c]+20%[-]\n[1f241c]+20%[-]\n[1f241c]+20%[-]\n+0%\n[1f241c]+20%[-]", Text(Window + "/ProtectionPane/ProtectionEffects"));
		Assert.Equal(100f, Player.Armor.Get());

		Do("click " + Window + "/Inventory", "drag " + hatchetSlot + " 417.5 538");
		GameObject hatchet = Find(Window + "/InventoryPane/Background/Stone Hatchet");
		Assert.Equal("1;0", hatchet.transform.GetChild(0).name);
		Do("drag 417.5 538 284 182");
		Assert.True(hatchet == null);
		Assert.Equal(0, Units("Stone Hatchet"));
	}

	[Fact]
	public void CraftingListsRecipeUnitsTimedJobAndCancel()
	{
		StartGame();
		Do("go 40 1 56", "go 46 1 56", "click " + MainPanel + "/InventoryButton", "click " + Window + "/Crafting");
		Assert.Contains("Campfire", GridItems());
		Assert.DoesNotContain("Torch", GridItems());
		Do("click " + Crafting + "/ToolsWeapons");
		Assert.Contains("Torch", GridItems());
		string recipe = Recipe("Torch");
		Assert.StartsWith("[1f241c]In Inventory:[-] 0\n", recipe);
		Assert.Contains("[1f241c]1[-]*1 Wood ([1f241c]50[-])\n[1f241c]1[-]*1 Cloth ([1f241c]20[-])", recipe);
		Do("click " + Crafting + "/Increase", "click " + Crafting + "/Increase");
		Assert.Equal("3", Get<UIInput>(Crafting + "/Units").value);
		Assert.Contains("[1f241c]3[-]*1 Wood", Text(Crafting + "/RecipeLabel"));

		Inventory.getItems()["Torch"].timeNeeded = 2f;		// 10 s a torch in the game
		Do("click " + Crafting + "/CraftButton");
		Assert.True(Active(Crafting + "/JobGroup"));
		Assert.Equal("3*Torch", Text(Crafting + "/JobGroup/Progress/Label"));
		Assert.False(CraftEnabled);
		Do("wait 1.9");
		Assert.Equal(0, Units("Torch"));
		Do("wait 0.2");
		Assert.Equal(1, Units("Torch"));
		Assert.Equal(49, Units("Wood"));
		Assert.Equal(19, Units("Cloth"));
		Do("click " + Crafting + "/JobGroup/CancelJob");
		Assert.False(Active(Crafting + "/JobGroup"));
		Assert.True(CraftEnabled);
		Do("wait 2.1");
		Assert.Equal(1, Units("Torch"));
	}

	[Fact]
	public void EatBandageAntiRadAndDrink()
	{
		StartGame();
		Do("go 52 1 56", "go 55 1 56", "go 58 1 56");
		int meat = Units("Cooked Meat"), bandages = Units("Sterile Bandage"), pills = Units("Anti-Rad. Pills");
		Player.Bleeding.Set(true);
		Player.Radiation.Set(30f);

		TapHotbar("Cooked Meat");
		Assert.True(Active(Helpers + "FoodHelper"));
		Do("click " + Helpers + "FoodHelper");
		Assert.Equal(110f, Player.Hunger.Get());
		Assert.Equal(meat - 1, Units("Cooked Meat"));
		TapHotbar("Sterile Bandage");
		Assert.False(Active(Helpers + "FoodHelper"));
		Do("click " + Helpers + "BandageHelper");
		Assert.False(Player.Bleeding.Get());
		Assert.Equal(bandages - 1, Units("Sterile Bandage"));
		TapHotbar("Anti-Rad. Pills");
		Do("click " + Helpers + "AntiRadHelper");
		Assert.Equal(20f, Player.Radiation.Get());
		Assert.Equal(pills - 1, Units("Anti-Rad. Pills"));

		Give("Water Well", 1);
		GameObject well = Build("Water Well");
		Do("use " + Tile + well.name);
		Assert.Equal(110f, Player.Thirst.Get());
	}

	[Fact]
	public void BuildWhereTheGhostLands()
	{
		StartGame();
		Do("go 40 1 56", "go 43 1 56", "click " + MainPanel + "/InventoryButton", "click " + Window + "/Crafting");
		Assert.Equal("Campfire", GridItems()[0]);
		Do("click " + Crafting + "/CraftButton", "wait 5.1", "click " + Window + "/Close");
		Assert.Equal(1, Units("Campfire"));

		TapHotbar("Campfire");		// its ghost stands on the ground 4 m ahead
		Assert.True(Active(Helpers + "BuildHelper"));
		Transform ghost = Find("Campfire(Clone)").transform;
		// The ghost's material copy of one frame is released the next.
		Material shown = ghost.GetComponent<Renderer>().sharedMaterial;
		Do("wait 0.1");
		Assert.True(shown == null);
		Assert.Equal(0f, ghost.position.y, 3);
		Assert.InRange(ghost.position.z, 59.5f, 60.5f);
		Do("click " + Helpers + "BuildHelper");
		GameObject campfire = Find(Tile + "0");
		Assert.Equal(ghost.position, campfire.transform.position);
		Assert.True(campfire.GetComponent<Collider>().enabled);
		Assert.True(campfire.GetComponent<vp_Switch>().enabled);
		Assert.Equal(0, Units("Campfire"));
		Assert.False(Active(Helpers + "BuildHelper"));
		Assert.True(ghost == null);
		Assert.StartsWith("0;43;0;", PlayerPrefs.GetString("Terrain_028_PlayersBuildings"));
	}

	[Fact]
	public void CampfireFurnaceAndWorkbenchOpenCrafting()
	{
		StartGame();
		Give("Campfire", 1);
		Give("Furnace", 1);
		Give("Workbench", 1);
		GameObject campfire = Build("Campfire"), furnace = Build("Furnace"), workbench = Build("Workbench");

		Do("use " + Tile + "0");
		Assert.Same(campfire, Inventory.campfire);
		Assert.True(Active(Crafting));
		Assert.False(Active(MainPanel));
		Assert.True(Get<UIToggle>(Crafting + "/Miscellaneous").value);
		Do("use " + Tile + "0");
		Assert.False(Active(Window));
		Assert.True(Active(MainPanel));

		Do("use " + Tile + "1");
		Assert.Same(furnace, Inventory.furnace);
		Assert.True(Active(Crafting));
		Do("click " + Window + "/Close");
		Assert.True(Inventory.furnace == null);

		Do("use " + Tile + "2");
		Assert.Same(workbench, Inventory.workbench);
		Assert.True(Get<UIToggle>(Crafting + "/Buildings").value);
		Assert.Contains("Wooden Foundation", GridItems());
	}

	[Fact]
	public void HatchetHitsDestroyABuildingAndRefundIt()
	{
		StartGame();
		Give("Sleeping Bag", 1);
		GameObject bag = Build("Sleeping Bag");
		Do("send " + Tile + "4 DamageIronHatchet 1");
		Assert.Equal(80f, bag.GetComponent<Building>().currentHealth);
		Do("send " + Tile + "4 DamageIronHatchet 1", "send " + Tile + "4 DamageIronHatchet 1", "send " + Tile + "4 DamageIronHatchet 1");
		Assert.True(bag != null);
		Do("send " + Tile + "4 DamageIronHatchet 1");
		Assert.True(bag == null);
		Assert.Contains("HUD: Picked up 15 Cloth", Out);
		Assert.Equal(15, Units("Cloth"));
		Assert.False(PlayerPrefs.HasKey("Terrain_028_PlayersBuildings"));
	}

	[Fact]
	public void PickaxeHitsARockForStoneOrOre()
	{
		StartGame();
		Do("send " + Tile + "Rocks/0 DamageStonePickaxe 1");
		Assert.Equal(98f, Get<Rock>(Tile + "Rocks/0").currentHealth);
		Match got = Regex.Match(Out, "HUD: Picked up 2 " + Ore);
		Assert.True(got.Success, Out);
		Assert.Equal(2, Units(got.Groups[1].Value));
	}

	[Fact]
	public void TreeBendsFallsDropsWoodAndRespawns()
	{
		StartGame();
		string path = Tile + "Trees/0";
		Tree tree = Get<Tree>(path);
		Vector3 stood = tree.transform.position;
		Do("go " + (stood.x + 3f) + " 1 " + stood.z, "send " + path + " DamageIronHatchet 1");		// beside the tree
		Assert.False(tree.GetComponent<Renderer>().enabled);
		Mesh trunk = Find("Falling Spruce(Clone)/Trunk").GetComponent<MeshFilter>().mesh;
		Assert.Equal(0.44418f, trunk.vertices[1].y, 4);
		Do("send " + path + " DamageIronHatchet 1");		// 60 health: the marked vertices rise 0.001 per point lost
		Assert.Equal(0.48418f, trunk.vertices[1].y, 4);
		Assert.Equal(0f, trunk.vertices[0].y);

		Do("send " + path + " DamageIronHatchet 1", "send " + path + " DamageIronHatchet 1", "send " + path + " DamageIronHatchet 1");
		Vector3 upright = Find("Falling Spruce(Clone)/Trunk").transform.rotation * Vector3.up;
		Do("wait 0.2");
		Assert.InRange(Vector3.Angle(upright, Find("Falling Spruce(Clone)/Trunk").transform.rotation * Vector3.up), 20f, 60f);
		Do("wait 0.4");
		Assert.True(Host.Find("Falling Spruce(Clone)") == null);
		// The path graph is cleared where the tree stood.
		Bounds cleared = AstarPath.active.lastUpdatedBounds;
		Assert.True(Vector3.Distance(new Vector3(stood.x, 0f, stood.z), new Vector3(cleared.center.x, 0f, cleared.center.z)) < 0.01f);
		GameObject drop = Find("Pickup Wood(Clone)");
		int units = Mathf.RoundToInt(tree.transform.localScale.y * 6f);
		Assert.Equal(units, drop.GetComponent<ValmerexPickup>().pickupUnits);

		// The respawn clock runs once the wood is taken.
		tree.respawnDelay = 1f;
		Do("wait 1.1");
		Assert.False(tree.GetComponent<Renderer>().enabled);
		Do("go " + drop.transform.position.x + " 1 " + drop.transform.position.z, "wait 1.1");
		Assert.Contains("HUD: Picked up " + units + " Wood", Out);
		Assert.True(tree.GetComponent<Renderer>().enabled);
		Assert.Equal(100f, tree.currentHealth);
		Assert.NotEqual(stood, tree.transform.position);
	}

	// ---- rules ----

	[Fact]
	public void Crafting_StationsAreNeededWhereTheRecipeSaysSo()
	{
		StartGame();
		foreach (string station in new[] { "Campfire", "Furnace", "Workbench" }) {
			Give(station, 1);
			Build(station);
		}
		Give("Raw Meat", 2);
		Give("Iron Ore", 2);
		Give("Iron", 2);

		Do("click " + MainPanel + "/InventoryButton", "click " + Window + "/Crafting");
		Assert.Contains("[660000]Campfire Or Furnace[-]", Recipe("Cooked Meat"));
		Assert.False(CraftEnabled);
		Assert.Contains("[660000]Furnace[-]", Recipe("Iron"));
		Assert.False(CraftEnabled);
		Assert.Contains("[660000]Workbench[-]", Recipe("Nails"));
		Assert.False(CraftEnabled);

		Do("click " + Window + "/Close", "use " + Tile + "0");		// at the campfire
		Assert.Contains("[ffffff]Campfire Or Furnace[-]", Recipe("Cooked Meat"));
		Assert.True(CraftEnabled);
		Assert.Contains("[660000]Furnace[-]", Recipe("Iron"));
		Assert.False(CraftEnabled);

		Do("click " + Window + "/Close", "use " + Tile + "1");		// at the furnace
		Assert.Contains("[ffffff]Furnace[-]", Recipe("Iron"));
		Assert.True(CraftEnabled);
		Assert.Contains("[ffffff]Campfire Or Furnace[-]", Recipe("Cooked Meat"));
		Assert.True(CraftEnabled);

		Do("click " + Window + "/Close", "use " + Tile + "2", "click " + Crafting + "/Miscellaneous");		// at the workbench
		Assert.Contains("[ffffff]Workbench[-]", Recipe("Nails"));
		Assert.True(CraftEnabled);

		// Closing the window leaves the station: the recipe, shown again, asks for the workbench.
		Do("click " + Window + "/Close", "click " + MainPanel + "/InventoryButton", "click " + Window + "/Crafting");
		Recipe("Iron");
		Assert.Contains("[660000]Workbench[-]", Recipe("Nails"));
		Assert.False(CraftEnabled);
	}

	[Fact]
	public void Crafting_ShortfallBlocksAndUnitsMultiplyTheNeed()
	{
		StartGame();
		Give("Wood", 12);
		Do("click " + MainPanel + "/InventoryButton", "click " + Window + "/Crafting", "click " + Crafting + "/ToolsWeapons");
		Assert.Contains("[1f241c]1[-]*5 Wood ([1f241c]12[-])", Recipe("Wooden Club"));
		Assert.True(CraftEnabled);
		Do("set " + Crafting + "/Units 3");
		Assert.Contains("[1f241c]3[-]*5 Wood ([660000]12[-])", Text(Crafting + "/RecipeLabel"));
		Assert.False(CraftEnabled);
		Do("click " + Crafting + "/Decrease");
		Assert.True(CraftEnabled);
		Inventory.getItems()["Wooden Club"].timeNeeded = 1f;
		Do("click " + Crafting + "/CraftButton", "wait 2.1");
		Assert.Equal(2, Units("Wooden Club"));
		Assert.Equal(2, Units("Wood"));
		Assert.Contains("[1f241c]2[-]*5 Wood ([660000]2[-])", Text(Crafting + "/RecipeLabel"));
		Assert.False(CraftEnabled);

		// The count typed is kept within 1-99.
		Do("set " + Crafting + "/Units 0");
		Assert.Equal("1", Get<UIInput>(Crafting + "/Units").value);
		Do("set " + Crafting + "/Units 150");
		Assert.Equal("99", Get<UIInput>(Crafting + "/Units").value);
	}

	[Fact]
	public void Crafting_CreativeModeNeedsNoStationNorIngredientsAndIsInstant()
	{
		// As a buyer: the extras restored on level 8, creative mode switched on there.
		Prime31.GoogleIAB.RecordPurchaseForTest("com.torteren.thesurvivor.unlockgameextras");
		try {
			Load(8);
			Do("click UI Root/RestoreGameExtras", "click UI Root/CreativeMode");
		} finally {
			Prime31.GoogleIAB.ForgetPurchasesForTest();
		}
		StartGame();
		Do("click " + MainPanel + "/InventoryButton", "click " + Window + "/Crafting");
		string recipe = Recipe("Sheet Iron");
		Assert.Contains("[ffffff]Creative mode[-] [1f241c]on[-]", recipe);
		Assert.DoesNotContain("Workbench", recipe);
		Do("set " + Crafting + "/Units 2", "click " + Crafting + "/CraftButton");
		Assert.Equal(2, Units("Sheet Iron"));
		Assert.Equal(0, Units("Iron"));
		Assert.False(Active(Crafting + "/JobGroup"));
	}

	[Fact]
	public void Capacity_PickupsTopUpTheStackAndReportTheUnitsAdded()
	{
		StartGame();
		Give("Wood", 990);
		Give("Wood", 50);
		Assert.Contains("HUD: Picked up 9 Wood", Out);
		Assert.Equal(999, Units("Wood"));
		Assert.Equal("999", IconCount("Wood"));

		Give("Revolver Ammo", 995 - Units("Revolver Ammo"));
		Do("go 91 1 56");
		Assert.Contains("HUD: Picked up 4 Revolver Ammo", Out);
		Assert.Equal(999, Units("Revolver Ammo"));
		Assert.Equal(999, Get<vp_Inventory>("AdvancedPlayer").GetUnitCount(Inventory.revolverAmmo));
		Assert.True(Host.Find("PICKUPS/Revolver Ammo") == null);

		// A full stack takes nothing, and the pickup stays where it lies.
		Give("Stone", 999);
		Clear();
		Do("go 43 1 56");
		Assert.False(Inventory.PickupItem2("Wood", 1));
		Assert.DoesNotContain("HUD:", Out);
		Assert.Equal(999, Units("Stone"));
		Assert.True(Host.Find("PICKUPS/Stone") != null);
	}

	[Fact]
	public void Pickups_ARussianDeviceNamesTheFoundWeapons()
	{
		PlayerPrefs.SetString("ValmerexLanguage", "Russian");
		StartGame();
		Give("Bloody Machete", 1);
		Assert.Contains("HUD: Вы взяли 1 Окровавленное мачете", Out);
		Assert.Equal(1, Units("Bloody Machete"));
	}

	[Fact]
	public void Capacity_CraftingPastItMakesNothingAndSpendsNothing()
	{
		StartGame();
		Give("Nails", 995);
		Give("Iron", 5);
		Give("Workbench", 1);
		Build("Workbench");
		Do("use " + Tile + "2", "click " + Crafting + "/Miscellaneous");
		Recipe("Nails");
		Assert.True(CraftEnabled);
		Inventory.getItems()["Nails"].timeNeeded = 1f;
		Do("click " + Crafting + "/CraftButton", "wait 1.1");		// 10 nails a unit: 1005 would pass 999
		Assert.False(Active(Crafting + "/JobGroup"));
		Assert.Equal(995, Units("Nails"));
		Assert.Equal(5, Units("Iron"));
	}

	[Fact]
	public void SaveFormat_AnOldSaveIsReadBackAndSavedAnew()
	{
		ObscuredPrefs.SetString("Player", "64;1;64;0;100");
		ObscuredPrefs.SetString("Inventory", "0;0;Rock;1;1|0;1;Wooden Stair;3;1|1;0;Wood;1500;0.5|16;0;Cloth Helmet;1;0");
		Load(1);
		Load(2);
		Do("click UI Root/Load", "wait 0.1");
		Assert.Equal(4, Host.Level);
		Assert.Equal("0;1", Find(HotbarIcon + "Wooden Stairway").transform.GetChild(0).name);
		Assert.Equal(3, Units("Wooden Stairway"));
		Transform wood = Find(Window + "/InventoryPane/Background/Wood").transform;
		Assert.Equal("1;0", wood.GetChild(0).name);
		Assert.Equal("10", wood.GetChild(0).GetComponent<UILabel>().text);
		Assert.Equal("16;0", Find(Window + "/ProtectionPane/Background/Cloth Helmet").transform.GetChild(0).name);
		Assert.Equal(0, Units("Cloth Vest"));		// the start's armour is not added to a save
		Assert.Equal(5, Player.Protection.Get()[0]);

		Do("click " + MainPanel + "/PauseButton", "click " + PauseMenu + "/Save");
		string saved = ObscuredPrefs.GetString("Inventory");
		Assert.StartsWith("0;0;Rock;1;1|0;1;Wooden Stairway;3;1|", saved);
		Assert.EndsWith("|1;0;Wood;10;0.5|16;0;Cloth Helmet;1;1", saved);
	}

	[Fact]
	public void Refund_EachIngredientGivesBackThreeQuartersRounded()
	{
		StartGame();
		Give("Furnace", 1);		// 10 Wood, 4 Wooden Planks, 40 Stone
		Give("Wooden Barricade", 1);		// 15 Wood
		Build("Furnace");
		Build("Wooden Barricade");
		for (int i = 0; i < 5; i++)
			Do("send " + Tile + "1 DamageIronHatchet 1", "send " + Tile + "6 DamageIronHatchet 1");
		Assert.Contains("HUD: Picked up 8 Wood", Out);
		Assert.Contains("HUD: Picked up 3 Wooden Planks", Out);
		Assert.Contains("HUD: Picked up 30 Stone", Out);
		Assert.Contains("HUD: Picked up 11 Wood", Out);
		Assert.Equal(19, Units("Wood"));
		Assert.Equal(3, Units("Wooden Planks"));
		Assert.Equal(30, Units("Stone"));
	}

	[Fact]
	public void Trees_EachToolItsDamageAndNoneOnceDown()
	{
		StartGame();
		string path = Tile + "Trees/0";
		Tree tree = Get<Tree>(path);
		Do("go " + (tree.transform.position.x + 3f) + " 1 " + tree.transform.position.z);		// beside the tree
		string[] tools = { "StoneHatchet", "IronHatchet", "BloodyMachete", "StonePickaxe", "BloodyFireAxe" };
		float[] health = { 90f, 70f, 50f, 50f, 20f };
		for (int i = 0; i < tools.Length; i++) {
			Do("send " + path + " Damage" + tools[i] + " 1");
			Assert.Equal(health[i], tree.currentHealth);
		}
		Do("send " + path + " DamageIronHatchet 1", "wait 0.6");
		Assert.Equal(0f, tree.currentHealth);
		Assert.True(Host.Find("Falling Spruce(Clone)") == null);

		Do("send " + path + " DamageIronHatchet 1", "wait 0.6");
		Assert.Equal(0f, tree.currentHealth);
		Assert.True(Host.Find("Falling Spruce(Clone)") == null);
		Assert.Single(Object.FindObjectsOfType<ValmerexPickup>(), p => p.name == "Pickup Wood(Clone)");
	}

	[Fact]
	public void Rocks_EachToolItsYieldAndNothingBelowHalf()
	{
		StartGame();
		string path = Tile + "Rocks/0";
		Rock rock = Get<Rock>(path);
		Do("send " + path + " DamageIronPickaxe 1");
		Assert.Equal(96f, rock.currentHealth);
		Assert.Matches("HUD: Picked up 4 " + Ore, Out);
		Do("send " + path + " DamageIronHatchet 1");
		Assert.Equal(96f, rock.currentHealth);

		// A rock in the hand hits for a random 0-1: below 0.5 nothing, else one Stone.
		Random.seed = 1;
		Clear();
		for (int i = 0; i < 20; i++)
			Do("send " + path + " DamageRock 1");
		int stones = Regex.Matches(Out, "HUD: Picked up 1 Stone").Count;
		Assert.InRange(stones, 1, 19);
		Assert.Equal(96f - stones, rock.currentHealth);
		Assert.DoesNotMatch("HUD: Picked up [^1]", Out);

		// A rock worn down gives nothing.
		rock.currentHealth = 0f;
		Clear();
		Do("send " + path + " DamageIronPickaxe 1");
		Assert.DoesNotContain("HUD:", Out);
		Assert.Equal(0f, rock.currentHealth);
	}

	[Fact]
	public void Limit_FiveBuildingsPerChunkUnlessActivated()
	{
		StartGame();
		Give("Campfire", 7);
		for (int i = 0; i < 5; i++)
			Assert.NotNull(Build("Campfire"));
		Assert.Null(Build("Campfire"));
		Assert.Contains("ALERT: Attention! | Your copy of the game is not activated! / Number of buildings is limited to 5 per chunk! | [Save and Activate] [Cancel]", Out);
		Assert.Equal(2, Units("Campfire"));
		Assert.Equal(5, PlayerPrefs.GetString("Terrain_028_PlayersBuildings").Split('|').Length);
		Assert.False(ObscuredPrefs.HasKey("UID"));

		// The next chunk has room of its own.
		Do("alert Cancel", "go 192 1 64");
		GameObject next = Build("Campfire");
		Assert.Equal("Terrain_027", next.transform.parent.name);
		Assert.Equal(1, Units("Campfire"));
	}

	[Fact]
	public void Pickups_GoAfterTheirTimeUnlessTheyHaveNone()
	{
		StartGame();
		// A house's loot lies 60 s unless taken; the row's pickups have no time limit.
		ValmerexPickup loot = Object.FindObjectsOfType<ValmerexPickup>().First(p => p.autoDestroyTime > 0f);
		loot.autoDestroyTime = 1f;
		Do("wait 0.8");
		Assert.True(loot != null);
		Do("wait 0.4");
		Assert.True(loot == null);
		Assert.True(Host.Find("PICKUPS/Wood") != null);
	}
}
