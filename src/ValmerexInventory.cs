/*
 * Runs the player's touch-driven inventory. It keeps a fixed item catalog, a 17×6 grid of slots
 * with one icon per held item, timed crafting, building placement with a snapping ghost,
 * consumables, armor and a drivable car. Start builds the catalog, then either restores the grid
 * through Load or lays out the starting items and saves them. After that, Update handles taps,
 * drags and drops, crafting progress and the decay timers, and LateUpdate moves the build ghost
 * each frame. The slot array inventoryList, the counts in items and each icon's label name
 * ("row;column") must agree, so every method that adds or removes a held item updates all three.
 * Weapons and revolver ammo are mirrored into vp_Inventory by matching item-type names to catalog
 * keys.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Must sit on the player root. Start reads vp_FPPlayerEventHandler from this same GameObject and
/// finds FPSCamera/BuildHelper and the other helpers as children by path.
/// </summary>
public class ValmerexInventory : MonoBehaviour {

	/// <summary>
	/// The visible inventory tab, 1 to 3. Tab n shows grid rows 5n−4 to 5n. ToggleInventoryCategory
	/// sets it, and every layout pass hides grid icons outside it.
	/// </summary>
	private int category = 1;
	
	public Menu menu;

	/// <summary>
	/// Parent for placed buildings. LateUpdate overwrites it with whatever surface the ghost last
	/// snapped to, and BuildItem then looks for an ObstaclePlacer on it or on its parent.
	/// </summary>
	public Transform TerrainRoot;

	public Material BuildGhostGreen;												// Ghost for the building system
	public Material BuildGhostRed;
	
	/// <summary>
	/// Matched by GameObject name against the selected item's name. A placeable item therefore
	/// needs a prefab named exactly like its catalog key.
	/// </summary>
	public GameObject[] placeablePrefabs;											// Array for buildables.
	/// <summary>
	/// Position of the ghost's prefab in placeablePrefabs. It is −1 whenever no ghost exists and is
	/// reset together with currentPlaceableTransform.
	/// </summary>
	private int currentPlaceableTransformIndex = -1;

	private SortedDictionary<string, Transform> placeableTransforms			// Contains placeable Transform objects
		= new SortedDictionary<string, Transform>();	

	public GameObject inventory;
	public GameObject inventoryWindow;
	public GameObject inventoryPane;
	public GameObject craftingPane;
	public GameObject protectionPane;
	public GameObject mainPanel;
	public GameObject playerHUD;
	public GameObject vehicleHUD;

	/// <summary>
	/// Layers hit by the tap raycast in Update. Icons need a collider on one of these layers, and
	/// their GameObject name must equal the item name.
	/// </summary>
	public LayerMask layerMaskForActions;

	public GUISkin guiSkin;
	
	/// <summary>
	/// Template for every icon. Child 0 holds the count UILabel, whose GameObject name stores the
	/// slot as "row;column". Child 1 is the condition UISprite, whose fillAmount shows wear.
	/// </summary>
	public GameObject itemPrefab;

	public UIGrid craftingGrid;
	public GameObject craftingGridItemPrefab;

	/// <summary>
	/// Keys double as sprite names, icon names and weapon item-type names, so renaming a key breaks
	/// lookups elsewhere. Units, condition and icon references belong to the Item, so a whole stack
	/// wears and decays as one.
	/// </summary>
	private SortedDictionary<string, Item> items = new SortedDictionary<string, Item>();		// To work with all items
	/// <summary>
	/// Holds the Russian display name at index 0 and four empty strings after it. It also lists
	/// names that have no catalog entry, which ToggleCraftingCategory filters out with ContainsKey.
	/// </summary>
	private SortedDictionary<string, string[]> itemsRu = new SortedDictionary<string, string[]>();

	/// <summary>
	/// Crafting stations and the car. SetCraftItemName only tests whether each station reference is
	/// set, using Unity's null check, so a destroyed object counts as absent. No method in this
	/// class assigns them.
	/// </summary>
	public GameObject campfire;
	public GameObject furnace;
	public GameObject workbench;
	public GameObject car;

	/// <summary>
	/// Recipes that need a station. Charcoal and Cooked Meat appear in both the campfire and
	/// furnace lists, which SetCraftItemName reads as "either station will do". Iron and Sulfur
	/// appear only in the furnace list.
	/// </summary>
	private List<string> itemsCampfireNeeded = new List<string>();
	private List<string> itemsFurnaceNeeded = new List<string>();
	private List<string> itemsWorkbenchNeeded = new List<string>();

	/// <summary>
	/// Slot grid of item names, with null marking an empty slot. Row 0 is the six-slot hotbar. Rows
	/// 1–15 are the inventory window, five rows per tab. Row 16 holds armor, with columns 0–3 for
	/// helmet, vest, pants and boots. A name occurs at most once, because every adder calls
	/// FindStringInArray before placing it.
	/// </summary>
	private string[,] inventoryList = new string[17, 6];
	
	/// <summary>
	/// Game options read once in Start. Creative mode makes crafting free and instant. The other
	/// two stop tool, weapon and armor wear and stop food decay.
	/// </summary>
	private bool creativeMode;
	private bool durableToolsWeaponsProtection;
	private bool nonPerishableFood;

	protected vp_FPCamera m_FPCamera = null;										// Curent controller FPSCamera object
	protected vp_FPPlayerEventHandler m_Player = null;								// Curent controller FPPlayerEventHandler object
	protected Camera m_Camera = null;
	protected vp_Inventory m_Inventory = null;										// Inventory weapons

	/// <summary>
	/// Unit type through which the Revolver Ammo count is mirrored into vp_Inventory. Picking up,
	/// crafting, loading or deleting Revolver Ammo gives or removes these units.
	/// </summary>
	public vp_UnitType revolverAmmo = null;
	public UILabel protectionEffects;
	
	/// <summary>
	/// vp_ItemIdentifier children of the first-person camera, gathered once in Start. An inventory
	/// item counts as a weapon when an identifier's item-type name equals its catalog key.
	/// </summary>
	protected List<vp_ItemIdentifier> m_WeaponItems = null;

	/// <summary>
	/// Set by DriveVehicle and ExitVehicle. While it is true, Update pins the player to the car
	/// every frame.
	/// </summary>
	public bool playerInVehicle = false;

	/// <summary>
	/// Result of the last recipe check. SetCraftItemName rebuilds it from true on every call.
	/// </summary>
	private bool canCraftItem = true;
	/// <summary>
	/// Offset from the touch point to the dragged icon's centre, captured when a drag starts. It
	/// keeps the icon at its grip point instead of letting it jump under the finger.
	/// </summary>
	private Vector2 dragPoint = Vector2.zero;
	/// <summary>
	/// Helpers under FPSCamera. The food, bandage and anti-rad helpers show while an item with the
	/// matching applicable tag is selected. buildHelper shows while the ghost has a valid spot.
	/// </summary>
	private GameObject buildHelper, foodHelper, bandageHelper, antiRadHelper;
	private Transform currentPlaceableTransform;
	private GameObject grid5x3;
	/// <summary>
	/// Highlight drawn over the selected hotbar icon. Update hides it whenever the inventory window
	/// is open.
	/// </summary>
	private GameObject cursor;
	/// <summary>
	/// One-based hotbar slot of the selection, or −1 when nothing is selected. Only SetCurrentItem
	/// writes it, and SetPreviousItem and SetNextItem step from it.
	/// </summary>
	private int currentItemIndex;
	private GameObject currentItem;													// Current Item in inventory.
	private GameObject currentDrag;													// Current Drag in inventory.
	/// <summary>
	/// Scratch values shared by many methods. Each use assigns them before reading, so they carry
	/// nothing from one call to the next.
	/// </summary>
	private Vector3 tempVector = Vector3.zero;
	private Vector3 bestVector = Vector3.zero;
	/// <summary>
	/// Slot coordinates stored as (row, column) in x and y, used while resolving a drop.
	/// </summary>
	private Vector2 oldIJ = Vector3.zero;
	private Vector2 oldIJ2 = Vector3.zero;
	private Vector2 bestIJ = Vector3.zero;
	private RaycastHit hit;
	private RaycastHit[] hits;
	private float bestDistance = 999f;

	/// <summary>
	/// Read once in Start. The pickup messages read the preference again on every call instead of
	/// using this field.
	/// </summary>
	private string lang = string.Empty;

	private UILabel recipeLabel;
	private UIButton craftButton;
	
	/// <summary>
	/// craftItemName and craftUnits describe the recipe panel's current selection. CraftItem copies
	/// them into jobItemName and jobUnits, so browsing recipes or changing the count during a job
	/// leaves the running job unchanged.
	/// </summary>
	private string craftItemName = string.Empty;
	private string jobItemName = string.Empty;
	private int craftUnits = 1;
	private int jobUnits = 1;

	/// <summary>
	/// Widgets of the running job. CraftItem stores them, and the end of the job or CancelJob
	/// clears them. Update dereferences them every frame while activeJob is true.
	/// </summary>
	private GameObject jobGroup;
	private UISprite jobGroupSprite;
	private UISprite jobGroupSprite2;
	private UIProgressBar jobGroupProgress;

	/// <summary>
	/// Seconds accumulated toward the next food decay tick and the next torch wear tick.
	/// </summary>
	private float foodDelta = 0f;
	private float torchDelta = 0f;

	/// <summary>
	/// jobCounter counts units finished in the current job. jobDelta is the seconds spent on the
	/// unit in progress. timeNeeded is the seconds each unit takes.
	/// </summary>
	private int jobCounter = 0;
	private float jobDelta = 0f;
	private float timeNeeded = 10f;
	/// <summary>
	/// The UI Root's x scale. It turns the layout's pixel coordinates into the world positions that
	/// icons are placed at.
	/// </summary>
	private float rootScale = 1f;
	/// <summary>
	/// While true, the craft button stays disabled and Update advances the job.
	/// </summary>
	private bool activeJob = false;

	private GameObject builtObject;
	private UILabel itemLabel;
	private Transform iconTransform;
	private Texture ghostTexture;
	private bool weaponDrawn;

	/// <summary>
	/// Returns the live dictionary, not a copy, so callers can change units and condition directly.
	/// Such changes do not refresh the icon labels.
	/// </summary>
	public SortedDictionary<string, Item> getItems() {
		return items;
	}
	
	/// <summary>
	/// Fills any UI reference left empty in the inspector by looking it up by path under "UI Root".
	/// Each path must exist when its field is empty, because Find would return null and the
	/// .gameObject or GetComponent call would then throw. Start relies on these references being
	/// set.
	/// </summary>
	private void Awake() {
		Transform uiRoot = GameObject.Find("UI Root").transform;

		if (inventory == null)
			inventory = uiRoot.Find("Controls/Inventory").gameObject;

		if (inventoryWindow == null)
			inventoryWindow = uiRoot.Find("Controls/InventoryWindow").gameObject;

		if (inventoryPane == null)
			inventoryPane = uiRoot.Find("Controls/InventoryWindow/InventoryPane").gameObject;

		if (craftingPane == null)
			craftingPane = uiRoot.Find("Controls/InventoryWindow/CraftingPane").gameObject;

		if (protectionPane == null)
			protectionPane = uiRoot.Find("Controls/InventoryWindow/ProtectionPane").gameObject;
		
		if (mainPanel == null)
			mainPanel = uiRoot.Find("Controls/MainPanel").gameObject;

		if (itemPrefab == null)
			itemPrefab = uiRoot.Find("Controls/Inventory/ItemPrefab").gameObject;

		if (craftingGrid == null)
			craftingGrid = uiRoot.Find("Controls/InventoryWindow/CraftingPane/Scrollview/UIGrid").GetComponent<UIGrid>();

		if (craftingGridItemPrefab == null)
			craftingGridItemPrefab = uiRoot.Find("Controls/InventoryWindow/CraftingPane/CraftingGridItem").gameObject;

		if (protectionEffects == null)
			protectionEffects = uiRoot.Find("Controls/InventoryWindow/ProtectionPane/ProtectionEffects").GetComponent<UILabel>();
		
	}	

	/// <summary>
	/// Reads settings, wires up the player's components and builds the catalog, then restores the
	/// saved inventory or creates a fresh one. Everything after the catalog needs items and itemsRu
	/// to be filled, so Load must stay after the Add calls.
	/// </summary>
	private void Start () {
		creativeMode = PlayerPrefs.GetInt("CreativeMode") == 1;
		// Each extra needs its PlayerPrefs toggle plus two ObscuredPrefs values tied to
		// SystemInfo.deviceUniqueIdentifier. If either stored value is missing or different, the
		// extra stays off whatever the toggle says.
		durableToolsWeaponsProtection = PlayerPrefs.GetInt("DurableToolsWeaponsProtection") == 1 && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier) && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("com.torteren.thesurvivor.unlockgameextras").Equals("*****" + SystemInfo.deviceUniqueIdentifier + "*****");
		nonPerishableFood = PlayerPrefs.GetInt("NonPerishableFood") == 1 && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier) && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("com.torteren.thesurvivor.unlockgameextras").Equals("*****" + SystemInfo.deviceUniqueIdentifier + "*****");
		// All slot positions below are written as UI pixels multiplied by this scale.
		rootScale = GameObject.Find("UI Root").transform.localScale.x;
		lang = PlayerPrefs.GetString("ValmerexLanguage");

		// The UI camera under the inventory's root, not the player's view camera. Taps are raycast
		// through it and drag points are converted through it.
		m_Camera = inventory.transform.root.GetComponentInChildren<Camera>();
		m_Player = GetComponent<vp_FPPlayerEventHandler>();
		m_Inventory = m_Player.GetComponent<vp_Inventory>();
		m_FPCamera = m_Player.GetComponentInChildren<vp_FPCamera>();		
		m_WeaponItems = m_FPCamera.GetComponentsInChildren<vp_ItemIdentifier>().ToList<vp_ItemIdentifier>();

		// The RenderDistance preference is stored with a " m" suffix, so "500 m" becomes a far
		// clip plane of 500. The key must hold such a number before this component starts.
		m_Player.transform.GetChild(0).GetComponent<Camera>().farClipPlane =
			int.Parse(PlayerPrefs.GetString("RenderDistance").Replace(" m", string.Empty));

		// Paths are relative to the player, so the helpers must exist under FPSCamera.
		buildHelper = transform.Find("FPSCamera/BuildHelper").gameObject;
		foodHelper = transform.Find("FPSCamera/FoodHelper").gameObject;
		bandageHelper = transform.Find("FPSCamera/BandageHelper").gameObject;
		antiRadHelper = transform.Find("FPSCamera/AntiRadHelper").gameObject;

		cursor = inventory.transform.Find("Items/Cursor").gameObject;
		grid5x3 = inventoryWindow.transform.Find("InventoryPane/Background").gameObject;

		// The full catalog. Keys must match sprite names and, for weapons, vp_ItemType names. An
		// entry with a string array and an int array carries a recipe whose names and counts pair
		// up by index. An entry with a text argument carries the tag later compared as applicable,
		// such as Food, Bandage, AntiRad or a Protection string.
		items.Add("Rock", new Item(1, 1, 1));
		items.Add("Wood", new Item(0, 0, 999));
		items.Add("Stone", new Item(0, 0, 999));
		items.Add("Iron Ore", new Item(0, 0, 999));
		items.Add("Sulfur Ore", new Item(0, 0, 999));
		items.Add("Raw Meat", new Item(0, 0, 999));
		items.Add("Wool", new Item(0, 0, 999));
		items.Add("Leather", new Item(0, 0, 999));
		items.Add("Torch", new Item(1, 0, 999, new string[] { "Wood", "Cloth" }, new int[] { 1, 1 }, 10));
		items.Add("Wooden Club", new Item(1, 0, 999, new string[] { "Wood" }, new int[] { 5 }, 5));
		items.Add("Stone Club", new Item(1, 0, 999, new string[] { "Stone" }, new int[] { 5 }, 10));
		items.Add("Stone Hatchet", new Item(1, 0, 999, new string[] { "Wood", "Stone" }, new int[] { 10, 10 }, 15));
		items.Add("Stone Pickaxe", new Item(1, 0, 999, new string[] { "Wood", "Stone" }, new int[] { 10, 20 }, 15));
		items.Add("Iron Hatchet", new Item(1, 0, 999, new string[] { "Wood", "Iron" }, new int[] { 10, 10 }, 30));
		items.Add("Iron Pickaxe", new Item(1, 0, 999, new string[] { "Wood", "Iron" }, new int[] { 10, 20 }, 30));
		items.Add("Revolver", new Item(1,0,1,new string[]{"Wood","Iron"},new int[]{50,100},1800));
		items.Add("Revolver Ammo",new Item(1,0,999,new string[]{"Iron","Gunpowder"},new int[]{6,6},6,900));
		items.Add("Bloody Fire Axe", new Item(1, 0, 999));
		items.Add("Bloody Machete", new Item(1, 0, 999));
		items.Add("Bloody Spiked Bat", new Item(1, 0, 999));
		items.Add("Wooden Planks", new Item(0, 0, 999, new string[] { "Wood" }, new int[] { 10 }, 10));
		items.Add("Sheet Iron", new Item(0, 0, 999, new string[] { "Iron" }, new int[] { 10 }, 20));
		items.Add("Charcoal", new Item(0, 0, 999, new string[] { "Wood" }, new int[] { 1 }, 15));
		items.Add("Iron", new Item(0, 0, 999, new string[] { "Iron Ore" }, new int[] { 1 }, 15));
		items.Add("Sulfur", new Item(0, 0, 999, new string[] { "Sulfur Ore" }, new int[] { 1 }, 15));
		items.Add("Cooked Meat", new Item(0, "Food", 0, 999, new string[] { "Raw Meat" }, new int[] { 1 }, 15));
		items.Add("Cloth", new Item(0, 0, 999, new string[] { "Wool" }, new int[] { 10 }, 15));
		items.Add("Gunpowder", new Item(0, 0, 999, new string[] { "Charcoal", "Sulfur" }, new int[] { 1, 1 }, 15));
		items.Add("Campfire", new Item(0, true, 0, 999, new string[] { "Wood", "Stone" }, new int[] { 10, 10 }, 5));
		items.Add("Furnace", new Item(0, true, 0, 999, new string[] { "Wood", "Wooden Planks", "Stone" }, new int[] { 10, 4, 40 }, 15));
		items.Add("Workbench", new Item(0, true, 0, 999, new string[] { "Wood", "Iron" }, new int[] { 20, 10 }, 15));
		items.Add("Water Well", new Item(0, true, 0, 999, new string[] { "Wood" }, new int[] { 50 }, 15));
		items.Add("Sleeping Bag", new Item(0, true, 0, 999, new string[] { "Cloth" }, new int[] { 20 }, 15));
		items.Add("Nails", new Item(0, 0, 999, new string[] { "Iron" }, new int[] { 1 }, 10, 15));
		items.Add("Rivets", new Item(0, 0, 999, new string[] { "Iron" }, new int[] { 1 }, 10, 15));
		items.Add("Wooden Shelter", new Item(2, true, 0, 999, new string[] { "Wood" }, new int[] { 50 }, 30));
		items.Add("Wooden Barricade", new Item(2, true, 0, 999, new string[] { "Wood" }, new int[] { 15 }, 15));
		items.Add("Wooden Foundation", new Item(2, true, 0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 10, 20 }, 30));
		items.Add("Wooden Floor", new Item(2, true,  0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 4, 8 }, 15));
		items.Add("Wooden Wall", new Item(2, true, 0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 4, 8 }, 15));
		items.Add("Wooden Doorway", new Item(2, true, 0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 4, 8 }, 15));
		items.Add("Wooden Window", new Item(2, true, 0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 4, 8 }, 15));
		items.Add("Wooden Stairway", new Item(2, true, 0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 4, 8 }, 15));
		items.Add("Iron Foundation", new Item(2, true, 0, 999, new string[] { "Sheet Iron", "Rivets" }, new int[] { 10, 20 }, 60));
		items.Add("Iron Floor", new Item(2, true, 0, 999, new string[] { "Sheet Iron", "Rivets" }, new int[] { 4, 8 }, 30));
		items.Add("Iron Wall", new Item(2, true, 0, 999, new string[] { "Sheet Iron", "Rivets" }, new int[] { 4, 8 }, 30));
		items.Add("Iron Doorway", new Item(2, true, 0, 999, new string[] { "Sheet Iron", "Rivets" }, new int[] { 4, 8 }, 30));
		items.Add("Iron Window", new Item(2, true, 0, 999, new string[] { "Sheet Iron", "Rivets" }, new int[] { 4, 8 }, 30));
		items.Add("Iron Stairway", new Item(2, true, 0, 999, new string[] { "Sheet Iron", "Rivets" }, new int[] { 4, 8 }, 30));
		items.Add("Sterile Bandage", new Item(0, "Bandage", 0, 999));
		items.Add("Anti-Rad. Pills", new Item(0, "AntiRad", 0, 999));
		items.Add("Petrol", new Item(0, "Petrol", 0, 999));
		items.Add("14' Wheel", new Item(0, "14' Wheel", 0, 999));				
		items.Add("Steering Wheel", new Item(0, "Steering Wheel", 0, 999));
		items.Add("Car Battery", new Item(0, "Car Battery", 0, 999));
		// A Protection string holds five numbers after the word. GetProtectionEffects adds each
		// worn piece's numbers into the player's five protection values, and
		// DecreaseProtectionCondition scales wear by the first number.
		items.Add("Cloth Helmet", new Item(3, "Protection 5 5 5 0 5", 0, 999, new string[] { "Cloth" }, new int[] { 5 }, 30));
		items.Add("Cloth Vest", new Item(3, "Protection 5 5 5 0 5", 1, 999, new string[] { "Cloth" }, new int[] { 10 }, 60));
		items.Add("Cloth Pants", new Item(3, "Protection 5 5 5 0 5", 1, 999, new string[] { "Cloth" }, new int[] { 8 }, 45));
		items.Add("Cloth Boots", new Item(3, "Protection 5 5 5 0 5", 1, 999, new string[] { "Cloth" }, new int[] { 3 }, 15));
		items.Add("Leather Helmet", new Item(3, "Protection 15 10 10 10 15", 0, 999, new string[] { "Leather" }, new int[] { 7 }, 60));
		items.Add("Leather Vest", new Item(3, "Protection 15 10 10 10 15", 0, 999, new string[] { "Leather" }, new int[] { 15 }, 120));
		items.Add("Leather Pants", new Item(3, "Protection 15 10 10 10 15", 0, 999, new string[] { "Leather" }, new int[] { 12 }, 90));
		items.Add("Leather Boots", new Item(3, "Protection 15 10 10 10 15", 0, 999, new string[] { "Leather" }, new int[] { 4 }, 30));
		items.Add("Kevlar Helmet", new Item(3, "Protection 20 20 15 5 10", 0, 999, new string[] { "Leather", "Sheet Iron" }, new int[] { 3, 5 }, 90));
		items.Add("Kevlar Vest", new Item(3, "Protection 20 20 15 5 10", 0, 999, new string[] { "Leather", "Sheet Iron" }, new int[] { 4, 6 }, 180));
		items.Add("Kevlar Pants", new Item(3, "Protection 20 20 15 5 10", 0, 999, new string[] { "Leather", "Sheet Iron" }, new int[] { 4, 4 }, 135));
		items.Add("Kevlar Boots", new Item(3, "Protection 20 20 15 5 10", 0, 999, new string[] { "Leather", "Sheet Iron" }, new int[] { 3, 4 }, 45));
		items.Add("Rad Suit Helmet", new Item(3, "Protection 5 5 25 25 25", 0, 999, new string[] { "Cloth", "Sheet Iron" }, new int[] { 10, 30 }, 120));
		items.Add("Rad Suit Vest", new Item(3, "Protection 5 5 25 25 25", 0, 999, new string[] { "Cloth", "Sheet Iron" }, new int[] { 15, 50 }, 240));
		items.Add("Rad Suit Pants", new Item(3, "Protection 5 5 25 25 25", 0, 999, new string[] { "Cloth", "Sheet Iron" }, new int[] { 15, 40 }, 180));
		items.Add("Rad Suit Boots", new Item(3, "Protection 5 5 25 25 25", 0, 999, new string[] { "Cloth", "Sheet Iron" }, new int[] { 30, 30 }, 60));

		itemsCampfireNeeded.Add("Charcoal");
		itemsCampfireNeeded.Add("Cooked Meat");

		itemsFurnaceNeeded.Add("Iron");
		itemsFurnaceNeeded.Add("Sulfur");
		itemsFurnaceNeeded.Add("Charcoal");
		itemsFurnaceNeeded.Add("Cooked Meat");

		itemsWorkbenchNeeded.Add("Sheet Iron");
		itemsWorkbenchNeeded.Add("Revolver");
		itemsWorkbenchNeeded.Add("Revolver Ammo");
		itemsWorkbenchNeeded.Add("Nails");
		itemsWorkbenchNeeded.Add("Rivets");
		itemsWorkbenchNeeded.Add("Wooden Foundation");
		itemsWorkbenchNeeded.Add("Wooden Floor");
		itemsWorkbenchNeeded.Add("Wooden Wall");
		itemsWorkbenchNeeded.Add("Wooden Doorway");
		itemsWorkbenchNeeded.Add("Wooden Window");
		itemsWorkbenchNeeded.Add("Wooden Stairway");
		itemsWorkbenchNeeded.Add("Iron Foundation");
		itemsWorkbenchNeeded.Add("Iron Floor");
		itemsWorkbenchNeeded.Add("Iron Wall");
		itemsWorkbenchNeeded.Add("Iron Doorway");
		itemsWorkbenchNeeded.Add("Iron Window");
		itemsWorkbenchNeeded.Add("Iron Stairway");
		itemsWorkbenchNeeded.Add("Cloth Helmet");
		itemsWorkbenchNeeded.Add("Cloth Vest");
		itemsWorkbenchNeeded.Add("Cloth Pants");
		itemsWorkbenchNeeded.Add("Cloth Boots");
		itemsWorkbenchNeeded.Add("Leather Helmet");
		itemsWorkbenchNeeded.Add("Leather Vest"); 
		itemsWorkbenchNeeded.Add("Leather Pants");
		itemsWorkbenchNeeded.Add("Leather Boots");
		itemsWorkbenchNeeded.Add("Kevlar Helmet");
		itemsWorkbenchNeeded.Add("Kevlar Vest");
		itemsWorkbenchNeeded.Add("Kevlar Pants");
		itemsWorkbenchNeeded.Add("Kevlar Boots");
		itemsWorkbenchNeeded.Add("Rad Suit Helmet");
		itemsWorkbenchNeeded.Add("Rad Suit Vest");
		itemsWorkbenchNeeded.Add("Rad Suit Pants");
		itemsWorkbenchNeeded.Add("Rad Suit Boots");

		// Pickup messages, recipe lines and job captions index this dictionary without checking
		// the key while the language is Russian. Every name that can reach those paths needs an
		// entry.
		itemsRu.Add("Wood", new string[] { "Древесина", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Stone", new string[] { "Камень", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Ore", new string[] { "Железная руда", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Sulfur Ore", new string[] { "Серная руда", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Raw Meat", new string[] { "Сырое мясо", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wool", new string[] { "Шерсть", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Leather", new string[] { "Кожа", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Torch", new string[] { "Факел", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Rock", new string[] { "Камень", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Club", new string[] { "Деревянная дубина", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Stone Club", new string[] { "Каменная дубина", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Stone Hatchet", new string[] { "Каменный топорик", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Stone Pickaxe", new string[] { "Каменная кирка", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Hatchet", new string[] { "Железный топорик", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Pickaxe", new string[] { "Железная кирка", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Revolver", new string[] { "Револьвер", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Revolver Ammo", new string[] { "Патроны для револьвера", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Bloody Fire Axe", new string[] { "Окровавленный пожарный топор", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Bloody Machete", new string[] { "Окровавленное мачете", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Bloody Spiked Bat", new string[] { "Окровавленная бита с шипами", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Planks", new string[] { "Доски", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Sheet Iron", new string[] { "Листовое железо", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Charcoal", new string[] { "Древесный уголь", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron", new string[] { "Железо", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Sulfur", new string[] { "Сера", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Cooked Meat", new string[] { "Жареное мясо", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Cloth", new string[] { "Ткань", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Gunpowder", new string[] { "Порох", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Campfire", new string[] { "Бивачный костёр", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Furnace", new string[] { "Печь", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Workbench", new string[] { "Верстак", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Water Well", new string[] { "Колодец", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Sleeping Bag", new string[] { "Спальный мешок", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Bed", new string[] { "Кровать", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Nails", new string[] { "Гвозди", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Rivets", new string[] { "Заклёпки", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Shelter", new string[] { "Деревянная хижина", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Barricade", new string[] { "Деревянный забор", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Spike Wall", new string[] { "Стена из шипов", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Foundation", new string[] { "Деревянный фундамент", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Floor", new string[] { "Деревянный пол", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Wall", new string[] { "Деревянная стена", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Doorway", new string[] { "Деревянный дверной проём", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Window", new string[] { "Деревянный оконный проём", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Wooden Stairway", new string[] { "Деревянный лестничный марш", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Foundation", new string[] { "Железный фундамент", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Floor", new string[] { "Железный пол", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Wall", new string[] { "Железная стена", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Doorway", new string[] { "Железный дверной проём", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Window", new string[] { "Железный оконный проём", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Iron Stairway", new string[] { "Железный лестничный марш", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Sterile Bandage", new string[] { "Стерильный бинт", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Anti-Rad. Pills", new string[] { "Противорадиац. таблетки", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Petrol", new string[] { "Бензин", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("14' Wheel", new string[] { "14' Колесо", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Steering Wheel", new string[] { "Руль", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Car Battery", new string[] { "Аккумулятор", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Cloth Helmet", new string[] { "Тканый шлем", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Cloth Vest", new string[] { "Тканый жилет", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Cloth Pants", new string[] { "Тканые штаны", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Cloth Boots", new string[] { "Тканые сапоги", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Leather Helmet", new string[] { "Кожаный шлем", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Leather Vest", new string[] { "Кожаный жилет", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Leather Pants", new string[] { "Кожаные штаны", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Leather Boots", new string[] { "Кожаные сапоги", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Kevlar Helmet", new string[] { "Кевларовый шлем", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Kevlar Vest", new string[] { "Кевларовый жилет", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Kevlar Pants", new string[] { "Кевларовые штаны", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Kevlar Boots", new string[] { "Кевларовые сапоги", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Rad Suit Helmet", new string[] { "Противорадиац. шлем", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Rad Suit Vest", new string[] { "Противорадиац. жилет", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Rad Suit Pants", new string[] { "Противорадиац. штаны", string.Empty, string.Empty, string.Empty, string.Empty });
		itemsRu.Add("Rad Suit Boots", new string[] { "Противорадиац. сапоги", string.Empty, string.Empty, string.Empty, string.Empty });

		// A saved inventory takes precedence. Otherwise the starting items are placed and saved at
		// once, so every later start goes through Load.
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("Inventory")) {
			Load();
		} else {
			foreach (KeyValuePair<string, Item> keyValuePair in items) {				
				// In a fresh game, only items whose initial units are above zero get a slot and an
				// icon.
				if (keyValuePair.Value.units > 0) {									
					// Names the icon after the item so that Find("Items/" + name) can locate it
					// later. The icon's label and condition sprite are stored on the Item, and the
					// count text is taken from the Item's units.
					GameObject item = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
					item.name = keyValuePair.Key;
					item.transform.GetComponent<UISprite>().spriteName = keyValuePair.Key;
					itemLabel = item.transform.GetChild(0).GetComponent<UILabel>();
					itemLabel.text = keyValuePair.Value.units.ToString();
					keyValuePair.Value.uiLabel = itemLabel;
					keyValuePair.Value.uiSprite = item.transform.GetChild(1).GetComponent<UISprite>();

					// Single-capacity items hide their count label, since it can only read 0 or 1.
					if (keyValuePair.Value.capacity == 1) {
						keyValuePair.Value.uiLabel.gameObject.SetActive(false);
					}

					// Armor goes straight to its armor column, chosen by a substring of the name,
					// so any key containing Helmet, Vest, Pants or Boots is treated as armor.
					// Every other item takes the first empty slot in row-major order, which fills
					// the hotbar first.
					if (keyValuePair.Key.Contains("Helmet")) {
						inventoryList[16, 0] = keyValuePair.Key;
					} else
					if (keyValuePair.Key.Contains("Vest")) {
						inventoryList[16, 1] = keyValuePair.Key;
					} else
					if (keyValuePair.Key.Contains("Pants")) {
						inventoryList[16, 2] = keyValuePair.Key;
					} else
					if (keyValuePair.Key.Contains("Boots")) {
						inventoryList[16, 3] = keyValuePair.Key;
					} else {
						PutStringInArray(inventoryList, keyValuePair.Key);
					}
				}
			}

			// Places each occupied slot's icon. The icon is the label's parent, so position,
			// parent and scale are set on label.transform.parent, while the label's own name
			// records "row;column" for drag handling.
			for (int i = 0; i < inventoryList.GetLength(0); i++) {
				for (int j = 0; j < inventoryList.GetLength(1); j++) {
					if (inventoryList[i, j] != null) {
						itemLabel = items[inventoryList[i, j]].uiLabel;

						if (i == 0) {
							// Hotbar slots sit 51 px apart starting at −128. At rootScale 1,
							// column 3 lands at x = −128 + 153 = 25 and y = 31 − 1 = 30.
							itemLabel.transform.parent.position = new Vector3(-128f * rootScale + 51f * rootScale * j,
								31f * rootScale - 1f, 0f);
							itemLabel.transform.parent.parent = inventory.transform.Find("Items");
							itemLabel.transform.parent.localScale = Vector3.one;
							itemLabel.name = i + ";" + j;
						}
					
						// Grid cells are 89 px apart, and the three tabs share the same five
						// screen rows, so row i is drawn (i − 1) mod 5 rows below the top. At
						// rootScale 1, row 7, column 2 (second row of tab 2) lands at x = −222.5 +
						// 178 = −44.5 and y = 178 − 89 = 89.
						if (i > 0 && i <= 15) {	
							itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
								178f * rootScale - 89f * rootScale * (i - 1), 0f);
							itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
							itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1f);
							itemLabel.name = i + ";" + j;

							if (i <= 5) {
								itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (i - 1), 0f);
							}
						
							if (i > 5 && i <= 10) {
								itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (i - 1 - 5), 0f);
							}
						
							if (i > 10) {
								itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (i - 1 - 10), 0f);
							}

							// Hides icons outside the active tab. Tab 1 keeps rows 1–5, tab 2
							// keeps rows 6–10 and tab 3 keeps rows 11–15.
							if (category == 1 && i > 5 ||
								category == 2 && (i <= 5 || i > 10) ||
								category == 3 && i <= 10) {
								itemLabel.transform.parent.gameObject.SetActive(false);
							} else {
								itemLabel.transform.parent.gameObject.SetActive(true);
							}
						}

						// Armor slots are stacked in one column at y 177.5, 88.5, −25.5 and −176.5
						// for helmet, vest, pants and boots. The same four positions recur in Load
						// and in the armor drop code.
						if (i == 16) {
							itemLabel.transform.parent.parent = inventoryWindow.transform.Find("ProtectionPane/Background");
							itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1f);
							itemLabel.name = i + ";" + j;

							if (j == 0) {
								itemLabel.transform.parent.position = new Vector3(-130.5f * rootScale,
									177.5f * rootScale, 0f);
							}

							if (j == 1) {
								itemLabel.transform.parent.position = new Vector3(-130.5f * rootScale,
									88.5f * rootScale, 0f);
							}

							if (j == 2) {
								itemLabel.transform.parent.position = new Vector3(-130.5f * rootScale,
									-25.5f * rootScale, 0f);
							}

							if (j == 3) {
								itemLabel.transform.parent.position = new Vector3(-130.5f * rootScale,
									-176.5f * rootScale, 0f);
							}
						}

						// Brings vp_Inventory in line with the grid. Held revolver ammo is given
						// as units, and an item whose name matches a weapon type is given with
						// TryGiveItem(type, 0).
						if (inventoryList[i, j].Equals("Revolver Ammo")) {
							m_Inventory.TryGiveUnits(revolverAmmo, (int)items[inventoryList[i, j]].units);
						}
					
						// Skips identifiers that have no item type or an empty GameObject name.
						// The first type whose name equals the slot's item is used.
						foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
							vp_ItemType weaponType = weaponItem.GetItemType();
							if (weaponType == null)
								continue;
							if (string.IsNullOrEmpty(weaponItem.name))
								continue;
							if (inventoryList[i, j].Equals(weaponType.name)) {
								m_Inventory.TryGiveItem(weaponType, 0);
								break;
							}
						}
					}
				}
			}
			// Computes the armor totals before the first save, so the protection label and the
			// Armor value match the starting armor.
			GetProtectionEffects();
			Save();
		}
	}

	/// <summary>
	/// Counts null slots across the whole grid, armor row included. The adders use it to decide
	/// whether a new item can get a slot.
	/// </summary>
	private int GetFreeSpaceInArray(string[,] array) {
		int freeSpace = 0;
		foreach (string s in array)
			if (s == null)
				freeSpace++;
		return freeSpace;
	}

	/// <summary>
	/// Row-major linear search that returns (row, column) of the first slot whose name compares
	/// equal, or (−1, −1) when the name is absent. Callers test .x == −1 for "not held" and .x == 0
	/// for "on the hotbar".
	/// </summary>
	private Vector2 FindStringInArray(string[,] array, string str) {
		for (int i = 0; i < array.GetLength(0); i++)
			for (int j = 0; j < array.GetLength(1); j++)
				if (array[i, j] != null && array[i, j].CompareTo(str) == 0)
					return new Vector2(i, j);
		return new Vector2(-1, -1);
	}
	
	/// <summary>
	/// Writes into the first null slot in row-major order: the hotbar, then grid rows 1–15, then
	/// row 16. It returns false only when all 102 slots are occupied.
	/// </summary>
	private bool PutStringInArray(string[,] array, string str) {
		for (int i = 0; i < array.GetLength(0); i++)
			for (int j = 0; j < array.GetLength(1); j++)
				if (array[i, j] == null) {
					array[i, j] = str;
					return true;
				}
		return false;
	}

	/// <summary>
	/// Orders RaycastHit boxes by ascending distance for Array.Sort. LateUpdate needs this because
	/// RaycastAll returns hits in no guaranteed order.
	/// </summary>
	class RaycastSorter : System.Collections.IComparer {
    	public int Compare(System.Object a, System.Object b) {
	       RaycastHit rayHitA = (RaycastHit) a;
		    RaycastHit rayHitB = (RaycastHit) b;
	        return rayHitA.distance.CompareTo(rayHitB.distance);
    	}
	}

	//
	// when a pickup has been collected
	// (kind of inventory method)
	//
	public bool PickupItem(GameObject item) {
		// The pickup object must carry a ValmerexPickup. An item not yet held first claims a slot,
		// is registered as a weapon if it is one, gets an icon and triggers a full relayout. Units
		// are then added up to capacity. With no free slot, or with the stack already at capacity,
		// the method returns false and leaves the pickup in the world.
		string valmerexPickupName = item.GetComponent<ValmerexPickup>().pickupName;
		int valmerexPickupUnits = item.GetComponent<ValmerexPickup>().pickupUnits;

		if (FindStringInArray(inventoryList, valmerexPickupName).x == -1) {
			if (GetFreeSpaceInArray(inventoryList) > 0) {
				PutStringInArray(inventoryList, valmerexPickupName);

				// A newly held weapon is given to vp_Inventory before its icon exists. The layout
				// loop below then draws it if it landed on the hotbar.
				foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
					vp_ItemType weaponType = weaponItem.GetItemType();
					if (weaponType == null)
						continue;
					if (string.IsNullOrEmpty(weaponItem.name))
						continue;
					if (valmerexPickupName.Equals(weaponType.name)) {
						m_Inventory.TryGiveItem(weaponType, 0);
						break;
					}
				}
	 
				Item thisItem = items[valmerexPickupName];

				// New icons start at the origin with no parent, so the loop after this re-lays out
				// every icon rather than only the new one.
				GameObject newItem = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
				newItem.name = valmerexPickupName;
				newItem.transform.GetComponent<UISprite>().spriteName = valmerexPickupName;
				itemLabel = newItem.transform.GetChild(0).GetComponent<UILabel>();
				itemLabel.text = thisItem.units.ToString();
				thisItem.uiLabel = itemLabel;
				thisItem.uiSprite = newItem.transform.GetChild(1).GetComponent<UISprite>();

				if (thisItem.capacity == 1) {
					thisItem.uiLabel.gameObject.SetActive(false);
				}

				for (int i = 0; i < inventoryList.GetLength(0); i++) {
					for (int j = 0; j < inventoryList.GetLength(1); j++) {
						if (inventoryList[i, j] != null) {
							itemLabel = items[inventoryList[i, j]].uiLabel;

							if (i == 0) {
								itemLabel.transform.parent.position = new Vector3(-128f * rootScale + 51f * rootScale * j,
									31f * rootScale - 1f, 0f);
								itemLabel.transform.parent.parent = inventory.transform.Find("Items");
								itemLabel.transform.parent.localScale = new Vector3(1f, 1f, 1f);
								itemLabel.name = i + ";" + j;
							
								// A newly held weapon placed on the hotbar is drawn at once and
								// becomes the selected item, with the cursor over its slot.
								if (inventoryList[i, j].Equals(valmerexPickupName)) {
									foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
										vp_ItemType weaponType = weaponItem.GetItemType();
										if (weaponType == null)
											continue;
										if (string.IsNullOrEmpty(weaponItem.name))
											continue;
										if (valmerexPickupName.Equals(weaponType.name)) {
											m_Player.SetWeaponByName.Try(weaponItem.name);
											tempVector = new Vector3(-128f * rootScale + 51f * rootScale * j,
												31f * rootScale - 1f, 0f);
											cursor.transform.position = tempVector;
											currentItem = itemLabel.transform.parent.gameObject;
											cursor.SetActive(true);
											break;
										}
									}
								}
							}

							if (i > 0 && i <= 15) {	
								itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (i - 1), 0f);
								itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
								itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1f);
								itemLabel.name = i + ";" + j;

								if (i <= 5) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1), 0f);
								}
							
								if (i > 5 && i <= 10) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1 - 5), 0f);
								}
							
								if (i > 10) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1 - 10), 0f);
								}

								if (category == 1 && i > 5 ||
									category == 2 && (i <= 5 || i > 10) ||
									category == 3 && i <= 10) {
									itemLabel.transform.parent.gameObject.SetActive(false);
								} else {
									itemLabel.transform.parent.gameObject.SetActive(true);
								}
							}
						}
					}
				}
			} else {								
				return false;
			}
		}

		// Three outcomes: the whole pickup fits, only part of it fits, or the stack is already
		// full. With capacity 999, holding 990 and picking up 20 gives 1010, which is over 999.
		// Since 990 is below capacity, 9 units are added, the stack reads 999 and the message says
		// 9.
		if ((int)items[valmerexPickupName].units + valmerexPickupUnits <= items[valmerexPickupName].capacity) {
			if (valmerexPickupName.Equals("Revolver Ammo")) {
				m_Inventory.TryGiveUnits(revolverAmmo, valmerexPickupUnits);
			}			

			items[valmerexPickupName].units += valmerexPickupUnits;
			items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();
			
			// The world object is destroyed whenever at least one unit was taken, including the
			// partial branch below.
			Destroy(item);

			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
				vp_GlobalEvent<string>.Send("HUDText", "Вы взяли " + valmerexPickupUnits + " " + itemsRu[valmerexPickupName][0]);
			} else {
				vp_GlobalEvent<string>.Send("HUDText", "Picked up " + valmerexPickupUnits + " " + valmerexPickupName);
			}
			
			return true;
		} else if ((int)items[valmerexPickupName].units < items[valmerexPickupName].capacity) {
			int unitsAdded = items[valmerexPickupName].capacity - (int)items[valmerexPickupName].units;

			if (valmerexPickupName.Equals("Revolver Ammo")) {
				m_Inventory.TryGiveUnits(revolverAmmo, unitsAdded);
			}			

			items[valmerexPickupName].units = items[valmerexPickupName].capacity;
			items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();
			
			Destroy(item);

			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
				vp_GlobalEvent<string>.Send("HUDText", "Вы взяли " + unitsAdded + " " + itemsRu[valmerexPickupName][0]);
			} else {
				vp_GlobalEvent<string>.Send("HUDText", "Picked up " + unitsAdded + " " + valmerexPickupName);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Same steps as PickupItem, but for a name and count that do not come from a world object, so
	/// nothing is destroyed. The return value alone tells the caller whether anything was added.
	/// </summary>
	public bool PickupItem2(string valmerexPickupName, int valmerexPickupUnits) {
		if (FindStringInArray(inventoryList, valmerexPickupName).x == -1) {
			if (GetFreeSpaceInArray(inventoryList) > 0) {
				PutStringInArray(inventoryList, valmerexPickupName);

				foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
					vp_ItemType weaponType = weaponItem.GetItemType();
					if (weaponType == null)
						continue;
					if (string.IsNullOrEmpty(weaponItem.name))
						continue;
					if (valmerexPickupName.Equals(weaponType.name)) {
						m_Inventory.TryGiveItem(weaponType, 0);
						break;
					}
				}
	 
				Item thisItem = items[valmerexPickupName];

				GameObject newItem = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
				newItem.name = valmerexPickupName;
				newItem.transform.GetComponent<UISprite>().spriteName = valmerexPickupName;
				itemLabel = newItem.transform.GetChild(0).GetComponent<UILabel>();
				itemLabel.text = thisItem.units.ToString();
				thisItem.uiLabel = itemLabel;
				thisItem.uiSprite = newItem.transform.GetChild(1).GetComponent<UISprite>();

				if (thisItem.capacity == 1) {
					thisItem.uiLabel.gameObject.SetActive(false);
				}

				for (int i = 0; i < inventoryList.GetLength(0); i++) {
					for (int j = 0; j < inventoryList.GetLength(1); j++) {
						if (inventoryList[i, j] != null) {
							itemLabel = items[inventoryList[i, j]].uiLabel;

							if (i == 0) {
								itemLabel.transform.parent.position = new Vector3(-128f * rootScale + 51f * rootScale * j,
									31f * rootScale - 1f, 0f);
								itemLabel.transform.parent.parent = inventory.transform.Find("Items");
								itemLabel.transform.parent.localScale = new Vector3(1f, 1f, 1f);
								itemLabel.name = i + ";" + j;
							
								if (inventoryList[i, j].Equals(valmerexPickupName)) {
									foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
										vp_ItemType weaponType = weaponItem.GetItemType();
										if (weaponType == null)
											continue;
										if (string.IsNullOrEmpty(weaponItem.name))
											continue;
										if (valmerexPickupName.Equals(weaponType.name)) {
											m_Player.SetWeaponByName.Try(weaponItem.name);
											tempVector = new Vector3(-128f * rootScale + 51f * rootScale * j,
												31f * rootScale - 1f, 0f);
											cursor.transform.position = tempVector;
											currentItem = itemLabel.transform.parent.gameObject;
											cursor.SetActive(true);
											break;
										}
									}
								}
							}

							if (i > 0 && i <= 15) {	
								itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (i - 1), 0f);
								itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
								itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1f);
								itemLabel.name = i + ";" + j;

								if (i <= 5) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1), 0f);
								}
							
								if (i > 5 && i <= 10) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1 - 5), 0f);
								}
							
								if (i > 10) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1 - 10), 0f);
								}

								if (category == 1 && i > 5 ||
									category == 2 && (i <= 5 || i > 10) ||
									category == 3 && i <= 10) {
									itemLabel.transform.parent.gameObject.SetActive(false);
								} else {
									itemLabel.transform.parent.gameObject.SetActive(true);
								}
							}
						}
					}
				}
			} else {								
				return false;
			}
		}

		if ((int)items[valmerexPickupName].units + valmerexPickupUnits <= items[valmerexPickupName].capacity) {
			if (valmerexPickupName.Equals("Revolver Ammo")) {
				m_Inventory.TryGiveUnits(revolverAmmo, valmerexPickupUnits);
			}			

			items[valmerexPickupName].units += valmerexPickupUnits;
			items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();

			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
				vp_GlobalEvent<string>.Send("HUDText", "Вы взяли " + valmerexPickupUnits + " " + itemsRu[valmerexPickupName][0]);
			} else {
				vp_GlobalEvent<string>.Send("HUDText", "Picked up " + valmerexPickupUnits + " " + valmerexPickupName);
			}
			
			return true;
		} else if ((int)items[valmerexPickupName].units < items[valmerexPickupName].capacity) {
			int unitsAdded = items[valmerexPickupName].capacity - (int)items[valmerexPickupName].units;

			if (valmerexPickupName.Equals("Revolver Ammo")) {
				m_Inventory.TryGiveUnits(revolverAmmo, unitsAdded);
			}			

			items[valmerexPickupName].units = items[valmerexPickupName].capacity;
			items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();

			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
				vp_GlobalEvent<string>.Send("HUDText", "Вы взяли " + unitsAdded + " " + itemsRu[valmerexPickupName][0]);
			} else {
				vp_GlobalEvent<string>.Send("HUDText", "Picked up " + unitsAdded + " " + valmerexPickupName);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Overwrites the count instead of adding to it. The item must be held and must have an icon,
	/// because uiLabel is written before anything else. At zero, the slot is freed and the icon is
	/// destroyed, searched by name on the hotbar first and then in the inventory pane.
	/// </summary>
	public void UpdateItem2(string itemName, int units) {			
		Item thisItem = items[itemName];
		thisItem.units = units;
		thisItem.uiLabel.text = thisItem.units.ToString();

		if ((int)thisItem.units == 0) {
			tempVector = FindStringInArray(inventoryList, itemName);		
			inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
			
			iconTransform = inventory.transform.Find("Items/" + itemName);
			if (iconTransform != null) {
				thisItem.uiLabel = null;
				Destroy(iconTransform.gameObject);
			} else {
				iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/" + itemName);
				if (iconTransform != null) {
					thisItem.uiLabel = null;
					Destroy(iconTransform.gameObject);
				}
			}
			
			// Drops the selection if the removed icon was selected, so currentItem never refers to
			// a destroyed icon.
			if (currentItem && currentItem.name.Equals(itemName)) {
				currentItem = null;
				cursor.SetActive(false);
			}
		}
	}			 

	/// <summary>
	/// Every toggle in the tab group calls this, but only the one turning on acts. Its GameObject
	/// name must be "1", "2" or "3" and is parsed into category. Grid icons are then shown or
	/// hidden by the same row ranges as the layout passes, while hotbar and armor icons are left
	/// alone.
	/// </summary>
	public void ToggleInventoryCategory(UIToggle uiToggle) {
		if (uiToggle.value) {
			category = int.Parse(uiToggle.name);			
			
			for (int i = 0; i < inventoryList.GetLength(0); i++) {
				for (int j = 0; j < inventoryList.GetLength(1); j++) {
					if (inventoryList[i, j] != null) {
						itemLabel = items[inventoryList[i, j]].uiLabel;

						if (i > 0 && i <= 15) {							
							if (category == 1 && i > 5 ||
								category == 2 && (i <= 5 || i > 10) ||
								category == 3 && i <= 10) {
								itemLabel.transform.parent.gameObject.SetActive(false);
							} else {
								itemLabel.transform.parent.gameObject.SetActive(true);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the crafting list for the tab named by the toggle's GameObject. An unrecognised
	/// name falls back to category 0. Only catalog entries that have a recipe (itemsNeeded not
	/// null) in that category are listed.
	/// </summary>
	public void ToggleCraftingCategory(UIToggle uiToggle) {
		int craftingCategory = 0;

		if (uiToggle.value) {
			if (uiToggle.name.Equals("Miscellaneous")) {
				craftingCategory = 0;
			}

			if (uiToggle.name.Equals("ToolsWeapons")) {
				craftingCategory = 1;
			}

			if (uiToggle.name.Equals("Buildings")) {
				craftingCategory = 2;
			}

			if (uiToggle.name.Equals("Protection")) {
				craftingCategory = 3;
			}


			int counter = 0;

			// Empties the grid. RemoveChild keeps UIGrid's child list in step, because Destroy
			// only removes the objects at the end of the frame.
			foreach (Transform t in craftingGrid.GetChildList()) {
				craftingGrid.RemoveChild(t);
				Destroy(t.gameObject);
			}

			if (lang.Equals("Russian")) {
				// Sorts by the Russian name so the list reads in that language's order, and the
				// ContainsKey test skips names with no catalog entry. The English branch below
				// relies on items being a SortedDictionary, which already yields entries ordered
				// by key.
				List<KeyValuePair<string, string[]>> listRuSorted = itemsRu.ToList();

				listRuSorted.Sort((KeyValuePair<string, string[]> firstPair, KeyValuePair<string, string[]> nextPair) => {
					return firstPair.Value[0].CompareTo(nextPair.Value[0]);
				});

				foreach (KeyValuePair<string, string[]> keyValuePair in listRuSorted) {
					if (items.ContainsKey(keyValuePair.Key) && items[keyValuePair.Key].itemsNeeded != null &&
						items[keyValuePair.Key].category == craftingCategory) {
						GameObject gridItem = Instantiate(craftingGridItemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
						gridItem.name = keyValuePair.Key;
						gridItem.transform.parent = craftingGrid.transform;
						gridItem.transform.localScale = Vector3.one;
						// UILocalize.key carries the catalog key. SetCraftItemName reads it back
						// from this label to learn which recipe was picked.
						gridItem.transform.GetChild(0).GetComponent<UILocalize>().key = keyValuePair.Key;
						gridItem.transform.GetChild(1).GetComponent<UISprite>().spriteName = keyValuePair.Key;

						// Switches on the first entry's toggle, so the panel has a selection
						// whenever the tab lists anything.
						if (counter == 0) {
							gridItem.transform.GetComponent<UIToggle>().value = true;
							counter = 1;
						}
					}
				}
			} else {
				foreach (KeyValuePair<string, Item> keyValuePair in items) {
					if (keyValuePair.Value.itemsNeeded != null && keyValuePair.Value.category == craftingCategory) {
						GameObject gridItem = Instantiate(craftingGridItemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
						gridItem.name = keyValuePair.Key;
						gridItem.transform.parent = craftingGrid.transform;
						gridItem.transform.localScale = Vector3.one;
						gridItem.transform.GetChild(0).GetComponent<UILocalize>().key = keyValuePair.Key;
						gridItem.transform.GetChild(1).GetComponent<UISprite>().spriteName = keyValuePair.Key;

						if (counter == 0) {
							gridItem.transform.GetComponent<UIToggle>().value = true;
							counter = 1;
						}
					}					
				}
			}

			// Lays out the new entries and scrolls back to the top, so a long previous list does
			// not leave the view scrolled past the new one.
			craftingGrid.Reposition();
			craftingGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			craftingGrid.transform.parent.GetComponent<UIScrollView>().verticalScrollBar.value = 0f;
			craftingGrid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
		}
	}

	/// <summary>
	/// Writes the recipe panel for craftItemName at craftUnits and enables or disables the craft
	/// button. A null toggle means "refresh the current selection", which is how the unit buttons,
	/// the job loop and CancelJob call it. A real toggle acts only while turning on, and takes the
	/// item key from the label's UILocalize.
	/// </summary>
	public void SetCraftItemName(UIToggle uiToggle, UILabel uiLabelGet, UILabel recipeLabel, UIButton craftButton) {
		if (uiToggle == null || uiToggle.value) {
			if (uiLabelGet) {
				craftItemName = uiLabelGet.GetComponent<UILocalize>().key;
			}

			string recipeText = string.Empty;
			canCraftItem = true;
			int unitsHave;
			Item thisItem = items[craftItemName];
			int countingLines = 0;

			if (lang.Equals("Russian")) {
				// The bracketed hex codes and [-] are the UI's inline colour markup. In this
				// method [660000] marks an unmet requirement and [ffffff] a met station
				// requirement. countingLines tracks how many lines are written so the text can be
				// padded to a fixed height.
				recipeText += "[1f241c]В инвентаре:[-] " + thisItem.units + "\n\n";
			} else {
				recipeText += "[1f241c]In Inventory:[-] " + thisItem.units + "\n\n";
			}

			if (lang.Equals("Russian")) {
				recipeText += "[1f241c]Что нужно (Сколько есть)[-]\n";
			} else {
				recipeText += "[1f241c]Items Need (Have)[-]\n";
			}
			countingLines = 2;

			// Creative mode skips every station and ingredient check. The panel lists no
			// ingredients, and crafting is allowed.
			if (creativeMode) {
				if (lang.Equals("Russian")) {
					recipeText += "[ffffff]Творческий режим[-] [1f241c]вкл.[-]\n";
				} else {
					recipeText += "[ffffff]Creative mode[-] [1f241c]on[-]\n";
				}
				canCraftItem = true;
				countingLines++;
			} else {
				// Items in the campfire list accept either station. With neither present, a red
				// line blocks crafting; otherwise a white line is shown. Items only in the furnace
				// list are blocked here when neither station exists, and the furnace-only block
				// below handles a lone campfire.
				if (itemsCampfireNeeded.Contains(craftItemName)) {
					if (!campfire && !furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[660000]Костёр или печь[-]\n";
						} else {
							recipeText += "[660000]Campfire Or Furnace[-]\n";
						}
						canCraftItem = false;
						countingLines++;
					}
					
					if (campfire || furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[ffffff]Костёр или печь[-]\n";
						} else {
							recipeText += "[ffffff]Campfire Or Furnace[-]\n";
						}
						canCraftItem = canCraftItem && true;
						countingLines++;
					}
				} else if (itemsFurnaceNeeded.Contains(craftItemName)) {
					if (!campfire && !furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[660000]Печь[-]\n";
						} else {
							recipeText += "[660000]Furnace[-]\n";
						}
						canCraftItem = false;
						countingLines++;
					}
				}

				// Applies to items that need a campfire but not a furnace. Both current
				// campfire-list items are also in the furnace list, so no catalog entry reaches
				// these lines.
				if (itemsCampfireNeeded.Contains(craftItemName) &&
					!itemsFurnaceNeeded.Contains(craftItemName)) {
					if (!campfire && furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[660000]Бивачный костёр[-]\n";
						} else {
							recipeText += "[660000]Campfire[-]\n";
						}
						canCraftItem = false;
						countingLines++;
					}
					
					if (campfire && !furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[ffffff]Бивачный костёр[-]\n";
						} else {
							recipeText += "[ffffff]Campfire[-]\n";
						}
						canCraftItem = false;
						countingLines++;
					}
				}

				// Furnace-only items such as Iron and Sulfur: a campfire alone blocks crafting
				// with a red line, and a furnace alone gives a white line.
				if (itemsFurnaceNeeded.Contains(craftItemName) && 
					!itemsCampfireNeeded.Contains(craftItemName)) {
					if (campfire && !furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[660000]Печь[-]\n";
						} else {
							recipeText += "[660000]Furnace[-]\n";
						}
						canCraftItem = false;
						countingLines++;
					}
					
					if (!campfire && furnace) {
						if (lang.Equals("Russian")) {
							recipeText += "[ffffff]Печь[-]\n";
						} else {
							recipeText += "[ffffff]Furnace[-]\n";
						}
						canCraftItem = canCraftItem && true;
						countingLines++;
					}
				}

				// Unlike the station lines above, the workbench line is counted once whichever
				// colour it gets.
				if (itemsWorkbenchNeeded.Contains(craftItemName)) {
					if (!workbench) {
						if (lang.Equals("Russian")) {
							recipeText += "[660000]Верстак[-]\n";
						} else {
							recipeText += "[660000]Workbench[-]\n";
						}
						canCraftItem = false;
					} else {
						if (lang.Equals("Russian")) {
							recipeText += "[ffffff]Верстак[-]\n";
						} else {
							recipeText += "[ffffff]Workbench[-]\n";
						}
						canCraftItem = canCraftItem && true;
					}
					countingLines++;
				}

				// Each ingredient needs unitsNeeded × craftUnits. If an ingredient needs 40 per
				// unit and 3 units are requested, 120 are required. Holding 100 shows the line
				// "3*40 … (100)" with the 100 in the unmet colour, and crafting is blocked.
				for (int i = 0; i < thisItem.itemsNeeded.Length; i++) {
					unitsHave = (int)items[thisItem.itemsNeeded[i]].units;
					if (unitsHave >= thisItem.unitsNeeded[i] * craftUnits) {
						if (lang.Equals("Russian")) {
							recipeText += "[1f241c]" + craftUnits + "[-]" + "*" + thisItem.unitsNeeded[i] + " " +
								itemsRu[thisItem.itemsNeeded[i]][0] + " " + "([1f241c]" + unitsHave + "[-])\n";
						} else {
							recipeText += "[1f241c]" + craftUnits + "[-]" + "*" + thisItem.unitsNeeded[i] + " " + thisItem.itemsNeeded[i] + " " +
								"([1f241c]" + unitsHave + "[-])\n";
						}
						canCraftItem = canCraftItem && true;
						countingLines++;
					} else {
						if (lang.Equals("Russian")) {
							recipeText += "[1f241c]" + craftUnits + "[-]" + "*" + thisItem.unitsNeeded[i] + " " +
								itemsRu[thisItem.itemsNeeded[i]][0] + " " + "([660000]" + unitsHave + "[-])\n";
						} else {
							recipeText += "[1f241c]" + craftUnits + "[-]" + "*" + thisItem.unitsNeeded[i] + " " + thisItem.itemsNeeded[i] + " " +
								"([660000]" + unitsHave + "[-])\n";
						}
						canCraftItem = false;
						countingLines++;
					}
				}
			}


			// Pads the text to six lines so the button below keeps its place. Two header lines,
			// the workbench line and two ingredients make five, so one blank line is added. With
			// six or more lines nothing is added.
			for (int i = 0; i < 6 - countingLines; i++) {
				recipeText += "\n";
			}

			// The button is usable only when the recipe is craftable and no job is running. The
			// label colour is set by hand to match, from the button's own default and disabled
			// colours.
			craftButton.isEnabled = canCraftItem && !activeJob;
			if (canCraftItem && !activeJob) {
				craftButton.GetComponentsInChildren<UILabel>(true)[0].color = craftButton.defaultColor;
			} else {
				craftButton.GetComponentsInChildren<UILabel>(true)[0].color = craftButton.disabledColor;
			}

			recipeLabel.text = recipeText;
		}
	}

	/// <summary>
	/// Clamps typed counts to 1–99 and writes the clamped value back, so typing 250 leaves 99 and
	/// typing 0 leaves 1. An empty field or a lone "-" (part of typing a negative number) is
	/// ignored, so int.Parse never receives them.
	/// </summary>
	public void SetUnits(UIInput unitsInput, UILabel recipeLabel, UIButton craftButton) {
		if (!unitsInput.value.Equals(string.Empty) && !unitsInput.value.Equals("-")) {
			int units = int.Parse(unitsInput.value);
			if (units < 1)
				craftUnits = 1;
			if (units > 99)
				craftUnits = 99;
			if (units >= 1 && units <= 99)
				craftUnits = units;
			unitsInput.value = craftUnits.ToString();

			SetCraftItemName(null, null, recipeLabel, craftButton);
		}
	}

	/// <summary>
	/// Lowers the count by one, down to 1. A press at the minimum changes nothing and skips the
	/// refresh.
	/// </summary>
	public void DecreaseUnits(UIInput unitsInput, UILabel recipeLabel, UIButton craftButton) {
		if (craftUnits > 1) {
			craftUnits--;
			unitsInput.value = craftUnits.ToString();

			SetCraftItemName(null, null, recipeLabel, craftButton);
		}
	}

	/// <summary>
	/// Raises the count by one, up to 99. A press at the maximum changes nothing and skips the
	/// refresh.
	/// </summary>
	public void IncreaseUnits(UIInput unitsInput, UILabel recipeLabel, UIButton craftButton) {
		if (craftUnits < 99) {
			craftUnits++;
			unitsInput.value = craftUnits.ToString();

			SetCraftItemName(null, null, recipeLabel, craftButton);
		}
	}

	/// <summary>
	/// Starts a timed job without taking any ingredients or checking the recipe again; the button
	/// state from SetCraftItemName is what gates it. Update advances the job and calls
	/// CraftItemUnits as each unit finishes.
	/// </summary>
	public void CraftItem(UILabel recipeLabel, UIButton craftButton, GameObject jobGroup) {

		jobItemName = craftItemName;
		jobUnits = craftUnits;

		// Time for one unit. A batch of jobUnits takes jobUnits × timeNeeded seconds.
		timeNeeded = items[jobItemName].timeNeeded;

		// Stored so that Update and CancelJob can refresh this same panel when the job moves on.
		this.recipeLabel = recipeLabel;
		this.craftButton = craftButton;
		activeJob = true;
		this.jobGroup = jobGroup;

		this.jobGroup.SetActive(true);
		// jobGroup layout: children 0 and 1 are sprites filled in opposite directions for the
		// current unit, and child 2 is the overall progress bar. The bar's child 1 shows the item
		// icon and its child 2 the "units*name" caption.
		jobGroupSprite = this.jobGroup.transform.GetChild(0).GetComponent<UISprite>();
		jobGroupSprite2 = this.jobGroup.transform.GetChild(1).GetComponent<UISprite>();
		jobGroupSprite.spriteName = craftItemName;
		jobGroupSprite2.spriteName = craftItemName;

		jobGroupProgress = this.jobGroup.transform.GetChild(2).GetComponent<UIProgressBar>();
		jobGroupProgress.transform.GetChild(1).GetComponent<UISprite>().spriteName = craftItemName;
		
		if (lang.Equals("Russian")) {
			jobGroupProgress.transform.GetChild(2).GetComponent<UILabel>().text = jobUnits + "*" + itemsRu[craftItemName][0];
		} else {
			jobGroupProgress.transform.GetChild(2).GetComponent<UILabel>().text = jobUnits + "*" + craftItemName;
		}

		craftButton.isEnabled = false;
		craftButton.GetComponentsInChildren<UILabel>(true)[0].color = craftButton.disabledColor;
	}

	/// <summary>
	/// Stops the job with no refund, because ingredients are only taken as each unit completes, and
	/// units already finished stay crafted. The panel is refreshed through the references stored by
	/// CraftItem and then through the caller's, which need not be the same panel.
	/// </summary>
	public void CancelJob(UILabel recipeLabel, UIButton craftButton, GameObject jobGroup) {
		jobDelta = 0f;
		jobCounter = 0;
		activeJob = false;
		this.jobGroup = jobGroup;
		this.jobGroup.SetActive(false);		
		this.jobGroup = null;

		SetCraftItemName(null, null, this.recipeLabel, this.craftButton);
		this.recipeLabel = null;		
		this.craftButton = null;

		jobGroupSprite = null;
		jobGroupSprite2 = null;
		jobGroupProgress = null;

		SetCraftItemName(null, null, recipeLabel, craftButton);
	}

	/// <summary>
	/// Adds units × unitsProduced of itemName and subtracts units × unitsNeeded of each ingredient,
	/// claiming a slot and icon first as the pickup methods do. If the item is not held and no slot
	/// is free, nothing happens and nothing is saved. If the result would exceed capacity, neither
	/// the product nor the ingredients change.
	/// </summary>
	private void CraftItemUnits(string itemName, int units) {
		if (FindStringInArray(inventoryList, itemName).x == -1) {
			if (GetFreeSpaceInArray(inventoryList) > 0) {
				PutStringInArray(inventoryList, itemName);
	 
				Item thisItem = items[itemName];

				GameObject newItem = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
				newItem.name = itemName;
				newItem.transform.GetComponent<UISprite>().spriteName = itemName;
				itemLabel = newItem.transform.GetChild(0).GetComponent<UILabel>();
				itemLabel.text = thisItem.units.ToString();
				thisItem.uiLabel = itemLabel;
				thisItem.uiSprite = newItem.transform.GetChild(1).GetComponent<UISprite>();

				if (thisItem.capacity == 1) {
					thisItem.uiLabel.gameObject.SetActive(false);
				}

				for (int i = 0; i < inventoryList.GetLength(0); i++) {
					for (int j = 0; j < inventoryList.GetLength(1); j++) {
						if (inventoryList[i, j] != null) {
							itemLabel = items[inventoryList[i, j]].uiLabel;

							if (i == 0) {
								itemLabel.transform.parent.position = new Vector3(-128f * rootScale + 51f * rootScale * j,
									31f * rootScale - 1f, 0f);
								itemLabel.transform.parent.parent = inventory.transform.Find("Items");
								itemLabel.transform.parent.localScale = new Vector3(1f, 1f, 1f);
								itemLabel.name = i + ";" + j;
							}
						
							if (i > 0 && i <= 15) {	
								itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (i - 1), 0f);
								itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
								itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1f);
								itemLabel.name = i + ";" + j;
							
								if (i <= 5) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1), 0f);
								}
							
								if (i > 5 && i <= 10) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1 - 5), 0f);
								}
							
								if (i > 10) {
									itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
										178f * rootScale - 89f * rootScale * (i - 1 - 10), 0f);
								}

								if (category == 1 && i > 5 ||
									category == 2 && (i <= 5 || i > 10) ||
									category == 3 && i <= 10) {
									itemLabel.transform.parent.gameObject.SetActive(false);
								} else {
									itemLabel.transform.parent.gameObject.SetActive(true);
								}
							}

							// Single-capacity items hide their count in this pass as well, since
							// the loop touches every icon.
							if (items[inventoryList[i, j]].capacity == 1) {
								itemLabel.gameObject.SetActive(false);
							}
						}
					}
				}

				// A crafted weapon is only given to vp_Inventory. Unlike a pickup, it is not drawn
				// or selected.
				foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
					vp_ItemType weaponType = weaponItem.GetItemType();
					if (weaponType == null)
						continue;
					if (string.IsNullOrEmpty(weaponItem.name))
						continue;
					if (itemName.Equals(weaponType.name)) {
						m_Inventory.TryGiveItem(weaponType, 0);
						break;
					}
				}
			} else {
				return;
			}
		}


		
		Item craftedItem = items[itemName];

		Item ingredient = null;

		// If unitsProduced were 1 and 3 units were crafted while holding 997 of a 999-capacity
		// item, the total of 1000 would exceed capacity and the whole batch would be skipped. No
		// partial top-up happens here.
		if ((int)craftedItem.units + craftedItem.unitsProduced * units <= craftedItem.capacity) {
			if (itemName.Equals("Revolver Ammo")) {
				m_Inventory.TryGiveUnits(revolverAmmo, craftedItem.unitsProduced * units);
			}
			
			craftedItem.units += craftedItem.unitsProduced * units;
			craftedItem.uiLabel.text = craftedItem.units.ToString();

			for (int i = 0; i < craftedItem.itemsNeeded.Length; i++) {
				ingredient = items[craftedItem.itemsNeeded[i]];

				// Creative mode keeps the ingredients. Otherwise an ingredient needing 10 per unit
				// drops by 30 for 3 units.
				if (!creativeMode) {
					ingredient.units -= craftedItem.unitsNeeded[i] * units;
					ingredient.uiLabel.text = ingredient.units.ToString();

					// An ingredient that is used up frees its slot, its icon and the selection if
					// it was selected, keeping the grid, the icons and the counts in step.
					if ((int)ingredient.units == 0) {
						tempVector = FindStringInArray(inventoryList, craftedItem.itemsNeeded[i]);
						inventoryList[(int)tempVector.x, (int)tempVector.y] = null;		
									
						iconTransform = inventory.transform.Find("Items/" + craftedItem.itemsNeeded[i]);
						if (iconTransform != null) {
							ingredient.uiLabel = null;
							Destroy(iconTransform.gameObject);
						} else {
							iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/" + craftedItem.itemsNeeded[i]);
							if (iconTransform != null) {
								ingredient.uiLabel = null;
								Destroy(iconTransform.gameObject);
							}
						}
						
						if (currentItem && currentItem.name.Equals(craftedItem.itemsNeeded[i])) {
							currentItem = null;
							cursor.SetActive(false);
						}
					}
				}
			}
		}
		// Runs whenever the item held a slot or got one, even if the capacity check skipped the
		// craft.
		Save();
	}

	/// <summary>
	/// Installs one wheel per call, in the first missing position in the fixed order front left,
	/// front right, rear left, rear right, and consumes one 14' Wheel. With no wheels held nothing
	/// changes. UpdateState lets the car react to the new part.
	/// </summary>
	public void RepairWheel() {
		if (!car.GetComponent<VehicleTelemetry>().frontLeftWheel &&
			items["14' Wheel"].units > 0) {
			FixWheel();
			car.GetComponent<VehicleTelemetry>().frontLeftWheel = true;
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
			return;
		}

		if (!car.GetComponent<VehicleTelemetry>().frontRightWheel &&
			items["14' Wheel"].units > 0) {
			FixWheel();
			car.GetComponent<VehicleTelemetry>().frontRightWheel = true;
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
			return;
		}

		if (!car.GetComponent<VehicleTelemetry>().rearLeftWheel &&
			items["14' Wheel"].units > 0) {
			FixWheel();
			car.GetComponent<VehicleTelemetry>().rearLeftWheel = true;
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
			return;
		}

		if (!car.GetComponent<VehicleTelemetry>().rearRightWheel &&
			items["14' Wheel"].units > 0) {
			FixWheel();
			car.GetComponent<VehicleTelemetry>().rearRightWheel = true;
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
			return;
		}
	}

	/// <summary>
	/// Installs a battery only when the car lacks one and one is held. The last unit clears its
	/// slot and icon as elsewhere. Save stores the inventory only; the car's part flags are written
	/// by ExitVehicle.
	/// </summary>
	public void RepairCarBattery() {
		if (!car.GetComponent<VehicleTelemetry>().carBattery &&
			items["Car Battery"].units > 0) {
			Item thisItem = items["Car Battery"];
			thisItem.units--;
			thisItem.uiLabel.text = thisItem.units.ToString();	

			if ((int)thisItem.units == 0) {
				tempVector = FindStringInArray(inventoryList, "Car Battery");		
				inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
				
				iconTransform = inventory.transform.Find("Items/Car Battery");
				if (iconTransform != null) {
					thisItem.uiLabel = null;
					Destroy(iconTransform.gameObject);
				} else {
					iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/Car Battery");
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}
				}
				
				if (currentItem && currentItem.name.Equals("Car Battery")) {
					currentItem = null;
					cursor.SetActive(false);
				}
			}

			car.GetComponent<VehicleTelemetry>().carBattery = true;
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
		}
	}

	/// <summary>
	/// Same pattern as the battery, for the steering wheel: one held unit is consumed only when the
	/// car lacks one.
	/// </summary>
	public void RepairSteeringWheel() {
		if (!car.GetComponent<VehicleTelemetry>().steeringWheel &&
			items["Steering Wheel"].units > 0) {
			Item thisItem = items["Steering Wheel"];
			thisItem.units--;
			thisItem.uiLabel.text = thisItem.units.ToString();	

			if ((int)thisItem.units == 0) {
				tempVector = FindStringInArray(inventoryList, "Steering Wheel");		
				inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
				
				iconTransform = inventory.transform.Find("Items/Steering Wheel");
				if (iconTransform != null) {
					thisItem.uiLabel = null;
					Destroy(iconTransform.gameObject);
				} else {
					iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/Steering Wheel");
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}
				}
				
				if (currentItem && currentItem.name.Equals("Steering Wheel")) {
					currentItem = null;
					cursor.SetActive(false);
				}
			}

			car.GetComponent<VehicleTelemetry>().steeringWheel = true;
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
		}
	}

	/// <summary>
	/// Refuels only an empty tank (petrol exactly 0), setting it to 1 from one Petrol unit. Any
	/// other petrol value leaves both the car and the inventory unchanged.
	/// </summary>
	public void RepairPetrol() {
		if (car.GetComponent<VehicleTelemetry>().petrol == 0 && 
			items["Petrol"].units > 0) {
			Item thisItem = items["Petrol"];
			thisItem.units--;
			thisItem.uiLabel.text = thisItem.units.ToString();	

			if ((int)thisItem.units == 0) {
				tempVector = FindStringInArray(inventoryList, "Petrol");		
				inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
				
				iconTransform = inventory.transform.Find("Items/Petrol");
				if (iconTransform != null) {
					thisItem.uiLabel = null;
					Destroy(iconTransform.gameObject);
				} else {
					iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/Petrol");
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}
				}
				
				if (currentItem && currentItem.name.Equals("Petrol")) {
					currentItem = null;
					cursor.SetActive(false);
				}
			}

			car.GetComponent<VehicleTelemetry>().petrol = 1;			
			car.GetComponent<VehicleTelemetry>().UpdateState();
			Save();
		}
	}

	/// <summary>
	/// Switches to driving. The first-person view camera and vp_FPCamera are turned off and
	/// CamSmoothFollow takes over. The CharacterController is disabled so Update can move the
	/// player with the car, and fall damage is off while riding. The player and vehicle HUDs and
	/// the crosshair are swapped.
	/// </summary>
	public void DriveVehicle() {
		m_FPCamera.transform.GetChild(0).gameObject.GetComponent<Camera>().enabled = false;
		m_FPCamera.GetComponent<vp_FPCamera>().enabled = false;
		m_FPCamera.GetComponent<CamSmoothFollow>().enabled = true;
		m_Player.transform.position = car.transform.position;
		m_Player.transform.rotation = car.transform.rotation;
		m_Player.GetComponent<CharacterController>().enabled = false;
		m_Player.GetComponent<vp_FPPlayerDamageHandler>().AllowFallDamage = false;
		playerInVehicle = true;
		inventory.SetActive(false);
		playerHUD.SetActive(false);
		vehicleHUD.SetActive(true);
		Transform uiRoot = GameObject.Find("UI Root").transform;
		uiRoot.Find("Controls/MainPanel/PlayerHUD/Crosshair").gameObject.SetActive(false);
		car.GetComponent<CarControl>().playerInVehicle = true;
	}

	/// <summary>
	/// Reverses DriveVehicle and puts the player 2 units to the car's left, facing it. It then
	/// stores the car as 13 ";"-separated fields: position x, y, z; Euler angles x, y, z; petrol;
	/// then 1/0 flags for battery, steering wheel and the four wheels from front left to rear
	/// right.
	/// </summary>
	public void ExitVehicle() {
		m_FPCamera.GetComponent<CamSmoothFollow>().enabled = false;
		m_FPCamera.GetComponent<vp_FPCamera>().enabled = true;
		m_FPCamera.transform.GetChild(0).gameObject.GetComponent<Camera>().enabled = true;
		playerInVehicle = false;
		m_Player.transform.position = car.transform.position - car.transform.right * 2f;
		// Halts the controller at its new spot before the CharacterController is enabled again.
		m_Player.GetComponent<vp_FPController>().Stop();
		m_Player.transform.rotation = Quaternion.LookRotation(car.transform.position - m_Player.transform.position);
		m_Player.GetComponent<CharacterController>().enabled = true;
		m_Player.GetComponent<vp_FPPlayerDamageHandler>().AllowFallDamage = true;
		inventory.SetActive(true);
		playerHUD.SetActive(true);
		vehicleHUD.SetActive(false);
		Transform uiRoot = GameObject.Find("UI Root").transform;
		uiRoot.Find("Controls/MainPanel/PlayerHUD/Crosshair").gameObject.SetActive(true);
		car.GetComponent<CarControl>().playerInVehicle = false;

		VehicleTelemetry vehicleController = car.GetComponent<VehicleTelemetry>();
		string carState = car.transform.position.x + ";" + car.transform.position.y + ";" + car.transform.position.z + ";" +
			car.transform.rotation.eulerAngles.x + ";" + car.transform.rotation.eulerAngles.y + ";" +
			car.transform.rotation.eulerAngles.z + ";" + vehicleController.petrol + ";" +
			(vehicleController.carBattery ? "1" : "0") + ";" +
			(vehicleController.steeringWheel ? "1" : "0") + ";" +
			(vehicleController.frontLeftWheel ? "1" : "0") + ";" +
			(vehicleController.frontRightWheel ? "1" : "0") + ";" +
			(vehicleController.rearLeftWheel ? "1" : "0") + ";" +
			(vehicleController.rearRightWheel ? "1" : "0");
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("Car", carState);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
	}	

	/// <summary>
	/// Places the prefab that matches the current ghost at the ghost's pose and consumes one unit
	/// of the selected item. The loop index becomes the new object's name, so a placed building is
	/// named by its prefab's position in placeablePrefabs.
	/// </summary>
	private void BuildItem() {
		int index = 0;
		foreach (GameObject g in placeablePrefabs) {
			if (g.name.Equals(currentPlaceableTransform.name.Replace("(Clone)", string.Empty))) {
				int buildingsCount = 0;
				// TerrainRoot is the surface the ghost last snapped to. When that object has no
				// ObstaclePlacer, its parent must have one.
				if (TerrainRoot.GetComponent<ObstaclePlacer>()) {
					buildingsCount = TerrainRoot.GetComponent<ObstaclePlacer>().GetPlayersBuildingsCount();
				} else {
					buildingsCount = TerrainRoot.parent.GetComponent<ObstaclePlacer>().GetPlayersBuildingsCount();
				}

				// From the fifth counted player building onward, a build needs the stored UID to
				// match this device. Otherwise an alert is shown and the loop breaks, so nothing
				// is built or consumed.
				if (buildingsCount >= 5) {
					if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("UID") ||
						!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier)) {
						if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
							Prime31.EtceteraAndroid.showAlert("Внимание!", "Ваша копия игры не активирована!\r\nКоличество построек ограничено 5 на чанк!", "Сохранить и активировать", "Отмена");
						} else {
							Prime31.EtceteraAndroid.showAlert("Attention!", "Your copy of the game is not activated!\r\nNumber of buildings is limited to 5 per chunk!", "Save and Activate", "Cancel");
						}
						print("Your copy of the game is not activated!");
						break;
					}
				}

				builtObject = Instantiate(g, currentPlaceableTransform.position, currentPlaceableTransform.rotation) as GameObject;
				builtObject.name = index.ToString();
				if (TerrainRoot.GetComponent<ObstaclePlacer>()) {
					builtObject.transform.parent = TerrainRoot;
					if (builtObject.GetComponent<Building>()) {
						TerrainRoot.GetComponent<ObstaclePlacer>().AddPlayersBuilding(builtObject);
					}
				} else {
					builtObject.transform.parent = TerrainRoot.parent;
					if (builtObject.GetComponent<Building>()) {
						TerrainRoot.parent.GetComponent<ObstaclePlacer>().AddPlayersBuilding(builtObject);
					}
				}

				// Starts from a zero-size box at the ghost's position and grows it over every
				// collider of the new object. That box is the region whose pathfinding graph is
				// refreshed below.
				Bounds bounds = new Bounds(currentPlaceableTransform.position, Vector3.zero);
				// The placed copy switches on all of its colliders and vp_Switch components.
				foreach (Collider buildingCollider in builtObject.GetComponentsInChildren<Collider>()) {
					buildingCollider.enabled = true;
					bounds.Encapsulate(buildingCollider.bounds);
				}
				foreach (vp_Switch buildingSwitch in builtObject.GetComponentsInChildren<vp_Switch>()) {
					buildingSwitch.enabled = true;
				}

				// currentItem is only ever set from hotbar icons, so only Items/ is searched. When
				// the last unit goes, the ghost, the build helper and the selection are dropped
				// too.
				Item thisItem = items[currentItem.name];
				thisItem.units--;
				thisItem.uiLabel.text = thisItem.units.ToString();

				if ((int)thisItem.units == 0) {
					tempVector = FindStringInArray(inventoryList, currentItem.name);
					inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

					iconTransform = inventory.transform.Find("Items/" + currentItem.name);
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}

					Destroy(currentPlaceableTransform.gameObject);
					currentPlaceableTransform = null;
					currentPlaceableTransformIndex = -1;
					buildHelper.SetActive(false);
					currentItem = null;
					cursor.SetActive(false);
				}
				Save();

				// Only objects on the Obstacle layer trigger a pathfinding graph update.
				if (builtObject.layer == LayerMask.NameToLayer("Obstacle")) {
					AstarPath.active.UpdateGraphs(bounds);
				}
				break;
			}
			index++;
		}
	}

	/// <summary>
	/// Adds 10 to thirst without consuming any item.
	/// </summary>
	private void Drink() {
		m_Player.Thirst.Set(m_Player.Thirst.Get() + 10f);
	}

	/// <summary>
	/// Uses one unit of whatever is selected for +10 hunger, so callers must make sure a Food item
	/// is selected. At zero units the slot, the icon, the food helper and the selection are
	/// cleared.
	/// </summary>
	private void EatItem() {
		Item thisItem = items[currentItem.name];
		thisItem.units--;
		thisItem.uiLabel.text = thisItem.units.ToString();
		m_Player.Hunger.Set(m_Player.Hunger.Get() + 10f);

		if ((int)thisItem.units == 0) {
			tempVector = FindStringInArray(inventoryList, currentItem.name);
			inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

			iconTransform = inventory.transform.Find("Items/" + currentItem.name);
			if (iconTransform != null) {
				thisItem.uiLabel = null;
				Destroy(iconTransform.gameObject);
			}

			foodHelper.SetActive(false);
			currentItem = null;
			cursor.SetActive(false);
		}
	}

	/// <summary>
	/// Uses one unit of the selected item and stops bleeding. The last unit clears the slot, the
	/// icon, the bandage helper and the selection.
	/// </summary>
	private void ApplyBandage() {
		Item thisItem = items[currentItem.name];
		thisItem.units--;
		thisItem.uiLabel.text = thisItem.units.ToString();
		m_Player.Bleeding.Set(false);

		if ((int)thisItem.units == 0) {
			tempVector = FindStringInArray(inventoryList, currentItem.name);
			inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

			iconTransform = inventory.transform.Find("Items/" + currentItem.name);
			if (iconTransform != null) {
				thisItem.uiLabel = null;
				Destroy(iconTransform.gameObject);
			}

			bandageHelper.SetActive(false);
			currentItem = null;
			cursor.SetActive(false);
		}
	}

	/// <summary>
	/// Lowers radiation by 10 but never below zero, so 4 becomes 0 and 25 becomes 15. The last unit
	/// clears the slot, the icon, the helper and the selection.
	/// </summary>
	private void ApplyAntiRadPills() {
		Item thisItem = items[currentItem.name];
		thisItem.units--;
		thisItem.uiLabel.text = thisItem.units.ToString();
		m_Player.Radiation.Set(Mathf.Max(0f, m_Player.Radiation.Get() - 10f));

		if ((int)thisItem.units == 0) {
			tempVector = FindStringInArray(inventoryList, currentItem.name);
			inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

			iconTransform = inventory.transform.Find("Items/" + currentItem.name);
			if (iconTransform != null) {
				thisItem.uiLabel = null;
				Destroy(iconTransform.gameObject);
			}

			antiRadHelper.SetActive(false);
			currentItem = null;
			cursor.SetActive(false);
		}
	}

	/// <summary>
	/// Removes one 14' Wheel for RepairWheel. The icon is searched on the hotbar and then in the
	/// inventory pane, because the wheel need not be selected.
	/// </summary>
	private void FixWheel() {
		Item thisItem = items["14' Wheel"];
		thisItem.units--;
		thisItem.uiLabel.text = thisItem.units.ToString();

		if ((int)thisItem.units == 0) {
			tempVector = FindStringInArray(inventoryList, "14' Wheel");
			inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

			iconTransform = inventory.transform.Find("Items/14' Wheel");
			if (iconTransform != null) {
				thisItem.uiLabel = null;
				Destroy(iconTransform.gameObject);
			} else {
				iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/14' Wheel");
				if (iconTransform != null) {
					thisItem.uiLabel = null;
					Destroy(iconTransform.gameObject);
				}
			}

			if (currentItem && currentItem.name.Equals("14' Wheel")) {
				currentItem = null;
				cursor.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Per-frame work in a fixed order: vehicle pinning, decay timers, crafting progress, cursor
	/// visibility, then the three phases of the first touch (began, ended, moved).
	/// </summary>
	void Update () {		
		if (playerInVehicle) {
			// A collider's transform is its GameObject's, so this moves the whole player onto the
			// car while the CharacterController is off.
			m_Player.gameObject.collider.transform.position = car.transform.position;
			m_Player.gameObject.collider.transform.rotation = car.transform.rotation;
		}
	
		if (!nonPerishableFood) {
			foodDelta += Time.deltaTime;
			// Food decays every 45 s while ComfortCold is true and every 90 s otherwise. Each tick
			// calls DecreaseFood once.
			if (foodDelta >= 45 * (m_Player.ComfortCold.Get() ? 1 : 2)) {
				DecreaseFood();
				foodDelta = 0f;
			}
		}

		// A selected Torch loses condition every 2 s. DecreaseCondition takes about 0.005 per
		// call, so one torch lasts roughly 200 ticks, or 400 s.
		if (!durableToolsWeaponsProtection &&
			currentItem && currentItem.name.Equals("Torch")) {
			torchDelta += Time.deltaTime;
			if (torchDelta >= 2f) {
				DecreaseCondition();
				torchDelta = 0f;
			}
		}		

		if (activeJob) {
			// Creative mode finishes the whole batch in one frame, then tears the job down the
			// same way the normal finish below does.
			if (creativeMode) {
				CraftItemUnits(jobItemName, jobUnits);

				jobDelta = 0f;
				jobCounter = 0;
				activeJob = false;
				jobGroup.SetActive(false);		
				jobGroup = null;

				SetCraftItemName(null, null, recipeLabel, craftButton);
				recipeLabel = null;		
				craftButton = null;

				jobGroupSprite = null;
				jobGroupSprite2 = null;
				jobGroupProgress = null;
			} else {
				// The two sprites fill in opposite directions for the unit in progress, and the
				// bar shows overall progress. With timeNeeded 15, jobUnits 3, one unit done and
				// 7.5 s into the next, the bar reads 1/3 + 7.5/45 = 0.5.
				jobDelta += Time.deltaTime;
				jobGroupSprite.fillAmount = 1f - jobDelta / timeNeeded;
				jobGroupSprite2.fillAmount = jobDelta / timeNeeded;
				jobGroupProgress.value = (float)jobCounter / jobUnits + jobDelta / (timeNeeded * jobUnits);

				// Each finished unit is crafted on its own, so ingredients leave one unit at a
				// time. The refresh then shows the new counts.
				if (jobDelta >= timeNeeded) {
					jobGroupSprite.fillAmount = 0f;
					jobGroupSprite2.fillAmount = 0f;
					jobDelta = 0f;				
					jobCounter++;
					CraftItemUnits(jobItemName, 1);
					SetCraftItemName(null, null, recipeLabel, craftButton);
				}

				// After the last unit the job is torn down and the panel refreshed before its
				// references are cleared. Once activeJob is false the widgets are no longer
				// touched.
				if (jobCounter == jobUnits) {
					jobDelta = 0f;
					jobCounter = 0;
					activeJob = false;
					jobGroup.SetActive(false);		
					jobGroup = null;

					SetCraftItemName(null, null, recipeLabel, craftButton);
					recipeLabel = null;		
					craftButton = null;

					jobGroupSprite = null;
					jobGroupSprite2 = null;
					jobGroupProgress = null;
				}
			}
		}
		
		// The cursor shows only while the inventory window is closed and an item is selected.
		if (inventoryWindow) {
			cursor.SetActive(!inventoryWindow.activeSelf && currentItem);
		}

		// Taps are ignored while climbing, reloading or running. The ray goes through the UI
		// camera, so hit.collider.name is an icon name, which is an item name.
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Began &&
				!m_Player.Climb.Active && !m_Player.Reload.Active && !m_Player.Run.Active) {
				if (Physics.Raycast(m_Camera.ScreenPointToRay(Input.GetTouch(0).position), out hit, 100f, layerMaskForActions)) {
					if (!inventoryWindow.activeSelf) {
						// With the window closed only hotbar icons react. Tapping the selected
						// icon again deselects it, holsters (weapon slot 0), removes the ghost and
						// hides the helpers.
						if (FindStringInArray(inventoryList, hit.collider.name).x == 0) {
							tempVector = new Vector3(hit.collider.transform.position.x,
							                         hit.collider.transform.position.y, -0f);
							cursor.transform.position = tempVector;
							if (currentItem && currentItem.Equals(hit.collider.gameObject)) {
								currentItem = null;
								cursor.SetActive(false);
								if (currentPlaceableTransform) {
									Destroy(currentPlaceableTransform.gameObject);
									currentPlaceableTransform = null;
									currentPlaceableTransformIndex = -1;
								}
								m_Player.SetWeapon.TryStart(0);
								foodHelper.SetActive(false);
								bandageHelper.SetActive(false);
								antiRadHelper.SetActive(false);
							} else {
								// Selecting another icon sets the helpers from its applicable tag
								// and replaces any ghost with a fresh copy of the prefab named
								// like the item. It draws the matching weapon only if vp_Inventory
								// holds it, and otherwise switches to slot 0.
								currentItem = hit.collider.gameObject;
								cursor.SetActive(true);
								if (items[currentItem.name].applicable.Equals("Food")) {
									foodHelper.SetActive(true);
								} else {
									foodHelper.SetActive(false);
								}
								if (items[currentItem.name].applicable.Equals("Bandage")) {
									bandageHelper.SetActive(true);
								} else {
									bandageHelper.SetActive(false);
								}
								if (items[currentItem.name].applicable.Equals("AntiRad")) {
									antiRadHelper.SetActive(true);
								} else {
									antiRadHelper.SetActive(false);
								}
								if (currentPlaceableTransform) {
									Destroy(currentPlaceableTransform.gameObject);
									currentPlaceableTransform = null;
									currentPlaceableTransformIndex = -1;
								}
								int index = 0;
								foreach (GameObject g in placeablePrefabs) {
									if (g.name.Equals(currentItem.name)) {													
											currentPlaceableTransform = (Instantiate(g, Vector3.zero, Quaternion.identity) as GameObject).transform;
											currentPlaceableTransformIndex = index;
										break;
									}
									index++;
								}
							   
								weaponDrawn = false;
								foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
									vp_ItemType weaponType = weaponItem.GetItemType();
									if (weaponType == null)
										continue;
									if (string.IsNullOrEmpty(weaponItem.name))
										continue;
									if (m_Inventory.HaveItem(weaponType) && currentItem.name.Equals(weaponType.name)) {
										m_Player.SetWeaponByName.Try(weaponItem.name);
										weaponDrawn = true;
										break;
									}
								}
								if (!weaponDrawn) {
									m_Player.SetWeapon.TryStart(0);
								} else {
									weaponDrawn = false;
								}
							}
						}
					} else {
						// With the window open, a drag starts only on a catalog icon, and on the
						// armor pane only for Protection items.
						if (items.ContainsKey(hit.collider.name)) {
							if (inventoryPane.activeSelf ||
								protectionPane.activeSelf && items[hit.collider.name].applicable.Contains("Protection")) {
								currentDrag = hit.collider.gameObject;
								// Records the grip offset between the finger's world point and the
								// icon, which the move phase subtracts again.
								tempVector = m_Camera.ScreenToWorldPoint(Input.GetTouch(0).position);
								dragPoint = new Vector2(tempVector.x - currentDrag.transform.position.x,
								                        tempVector.y - currentDrag.transform.position.y);
							}
						}
					}
				}
			}
		}

		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Ended) {
				// Drop on the armor pane. The old slot is freed first so it can win again. The
				// icon then snaps to the nearest empty hotbar slot or to the armor slot its name
				// matches. Parent and label name are updated at each closer candidate, so they end
				// on the winner.
				if (currentDrag && inventoryWindow.activeSelf &&
					protectionPane.activeSelf && items[currentDrag.name].applicable.Contains("Protection")) {
					tempVector = Vector3.zero;
					bestVector = Vector3.zero;
					bestDistance = 999f;
					// The icon's current slot comes from its label name, which every layout pass
					// and drop keeps up to date.
					string[] splittedOldIJ = currentDrag.transform.GetChild(0).name.Split(';');
					oldIJ = new Vector2(int.Parse(splittedOldIJ[0]), int.Parse(splittedOldIJ[1]));
					bestIJ = oldIJ;
					inventoryList[(int)oldIJ.x, (int)oldIJ.y] = null;

					for (int j = 0; j < inventoryList.GetLength(1); j++) {
						tempVector = new Vector3(-128f * rootScale + 51f * rootScale * j,
												      31f * rootScale - 1f, 0f);
						if (inventoryList[0, j] == null && 
							Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
							bestIJ = new Vector2(0, j);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventory.transform.Find("Items");
							currentDrag.transform.GetChild(0).name = 0 + ";" + j;
						}
					}

					if (currentDrag.name.Contains("Helmet")) {
						tempVector = new Vector3(-130.5f * rootScale, 177.5f * rootScale, 0f);
						if (inventoryList[16, 0] == null && 
							Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
							bestIJ = new Vector2(16, 0);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventoryWindow.transform.Find("ProtectionPane/Background");
							currentDrag.transform.GetChild(0).name = 16 + ";" + 0;
						}
					}

					if (currentDrag.name.Contains("Vest")) {
						tempVector = new Vector3(-130.5f * rootScale, 88.5f * rootScale, 0f);
						if (inventoryList[16, 1] == null && 
							Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
							bestIJ = new Vector2(16, 1);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventoryWindow.transform.Find("ProtectionPane/Background");
							currentDrag.transform.GetChild(0).name = 16 + ";" + 1;
						}
					}

					if (currentDrag.name.Contains("Pants")) {
						tempVector = new Vector3(-130.5f * rootScale, -25.5f * rootScale, 0f);
						if (inventoryList[16, 2] == null && 
							Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
							bestIJ = new Vector2(16, 2);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventoryWindow.transform.Find("ProtectionPane/Background");
							currentDrag.transform.GetChild(0).name = 16 + ";" + 2;
						}
					}

					if (currentDrag.name.Contains("Boots")) {
						tempVector = new Vector3(-130.5f * rootScale, -176.5f * rootScale, 0f);
						if (inventoryList[16, 3] == null && 
							Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
							bestIJ = new Vector2(16, 3);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventoryWindow.transform.Find("ProtectionPane/Background");
							currentDrag.transform.GetChild(0).name = 16 + ";" + 3;
						}
					}

					// Icons in the window use scale 1.8, while hotbar icons use 1.
					currentDrag.transform.position = bestVector;
					if ((int)bestIJ.x != 0) {
						currentDrag.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
					} else {
						currentDrag.transform.localScale = new Vector3(1f, 1f, 1f);
					}

					inventoryList[(int)bestIJ.x, (int)bestIJ.y] = currentDrag.name;

					// The armor row may have changed, so protection totals and Armor are
					// recomputed.
					GetProtectionEffects();

					// Moving the selected item to another row drops the selection, since only
					// hotbar items can be held. A move within the hotbar keeps the selection and
					// moves the cursor along.
					if (currentDrag.Equals(currentItem) && (int)bestIJ.x != (int)oldIJ.x) {
						currentItem = null;
						cursor.SetActive(false);
					}

					if (currentDrag.Equals(currentItem) && (int)bestIJ.x == 0 && (int)oldIJ.x == 0) {
						tempVector = new Vector3(currentDrag.transform.position.x,
						                         currentDrag.transform.position.y, -0f);
						cursor.transform.position = tempVector;
					}
				}

				// Drop on the inventory pane. Candidates are the hotbar and the five rows of the
				// visible tab, and the nearest empty slot wins.
				if (currentDrag && inventoryWindow.activeSelf &&
					inventoryPane.activeSelf) {
					tempVector = Vector3.zero;
					bestVector = Vector3.zero;
					bestDistance = 999f;
					string[] splittedOldIJ = currentDrag.transform.GetChild(0).name.Split(';');
					oldIJ = new Vector2(int.Parse(splittedOldIJ[0]), int.Parse(splittedOldIJ[1]));
					bestIJ = oldIJ;
					inventoryList[(int)oldIJ.x, (int)oldIJ.y] = null;

					// Row range of the visible tab: tab 1 is rows 1–5, tab 2 rows 6–10 and tab 3
					// rows 11–15.
					int firstTabRow, lastTabRow;
					firstTabRow = 0; lastTabRow = 0;
					if (category == 1) {
						firstTabRow = 1;
						lastTabRow = 5;
					}
					if (category == 2) {
						firstTabRow = 6;
						lastTabRow = 10;
					}
					if (category == 3) {
						firstTabRow = 11;
						lastTabRow = 15;
					}

					for (int j = 0; j < inventoryList.GetLength(1); j++) {
						tempVector = new Vector3(-128f * rootScale + 51f * rootScale * j,
						                         31f * rootScale - 1f, 0f);
						if (inventoryList[0, j] == null && 
							Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
							bestIJ = new Vector2(0, j);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventory.transform.Find("Items");
							currentDrag.transform.GetChild(0).name = 0 + ";" + j;
						}
					}

					// Same folded positions as the layout passes, so a candidate's distance is
					// measured to where that slot is actually drawn.
					for (int k = firstTabRow; k <= lastTabRow; k++) {
						for (int j = 0; j < inventoryList.GetLength(1); j++) {
							tempVector = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
													 178f * rootScale - 89f * rootScale * (k - 1), 0f);
							
							if (category == 1) {
								tempVector = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (k - 1), 0f);
							}
							if (category == 2) {
								tempVector = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (k - 1 - 5), 0f);
							}
							if (category == 3) {
								tempVector = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
									178f * rootScale - 89f * rootScale * (k - 1 - 10), 0f);
							}


							if (inventoryList[k, j] == null && 
								Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance) {
								bestIJ = new Vector2(k, j);
								bestVector = tempVector;
								bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
								if (inventoryPane.activeSelf) {
									currentDrag.transform.parent = inventoryWindow.transform.Find("InventoryPane/Background");
								}
								currentDrag.transform.GetChild(0).name = k + ";" + j;
							}
						}
					}

					if (inventoryPane.activeSelf) {
						// The delete target sits at x = −222.5 − 133.5 = −356 and y = −178, both
						// times rootScale. Only a drop within 0.1 world units of it deletes, and
						// never for Rock. bestIJ (−1, −1) marks the deletion.
						tempVector = new Vector3(-222.5f * rootScale - 133.5f * rootScale, -178f * rootScale - 89f * rootScale * 0, 0f);
						if (!currentDrag.name.Equals("Rock") &&
							Vector3.Distance(tempVector, currentDrag.transform.position) < 0.1f) {
							bestIJ = new Vector2(-1, -1);
							bestVector = tempVector;
							bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
							currentDrag.transform.parent = inventoryWindow.transform.Find("InventoryPane/Background");
						}	

						if ((int)bestIJ.x == -1 && (int)bestIJ.y == -1) {
							// Deleting discards the whole stack: units go to 0, condition is reset
							// and the icon is destroyed. The selection, the ghost and the weapon
							// state are cleared too. The slot was already freed above, so no slot
							// refers to the item any more.
							Item thisItem = items[currentDrag.name];
							thisItem.units = 0;
							thisItem.uiLabel.text = "0";	
							thisItem.condition = 1f;
							iconTransform = inventory.transform.Find("Items/" + currentDrag.name);
							if (iconTransform != null) {
								thisItem.uiLabel = null;
								Destroy(iconTransform.gameObject);
							} else {
								iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/" + currentDrag.name);
								if (iconTransform != null) {
									thisItem.uiLabel = null;
									Destroy(iconTransform.gameObject);
								}
							}
								
							if (currentItem && currentItem.name.Equals(currentDrag.name)) {
								currentItem = null;
								cursor.SetActive(false);
							}
									
							if (currentPlaceableTransform && 
								currentPlaceableTransform.name.Contains(currentDrag.name)) {
								Destroy (currentPlaceableTransform.gameObject);
								currentPlaceableTransform = null;
								currentPlaceableTransformIndex = -1;
							}
									
							// Weapon names are compared with the item name's spaces removed, so
							// "Stone Hatchet" is matched against "StoneHatchet". The Revolver is
							// removed through TryRemoveUnitBank and other weapons through
							// TryRemoveItem.
							if (m_Player.CurrentWeaponName.Get().Equals(currentDrag.name.Replace(" ", string.Empty))) {
								m_Player.SetWeapon.TryStart(0);
								foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
									vp_ItemType weaponType = weaponItem.GetItemType();
									if (weaponType == null)
										continue;
									if (string.IsNullOrEmpty(weaponItem.name))
										continue;
									if (currentDrag.name.Equals(weaponType.name)) {
										if (currentDrag.name.Equals("Revolver")) {
											m_Inventory.TryRemoveUnitBank(m_Inventory.GetItem(weaponType.name) as vp_UnitBankInstance);																								
										} else {
											m_Inventory.TryRemoveItem(m_Inventory.GetItem(weaponType.name));
										}
										break;
									}
								}
							}
							
							// All revolver ammo units held by vp_Inventory are removed along with
							// the stack.
							if (currentDrag.name.Equals("Revolver Ammo")) {
								m_Inventory.TryRemoveUnits(revolverAmmo, m_Inventory.GetUnitCount(revolverAmmo));
							}

							currentDrag = null;
							dragPoint = Vector2.zero;

							// Returns early, so currentDrag and dragPoint are cleared here instead
							// of at the shared reset below.
							return;
						}
					}

					// An item that leaves the hotbar also loses its ghost and is holstered if it
					// was in hand.
					currentDrag.transform.position = bestVector;
					if ((int)bestIJ.x != 0) {
						currentDrag.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
						if (currentPlaceableTransform && 
							currentPlaceableTransform.name.Contains(currentDrag.name)) {
							Destroy (currentPlaceableTransform.gameObject);
							currentPlaceableTransform = null;
							currentPlaceableTransformIndex = -1;
						}
						if (m_Player.CurrentWeaponName.Get().Equals(currentDrag.name.Replace(" ", string.Empty))) {
							m_Player.SetWeapon.TryStart(0);
						}
					} else {
						currentDrag.transform.localScale = new Vector3(1f, 1f, 1f);
					}

					inventoryList[(int)bestIJ.x, (int)bestIJ.y] = currentDrag.name;

					if (currentDrag.Equals(currentItem) && (int)bestIJ.x != (int)oldIJ.x) {
						currentItem = null;
						cursor.SetActive(false);
					}

					if (currentDrag.Equals(currentItem) && (int)bestIJ.x == 0 && (int)oldIJ.x == 0) {
						tempVector = new Vector3(currentDrag.transform.position.x,
						                         currentDrag.transform.position.y, -0f);
						cursor.transform.position = tempVector;
					}
				}

				currentDrag = null;
				dragPoint = Vector2.zero;
			}
		}

		if (Input.touchCount > 0) {
			// While dragging, the icon follows the finger minus the grip offset and shows at scale
			// 1.4 until the drop sets its final scale.
			if (Input.GetTouch(0).phase == TouchPhase.Moved && currentDrag && inventoryWindow.activeSelf) {
				if (inventoryPane.activeSelf ||
					protectionPane.activeSelf && items[currentDrag.name].applicable.Contains("Protection")) {
					tempVector = m_Camera.ScreenToWorldPoint(Input.GetTouch(0).position);
					currentDrag.transform.position = new Vector3(tempVector.x - dragPoint.x,
			                                             tempVector.y - dragPoint.y, -0f);
					if (currentDrag.transform.localScale.x != 1.4f) {
						currentDrag.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
					}					
				}
			}			 
		}
	}

	/// <summary>
	/// Writes every occupied slot as "row;column;name;units;condition", joined by "|". An example
	/// is "0;0;Rock;1;1|1;0;Wood;25;0.5". Counts above 999 are written as 10. Load splits on the
	/// same separators.
	/// </summary>
	public void Save() {
		string saveString = string.Empty;
		for (int i = 0; i < inventoryList.GetLength(0); i++) {
			for (int j = 0; j < inventoryList.GetLength(1); j++) {
				if (inventoryList[i, j] != null) {
					saveString += i + ";" + j + ";" + inventoryList[i, j] + ";" +
						((int)items[inventoryList[i, j]].units <= 999 ?
						 	items[inventoryList[i, j]].units + string.Empty : "10") +
						";" + items[inventoryList[i, j]].condition + "|";
				}
			}
		}
		// Drops the final "|". This expects at least one occupied slot.
		saveString = saveString.Remove(saveString.Length - 1);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("Inventory", saveString);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
	}

	/// <summary>
	/// Zeroes every count, then recreates one icon per saved slot, placing it exactly as Start's
	/// layout does and giving weapons and ammo back to vp_Inventory. Items absent from the save
	/// keep 0 units and get no icon.
	/// </summary>
	public void Load() {
		foreach (KeyValuePair<string, Item> keyValuePair in items) {
			if (keyValuePair.Value.units > 0) {
				keyValuePair.Value.units = 0;
			}
		}

		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("Inventory")) {
			string[] splittedInventory = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Inventory").Split('|');
			foreach (string splittedInventoryItem in splittedInventory) {
				string[] detail = splittedInventoryItem.Split(';');
				// A saved "Wooden Stair" is read as "Wooden Stairway", the spelling used as a
				// catalog key, so the lookups below find it.
				if (detail[2].Equals("Wooden Stair")) {
					detail[2] = "Wooden Stairway";
				}
				// Counts above 999 become 10, the same rule Save applies.
				if (int.Parse(detail[3]) > 999) {
					detail[3] = "10";
				}
				int i = int.Parse(detail[0]);
				int j = int.Parse(detail[1]);
				inventoryList[i, j] = detail[2];
				items[detail[2]].units = int.Parse(detail[3]);
				// A stored condition of 0 is read as full condition (1).
				items[detail[2]].condition = float.Parse(detail[4]) == 0f ?
					1f : float.Parse(detail[4]);

				GameObject item = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
				item.name = detail[2];
				item.transform.GetComponent<UISprite>().spriteName = detail[2];
				itemLabel = item.transform.GetChild(0).GetComponent<UILabel>();
				itemLabel.text = detail[3];
				items[detail[2]].uiLabel = itemLabel;
				items[detail[2]].uiSprite = item.transform.GetChild(1).GetComponent<UISprite>();

				if (items[detail[2]].capacity == 1) {
					itemLabel.gameObject.SetActive(false);
				}

				// The condition sprite shows the saved wear directly.
				item.transform.GetChild(1).GetComponent<UISprite>().fillAmount = float.Parse(detail[4]);

				if (i == 0) {
					item.transform.parent = inventory.transform.Find("Items");
					item.transform.position = new Vector3(-128f * rootScale + 51f * rootScale * j,
						31f * rootScale - 1f, 0f);
					item.transform.localScale = Vector3.one;						
					itemLabel.name = i + ";" + j;
				}
				
				if (i > 0 && i <= 15) {						
					item.transform.parent = inventoryWindow.transform.Find("InventoryPane/Background");
					item.transform.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
						178f * rootScale - 89f * rootScale * (i - 1), 0f);
					item.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
					itemLabel.name = i + ";" + j;

					if (i <= 5) {
						item.transform.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
							178f * rootScale - 89f * rootScale * (i - 1), 0f);
					}
					
					if (i > 5 && i <= 10) {
						item.transform.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
							178f * rootScale - 89f * rootScale * (i - 1 - 5), 0f);
					}
					
					if (i > 10) {
						item.transform.position = new Vector3(-222.5f * rootScale + 89f * rootScale * j,
							178f * rootScale - 89f * rootScale * (i - 1 - 10), 0f);
					}

					if (category == 1 && i > 5 ||
						category == 2 && (i <= 5 || i > 10) ||
						category == 3 && i <= 10) {
						item.SetActive(false);
					} else {
						item.SetActive(true);
					}
				}

				if (i == 16) {
					item.transform.parent = inventoryWindow.transform.Find("ProtectionPane/Background");
					item.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
					itemLabel.name = i + ";" + j;

					if (j == 0) {
						item.transform.position = new Vector3(-130.5f * rootScale, 177.5f * rootScale, 0f);
					}

					if (j == 1) {
						item.transform.position = new Vector3(-130.5f * rootScale, 88.5f * rootScale, 0f);
					}

					if (j == 2) {
						item.transform.position = new Vector3(-130.5f * rootScale, -25.5f * rootScale, 0f);
					}

					if (j == 3) {
						item.transform.position = new Vector3(-130.5f * rootScale, -176.5f * rootScale, 0f);
					}
				}

				if (detail[2].Equals("Revolver Ammo")) {
					m_Inventory.TryGiveUnits(revolverAmmo, int.Parse(detail[3]));
				}

				foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
					vp_ItemType weaponType = weaponItem.GetItemType();
					if (weaponType == null)
						continue;
					if (string.IsNullOrEmpty(weaponItem.name))
						continue;
					if (detail[2].Equals(weaponType.name)) {
						m_Inventory.TryGiveItem(weaponType, 0);
						break;
					}
				}
			}

			// Armor totals and Armor are recomputed once after every slot has been restored.
			GetProtectionEffects();
		}
	}

	/// <summary>
	/// Recomputes the player's five protection values from the armor row, each piece adding the
	/// five numbers after "Protection". Leather Helmet (15 10 10 10 15) plus Kevlar Vest (20 20 15
	/// 5 10) gives 35, 30, 25, 15, 25. Armor is the sum of piece conditions × 25, so four full
	/// pieces give 100 and a single piece at 0.5 gives 12.5.
	/// </summary>
	private void GetProtectionEffects() {
		// Writes go into the array returned by Protection.Get(), so it is zeroed before the sums
		// are added.
		m_Player.Protection.Get()[0] = 0;
		m_Player.Protection.Get()[1] = 0;
		m_Player.Protection.Get()[2] = 0;
		m_Player.Protection.Get()[3] = 0;
		m_Player.Protection.Get()[4] = 0;
		float conditionSum = 0f;
		for (int j = 0; j < inventoryList.GetLength(1); j++) {
			if (inventoryList[16, j] != null) {
				Item thisItem = items[inventoryList[16, j]];
				string[] splittedProtection = thisItem.applicable.Split(' ');
				m_Player.Protection.Get()[0] += int.Parse(splittedProtection[1]);
				m_Player.Protection.Get()[1] += int.Parse(splittedProtection[2]);
				m_Player.Protection.Get()[2] += int.Parse(splittedProtection[3]);
				m_Player.Protection.Get()[3] += int.Parse(splittedProtection[4]);
				m_Player.Protection.Get()[4] += int.Parse(splittedProtection[5]);
				conditionSum += thisItem.condition;
			}
		}
		
		// Two blank lines, then one line per value. Values above zero are wrapped in colour
		// markup.
		protectionEffects.text = "\n\n";
		protectionEffects.text += m_Player.Protection.Get()[0] > 0 ?
			"[1f241c]+" + m_Player.Protection.Get()[0] + "%[-]\n" :
				"+" + m_Player.Protection.Get()[0] + "%\n";
		protectionEffects.text += m_Player.Protection.Get()[1] > 0 ?
			"[1f241c]+" + m_Player.Protection.Get()[1] + "%[-]\n" :
				"+" + m_Player.Protection.Get()[1] + "%\n";
		protectionEffects.text += m_Player.Protection.Get()[2] > 0 ?
			"[1f241c]+" + m_Player.Protection.Get()[2] + "%[-]\n" :
				"+" + m_Player.Protection.Get()[2] + "%\n";
		protectionEffects.text += m_Player.Protection.Get()[3] > 0 ?
			"[1f241c]+" + m_Player.Protection.Get()[3] + "%[-]\n" :
				"+" + m_Player.Protection.Get()[3] + "%\n";
		protectionEffects.text += m_Player.Protection.Get()[4] > 0 ?
			"[1f241c]+" + m_Player.Protection.Get()[4] + "%[-]" :
				"+" + m_Player.Protection.Get()[4] + "%";
			
		m_Player.Armor.Set(conditionSum * 100f / 4f);
	}

	/// <summary>
	/// Runs on the food timer. Raw Meat loses 0.025 condition per call and Cooked Meat 0.0125, so a
	/// unit lasts about 40 and 80 calls, which is about 30 and 60 minutes at the 45 s interval. At
	/// zero condition one unit spoils and condition restarts at 1. The uiSprite check skips items
	/// that never had an icon.
	/// </summary>
	public void DecreaseFood() {
		Item thisItem = items["Raw Meat"];
		if (thisItem.uiSprite != null) {
			thisItem.condition -= 0.025f;
			thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;		
			if (thisItem.condition <= 0f) {
				thisItem.condition = 1f;
				thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
				thisItem.units--;
				thisItem.uiLabel.text = thisItem.units.ToString();
				
				if ((int)thisItem.units == 0) {
					tempVector = FindStringInArray(inventoryList, "Raw Meat");		
					inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
					
					iconTransform = inventory.transform.Find("Items/Raw Meat");
					if (iconTransform == null)
						iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/Raw Meat");
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}
					
					if (currentItem && currentItem.name.Equals("Raw Meat")) {
						currentItem = null;
						cursor.SetActive(false);
					}
				}
			}
		}

		thisItem = items["Cooked Meat"];
		if (thisItem.uiSprite != null) {
			thisItem.condition -= 0.0125f;
			thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
			if (thisItem.condition <= 0f) {
				thisItem.condition = 1f;
				thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
				thisItem.units--;
				thisItem.uiLabel.text = thisItem.units.ToString();
				
				if ((int)thisItem.units == 0) {
					tempVector = FindStringInArray(inventoryList, "Cooked Meat");		
					inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
					
					iconTransform = inventory.transform.Find("Items/Cooked Meat");
					if (iconTransform == null)
						iconTransform = inventoryWindow.transform.Find("InventoryPane/Background/Cooked Meat");
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}
					
					if (currentItem && currentItem.name.Equals("Cooked Meat")) {
						foodHelper.SetActive(false);
						currentItem = null;
						cursor.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Wears the selected item by 0.005 per call, about 200 calls per unit, and Rock never wears.
	/// When the last unit breaks, the weapon is holstered and removed from vp_Inventory if it was
	/// the one in hand.
	/// </summary>
	public void DecreaseCondition() {
		if (!durableToolsWeaponsProtection &&
			currentItem != null && !currentItem.name.Equals("Rock")) {
			Item thisItem = items[currentItem.name];
			thisItem.condition -= 0.005f;
			thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
			if (thisItem.condition <= 0f) {
				thisItem.condition = 1f;
				thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
				thisItem.units--;
				thisItem.uiLabel.text = thisItem.units.ToString();

				if ((int)thisItem.units == 0) {
					tempVector = FindStringInArray(inventoryList, currentItem.name);		
					inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
				
					iconTransform = inventory.transform.Find("Items/" + currentItem.name);
					if (iconTransform != null) {
						thisItem.uiLabel = null;
						Destroy(iconTransform.gameObject);
					}
					
					if (m_Player.CurrentWeaponName.Get().Equals(currentItem.name.Replace(" ", string.Empty))) {
						m_Player.SetWeapon.TryStart(0);
						foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
							vp_ItemType weaponType = weaponItem.GetItemType();
							if (weaponType == null)
								continue;
							if (string.IsNullOrEmpty(weaponItem.name))
								continue;
							if (currentItem.name.Equals(weaponType.name)) {
								m_Inventory.TryRemoveItem(m_Inventory.GetItem(weaponType.name));
								break;
							}
						}
					}
					
					currentItem = null;
					cursor.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Wears armor from column RoundToInt(v.x) onward. With v.x = 0 each piece loses v.y × its
	/// first protection number / 10000, so v.y 50 on a piece rated 15 takes 0.075. Any other v.x
	/// takes a flat 0.005 per piece from that column on. A piece reaching 0 loses a unit, and at
	/// zero units its icon and slot are cleared.
	/// </summary>
	public void DecreaseProtectionCondition(Vector2 v) {
		if (!durableToolsWeaponsProtection) {
			for (int j = Mathf.RoundToInt(v.x); j < inventoryList.GetLength(1); j++) {
				if (inventoryList[16, j] != null) {
					Item thisItem = items[inventoryList[16, j]];
					if (v.x == 0f) {
						float wearPercent = v.y * int.Parse(thisItem.applicable.Split(' ')[1]) / 100f;
						thisItem.condition -= wearPercent / 100f;
					} else {
						thisItem.condition -= 0.005f;
					}
					thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
					if (thisItem.condition <= 0f) {
						thisItem.condition = 1f;
						thisItem.uiSprite.GetComponent<UISprite>().fillAmount = thisItem.condition;
						thisItem.units--;
						thisItem.uiLabel.text = thisItem.units.ToString();

						if ((int)thisItem.units == 0) {																		
							iconTransform = inventoryWindow.transform.Find("ProtectionPane/Background/" + inventoryList[16, j]);
							if (iconTransform != null) {
								thisItem.uiLabel = null;
								Destroy(iconTransform.gameObject);
							}
					
							inventoryList[16, j] = null;
						}
					}
				}
			}

			GetProtectionEffects();
		}
	}

	/// <summary>
	/// Drops the player onto the terrain below. It casts down 250 units from height 100 on the
	/// Terrain layer, so ground between y = 100 and y = −150 is found, and places the player 0.1
	/// above the hit. With no hit the position is left as is.
	/// </summary>
	public void ZRestore() {
		Vector3 raypos = m_Player.Position.Get();
		raypos.y = 100f;		
		if (Physics.Raycast(raypos, Vector3.down, out hit, 250f, 1 << LayerMask.NameToLayer("Terrain"))) {
			m_Player.Position.Set(new Vector3(hit.point.x,
			                                  hit.point.y + 0.1f,
			                                  hit.point.z));
		}
	}

	private void OnDrawGizmos() {
	}

	/// <summary>
	/// Makes the ghost visible and gives it BuildGhostGreen while keeping the texture each renderer
	/// had. LateUpdate calls it for every frame in which a snap succeeds.
	/// </summary>
	private void ShowGhost() {
		currentPlaceableTransform.gameObject.SetActive(true);
		// Only one level of children is handled; deeper renderers keep their own material.
		// This runs every frame: the renderer's own copy that the ghost replaces is destroyed, so
		// copies don't pile up.
		if (currentPlaceableTransform.renderer) {
			Material ownMaterial = currentPlaceableTransform.renderer.material;
			ghostTexture = currentPlaceableTransform.renderer.material.GetTexture(0);
			currentPlaceableTransform.renderer.material = BuildGhostGreen;
			currentPlaceableTransform.renderer.material.SetTexture(0, ghostTexture);
			Destroy(ownMaterial);
		} else {
			for (int i = 0; i < currentPlaceableTransform.childCount; i++) {
				Material ownMaterial = currentPlaceableTransform.GetChild(i).renderer.material;
				ghostTexture = currentPlaceableTransform.GetChild(i).renderer.material.GetTexture(0);
				currentPlaceableTransform.GetChild(i).renderer.material = BuildGhostGreen;
				currentPlaceableTransform.GetChild(i).renderer.material.SetTexture(0, ghostTexture);
				Destroy(ownMaterial);
			}
		}
	}	

	/// <summary>
	/// Positions the build ghost after movement has run. A ray goes from the screen centre up to 16
	/// units, hits are sorted nearest first, and the first hit that satisfies a snap rule wins.
	/// buildHelper is switched off here and only switched on again by a successful placement.
	/// </summary>
	void LateUpdate() {
		buildHelper.SetActive(false);

		if (currentItem && currentPlaceableTransform) {
			hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), 16);
			System.Array.Sort (hits, new RaycastSorter ());
			if (hits.Length > 0) {
				bool ghostPlaced = false;
				foreach (RaycastHit raycastHit in hits) {
					// Untagged hits are passed over, so the ray can go on to something further
					// away.
					if (raycastHit.transform.tag.Equals("Untagged")) {
						continue;
					}

					// ghostPlaced is reset for each hit, so only the hit that produced a placement
					// leaves it true when the loop breaks.
					ghostPlaced = false;
			
					// Loose objects (PlaceableObject) go onto the 0.04-high surface collider of a
					// floor or foundation, at the hit point, turned to face the player.
					if (raycastHit.transform.tag.Equals("Floor") || 					    
					    raycastHit.transform.tag.Equals("Foundation")) {
						if (currentPlaceableTransform.tag.Equals("PlaceableObject") &&
					    	!currentPlaceableTransform.tag.Equals("Untagged")) {
							if ((raycastHit.collider as BoxCollider).size.y == 0.04f) {
								TerrainRoot = raycastHit.transform;						
								buildHelper.SetActive(true);
								ShowGhost();
								currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
								currentPlaceableTransform.rotation = Quaternion.Euler(0f,
									transform.root.rotation.eulerAngles.y - 180f, 0f);
								ghostPlaced = true;
								break;
							}
						}
					}

					// Floors count only through their 0.2-high edge colliders. A Floor ghost is
					// pushed 4.5 units from the hit floor's centre along whichever of its four
					// axes points most toward the hit edge. An edge lying along +right puts the
					// new tile at root + right × 4.5.
					if (raycastHit.transform.tag.Equals("Floor") &&
						!currentPlaceableTransform.tag.Equals("Foundation") &&
					    !currentPlaceableTransform.tag.Equals("PlaceableObject") &&
					    !currentPlaceableTransform.tag.Equals("Untagged")) {
						if ((raycastHit.collider as BoxCollider).size.y == 0.2f) {
							TerrainRoot = raycastHit.transform;
							buildHelper.SetActive(true);
							ShowGhost();
							currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
							if (currentPlaceableTransform.tag.Equals("Floor")) {
								float maxAngle = 999;
								Vector3 dir = TerrainRoot.forward;
								Vector3 point = raycastHit.collider.bounds.center - TerrainRoot.position;
								if (Vector3.Angle(point, TerrainRoot.forward) < maxAngle) {
									maxAngle = Vector3.Angle(point, TerrainRoot.forward);
									dir = TerrainRoot.forward;
								}
								if (Vector3.Angle(point, -TerrainRoot.forward) < maxAngle) {
									maxAngle = Vector3.Angle(point, -TerrainRoot.forward);
									dir = -TerrainRoot.forward;
								}
								if (Vector3.Angle(point, TerrainRoot.right) < maxAngle) {
									maxAngle = Vector3.Angle(point, TerrainRoot.right);
									dir = TerrainRoot.right;
								}
								if (Vector3.Angle(point, -TerrainRoot.right) < maxAngle) {
									maxAngle = Vector3.Angle(point, -TerrainRoot.right);
									dir = -TerrainRoot.right;
								}
								currentPlaceableTransform.position = TerrainRoot.position + dir * 4.5f;
								currentPlaceableTransform.rotation = TerrainRoot.rotation;
							}
							// Walls and stairs sit at the edge's centre. a is the signed angle
							// from the piece's forward to the player-to-piece direction. Edges
							// longer in x add 180° when a is in (−90, 90] and 0° otherwise; edges
							// longer in z add 90° for a in (0, 180] and −90° otherwise. A player
							// directly behind the piece gives a = 0, so an x-long edge is turned
							// by 180°.
							if (currentPlaceableTransform.tag.Equals("Wall") ||
								currentPlaceableTransform.tag.Equals("Stair")) {
								Vector3 edgeSize = (raycastHit.collider as BoxCollider).size;
								Vector3 edgeCenter = raycastHit.collider.bounds.center;
								currentPlaceableTransform.position = edgeCenter;
								Vector3 v = TerrainRoot.position - new Vector3(m_Player.transform.position.x,
									TerrainRoot.position.y, m_Player.transform.position.z);
								float a = Vector3.Angle(v, TerrainRoot.forward);
								if (Vector3.Cross(v, TerrainRoot.forward).y < 0) {
									a = -a;
								}
								float offset = 0f;
								if (edgeSize.z < edgeSize.x && a > -90f && a <= 90f) {
									offset = 180f;
								}
								if (edgeSize.z < edgeSize.x) {
									if (a <= -90f || a > 90f) {
										offset = 0f;
									}
								}
								if (edgeSize.z > edgeSize.x && a > 0f && a <= 180f) {
									offset = 90f;
								}
								if (edgeSize.z > edgeSize.x && a <= 0f && a > -180f) {
									offset = -90f;
								}
								currentPlaceableTransform.rotation =
									Quaternion.Euler(0f, TerrainRoot.rotation.eulerAngles.y + offset, 0f);
							}
							ghostPlaced = true;
							break;
						}
					}
					
					// Foundations snap through their 0.6-high edge colliders, using the same rules
					// as floors. Walls and stairs here are raised 0.27 above the edge centre.
					if (raycastHit.transform.tag.Equals("Foundation") &&
						!currentPlaceableTransform.tag.Equals("Floor") &&
					    !currentPlaceableTransform.tag.Equals("PlaceableObject") &&
					    !currentPlaceableTransform.tag.Equals("Untagged")) {
						if ((raycastHit.collider as BoxCollider).size.y == 0.6f) {
							TerrainRoot = raycastHit.transform;
							buildHelper.SetActive(true);
							ShowGhost();
							currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
							if (currentPlaceableTransform.tag.Equals("Foundation")) {
								float maxAngle = 999;
								Vector3 dir = TerrainRoot.forward;
								Vector3 point = raycastHit.collider.bounds.center - TerrainRoot.position;
								if (Vector3.Angle(point, TerrainRoot.forward) < maxAngle) {
									maxAngle = Vector3.Angle(point, TerrainRoot.forward);
									dir = TerrainRoot.forward;
								}
								if (Vector3.Angle(point, -TerrainRoot.forward) < maxAngle) {
									maxAngle = Vector3.Angle(point, -TerrainRoot.forward);
									dir = -TerrainRoot.forward;
								}
								if (Vector3.Angle(point, TerrainRoot.right) < maxAngle) {
									maxAngle = Vector3.Angle(point, TerrainRoot.right);
									dir = TerrainRoot.right;
								}
								if (Vector3.Angle(point, -TerrainRoot.right) < maxAngle) {
									maxAngle = Vector3.Angle(point, -TerrainRoot.right);
									dir = -TerrainRoot.right;
								}
								currentPlaceableTransform.position = TerrainRoot.position + dir * 4.5f;
								currentPlaceableTransform.rotation = TerrainRoot.rotation;
							}
							if (currentPlaceableTransform.tag.Equals("Wall") ||
								currentPlaceableTransform.tag.Equals("Stair")) {
								Vector3 edgeSize = (raycastHit.collider as BoxCollider).size;
								Vector3 edgeCenter = raycastHit.collider.bounds.center;
								edgeCenter.y += 0.27f;
								currentPlaceableTransform.position = edgeCenter;
								Vector3 v = TerrainRoot.position - new Vector3(m_Player.transform.position.x,
									TerrainRoot.position.y + 0.27f, m_Player.transform.position.z);
								float a = Vector3.Angle(v, TerrainRoot.forward);
								if (Vector3.Cross(v, TerrainRoot.forward).y < 0) {
									a = -a;
								}
								float offset = 0f;
								if (edgeSize.z < edgeSize.x && a > -90f && a <= 90f) {
									offset = 180f;
								}
								if (edgeSize.z < edgeSize.x) {
									if (a <= -90f || a > 90f) {
										offset = 0f;
									}
								}
								if (edgeSize.z > edgeSize.x && a > 0f && a <= 180f) {
									offset = 90f;
								}
								if (edgeSize.z > edgeSize.x && a <= 0f && a > -180f) {
									offset = -90f;
								}
								currentPlaceableTransform.rotation =
									Quaternion.Euler(0f, TerrainRoot.rotation.eulerAngles.y + offset, 0f);
							}
							ghostPlaced = true;
							break;
						}
					}
					
					// Stair hits need no collider-size test. A Floor ghost goes one storey (4.5)
					// up and half a tile (2.25) along the stair's forward, and another Stair
					// stacks directly one storey up.
					if (raycastHit.transform.tag.Equals("Stair") &&
						!currentPlaceableTransform.tag.Equals("Foundation") &&
					    !currentPlaceableTransform.tag.Equals("Wall") &&
					    !currentPlaceableTransform.tag.Equals("PlaceableObject") &&
					    !currentPlaceableTransform.tag.Equals("Untagged")) {
						TerrainRoot = raycastHit.transform;
						buildHelper.SetActive(true);
						ShowGhost();
						currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
						if (currentPlaceableTransform.tag.Equals("Floor")) {
							currentPlaceableTransform.position = new Vector3(TerrainRoot.position.x, TerrainRoot.position.y + 4.5f, TerrainRoot.position.z) + TerrainRoot.forward * 2.25f;
							currentPlaceableTransform.rotation = TerrainRoot.rotation;
						}
						if (currentPlaceableTransform.tag.Equals("Stair")) {
							currentPlaceableTransform.position = new Vector3(TerrainRoot.position.x, TerrainRoot.position.y + 4.5f, TerrainRoot.position.z);
							currentPlaceableTransform.rotation = TerrainRoot.rotation;
						}
						ghostPlaced = true;
						break;
					}
					
					// Walls snap through their 0.2-high collider. A Wall ghost stacks on that
					// collider's centre, turned 90° when the collider is deeper in z than in x. A
					// Floor ghost goes to storey height 4.5, half a tile away from the wall.
					if (raycastHit.transform.tag.Equals("Wall") &&
						!currentPlaceableTransform.tag.Equals("Foundation") &&
					    !currentPlaceableTransform.tag.Equals("Stair") &&
					    !currentPlaceableTransform.tag.Equals("PlaceableObject") &&
					    !currentPlaceableTransform.tag.Equals("Untagged")) {
						if ((raycastHit.collider as BoxCollider).size.y == 0.2f) {
							TerrainRoot = raycastHit.transform;
							buildHelper.SetActive(true);
							ShowGhost();
							currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
							if (currentPlaceableTransform.tag.Equals("Wall")) {
								Vector3 edgeSize = (raycastHit.collider as BoxCollider).size;
								currentPlaceableTransform.position = raycastHit.collider.bounds.center;
								if (edgeSize.z > edgeSize.x) {
									currentPlaceableTransform.rotation =
										Quaternion.Euler(0f, TerrainRoot.rotation.eulerAngles.y + 90f, 0f);
								} else {
									currentPlaceableTransform.rotation = TerrainRoot.rotation;
								}
							}
							if (currentPlaceableTransform.tag.Equals("Floor")) {
								Vector3 v = TerrainRoot.forward;
								Vector3 storeyPoint = new Vector3(TerrainRoot.position.x, TerrainRoot.position.y + 4.5f,
									TerrainRoot.position.z);
								Vector3 playerToStorey = storeyPoint - new Vector3(m_Player.transform.position.x,
									TerrainRoot.position.y + 4.5f, m_Player.transform.position.z);
								// playerToStorey points from the player to the wall. If it lies
								// within 90° of the wall's forward, the player is behind the wall
								// and the floor goes along −forward, toward the player; otherwise
								// it goes along +forward.
								if (Vector3.Angle(playerToStorey, TerrainRoot.forward) <= 90f) {
									v = -TerrainRoot.forward;
								}
								if (Vector3.Angle(playerToStorey, TerrainRoot.forward) > 90f) {
									v = TerrainRoot.forward;
								}
								currentPlaceableTransform.position = storeyPoint + v * 2.25f;
								currentPlaceableTransform.rotation = TerrainRoot.rotation;
							}
							ghostPlaced = true;
							break;
						}
					}		
						
					// Terrain accepts foundations and loose objects. Foundations keep only the yaw
					// facing the player, so they stay level. Other pieces also tilt to the ground
					// normal.
					if (raycastHit.transform.tag.Equals("Terrain") &&
						!currentPlaceableTransform.tag.Equals("Wall") &&
					    !currentPlaceableTransform.tag.Equals("Floor") &&
						!currentPlaceableTransform.tag.Equals("Stair")) {
						TerrainRoot = raycastHit.transform;
						buildHelper.SetActive(true);
						ShowGhost();
						currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
						if (currentPlaceableTransform.tag.Equals("Foundation")) {
							currentPlaceableTransform.rotation = Quaternion.Euler(0f,
								transform.root.rotation.eulerAngles.y - 180f, 0f);
						} else {
							currentPlaceableTransform.rotation = Quaternion.FromToRotation(Vector3.up, raycastHit.normal) *
								Quaternion.Euler(0f, transform.root.rotation.eulerAngles.y - 180f, 0f);
						}
						ghostPlaced = true;
						break;
					}
				}				
				
				// No rule matched, so the ghost is hidden and parked at the origin until a later
				// frame finds a spot.
				if (!ghostPlaced) {
					buildHelper.SetActive(false);
					currentPlaceableTransform.gameObject.SetActive(false);
					currentPlaceableTransform.position = Vector3.zero;
				}
			} else {
				// With nothing hit at all, TerrainRoot is also cleared.
				TerrainRoot = null;
				buildHelper.SetActive(false);
				currentPlaceableTransform.gameObject.SetActive(false);
				currentPlaceableTransform.position = Vector3.zero;
			}			
		}
	}

	/// <summary>
	/// Hotbar indices are 1-based. The loop walks left to the first occupied slot, so from slot 4
	/// it tries 3, 2 and 1 and stops at the first that selects. With nothing selected (−1) the loop
	/// does not run.
	/// </summary>
	public void SetPreviousItem() {
		for (int i = currentItemIndex; i > 1; i--) {
			if (SetCurrentItem(i - 1)) {
				break;
			}
		}
	}
	
	/// <summary>
	/// Walks right, up to slot 6. With nothing selected (−1) the first try is index 0, which only
	/// deselects, so the search then starts at slot 1.
	/// </summary>
	public void SetNextItem() {
		for (int i = currentItemIndex; i < 6; i++) {
			if (SetCurrentItem(i + 1)) {
				break;
			}			
		}
	}

	/// <summary>
	/// Takes an index from 0 to 6. Index 0, or the slot of the item already selected, clears the
	/// selection and returns false. An empty slot returns false and leaves the selection as it is.
	/// Otherwise that slot's icon becomes currentItem, with helpers, ghost and weapon set as for a
	/// tap, and the method returns true, which stops the stepping loops.
	/// </summary>
	public bool SetCurrentItem(int index) {
		if (currentItem && index > 0 && currentItem.name.Equals(inventoryList[0, index - 1]) || index == 0) {
			currentItem = null;
            cursor.SetActive(false);
			if (currentPlaceableTransform) {
				Destroy(currentPlaceableTransform.gameObject);
				currentPlaceableTransform = null;
				currentPlaceableTransformIndex = -1;
			}
			m_Player.SetWeapon.TryStart(0);
			foodHelper.SetActive(false);
			bandageHelper.SetActive(false);
			antiRadHelper.SetActive(false);
			currentItemIndex = -1;
			return false;
		} else {
			if (inventoryList[0, index - 1] != null &&
			    inventoryList[0, index - 1] != string.Empty) {
				// Hotbar icons are named after their item, so the icon is found by its full path
				// under UI Root.
				currentItem = GameObject.Find("UI Root/Controls/Inventory/Items/" + inventoryList[0, index - 1]);
				tempVector = new Vector3(currentItem.transform.position.x,
				                         currentItem.transform.position.y, -0f);
				cursor.transform.position = tempVector;
	           	cursor.SetActive(true);
				if (items[currentItem.name].applicable.Equals("Food")) {
					foodHelper.SetActive(true);
				} else {
					foodHelper.SetActive(false);
				}
				if (items[currentItem.name].applicable.Equals("Bandage")) {
					bandageHelper.SetActive(true);
				} else {
					bandageHelper.SetActive(false);
				}
				if (items[currentItem.name].applicable.Equals("AntiRad")) {
					antiRadHelper.SetActive(true);
				} else {
					antiRadHelper.SetActive(false);
				}
				if (currentPlaceableTransform) {
					Destroy(currentPlaceableTransform.gameObject);
					currentPlaceableTransform = null;
					currentPlaceableTransformIndex = -1;
				}
				int prefabIndex = 0;
				foreach (GameObject g in placeablePrefabs) {
					if (g.name.Equals(currentItem.name)) {													
						currentPlaceableTransform = (Instantiate(g, Vector3.zero, Quaternion.identity) as GameObject).transform;
						currentPlaceableTransformIndex = prefabIndex;
						break;
					}
					prefabIndex++;
				}
				weaponDrawn = false;
				foreach (vp_ItemIdentifier weaponItem in m_WeaponItems) {
					vp_ItemType weaponType = weaponItem.GetItemType();
					if (weaponType == null)
						continue;
					if (string.IsNullOrEmpty(weaponItem.name))
						continue;
					if (m_Inventory.HaveItem(weaponType) && currentItem.name.Equals(weaponType.name)) {
						m_Player.SetWeaponByName.Try(weaponItem.name);
						weaponDrawn = true;
						break;
					}
				}
				if (!weaponDrawn) {
					m_Player.SetWeapon.TryStart(0);
				} else {
					weaponDrawn = false;
				}
				// Remembered so the next SetPreviousItem or SetNextItem starts stepping from this
				// slot.
				currentItemIndex = index;
				return true;
			}
		}
		return false;
	}
}
