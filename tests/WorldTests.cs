// The world of the game level (tiles, car, sleeping bag, mobs, ambience, map, graphics settings,
// wear, reload, loot, cloud), then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game level through the GameTest host and checks the world it builds: terrain tiles
/// kept in PlayerPrefs, the car and its saved state in ObscuredPrefs, day and night mob sets and
/// ambience, the map camera, graphics settings, item wear, auto reload, loot placement and the
/// sleeping bag and cloud refusals. Each test seeds prefs as needed, starts the level with
/// StartGame or StartGameAt, then moves the player or the clock with Do commands and reads objects
/// back by scene path. The first group runs features end to end, and the second pins the rules
/// under them: saved formats, the tile window, repair order and the hours at which night begins.
/// The helpers share Row, the tile paths and the mob names, so moving a pickup or renaming a scene
/// object means changing them here too.
/// </summary>
public class WorldTests : GameTest
{
	// The row of pickups at z = 56 (x = 40 + 3 i) that the game level lays behind the start.
	static readonly string[] Row = {
		"Wood", "Stone", "Cloth", "Raw Meat", "Cooked Meat", "Sterile Bandage", "Anti-Rad. Pills", "Petrol", "14' Wheel",
		"Steering Wheel", "Car Battery", "Cloth Helmet", "Leather Vest", "Torch", "Stone Hatchet", "Stone Pickaxe",
		"Revolver", "Revolver Ammo", "Iron" };

	/// <summary>
	/// Tiles is the parent of the instantiated tiles, Tile is tile 028 that most tests inspect, and
	/// Items prefixes inventory icon paths.
	/// </summary>
	const string Tiles = "TERRAIN/Terrain3";
	const string Tile = "TERRAIN/Terrain3/Terrain_028";
	const string Items = "UI Root/Controls/Inventory/Items/";

	// ---------- the jobs ----------

	[Fact]
	public void TilesAreGeneratedSavedAndReadBack()
	{
		StartGame();
		string trees = PlayerPrefs.GetString("Terrain_028_Trees");
		// A fresh tile saves 8 trees, 2 rocks and 1 building as '|'-separated entries and writes a
		// radiation key.
		Assert.Equal(8, trees.Split('|').Length);
		Assert.Equal(2, PlayerPrefs.GetString("Terrain_028_Rocks").Split('|').Length);
		Assert.Single(PlayerPrefs.GetString("Terrain_028_Buildings").Split('|'));
		Assert.True(PlayerPrefs.HasKey("Terrain_028_RadiationArea"));

		// Reloading must read the tile back rather than roll it again: the string is unchanged and
		// the first tree stands at fields 1 to 3 of its entry as x, y, z.
		Load(4);
		Assert.Equal(trees, PlayerPrefs.GetString("Terrain_028_Trees"));
		string[] first = trees.Split('|')[0].Split(';');
		Assert.Equal(new Vector3(float.Parse(first[1]), float.Parse(first[2]), float.Parse(first[3])),
			Find(Tile + "/Trees").transform.GetChild(0).position);
	}

	[Fact]
	public void TilesFollowThePlayerAndTheGraphIsRecentred()
	{
		StartGame();
		// The 3×3 window around 028; numbers step by 1 along a row and by 8 between rows.
		Assert.Equal(new[] { "019", "020", "021", "027", "028", "029", "035", "036", "037" }, TileNumbers());
		AstarPath astar = AstarPath.active;
		int scans = astar.scanCount;
		// At x = 200 the window moves one column, dropping 021, 029 and 037 and adding 018, 026
		// and 034, and the graph is scanned exactly once more, centred at (190, 5, 62).
		Do("go 200 1 64");
		Assert.Equal(new[] { "018", "019", "020", "026", "027", "028", "034", "035", "036" }, TileNumbers());
		Assert.Equal(scans + 1, astar.scanCount);
		Assert.Equal(new Vector3(190f, 5f, 62f), Graph().scannedCenter);
	}

	[Fact]
	public void CarIsRepairedDrivenLeftAndSaved()
	{
		StartGame();
		Take("14' Wheel", "Steering Wheel", "Car Battery", "Petrol");
		vp_Switch car = Get<vp_Switch>("Car");
		List<string> messages = new List<string>();
		// TargetMessage is read before each use, so the list records the order of the seven
		// repairs, all four wheels coming from the one wheel pickup.
		for (int i = 0; i < 7; i++) {
			messages.Add(car.TargetMessage);
			Do("use Car");
		}
		Assert.Equal(new[] { "RepairWheel", "RepairWheel", "RepairWheel", "RepairWheel", "RepairSteeringWheel", "RepairCarBattery", "RepairPetrol" }, messages);
		Assert.Equal("Drive...", car.InteractText);
		Assert.True(Host.Find(Items + "14' Wheel") == null);

		Do("use Car");
		Assert.True(Find("UI Root/Controls/MainPanel/VehicleHUD").activeSelf);
		Assert.False(Find("UI Root/Controls/Inventory").activeSelf);
		Assert.True(Get<CarControl>("Car").playerInVehicle);

		// Pausing while driving leaves the car instead of opening the pause menu, puts the player
		// at (68, 0, 64) and saves the car with all seven part flags at 1.
		Do("click UI Root/Controls/MainPanel/PauseButton");
		Assert.False(Find("UI Root/Controls/MainPanel/VehicleHUD").activeSelf);
		Assert.False(Find("UI Root/Controls/PauseMenu").activeSelf);
		Assert.False(Get<CarControl>("Car").playerInVehicle);
		Assert.Equal(new Vector3(68f, 0f, 64f), Find("AdvancedPlayer").transform.position);
		Assert.EndsWith(";1;1;1;1;1;1;1", ObscuredPrefs.GetString("Car"));
	}

	[Fact]
	public void SleepingBagIsBuiltButRefusedUnactivated()
	{
		// Seeded before start, so the bag is in the inventory without a pickup.
		ObscuredPrefs.SetString("Inventory", "0;0;Rock;1;1|0;1;Sleeping Bag;1;1");
		StartGame();
		// The tap at screen point (563, 390) brings up the BuildHelper; clicking it places the
		// bag, saved as building 4 of tile 028.
		Do("tap 563 390");
		Assert.True(Find("AdvancedPlayer/FPSCamera/BuildHelper").activeSelf);
		Do("click AdvancedPlayer/FPSCamera/BuildHelper");
		Assert.StartsWith("4;", PlayerPrefs.GetString("Terrain_028_PlayersBuildings"));

		// Using the bag at 23:00 raises the activation alert instead of sleeping: the hour stays
		// 23 and no UID is written.
		Do("hour 23", "use " + Tile + "/4", "wait 1");
		Assert.Contains("ALERT: Attention! | Your copy of the game is not activated! / You cannot use Sleeping Bag! | [Save and Activate] [Cancel]", Out);
		Assert.Equal(23f, Get<TOD_Sky>("Sky Dome").Cycle.Hour);
		Assert.False(ObscuredPrefs.HasKey("UID"));
	}

	[Fact]
	public void MobsByDayAndNight()
	{
		StartGame();
		// Counts follow MobCounts order; the day set has no Jill, and 22:00 brings one more wolf,
		// two more dogs and two Jills.
		Assert.Equal(new[] { 3, 1, 1, 1, 0 }, MobCounts());
		Do("hour 22");
		Assert.Equal(new[] { 3, 2, 1, 3, 2 }, MobCounts());
		// Every spawned mob sits at the scene root rather than under a tile.
		Assert.All(UnityEngine.Object.FindObjectsOfType<MobsBehavior>(), m => Assert.Null(m.transform.parent));
	}

	[Fact]
	public void AmbienceSwitchesBetweenDayAndNight()
	{
		StartGame();
		AudioSource ambience = Get<AudioSource>("Ambience");
		Assert.Equal("Day Ambience", ambience.lastPlayed.name);
		Do("hour 22");
		Assert.Equal("Night Ambience", ambience.lastPlayed.name);
		Assert.True(ambience.isPlaying);
	}

	[Fact]
	public void MapCameraAndMarkersFollowThePlayer()
	{
		// With ShowMap at 0 the map camera is disabled but its rect is still laid out.
		PlayerPrefs.SetInt("ShowMap", 0);
		StartGame();
		Camera map = Get<Camera>("UI Root/MapCamera");
		Assert.False(map.enabled);
		// Width is 720 / 3.25 ≈ 221.54 and x is 1280 − 221.54 × 31/30 ≈ 1051.08, leaving a
		// right-hand gap of one thirtieth of the width, about 7.38.
		Assert.Equal(720f / 3.25f, map.pixelRect.width, 3);
		Assert.Equal(1280f - 720f / 3.25f * 31f / 30f, map.pixelRect.x, 3);

		// The player faces +x before moving so the camera's and arrow's turn can be checked
		// against that heading.
		Find("AdvancedPlayer").transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Do("go 100 1 80");
		// The camera hovers 150 up over the player, looking straight down with its top toward the
		// player's heading; the marker sits at height 100 and its arrow, scaled 15, points the
		// same way.
		Assert.Equal(new Vector3(100f, 150f, 80f), map.transform.position);
		Assert.True(Vector3.Angle(map.transform.forward, Vector3.down) < 0.1f);
		Assert.True(Vector3.Angle(map.transform.rotation * Vector3.up, Vector3.right) < 0.1f);
		Assert.Equal(new Vector3(100f, 100f, 80f), Find("PlayerMarker").transform.position);
		Transform arrow = Find("PlayerMarker/Arrow").transform;
		Assert.Equal(new Vector3(15f, 15f, 15f), arrow.localScale);
		Assert.True(Vector3.Angle(arrow.forward, Vector3.right) < 0.1f);
	}

	[Fact]
	public void SettingsPickMaterialsFogAndFlares()
	{
		// The other graphics prefs are left unset here, and the level then uses detail and
		// normal-map materials, fog and soft shadows.
		PlayerPrefs.SetInt("ShowLensFlares", 0);
		StartGame();
		Assert.Equal("Terrain Detail", Get<Renderer>(Tile).sharedMaterial.name);
		foreach (Transform rock in Children(Tile + "/Rocks"))
			Assert.Equal("Rock Normal", rock.GetComponent<Renderer>().sharedMaterial.name);
		Assert.True(RenderSettings.fog);
		Assert.Equal(LightShadows.Soft, Get<Light>("Sky Dome").shadows);
		Assert.False(Find("Sky Dome/LensFlare").activeSelf);
	}

	[Fact]
	public void PlainMaterialsNoFogNoShadowsWhenOff()
	{
		// All four off pick the plain materials and clear fog and shadows, while the flare stays
		// on because ShowLensFlares is not set.
		PlayerPrefs.SetInt("UseMaterialsWithDetailMap", 0);
		PlayerPrefs.SetInt("UseMaterialsWithNormalMap", 0);
		PlayerPrefs.SetInt("ShowFog", 0);
		PlayerPrefs.SetInt("ShowShadows", 0);
		StartGame();
		Assert.Equal("Terrain", Get<Renderer>(Tile).sharedMaterial.name);
		Assert.Equal("Rock", Find(Tile + "/Rocks").transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.name);
		Assert.False(RenderSettings.fog);
		Assert.Equal(LightShadows.None, Get<Light>("Sky Dome").shadows);
		Assert.True(Find("Sky Dome/LensFlare").activeSelf);
	}

	[Fact]
	public void FarHouseHidesItsRenderers()
	{
		StartGame();
		// Renderers are on at 20 m, off at 60 m and back on at 20 m, so the hiding goes both ways.
		Transform house = Find(Tile + "/Buildings/0").transform;
		string near = string.Format("go {0} 1 {1}", house.position.x, house.position.z - 20f);
		Do(near);
		Assert.All(house.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
		Do(string.Format("go {0} 1 {1}", house.position.x, house.position.z - 60f));
		Assert.All(house.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Do(near);
		Assert.All(house.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
	}

	[Fact]
	public void FoodSpoilsFasterInTheCold()
	{
		StartGame();
		Take("Raw Meat");
		// Cold is set straight on the event handler, not through the weather.
		Get<vp_FPPlayerEventHandler>("AdvancedPlayer").ComfortCold.Set(true);
		// The meat keeps full condition through 44 s and has lost 0.025 by 45.5 s.
		Do("wait 44");
		Assert.Equal(1f, Condition(Items + "Raw Meat"));
		Do("wait 1.5");
		Assert.Equal(0.975f, Condition(Items + "Raw Meat"), 4);
	}

	[Fact]
	public void FoodSpoiledAwayInTheBagLeavesNoIcon()
	{
		// The bagged meat starts at 0.025, the amount one cold step took above: one DecreaseFood
		// removes its icon after a short wait, and a second leaves no units.
		ObscuredPrefs.SetString("Inventory", "0;0;Rock;1;1|1;0;Raw Meat;1;0.025");
		StartGame();
		const string bagged = "UI Root/Controls/InventoryWindow/InventoryPane/Background/Raw Meat";
		Assert.NotNull(Find(bagged));
		Inventory.DecreaseFood();
		Do("wait 0.1");
		Assert.True(Host.Find(bagged) == null);
		Inventory.DecreaseFood();
		Assert.Equal(0, Units("Raw Meat"));
	}

	[Fact]
	public void HeldTorchAndWornArmourWear()
	{
		StartGame();
		Take("Torch");
		// Holding the torch for 2.1 s takes 0.005 off its condition.
		Do("wait 2.1");
		Assert.Equal(0.995f, Condition(Items + "Torch"), 4);

		// A (0, 50) hit takes 0.025 off each worn piece, and armour becomes 0.975 × 3 × 25 =
		// 73.125.
		Get<ValmerexInventory>("AdvancedPlayer").DecreaseProtectionCondition(new Vector2(0f, 50f));
		const string worn = "UI Root/Controls/InventoryWindow/ProtectionPane/Background/";
		Assert.Equal(0.975f, Condition(worn + "Cloth Vest"), 4);
		Assert.Equal(0.975f, Condition(worn + "Cloth Boots"), 4);
		Assert.Equal(0.975f * 3f * 25f, Get<vp_FPPlayerEventHandler>("AdvancedPlayer").Armor.Get(), 3);
	}

	[Fact]
	public void AutoReloadLoadsTheRevolver()
	{
		StartGame();
		Take("Revolver", "Revolver Ammo");
		vp_FPPlayerEventHandler player = Get<vp_FPPlayerEventHandler>("AdvancedPlayer");
		Assert.Equal("Revolver", player.CurrentWeaponName.Get());
		// The reload is sent as a message, starting the reload animation; after 1.6 s it has ended
		// and the loaded count plus the clip count make the 12 rounds picked up, with the icon
		// still reading 12.
		Do("send AdvancedPlayer TryAttempt AutoReload");
		Assert.True(player.Reload.Active);
		Assert.Equal("AnimationReload", Get<Animation>("AdvancedPlayer/FPSCamera/Revolver/WeaponModel").lastCrossFaded);
		Do("wait 1.6");
		Assert.False(player.Reload.Active);
		Assert.True(player.CurrentWeaponAmmoCount.Get() > 0);
		Assert.Equal(12, player.CurrentWeaponAmmoCount.Get() + player.CurrentWeaponClipCount.Get());
		Assert.Equal("12", Find(Items + "Revolver Ammo").GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void HouseLootAndPropsRestOnTheGround()
	{
		StartGame();
		Transform house = Find(Tile + "/Buildings/0").transform;
		ValmerexPickup loot = house.GetComponentInChildren<ValmerexPickup>();
		Assert.NotNull(loot);
		// The first pickup in house 0 is named after its pickupName, and it, the house and each
		// trash prop bottom out at y = 0 to three decimals.
		Assert.Equal(loot.pickupName, loot.name);
		Assert.Equal(0f, loot.GetComponent<Renderer>().bounds.min.y, 3);
		Assert.Equal(0f, house.GetComponent<Renderer>().bounds.min.y, 3);
		foreach (Transform trash in Children(Tile + "/Trash"))
			Assert.Equal(0f, trash.GetComponent<Renderer>().bounds.min.y, 3);
	}

	[Fact]
	public void RadiationSoundReachesTheZoneRadius()
	{
		// Forcing the key to 1 gives tile 028 its zone, whose sound reaches the collider's 40 m
		// radius.
		PlayerPrefs.SetInt("Terrain_028_RadiationArea", 1);
		StartGame();
		GameObject zone = Find(Tile + "/RadiationArea");
		Assert.Equal(zone.GetComponent<SphereCollider>().radius, zone.GetComponent<AudioSource>().maxDistance);
		Assert.Equal(40f, zone.GetComponent<AudioSource>().maxDistance);
	}

	[Fact]
	public void TreesPoolReusesFreedTrees()
	{
		StartGame();
		TreesPool pool = Get<TreesPool>("SERVICE/TreesPool");
		// Occupy parents a tree to the pool; Free resets it to the origin and returns it, and
		// returns null for a tree already freed; the next Occupy reuses the freed tree and the one
		// after gives another.
		GameObject tree = pool.OccupyTree1();
		Assert.Same(pool.transform, tree.transform.parent);
		tree.transform.position = new Vector3(5f, 0f, 5f);
		Assert.Same(tree, pool.FreeTree1(tree));
		Assert.Equal(Vector3.zero, tree.transform.position);
		Assert.Null(pool.FreeTree1(tree));
		Assert.Same(tree, pool.OccupyTree1());
		Assert.NotSame(tree, pool.OccupyTree1());
	}

	[Fact]
	public void CloudSaveAndLoadAreRefusedUnactivated()
	{
		StartGame();
		// Both cloud buttons raise the activation alert; Cancel keeps level 4, and Activate loads
		// level 7 within 2 s.
		Do("click UI Root/Controls/MainPanel/PauseButton", "click UI Root/Controls/PauseMenu/SaveToCloud");
		Assert.Contains("ALERT: Attention! | Your copy of the game is not activated! / You cannot upload data to Cloud! | [Activate] [Cancel]", Out);
		Do("alert Cancel", "click UI Root/Controls/PauseMenu/LoadFromCloud");
		Assert.Contains("ALERT: Attention! | Your copy of the game is not activated! / You cannot download data from Cloud! | [Activate] [Cancel]", Out);
		Assert.Equal(4, Host.Level);
		Do("alert Activate", "wait 2");
		Assert.Equal(7, Host.Level);
		// The game is unpaused, so the activation screen verifies the device.
		Assert.Equal("[ff0000]Device not activated[-]", Get<UILabel>("UI Root/Screen1/ActivationStatus").text);
	}

	// ---------- the rules ----------

	[Fact]
	public void SavedTileIsReadBack()
	{
		// The first tree's fields 1 to 6 give x, y, z, yaw, scale and health as the asserts trace:
		// (60, 0, 60), 90°, 3.5, 40; seven more stand at x = 10 i, z = 20 with health 100.
		string trees = "0;60;0;60;90;3.5;40;0;0";
		for (int i = 1; i < 8; i++)
			trees += "|0;" + (10 * i) + ";0;20;0;4;100;0;0";
		PlayerPrefs.SetString("Terrain_028_Trees", trees);
		// Rock named 1 at x 30, z 100, yaw 180, health 55; building 0 at x 100, z 110; player
		// building 4 at (60, 0, 80), yaw 45, health 80.
		PlayerPrefs.SetString("Terrain_028_Rocks", "1;30;0;100;180;55;0");
		PlayerPrefs.SetString("Terrain_028_Buildings", "0;100;40;110;90");
		PlayerPrefs.SetString("Terrain_028_PlayersBuildings", "4;60;0;80;0;45;0;80");
		PlayerPrefs.SetInt("Terrain_028_RadiationArea", 1);
		StartGame();

		Transform tree = Find(Tile + "/Trees").transform.GetChild(0);
		Assert.Equal(8, tree.parent.childCount);
		Assert.Equal(new Vector3(60f, 0f, 60f), tree.position);
		Assert.Equal(90f, tree.eulerAngles.y, 3);
		Assert.Equal(3.5f, tree.localScale.y);
		Assert.Equal(40f, tree.GetComponent<Tree>().currentHealth);
		// Radiation rusts the trees within 54 m of the tile's centre.
		Assert.Equal("Rust Spruce", tree.GetComponent<Renderer>().sharedMaterial.name);
		// Tree 1, at (10, 0, 20), stays common.
		Assert.Equal("Common Spruce", tree.parent.GetChild(1).GetComponent<Renderer>().sharedMaterial.name);
		Assert.NotNull(Find(Tile + "/RadiationArea"));

		Transform rock = Find(Tile + "/Rocks/1").transform;
		Assert.Equal(1, rock.parent.childCount);
		Assert.Equal(new Vector2(30f, 100f), new Vector2(rock.position.x, rock.position.z));
		Assert.Equal(180f, rock.eulerAngles.y, 3);
		Assert.Equal(55f, rock.GetComponent<Rock>().GetCurrentHealth());

		Transform house = Find(Tile + "/Buildings/0").transform;
		Assert.Equal(new Vector2(100f, 110f), new Vector2(house.position.x, house.position.z));

		GameObject bag = Find(Tile + "/4");
		Assert.Equal(new Vector3(60f, 0f, 80f), bag.transform.position);
		Assert.Equal(45f, bag.transform.eulerAngles.y, 3);
		Assert.Equal(80f, bag.GetComponent<Building>().GetCurrentHealth());
		Assert.True(bag.GetComponent<vp_Switch>().enabled);
		Assert.True(bag.GetComponent<Collider>().enabled);
		// Placing the saved bag updates the graph once, and reading the tile back leaves the saved
		// strings as they were.
		Assert.Equal(1, AstarPath.active.graphUpdateCount);

		Assert.Equal(trees, PlayerPrefs.GetString("Terrain_028_Trees"));
		Assert.Equal("1;30;0;100;180;55;0", PlayerPrefs.GetString("Terrain_028_Rocks"));
	}

	[Fact]
	public void TileWithOneKindOfRockOrHouseStillFills()
	{
		StartGame();
		// Changed before the walk, tile 018's placer has one rock prefab and two building units to
		// fill with.
		ObstaclePlacer placer = Get<ValmerexTerrain>(Tiles).terrainTiles.transform.Find("Terrain_018").GetComponent<ObstaclePlacer>();
		placer.rocksPrefabs = new[] { placer.rocksPrefabs[0] };
		placer.buildingsUnits = 2;
		// Walking there makes the tile; a reroll that can't leave the one kind would never return.
		Thread walk = new Thread(() => Do("go 200 1 64")) { IsBackground = true };
		walk.Start();
		Assert.True(walk.Join(10000), "the tile was never made");
		// Both rocks are still placed, each entry starting with 0.
		Assert.Equal(2, PlayerPrefs.GetString("Terrain_018_Rocks").Split('|').Length);
		Assert.All(PlayerPrefs.GetString("Terrain_018_Rocks").Split('|'), r => Assert.StartsWith("0;", r));
	}

	[Fact]
	public void TreesRegenerateWhenForestDensityNoLongerMatches()
	{
		StartGame();
		// Density is set on level 1 before the game level loads, so tile 028's saved 8 trees no
		// longer match 8 × 0.5 = 4 and the tile is rolled again.
		Load(1);
		Do("set UI Root/ForestDensity 0.5");
		Load(4);
		string trees = PlayerPrefs.GetString("Terrain_028_Trees");
		Assert.Equal(4, trees.Split('|').Length);
		Assert.Equal(4, Find(Tile + "/Trees").transform.childCount);
		// A count that matches is read back as it is.
		Load(4);
		Assert.Equal(trees, PlayerPrefs.GetString("Terrain_028_Trees"));
	}

	[Fact]
	public void TileWindowKeepsNeighboursAndShrinksAtTheCorner()
	{
		StartGame();
		AstarPath astar = AstarPath.active;
		// Taken before moving: 028 stays in the window at x = 200, and 021 leaves it.
		GameObject kept = Find(Tile), dropped = Find(Tiles + "/Terrain_021");
		int scans = astar.scanCount;
		// (120, 10) is still inside tile 028's window, so no rescan.
		Do("go 120 1 10");
		Assert.Equal(scans, astar.scanCount);

		Do("go 200 1 64");
		Assert.Same(kept, Find(Tile));
		// == null lets a destroyed GameObject count as gone, since UnityEngine.Object overloads
		// ==.
		Assert.True(dropped == null);

		// Past the corner only the 2×2 that exists is loaded, and one more scan recentres the
		// graph at (-450, 5, -450).
		Do("go -500 1 -500");
		Assert.Equal(new[] { "055", "056", "063", "064" }, TileNumbers());
		Assert.Equal(new Vector3(-450f, 5f, -450f), Graph().center);
		Assert.Equal(scans + 2, astar.scanCount);
	}

	[Fact]
	public void CarWantsItsWheelsFirst()
	{
		StartGame();
		Take("Car Battery", "Petrol");
		vp_Switch car = Get<vp_Switch>("Car");
		// Without wheels the car refuses: the battery stays in the inventory and CarControl stays
		// off.
		Do("use Car");
		Assert.Equal("Repair Wheel...", car.InteractText);
		Assert.NotNull(Host.Find(Items + "Car Battery"));
		Assert.False(Get<CarControl>("Car").enabled);

		// Fitted out of turn through the repair window, the battery and petrol don't change what is asked for.
		Do("click UI Root/Controls/MainPanel/RepairButton", "click UI Root/Controls/VehicleRepairWindow/RepairCarBattery",
			"click UI Root/Controls/VehicleRepairWindow/RepairPetrol");
		Assert.True(Host.Find(Items + "Car Battery") == null);
		Assert.Equal("RepairWheel", car.TargetMessage);
		Do("click UI Root/Controls/VehicleRepairWindow/Close");

		Take("14' Wheel", "Steering Wheel");
		// One wheel shows only the front-left; after four, the steering wheel is asked for,
		// CarControl is on and CarVisuals off.
		Do("use Car");
		Assert.True(Find("Car/FrontLeftWheel").activeSelf);
		Assert.False(Find("Car/RearRightWheel").activeSelf);
		Do("use Car", "use Car", "use Car");
		Assert.Equal("Repair Steering Wheel...", car.InteractText);
		Assert.True(Get<CarControl>("Car").enabled);
		Assert.False(Get<CarVisuals>("Car").enabled);
		// Battery and petrol are already fitted, so the steering wheel goes straight to Drive and
		// turns the car audio on.
		Do("use Car");
		Assert.Equal("Drive...", car.InteractText);
		Assert.True(Find("Car/Audio").activeSelf);
	}

	[Fact]
	public void SavedCarIsReadBackAndFreezesOffTheLoadedTiles()
	{
		// Position and angles come first, then seven part flags; with one at 0 the car returns
		// asking for its steering wheel, wheels fitted and petrol at 1.
		ObscuredPrefs.SetString("Car", "-20;0;30;0;90;0;1;1;0;1;1;1;1");
		StartGame();
		Transform car = Find("Car").transform;
		Assert.Equal(new Vector3(-20f, 0f, 30f), car.position);
		Assert.Equal(90f, car.eulerAngles.y, 3);
		Assert.Equal("Repair Steering Wheel...", Get<vp_Switch>("Car").InteractText);
		Assert.False(Find("Car/SteeringWheel").activeSelf);
		Assert.True(Find("Car/RearRightWheel").activeSelf);
		Assert.Equal(1f, Get<VehicleTelemetry>("Car").petrol);
		Assert.False(Get<Rigidbody>("Car").isKinematic);

		// The car's tile unloads when the player walks far off: the car is held still.
		Do("go -300 1 300", "wait 0.1");
		Assert.True(Get<Rigidbody>("Car").isKinematic);
	}

	[Fact]
	public void NightCountsFrom21AtStartAndLater()
	{
		// Started at 7:30 the level counts as night: the night set but a single deer.
		StartGameAt(7.5f);
		Assert.Equal(new[] { 1, 2, 1, 3, 2 }, MobCounts());
		// At 20:30 the start spawns the day set, which stays until 21:00.
		StartGameAt(20.5f);
		Assert.Equal(new[] { 3, 1, 1, 1, 0 }, MobCounts());
		// 20:54 is still day; 21:00 brings the night set.
		Do("hour 20.9");
		Assert.Equal(new[] { 3, 1, 1, 1, 0 }, MobCounts());
		Do("hour 21");
		Assert.Equal(new[] { 3, 2, 1, 3, 2 }, MobCounts());
	}

	[Fact]
	public void DawnRemovesTheSurplusFarthestFirst()
	{
		StartGame();
		Do("hour 22");
		MobsBehavior[] dogs = Mobs("ZOMBIE_DOG");
		// Dogs are spread out so that at 9:00, with dogs cut to 1, wolves to 1 and Jill to 0, the
		// one left is the dog at (60, 0, 60) and the two farther out go.
		dogs[0].transform.position = new Vector3(-100f, 0f, 0f);
		dogs[1].transform.position = new Vector3(60f, 0f, 60f);
		dogs[2].transform.position = new Vector3(200f, 0f, 200f);
		Do("hour 9");
		Assert.Equal(new[] { 1, 1, 0 }, new[] { Mobs("Wolf").Length, Mobs("ZOMBIE_DOG").Length, Mobs("Jill").Length });
		Assert.Same(dogs[1], Mobs("ZOMBIE_DOG")[0]);
		// A second night and day keep the day counts: the deer that stayed the night are not added again.
		Do("hour 22", "hour 9");
		Assert.Equal(new[] { 3, 1, 1, 1, 0 }, MobCounts());
	}

	[Theory]
	[InlineData(0, 1, new[] { 3, 1, 1, 0, 0 }, new[] { 3, 2, 1, 0, 0 })]
	[InlineData(1, 0, new[] { 3, 0, 0, 1, 0 }, new[] { 3, 0, 0, 3, 2 })]
	public void SettingsLeaveOutZombiesOrAggressiveAnimals(int zombies, int aggressive, int[] day, int[] night)
	{
		// Zombies off leaves dog and Jill at 0, aggressive animals off leaves wolf and bear at 0,
		// and deer are untouched either way.
		PlayerPrefs.SetInt("SpawnZombies", zombies);
		PlayerPrefs.SetInt("SpawnAggressiveAnimals", aggressive);
		StartGame();
		Assert.Equal(day, MobCounts());
		Do("hour 22");
		Assert.Equal(night, MobCounts());
	}

	[Fact]
	public void AmbienceChangesOnlyWhenDayTurnsToNight()
	{
		StartGameAt(23f);
		AudioSource ambience = Get<AudioSource>("Ambience");
		Assert.Equal("Night Ambience", ambience.lastPlayed.name);
		// playCount tells whether a clip restarted: 7:54 is still night, 8:00 plays day, 20:00 is
		// still day with no new play, and 20:06 plays night, an hour before mobs switch.
		int plays = ambience.playCount;
		Do("hour 7.9");
		Assert.Equal(plays, ambience.playCount);
		Do("hour 8");
		Assert.Equal("Day Ambience", ambience.lastPlayed.name);
		Do("hour 20");
		Assert.Equal(plays + 1, ambience.playCount);
		Do("hour 20.1");
		Assert.Equal("Night Ambience", ambience.lastPlayed.name);
		Assert.Equal(plays + 2, ambience.playCount);
	}

	// ---------- helpers ----------

	// Starts the game through the loading screen with the sky at that hour before the level's scripts start.
	void StartGameAt(float hour)
	{
		// Level 3 moves on to 4 after one step; the hour is written on level 4's Sky Dome between
		// that step and the next two.
		Load(1);
		Application.LoadLevel(3);
		Host.Step();
		Assert.Equal(4, Host.Level);
		Get<TOD_Sky>("Sky Dome").Cycle.Hour = hour;
		Host.Step();
		Host.Step();
	}

	// Walks over the pickups of those items in the row behind the start.
	void Take(params string[] items)
	{
		// Petrol, index 7, is at x = 61; a name not in Row gives index −1 and a walk to x = 37.
		foreach (string item in items)
			Do("go " + (40 + 3 * Array.IndexOf(Row, item)) + " 1 56");
	}

	// The numbers of the tiles now instantiated, in order.
	static string[] TileNumbers()
	{
		// Zero-padded three-digit names make string order match numeric order.
		return Children(Tiles).Select(t => t.name.Replace("Terrain_", "")).OrderBy(n => n).ToArray();
	}

	static IEnumerable<Transform> Children(string path)
	{
		// childCount is fixed at the call, but children are fetched only as the result is
		// enumerated.
		Transform t = Find(path).transform;
		return Enumerable.Range(0, t.childCount).Select(t.GetChild);
	}

	/// <summary>
	/// The cast throws if the first graph is not a GridGraph.
	/// </summary>
	static GridGraph Graph() { return (GridGraph)AstarPath.active.astarData.graphs[0]; }

	static MobsBehavior[] Mobs(string name)
	{
		// Matches the object name exactly; FindObjectsOfType returns only active objects.
		return UnityEngine.Object.FindObjectsOfType<MobsBehavior>().Where(m => m.name == name).ToArray();
	}

	// Deer, Wolf, Bear, ZOMBIE_DOG, Jill.
	static int[] MobCounts()
	{
		// This order fixes the order of every expected count array in the tests.
		return new[] { "Deer", "Wolf", "Bear", "ZOMBIE_DOG", "Jill" }.Select(n => Mobs(n).Length).ToArray();
	}

	// How full an item icon's condition bar is.
	static float Condition(string icon) { return Get<UISprite>(icon + "/Condition").fillAmount; }
}
