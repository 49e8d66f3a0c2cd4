// Level 4, the game, built in code: the objects, names and wiring the scripts look up. Art is blank: boxes with sizes.
using UnityEngine;

/// <summary>
/// Build makes the whole level in one call. The private helpers make the prefabs and templates it
/// hands to the scripts, and the scripts' reference fields are filled in only once the objects they
/// point at exist, mostly in the blocks at the end of Build.
/// </summary>
public static class GameLevel
{
	// The placeable items of ValmerexInventory's table, in placeablePrefabs order (a built piece is named by its index).
	static readonly string[] Placeables = {
		"Campfire", "Furnace", "Workbench", "Water Well", "Sleeping Bag", "Wooden Shelter", "Wooden Barricade",
		"Wooden Foundation", "Wooden Floor", "Wooden Wall", "Wooden Doorway", "Wooden Window", "Wooden Stairway",
		"Iron Foundation", "Iron Floor", "Iron Wall", "Iron Doorway", "Iron Window", "Iron Stairway" };

	// The items that are weapons: one weapon object each under the camera, named without spaces.
	static readonly string[] Weapons = {
		"Rock", "Torch", "Wooden Club", "Stone Club", "Stone Hatchet", "Stone Pickaxe", "Iron Hatchet", "Iron Pickaxe",
		"Revolver", "Bloody Fire Axe", "Bloody Machete", "Bloody Spiked Bat" };

	// Pickups lying in a row behind the start (x from 40, 3 apart, z 56), so that every kind of item can be had.
	static readonly string[] StartPickups = {
		"Wood", "Stone", "Cloth", "Raw Meat", "Cooked Meat", "Sterile Bandage", "Anti-Rad. Pills", "Petrol", "14' Wheel",
		"Steering Wheel", "Car Battery", "Cloth Helmet", "Leather Vest", "Torch", "Stone Hatchet", "Stone Pickaxe",
		"Revolver", "Revolver Ammo", "Iron" };
	/// <summary>
	/// This array runs parallel to StartPickups, and both hold 19 entries. Entry 8, "14' Wheel",
	/// gets 4 units and lies at x = 40 + 3 * 8 = 64.
	/// </summary>
	static readonly int[] StartPickupUnits = { 50, 50, 20, 3, 3, 2, 2, 1, 4, 1, 1, 1, 1, 1, 1, 1, 1, 12, 20 };

	// The loot a house may hold.
	static readonly string[] Loot = { "Petrol", "14' Wheel", "Car Battery", "Steering Wheel", "Revolver Ammo", "Sterile Bandage" };

	/// <summary>
	/// These fields are set at the start of Build and read by Tiles, RockPrefab, TrashPrefab and
	/// Placeable, so those helpers must run after Build has filled them.
	/// </summary>
	static int terrain, obstacle, bushesAndGrass, trash;

	public static void Build()
	{
		// Layers get their numbers on first use: Terrain 8, Road 9, Obstacle 10, BushesAndGrass 11, Trash 12.
		terrain = LayerMask.NameToLayer("Terrain");
		// The road layer is used only for the road strip laid further down.
		int road = LayerMask.NameToLayer("Road");
		obstacle = LayerMask.NameToLayer("Obstacle");
		bushesAndGrass = LayerMask.NameToLayer("BushesAndGrass");
		trash = LayerMask.NameToLayer("Trash");

		// The player, at the centre of tile Terrain_028 (x 0..128, z 0..128), standing on the ground.
		GameObject player = SceneKit.Obj("AdvancedPlayer");
		player.tag = "Player";
		player.transform.position = new Vector3(64f, 1f, 64f);
		player.AddComponent<CharacterController>();
		player.AddComponent<vp_FPPlayerEventHandler>();
		player.AddComponent<vp_FPController>();
		player.AddComponent<vp_FPPlayerDamageHandler>();
		player.AddComponent<vp_Inventory>();
		player.AddComponent<vp_FPWeaponHandler>();
		// The inventory is created here so buttons and toggles can name it as their target; its
		// own fields are filled only at the end of Build.
		ValmerexInventory inventory = player.AddComponent<ValmerexInventory>();

		GameObject fpsCamera = SceneKit.Obj("FPSCamera", player);
		fpsCamera.tag = "MainCamera";
		// The eye is 1.8 above the ground top at y 0; with the 25° tilt below, 1.8 / tan 25° ≈ 3.9
		// m.
		fpsCamera.transform.localPosition = new Vector3(0f, 0.8f, 0f);
		// Tilted down, so the centre of the view meets the ground 4 m ahead: where the build ghost goes.
		fpsCamera.transform.localRotation = Quaternion.Euler(25f, 0f, 0f);
		fpsCamera.AddComponent<Camera>();
		fpsCamera.AddComponent<vp_FPCamera>();
		fpsCamera.AddComponent<AudioSource>();
		fpsCamera.AddComponent<CamSmoothFollow>().enabled = false;
		SceneKit.Obj("WeaponCamera", fpsCamera).AddComponent<Camera>();
		// Each of the four helper buttons names an inventory method and starts inactive.
		SceneKit.Button("BuildHelper", fpsCamera, inventory, "BuildItem").gameObject.SetActive(false);
		SceneKit.Button("FoodHelper", fpsCamera, inventory, "EatItem").gameObject.SetActive(false);
		SceneKit.Button("BandageHelper", fpsCamera, inventory, "ApplyBandage").gameObject.SetActive(false);
		SceneKit.Button("AntiRadHelper", fpsCamera, inventory, "ApplyAntiRadPills").gameObject.SetActive(false);
		// This single unit type is shared by the revolver's bank and the inventory's revolverAmmo
		// field, so both refer to the same object.
		vp_UnitType revolverAmmo = new vp_UnitType();
		revolverAmmo.name = "Revolver Ammo";
		// Each weapon object is named without spaces: "Stone Hatchet" becomes "StoneHatchet".
		foreach (string item in Weapons)
			Weapon(item, fpsCamera, revolverAmmo);

		// The UI: a camera at z = -10 that sees UI Root's plane z = 0 one unit per pixel.
		GameObject uiRoot = SceneKit.Obj("UI Root");
		GameObject uiCamera = SceneKit.Obj("Camera", uiRoot);
		uiCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		Camera uiCam = uiCamera.AddComponent<Camera>();
		uiCam.orthographic = true;
		// Half the screen height in units gives one unit per pixel: a 720-pixel screen gives a
		// size of 360.
		uiCam.orthographicSize = Screen.height / 2f;
		GameObject mapCamera = SceneKit.Obj("MapCamera", uiRoot);
		// The map camera sits 150 above the centre of the start tile, and the player marker is at
		// 100 below it.
		mapCamera.transform.position = new Vector3(64f, 150f, 64f);
		mapCamera.AddComponent<Camera>().orthographic = true;
		mapCamera.AddComponent<MapCamera>().playerTransform = player.transform;

		GameObject controls = SceneKit.Obj("Controls", uiRoot);
		Menu menu = controls.AddComponent<Menu>();

		// The hotbar: the icons go under Items; ItemPrefab is the icon the inventory copies (kept off screen).
		GameObject hotbar = SceneKit.Obj("Inventory", controls);
		GameObject items = SceneKit.Obj("Items", hotbar);
		GameObject cursor = SceneKit.Obj("Cursor", items);
		cursor.AddComponent<UISprite>();
		cursor.SetActive(false);
		GameObject itemPrefab = SceneKit.Obj("ItemPrefab", hotbar);
		itemPrefab.transform.localPosition = new Vector3(0f, -2000f, 0f);
		// ItemPrefab is on the UI layer, the only layer set in layerMaskForActions at the end of
		// Build.
		itemPrefab.layer = LayerMask.NameToLayer("UI");
		itemPrefab.AddComponent<UISprite>();
		// The icon's collider is 46 by 46, one unit per pixel on the UI plane.
		itemPrefab.AddComponent<BoxCollider>().size = new Vector3(46f, 46f, 1f);
		SceneKit.Label("Count", itemPrefab, "0");
		SceneKit.Obj("Condition", itemPrefab).AddComponent<UISprite>();

		// The inventory window: three tabs, each showing its pane.
		GameObject window = SceneKit.Obj("InventoryWindow", controls);
		GameObject inventoryPane = SceneKit.Obj("InventoryPane", window);
		GameObject craftingPane = SceneKit.Obj("CraftingPane", window);
		GameObject protectionPane = SceneKit.Obj("ProtectionPane", window);
		// Group numbers keep each set of toggles apart: tabs use 1, inventory categories 2,
		// crafting categories 3, and crafting list entries 4. Only the Inventory tab starts on.
		Tab("Inventory", window, inventoryPane, true);
		Tab("Crafting", window, craftingPane, false);
		Tab("Protection", window, protectionPane, false);
		SceneKit.Button("Close", window, menu, "ToggleInventoryWindow");

		SceneKit.Obj("Background", inventoryPane);
		for (int i = 1; i <= 3; i++)
			SceneKit.Toggle(i.ToString(), inventoryPane, i == 1, inventory, "ToggleInventoryCategory", "$self").group = 2;

		foreach (string category in new string[] { "Miscellaneous", "ToolsWeapons", "Buildings", "Protection" })
			SceneKit.Toggle(category, craftingPane, category == "Miscellaneous", inventory, "ToggleCraftingCategory", "$self").group = 3;
		GameObject scrollview = SceneKit.Obj("Scrollview", craftingPane);
		UIScrollView scroll = scrollview.AddComponent<UIScrollView>();
		scroll.verticalScrollBar = SceneKit.Obj("Scrollbar", craftingPane).AddComponent<UIProgressBar>();
		UIGrid grid = SceneKit.Obj("UIGrid", scrollview).AddComponent<UIGrid>();
		UILabel recipe = SceneKit.Label("RecipeLabel", craftingPane, string.Empty);
		GameObject jobGroup = SceneKit.Obj("JobGroup", craftingPane);
		// The craft button is given the recipe label, itself and the job group as arguments;
		// Decrease, Increase and Units are each given units, recipe and craft.
		UIButton craft = SceneKit.Button("CraftButton", craftingPane, inventory, "CraftItem", recipe, "$self", jobGroup);
		SceneKit.Label("Label", craft.gameObject, "Craft");
		GameObject gridItem = SceneKit.Obj("CraftingGridItem", craftingPane);
		// The template sits at y -2000, off screen like ItemPrefab.
		gridItem.transform.localPosition = new Vector3(0f, -2000f, 0f);
		// The entry the crafting list copies: a toggle of group 4 that shows its recipe (its own label names the item).
		UIToggle gridToggle = gridItem.AddComponent<UIToggle>();
		gridToggle.group = 4;
		UILabel gridLabel = SceneKit.Label("Label", gridItem, string.Empty);
		gridLabel.gameObject.AddComponent<UILocalize>();
		SceneKit.Obj("Icon", gridItem).AddComponent<UISprite>();
		gridToggle.onChange.Add(new EventDelegate(inventory, "SetCraftItemName", gridToggle, gridLabel, recipe, craft));
		UIInput units = SceneKit.Obj("Units", craftingPane).AddComponent<UIInput>();
		// The unit count starts at "1".
		units.value = "1";
		units.onChange.Add(new EventDelegate(inventory, "SetUnits", units, recipe, craft));
		SceneKit.Button("Decrease", craftingPane, inventory, "DecreaseUnits", units, recipe, craft);
		SceneKit.Button("Increase", craftingPane, inventory, "IncreaseUnits", units, recipe, craft);
		SceneKit.Obj("Sprite", jobGroup).AddComponent<UISprite>();
		SceneKit.Obj("Sprite2", jobGroup).AddComponent<UISprite>();
		GameObject progress = SceneKit.Obj("Progress", jobGroup);
		progress.AddComponent<UIProgressBar>();
		SceneKit.Obj("Background", progress).AddComponent<UISprite>();
		SceneKit.Obj("Foreground", progress).AddComponent<UISprite>();
		SceneKit.Label("Label", progress, string.Empty);
		SceneKit.Button("CancelJob", jobGroup, inventory, "CancelJob", recipe, craft, jobGroup);
		jobGroup.SetActive(false);

		SceneKit.Obj("Background", protectionPane);
		UILabel protectionEffects = SceneKit.Label("ProtectionEffects", protectionPane, string.Empty);
		// The crafting and protection panes start off to match their tabs, which start off, and
		// the whole window starts hidden.
		craftingPane.SetActive(false);
		protectionPane.SetActive(false);
		window.SetActive(false);

		// The main panel: the HUDs and the buttons of the play screen.
		GameObject mainPanel = SceneKit.Obj("MainPanel", controls);
		GameObject playerHUD = SceneKit.Obj("PlayerHUD", mainPanel);
		SceneKit.Obj("Crosshair", playerHUD).AddComponent<UISprite>();
		GameObject vehicleHUD = SceneKit.Obj("VehicleHUD", mainPanel);
		GameObject speedArrow = SceneKit.Obj("SpeedArrow", vehicleHUD);
		speedArrow.AddComponent<UISprite>();
		// The vehicle HUD starts hidden, while the player HUD stays shown.
		vehicleHUD.SetActive(false);
		SceneKit.Button("PauseButton", mainPanel, menu, "TogglePauseMenu");
		SceneKit.Button("InventoryButton", mainPanel, menu, "ToggleInventoryWindow");
		SceneKit.Button("MapButton", mainPanel, menu, "ToggleMap");
		SceneKit.Button("PreviousItem", mainPanel, inventory, "SetPreviousItem");
		SceneKit.Button("NextItem", mainPanel, inventory, "SetNextItem");
		SceneKit.Button("RepairButton", mainPanel, menu, "ToggleVehicleRepairWindow");
		SceneKit.Button("Help", mainPanel, menu, "ToggleHelpWindow");
		vp_UITouchController touchController = SceneKit.Obj("TouchController", mainPanel).AddComponent<vp_UITouchController>();
		vp_UITouchLook touchLook = SceneKit.Obj("TouchLookPad", mainPanel).AddComponent<vp_UITouchLook>();

		GameObject pauseMenu = SceneKit.Obj("PauseMenu", controls);
		SceneKit.Button("Continue", pauseMenu, menu, "TogglePauseMenu");
		SceneKit.Button("Save", pauseMenu, menu, "Save");
		SceneKit.Button("QuitToMainMenu", pauseMenu, menu, "QuitToMainMenu");
		SceneKit.Button("SaveToCloud", pauseMenu, menu, "SaveToCloud");
		SceneKit.Button("LoadFromCloud", pauseMenu, menu, "LoadFromCloud");
		pauseMenu.SetActive(false);

		GameObject helpWindow = SceneKit.Obj("HelpWindow", controls);
		GameObject[] helpTexts = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			// The pages are named HelpText1 to HelpText6, and only the first starts active.
			helpTexts[i] = SceneKit.Label("HelpText" + (i + 1), helpWindow, "Help page " + (i + 1)).gameObject;
			helpTexts[i].SetActive(i == 0);
		}
		SceneKit.Button("Next", helpWindow, menu, "ToggleHelpText");
		helpWindow.SetActive(false);

		GameObject repairWindow = SceneKit.Obj("VehicleRepairWindow", controls);
		foreach (string repair in new string[] { "RepairWheel", "RepairSteeringWheel", "RepairCarBattery", "RepairPetrol" })
			SceneKit.Button(repair, repairWindow, inventory, repair);
		SceneKit.Button("Close", repairWindow, menu, "ToggleVehicleRepairWindow");
		repairWindow.SetActive(false);

		GameObject hud = SceneKit.Obj("HUD", controls);
		vp_SimpleHUDMobile simpleHUD = hud.AddComponent<vp_SimpleHUDMobile>();

		// The menu's references are assigned only after every window and panel above exists.
		menu.PauseMenu = pauseMenu;
		menu.HelpWindow = helpWindow;
		menu.HelpText1 = helpTexts[0];
		menu.HelpText2 = helpTexts[1];
		menu.HelpText3 = helpTexts[2];
		menu.HelpText4 = helpTexts[3];
		menu.HelpText5 = helpTexts[4];
		menu.HelpText6 = helpTexts[5];
		menu.UI = mainPanel;
		menu.SimpleHUD = simpleHUD;
		menu.Inventory = hotbar;
		menu.InventoryWindow = window;
		menu.VehicleRepairWindow = repairWindow;
		menu.PlayerHUD = playerHUD;
		menu.VehicleHUD = vehicleHUD;
		menu.map = mapCamera;
		menu.TouchController = touchController;
		menu.TouchLookPad = touchLook;

		// The sky: the hour, and the sun's light with its lens flare.
		GameObject sky = SceneKit.Obj("Sky Dome");
		// The day starts at noon; the hour command changes this same Cycle.Hour.
		sky.AddComponent<TOD_Sky>().Cycle.Hour = 12f;
		sky.AddComponent<Light>();
		GameObject flare = SceneKit.Obj("LensFlare", sky);
		flare.AddComponent<Light>();
		flare.AddComponent<ValmerexLensFlare>();

		GameObject treesPool = SceneKit.Obj("TreesPool", SceneKit.Obj("SERVICE"));
		TreesPool pool = treesPool.AddComponent<TreesPool>();
		// Each tree box has its centre at half its height, so it stands from 0 to 8 (Tree1) or 0
		// to 6 (Tree2).
		pool.tree1Prefab = Shape(Host.Prefab("Tree1"), new Vector3(0f, 4f, 0f), new Vector3(1f, 8f, 1f), Mat("Spruce"), true);
		pool.tree2Prefab = Shape(Host.Prefab("Tree2"), new Vector3(0f, 3f, 0f), new Vector3(1f, 6f, 1f), Mat("Pine"), true);

		AstarPath astarPath = SceneKit.Obj("AstarPath").AddComponent<AstarPath>();

		GameObject terrain3 = SceneKit.Obj("Terrain3", SceneKit.Obj("TERRAIN"));
		ValmerexTerrain valmerexTerrain = terrain3.AddComponent<ValmerexTerrain>();
		valmerexTerrain.player = player;
		valmerexTerrain.astarPath = astarPath;
		// Tiles needs the pool and the layer fields set above.
		valmerexTerrain.terrainTiles = Tiles(pool);

		GameObject car = Car(player, speedArrow);

		// A road through the start, the car and the pickups: the tiles keep their trees, rocks and houses off roads.
		Shape(SceneKit.Obj("Road"), new Vector3(67f, -0.45f, 60f), new Vector3(62f, 1f, 16f), Mat("Road"), true).layer = road;

		// Pickups that stay until taken.
		GameObject pickups = SceneKit.Obj("PICKUPS");
		for (int i = 0; i < StartPickups.Length; i++) {
			GameObject go = SceneKit.Obj(StartPickups[i], pickups);
			// Pickup 0 lies at x 40 and pickup 18 at x 94.
			go.transform.position = new Vector3(40f + 3f * i, 0f, 56f);
			Pickup(go, StartPickups[i], StartPickupUnits[i], 0f);
		}

		GameObject spawner = SceneKit.Obj("MobsSpawner");
		MobsSpawner mobs = spawner.AddComponent<MobsSpawner>();
		// The day and night counts run parallel to mobsPrefabs: Deer 3 by day and 1 at night, Jill
		// 0 by day and 2 at night.
		mobs.mobsPrefabs = new GameObject[] { Mob("Deer", 0), Mob("Wolf", 2), Mob("Bear", 3), Mob("ZOMBIE_DOG", 2), Mob("Jill", 2) };
		mobs.mobsUnitsDay = new int[] { 3, 1, 1, 1, 0 };
		mobs.mobsUnitsNight = new int[] { 1, 2, 1, 3, 2 };

		GameObject ambience = SceneKit.Obj("Ambience");
		ambience.AddComponent<AudioSource>();
		AmbienceSound ambienceSound = ambience.AddComponent<AmbienceSound>();
		ambienceSound.daySound = Clip("Day Ambience");
		ambienceSound.nightSound = Clip("Night Ambience");
		ambienceSound.thunderSounds = new AudioClip[] { Clip("Thunder 1"), Clip("Thunder 2") };
		GameObject thunder = SceneKit.Obj("Thunder", ambience);
		thunder.AddComponent<AudioSource>();
		thunder.AddComponent<Light>();

		// The player's marker on the map, below the map camera.
		GameObject marker = SceneKit.Obj("PlayerMarker");
		marker.transform.position = new Vector3(64f, 100f, 64f);
		marker.AddComponent<PlayerMarker>().playerTransform = player.transform;
		// The arrow is a flat 1 by 0.1 by 1 box without a collider.
		Shape(SceneKit.Obj("Arrow", marker), Vector3.zero, new Vector3(1f, 0.1f, 1f), Mat("Arrow"), false).AddComponent<MapMarker>();

		inventory.menu = menu;
		inventory.TerrainRoot = terrain3.transform;
		inventory.BuildGhostGreen = Mat("BuildGhostGreen");
		inventory.BuildGhostRed = Mat("BuildGhostRed");
		// There are 19 pieces, and the index of each in Placeables is its index here.
		inventory.placeablePrefabs = new GameObject[Placeables.Length];
		for (int i = 0; i < Placeables.Length; i++)
			inventory.placeablePrefabs[i] = Placeable(Placeables[i]);
		inventory.inventory = hotbar;
		inventory.inventoryWindow = window;
		inventory.inventoryPane = inventoryPane;
		inventory.craftingPane = craftingPane;
		inventory.protectionPane = protectionPane;
		inventory.mainPanel = mainPanel;
		inventory.playerHUD = playerHUD;
		inventory.vehicleHUD = vehicleHUD;
		// The mask has a single bit set, that of the UI layer.
		inventory.layerMaskForActions = 1 << LayerMask.NameToLayer("UI");
		inventory.guiSkin = new GUISkin();
		inventory.itemPrefab = itemPrefab;
		inventory.craftingGrid = grid;
		inventory.craftingGridItemPrefab = gridItem;
		inventory.car = car;
		// This is the same unit type the revolver's bank uses.
		inventory.revolverAmmo = revolverAmmo;
		inventory.protectionEffects = protectionEffects;
	}

	// A tab of the inventory window: a toggle of group 1 that shows its pane while it is on.
	static void Tab(string name, GameObject window, GameObject pane, bool value)
	{
		// The tab toggle itself calls nothing; its only action is the delegate added below.
		UIToggle toggle = SceneKit.Toggle(name, window, value, null, null);
		toggle.group = 1;
		// The parameter reads the toggle's value when the delegate fires, so the pane follows the
		// tab on and off.
		toggle.onChange.Add(new EventDelegate(pane, "SetActive", new EventDelegate.Parameter(toggle, "value")));
	}

	// A weapon under the camera: the model with its animation and the item type it stands for.
	static void Weapon(string item, GameObject fpsCamera, vp_UnitType revolverAmmo)
	{
		GameObject go = SceneKit.Obj(item.Replace(" ", string.Empty), fpsCamera);
		GameObject model = SceneKit.Obj("WeaponModel", go);
		model.AddComponent<Animation>();
		go.AddComponent<vp_FPWeapon>().WeaponModel = model;
		// Only the revolver gets a unit bank of capacity 6, filled with the shared ammo type, plus
		// a reloader with a 1.5 s reload clip.
		vp_ItemType type = item == "Revolver" ? new vp_UnitBankType() : new vp_ItemType();
		type.name = item;
		go.AddComponent<vp_ItemIdentifier>().Type = type;
		if (item == "Revolver") {
			((vp_UnitBankType)type).Unit = revolverAmmo;
			((vp_UnitBankType)type).Capacity = 6;
			AnimationClip reload = new AnimationClip();
			reload.name = "AnimationReload";
			reload.length = 1.5f;
			go.AddComponent<vp_FPWeaponReloader>().AnimationReload = reload;
		}
	}

	// The 64 tiles, as children of one prefab: tile k covers row k / 8, column 7 - k % 8 of the 8 by 8 grid of 128 m
	// tiles centred on the origin. Each is placed at the origin with its box where it lies, top at y = 0.
	static GameObject Tiles(TreesPool pool)
	{
		Material common = Mat("Common Spruce");
		// Felled spruces drop 10 wood, with an auto-destroy time of 60.
		GameObject wood = Pickup(Host.Prefab("Pickup Wood"), "Wood", 10, 60f);
		GameObject falling = Host.Prefab("Falling Spruce");
		FallingPart("Trunk", falling);
		FallingPart("Crown", falling);
		// The trunk spans 0 to 4 with a collider. The crown spans 1.5 to 4.5 and has none, so only
		// the trunk blocks.
		GameObject spruce = Shape(Host.Prefab("Spruce"), new Vector3(0f, 2f, 0f), new Vector3(0.5f, 4f, 0.5f), common, true);
		spruce.layer = obstacle;
		Shape(SceneKit.Obj("Crown", spruce), new Vector3(0f, 3f, 0f), new Vector3(2f, 3f, 2f), common, false);
		Tree tree = spruce.AddComponent<Tree>();
		tree.hitSound = Clip("Chop");
		tree.deathSound = Clip("Tree Fall");
		tree.fallingTreeObject = falling;
		tree.deathSpawnObject = wood;

		// Rock1 is a 3-metre box and Rock2 a 4-metre box.
		GameObject[] rocks = { RockPrefab("Rock1", 3f), RockPrefab("Rock2", 4f) };

		GameObject[] lootPrefabs = new GameObject[Loot.Length];
		Vector3[] lootPositions = new Vector3[Loot.Length];
		Vector3[] lootRotations = new Vector3[Loot.Length];
		float[] lootScales = new float[Loot.Length];
		for (int i = 0; i < Loot.Length; i++) {
			// Revolver Ammo lies as 6 units and every other loot item as 1; each sits at y 0.5
			// with zero rotation and scale 1.
			lootPrefabs[i] = Pickup(Host.Prefab("Pickup " + Loot[i]), Loot[i], Loot[i] == "Revolver Ammo" ? 6 : 1, 60f);
			lootPositions[i] = new Vector3(0f, 0.5f, 0f);
			lootScales[i] = 1f;
		}
		// A house: four walls around a floor where its loot lies; it settles on the ground and hides when far.
		GameObject house = Shape(Host.Prefab("House"), new Vector3(0f, 3f, 0f), new Vector3(10f, 6f, 10f), Mat("House"), false);
		house.layer = obstacle;
		// A wall 0.2 thick centred at 4.9 has its outer face at 5.0, flush with the 10-metre house
		// box.
		Shape(SceneKit.Obj("WallNorth", house), new Vector3(0f, 3f, 4.9f), new Vector3(10f, 6f, 0.2f), null, true).layer = obstacle;
		Shape(SceneKit.Obj("WallSouth", house), new Vector3(0f, 3f, -4.9f), new Vector3(10f, 6f, 0.2f), null, true).layer = obstacle;
		Shape(SceneKit.Obj("WallEast", house), new Vector3(4.9f, 3f, 0f), new Vector3(0.2f, 6f, 10f), null, true).layer = obstacle;
		Shape(SceneKit.Obj("WallWest", house), new Vector3(-4.9f, 3f, 0f), new Vector3(0.2f, 6f, 10f), null, true).layer = obstacle;
		house.AddComponent<SnapToTerrain>().randomRotation = false;
		BuildingWithLoot withLoot = house.AddComponent<BuildingWithLoot>();
		withLoot.attachedPrefabs = lootPrefabs;
		withLoot.attachedPrefabsPosition = lootPositions;
		withLoot.attachedPrefabsRotation = lootRotations;
		withLoot.attachedPrefabsScale = lootScales;
		// With a chance of 1, every house gets its loot.
		withLoot.chance = 1f;
		house.AddComponent<ValmerexCulling>();

		GameObject bush = Shape(Host.Prefab("bush-01"), new Vector3(0f, 0.5f, 0f), new Vector3(1.5f, 1f, 1.5f), Mat("Bush"), true);
		bush.layer = bushesAndGrass;
		T4MBillBObjSC billboard = bush.AddComponent<T4MBillBObjSC>();
		billboard.Render = bush.GetComponent<Renderer>();
		billboard.Transf = bush.transform;
		GameObject grass = Shape(Host.Prefab("grass-01"), new Vector3(0f, 0.25f, 0f), new Vector3(1f, 0.5f, 1f), Mat("Grass"), true);
		grass.layer = bushesAndGrass;
		GameObject grassCircle = Host.Prefab("GrassCircle");
		grassCircle.layer = bushesAndGrass;
		// The three grass boxes sit at x -1, 0 and 1.
		for (int i = 0; i < 3; i++)
			Shape(SceneKit.Obj("grass", grassCircle), new Vector3(i - 1f, 0.25f, 0f), new Vector3(1f, 0.5f, 1f), Mat("Grass Circle"), false);
		GameObject[] trashPrefabs = { TrashPrefab("trash-01", new Vector3(1f, 0.5f, 0.6f)), TrashPrefab("trash-02", new Vector3(0.8f, 0.8f, 0.8f)) };

		GameObject radiation = Host.Prefab("RadiationArea");
		SphereCollider zone = radiation.AddComponent<SphereCollider>();
		zone.isTrigger = true;
		// The radiation zone is a trigger only, with a 40 m radius.
		zone.radius = 40f;
		radiation.AddComponent<AudioSource>();
		radiation.AddComponent<RadiationArea>().geigerSounds = new AudioClip[] { Clip("Geiger 1"), Clip("Geiger 2") };

		Material ground = Mat("Terrain");
		Material detail = Mat("Terrain Detail");
		Material rustSpruce = Mat("Rust Spruce"), rustBush = Mat("Rust Bush"), rustGrass = Mat("Rust Grass"), rustCircle = Mat("Rust Grass Circle");
		GameObject tiles = Host.Prefab("TerrainTiles");
		// For k = 0: i = 0, j = 7, so the centre is (448, 448), the +x +z corner. For k = 63 the
		// centre is (-448, -448). The grid spans -512 to 512 on both axes.
		for (int k = 0; k < 64; k++) {
			int i = k / 8, j = 7 - k % 8;
			Vector3 centre = new Vector3(128f * (j - 4) + 64f, -0.5f, 128f * (3 - i) + 64f);
			// The name is three digits from k + 1: k = 27 gives Terrain_028.
			GameObject tile = SceneKit.Obj("Terrain_" + (k + 1).ToString("000"), tiles);
			tile.layer = terrain;
			tile.tag = "Terrain";
			Renderer renderer = tile.AddComponent<Renderer>();
			renderer.localBounds = new Bounds(centre, new Vector3(128f, 1f, 128f));
			renderer.sharedMaterial = ground;
			BoxCollider box = tile.AddComponent<BoxCollider>();
			box.center = centre;
			box.size = new Vector3(128f, 1f, 128f);
			tile.AddComponent<UseDetailMap>().detailMapMaterial = detail;
			// Every tile shares the same prefab objects and the same counts: 8 trees, 2 rocks, 1
			// house, 8 bushes or grass, and 2 trash.
			ObstaclePlacer placer = tile.AddComponent<ObstaclePlacer>();
			placer.radiationAreaPrefab = radiation;
			placer.treesPrefabs = new GameObject[] { spruce };
			placer.treesUnits = new int[] { 8 };
			placer.rocksPrefabs = rocks;
			placer.rocksUnits = 2;
			placer.buildingsPrefabs = new GameObject[] { house };
			placer.buildingsUnits = 1;
			placer.bushesAndGrassPrefabs = new GameObject[] { bush, grass };
			placer.bushesAndGrassUnits = 8;
			placer.trashPrefabs = trashPrefabs;
			placer.trashUnits = 2;
			placer.grassCirclePrefab = grassCircle;
			placer.commonSpruceMaterial = common;
			placer.rustSpruceMaterial = rustSpruce;
			placer.rustBush1Material = rustBush;
			placer.rustGrassMaterial = rustGrass;
			placer.rustGrassCircleMaterial = rustCircle;
			placer.treesPool = pool;
		}
		return tiles;
	}

	// A part of the falling tree: a mesh whose vertices sit at heights the bending moves.
	static void FallingPart(string name, GameObject parent)
	{
		GameObject part = SceneKit.Obj(name, parent);
		// Each part gets its own mesh, named after the part.
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = new Vector3[] { new Vector3(-0.1f, 0f, 0f), new Vector3(0.1f, 0.44418f, 0f), new Vector3(0f, 0.40982f, 0.1f), new Vector3(0f, 1f, 0f) };
		part.AddComponent<MeshFilter>().sharedMesh = mesh;
		part.AddComponent<Renderer>();
	}

	static GameObject RockPrefab(string name, float size)
	{
		// For a size of 3 the box is 3 × 1.8 × 3 with its bottom at the pivot.
		GameObject go = Shape(Host.Prefab(name), new Vector3(0f, size * 0.3f, 0f), new Vector3(size, size * 0.6f, size), Mat("Rock"), true);
		go.layer = obstacle;
		Rock rock = go.AddComponent<Rock>();
		rock.hitSound = Clip("Rock Hit");
		rock.deathSound = Clip("Rock Break");
		go.AddComponent<UseNormalMap>().normalMapMaterial = Mat("Rock Normal");
		return go;
	}

	static GameObject TrashPrefab(string name, Vector3 size)
	{
		GameObject go = Shape(Host.Prefab(name), new Vector3(0f, size.y / 2f, 0f), size, Mat("Trash"), true);
		go.layer = trash;
		go.AddComponent<SnapToTerrain>().randomRotation = false;
		return go;
	}

	// A pickup of units of item: a small box that settles on what is below it, with a trigger sphere.
	static GameObject Pickup(GameObject go, string item, int units, float autoDestroyTime)
	{
		// The box only renders. The trigger sphere, centred on the box, reaches 0.5 beyond its
		// faces.
		Shape(go, new Vector3(0f, 0.25f, 0f), new Vector3(0.5f, 0.5f, 0.5f), Mat(item), false);
		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0f, 0.25f, 0f);
		trigger.radius = 0.75f;
		ValmerexPickup pickup = go.AddComponent<ValmerexPickup>();
		pickup.pickupName = item;
		pickup.pickupUnits = units;
		pickup.autoDestroyTime = autoDestroyTime;
		return go;
	}

	// A piece the player builds, as BuildItem expects it: on the Obstacle layer, tagged by kind, its colliders and
	// switch off until it is built. Foundations and floors carry a pad (0.04 high) on top for standing objects and
	// edges (0.6 high on foundations, 0.2 on floors) for the pieces next to them; walls an edge (0.2 high) on top.
	static GameObject Placeable(string item)
	{
		GameObject go = Host.Prefab(item);
		go.layer = obstacle;
		Material material = Mat(item);
		// The tests run in order on the name's ending, so "Wooden Doorway" and "Iron Window" are
		// tagged Wall.
		if (item.EndsWith("Foundation")) {
			go.tag = "Foundation";
			Shape(go, new Vector3(0f, 0.3f, 0f), new Vector3(4.5f, 0.6f, 4.5f), material, false);
			// The body 0 to 0.6 only renders, and the pad sits on it from 0.6 to 0.64. On floors
			// the pad spans 0.2 to 0.24.
			Collide(go, new Vector3(0f, 0.62f, 0f), new Vector3(4.5f, 0.04f, 4.5f));
			Edges(go, 0.3f, 0.6f);
		} else if (item.EndsWith("Floor")) {
			go.tag = "Floor";
			Shape(go, new Vector3(0f, 0.1f, 0f), new Vector3(4.5f, 0.2f, 4.5f), material, false);
			Collide(go, new Vector3(0f, 0.22f, 0f), new Vector3(4.5f, 0.04f, 4.5f));
			Edges(go, 0.1f, 0.2f);
		} else if (item.EndsWith("Wall") || item.EndsWith("Doorway") || item.EndsWith("Window")) {
			go.tag = "Wall";
			Shape(go, new Vector3(0f, 2.25f, 0f), new Vector3(4.5f, 4.5f, 0.2f), material, false);
			// The body collider spans 0 to 4.4, and the top edge spans 4.4 to 4.6.
			Collide(go, new Vector3(0f, 2.2f, 0f), new Vector3(4.5f, 4.4f, 0.2f));
			Collide(go, new Vector3(0f, 4.5f, 0f), new Vector3(4.5f, 0.2f, 0.2f));
		} else if (item.EndsWith("Stairway")) {
			go.tag = "Stair";
			Shape(go, new Vector3(0f, 2.25f, 0f), new Vector3(4.5f, 4.5f, 4.5f), material, true);
		} else {
			go.tag = "PlaceableObject";
			// The last branch is reached only by Wooden Barricade among the Placeables, which gets
			// 4 × 1.5 × 0.5.
			Vector3 size = item == "Campfire" ? new Vector3(1f, 0.5f, 1f) : item == "Furnace" ? new Vector3(1.5f, 1.5f, 1.5f)
				: item == "Workbench" ? new Vector3(2f, 1f, 1f) : item == "Water Well" ? new Vector3(1.5f, 2f, 1.5f)
				: item == "Sleeping Bag" ? new Vector3(1f, 0.3f, 2f) : item == "Wooden Shelter" ? new Vector3(4f, 3f, 4f)
				: new Vector3(4f, 1.5f, 0.5f);
			Shape(go, new Vector3(0f, size.y / 2f, 0f), size, material, true);
		}
		Building building = go.AddComponent<Building>();
		building.hitSound = new AudioClip[] { Clip("Building Hit") };
		building.deathSound = Clip("Building Break");
		// The Sleeping Bag's message is "Sleep", and the bag also gets a SleepingBag component.
		// Pieces with no message get no switch.
		string message = item == "Campfire" ? "UseCampfire" : item == "Furnace" ? "UseFurnace" : item == "Workbench" ? "UseWorkbench"
			: item == "Water Well" ? "UseWaterWell" : item == "Sleeping Bag" ? "Sleep" : null;
		if (item == "Sleeping Bag")
			go.AddComponent<SleepingBag>();
		if (message != null) {
			vp_Switch use = go.AddComponent<vp_Switch>();
			use.Target = go;
			use.TargetMessage = message;
			use.InteractText = item;
			use.enabled = false;
		}
		// This must come after every collider is added above, or a later one would stay on.
		foreach (Collider c in go.GetComponents<Collider>())
			c.enabled = false;
		return go;
	}

	// A box collider of that local centre and size (the snap tests compare size.y exactly).
	static void Collide(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
	}

	// The four edges of a 4.5 m piece, 0.3 thick, at height y.
	static void Edges(GameObject go, float y, float height)
	{
		// Centres at ±2.1 with thickness 0.3 put the outer faces at ±2.25, half of 4.5.
		Collide(go, new Vector3(0f, y, 2.1f), new Vector3(4.5f, height, 0.3f));
		Collide(go, new Vector3(0f, y, -2.1f), new Vector3(4.5f, height, 0.3f));
		Collide(go, new Vector3(2.1f, y, 0f), new Vector3(0.3f, height, 4.5f));
		Collide(go, new Vector3(-2.1f, y, 0f), new Vector3(0.3f, height, 4.5f));
	}

	// The car, a few metres from the player, broken down: its parts as children, its switch aimed at the player.
	static GameObject Car(GameObject player, GameObject speedArrow)
	{
		GameObject car = Shape(SceneKit.Obj("Car"), new Vector3(0f, 0.75f, 0f), new Vector3(2f, 1.5f, 4.5f), Mat("Car"), true);
		// The car sits 6 m east of the player, with its 1.5-tall box standing on the ground.
		car.transform.position = new Vector3(70f, 0f, 64f);
		car.AddComponent<Rigidbody>();
		vp_Switch use = car.AddComponent<vp_Switch>();
		// The switch aims at the player but names no message.
		use.Target = player;
		car.AddComponent<CarControl>();
		car.AddComponent<CarVisuals>();
		VehicleTelemetry telemetry = car.AddComponent<VehicleTelemetry>();
		telemetry.vpSwitch = use;
		telemetry.speedArrow = speedArrow;
		telemetry.repairWheelTexture = Tex("Repair Wheel");
		telemetry.repairCarBatteryTexture = Tex("Repair Car Battery");
		telemetry.repairSteeringWheelTexture = Tex("Repair Steering Wheel");
		telemetry.fillPetrolTexture = Tex("Fill Petrol");
		telemetry.driveTexture = Tex("Drive");
		telemetry.audioObject = SceneKit.Obj("Audio", car);
		telemetry.audioObject.AddComponent<AudioSource>();
		telemetry.steeringWheelObject = Shape(SceneKit.Obj("SteeringWheel", car), new Vector3(-0.4f, 1.2f, 0.5f), new Vector3(0.4f, 0.4f, 0.1f), Mat("Car"), false);
		telemetry.frontLeftWheelObject = Wheel("FrontLeftWheel", car, -1f, 1.5f);
		telemetry.frontRightWheelObject = Wheel("FrontRightWheel", car, 1f, 1.5f);
		telemetry.rearLeftWheelObject = Wheel("RearLeftWheel", car, -1f, -1.5f);
		telemetry.rearRightWheelObject = Wheel("RearRightWheel", car, 1f, -1.5f);
		// The wheel colliders are empty objects with no components.
		telemetry.frontLeftWheelCollider = SceneKit.Obj("FrontLeftWheelCollider", car);
		telemetry.frontRightWheelCollider = SceneKit.Obj("FrontRightWheelCollider", car);
		telemetry.rearLeftWheelCollider = SceneKit.Obj("RearLeftWheelCollider", car);
		telemetry.rearRightWheelCollider = SceneKit.Obj("RearRightWheelCollider", car);
		return car;
	}

	static GameObject Wheel(string name, GameObject car, float x, float z)
	{
		// A wheel box 0.7 tall centred at 0.35 touches the ground, at x ±1 and z ±1.5 from the
		// car's centre.
		return Shape(SceneKit.Obj(name, car), new Vector3(x, 0.35f, z), new Vector3(0.3f, 0.7f, 0.7f), Mat("Wheel"), false);
	}

	static GameObject Mob(string name, int aggressiveness)
	{
		GameObject go = Shape(Host.Prefab(name), new Vector3(0f, 0.75f, 0f), new Vector3(0.8f, 1.5f, 1.6f), Mat(name), true);
		// Deer get 0, Bear 3, and the other three mobs 2.
		go.AddComponent<MobsBehavior>().aggressiveness = aggressiveness;
		return go;
	}

	// Blank art: a renderer with a local box (and a box collider of the same box), on an object made elsewhere.
	static GameObject Shape(GameObject go, Vector3 center, Vector3 size, Material material, bool collider)
	{
		Renderer renderer = go.AddComponent<Renderer>();
		// Callers pass a centre y of half the height, so the box's bottom lies at the pivot:
		// height 8 with centre 4 spans 0 to 8.
		renderer.localBounds = new Bounds(center, size);
		renderer.sharedMaterial = material;
		if (collider) {
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = center;
			box.size = size;
		}
		return go;
	}

	// A named asset (material, sound, texture): blank, only its name shows.
	static T Named<T>(string name) where T : Object, new()
	{
		// Each call makes a new asset, so two calls with the same name give two distinct objects.
		T asset = new T();
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// Mat(item) is called per pickup and per piece, so no two objects share a material even when
	/// the names match.
	/// </summary>
	static Material Mat(string name) { return Named<Material>(name); }
	static AudioClip Clip(string name) { return Named<AudioClip>(name); }
	static Texture Tex(string name) { return Named<Texture>(name); }
}
