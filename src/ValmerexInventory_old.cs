/*
 * Runs a touch-driven survival inventory: a 16-by-6 grid of item names whose row 0 is the hotbar
 * and whose rows 1-15 form three five-row pages of the inventory window, a catalog of counts and
 * recipes, timed crafting, and a snapping ghost for placing buildings. Start fills the catalog and
 * then restores the grid or lays out starting items. Update runs timers, the craft job and touch
 * drag-and-drop, and LateUpdate positions the ghost. The grid, the items dictionary and the NGUI
 * icons must stay in step, and each icon's first child label is named "row;column". Weapons and
 * revolver ammo are mirrored into vp_Inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.Text;
using Pathfinding;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;

/// <summary>
/// Must sit on the player object. Start reads vp_FPPlayerEventHandler from the same GameObject and
/// expects the children FPSCamera/BuildHelper, FoodHelper, BandageHelper and AntiRadHelper.
/// </summary>
public class ValmerexInventory_old : MonoBehaviour
{
    public Menu menu;
    /// <summary>
    /// Surface the ghost last snapped to. LateUpdate overwrites it every frame with the hit
    /// transform, or with null when the ray hits nothing. BuildItem parents new objects under it or
    /// under its parent, whichever of the two has an ObstaclePlacer.
    /// </summary>
    public Transform TerrainRoot;
    /// <summary>
    /// Material that ShowGhost puts on the preview, together with the texture taken from each
    /// renderer's own material.
    /// </summary>
    public Material BuildGhostGreen;
    public Material BuildGhostRed;

    /// <summary>
    /// Buildables are matched to these prefabs by name. A selected item whose name equals a
    /// prefab's name gets a ghost, and BuildItem finds the prefab again from the ghost's name with
    /// "(Clone)" removed.
    /// </summary>
    public GameObject[] placeablePrefabs;

    protected vp_FPCamera m_FPCamera;
    protected vp_FPPlayerEventHandler m_Player;
    protected Camera m_Camera;
    /// <summary>
    /// Weapon-system inventory kept in step with the grid. Weapons are given with TryGiveItem when
    /// they enter the grid and removed when they are discarded or worn out. Revolver ammo units
    /// follow the Revolver Ammo count.
    /// </summary>
    protected vp_Inventory m_Inventory;
    /// <summary>
    /// Weapon identifiers under the FP camera. An item counts as a weapon when its name equals the
    /// name of a vp_ItemType, and weapon.name is the value that SetWeaponByName takes.
    /// </summary>
    protected List<vp_ItemIdentifier> m_WeaponItems;

    public GameObject inventory;
    public GameObject inventoryWindow;
    public GameObject inventoryPane;
    public GameObject craftingPane;
    public GameObject storagePane;
    public GameObject mainPanel;
    /// <summary>
    /// Layers the tap raycast in Update can hit. Item icon colliders must be on these layers for
    /// taps and drags to work.
    /// </summary>
    public LayerMask layerMaskForActions;
    public GUISkin guiSkin;
    public GameObject itemPrefab;
    public UIGrid craftingGrid;
    public GameObject craftingGridItemPrefab;

    /// <summary>
    /// Crafting stations. SetCraftItemName treats a reference that passes Unity's null check as the
    /// station being available.
    /// </summary>
    public GameObject campfire;
    public GameObject furnace;
    public GameObject workbench;
    public GameObject woodenStorageBox;

    /// <summary>
    /// Unit type whose count in m_Inventory tracks the Revolver Ammo item. Units are given on
    /// pickup, craft and load, and all of them are removed when the item is discarded.
    /// </summary>
    public vp_UnitType revolverAmmo;

    /// <summary>
    /// When on, recipes need no station or ingredients, ingredients are not consumed, and jobs
    /// finish in one frame.
    /// </summary>
    private bool creativeMode = false;
    /// <summary>
    /// Visible inventory page, from 1 to 3, matching grid rows 1-5, 6-10 and 11-15. It also decides
    /// which window rows a drop may land on.
    /// </summary>
    private int category = 1;
    /// <summary>
    /// Index in placeablePrefabs of the current ghost, or -1 when there is no ghost.
    /// </summary>
    private int currentPlaceableTransformIndex = -1;

    /// <summary>
    /// FPSCamera children shown while a buildable, food, bandage or anti-radiation item is
    /// selected. LateUpdate turns buildHelper off every frame and turns it back on only while the
    /// ghost is snapped.
    /// </summary>
    private GameObject buildHelper;
    private GameObject foodHelper;
    private GameObject bandageHelper;
    private GameObject antiRadHelper;
    
    private SortedDictionary <string, Transform> placeableTransforms = new SortedDictionary<string, Transform>();
    /// <summary>
    /// Instance of the selected buildable's prefab, used as the placement ghost. It is destroyed
    /// and replaced whenever the selection changes.
    /// </summary>
    private Transform currentPlaceableTransform = null;
    /// <summary>
    /// Catalog keyed by item name. Each Item carries its count, capacity and recipe, plus the count
    /// label and fill sprite of its icon once an icon has been created.
    /// </summary>
    private SortedDictionary <string, Item> items = new SortedDictionary<string, Item>();
    /// <summary>
    /// Russian display names keyed by catalog name. Only index 0 of each array is read: for recipe
    /// lines, for job labels and for sorting the craft list.
    /// </summary>
    private SortedDictionary<string, string[]> itemsRu = new SortedDictionary<string, string[]>();
    /// <summary>
    /// Items whose recipes need a campfire or furnace, a furnace, or a workbench, respectively.
    /// SetCraftItemName checks membership by name.
    /// </summary>
    private List<string> itemsCampfireNeeded = new List<string>();
    private List<string> itemsFurnaceNeeded = new List<string>();
    private List<string> itemsWorkbenchNeeded = new List<string>();
    /// <summary>
    /// Cell grid of item names, with null for an empty cell, indexed [row, column]: 16 rows of 6.
    /// Row 0 is the hotbar and rows 1-15 are the three window pages. The pickup and craft paths add
    /// a name only when FindStringInArray does not find it, so each name appears once.
    /// </summary>
    private string[,] inventoryList = new string[16,6];
    private GameObject grid5x3;

    /// <summary>
    /// Highlight drawn over the selected hotbar icon.
    /// </summary>
    private GameObject cursor;
    /// <summary>
    /// Icon GameObject of the selected hotbar item. Its name is the item name and is used as the
    /// key into items.
    /// </summary>
    private GameObject currentItem = null;

    /// <summary>
    /// Icon being dragged in the inventory window. It is set when a touch begins and cleared when
    /// the touch ends.
    /// </summary>
    private GameObject currentDrag;
    private RaycastHit hit;
    /// <summary>
    /// Offset from the icon's position to the touch point at drag start. It is subtracted while the
    /// touch moves, so the icon does not jump under the finger.
    /// </summary>
    private Vector2 dragPoint = Vector2.zero;
    /// <summary>
    /// Shared scratch vector. It also receives FindStringInArray results, whose x is the row and y
    /// the column.
    /// </summary>
    private Vector3 tempVector = Vector3.zero;
    private Vector3 bestVector = Vector3.zero;
    /// <summary>
    /// Row and column of the dragged item before the drop, stored as x and y and read back from its
    /// label's name.
    /// </summary>
    private Vector2 oldIJ = Vector3.zero;
    private Vector2 oldIJ2 = Vector3.zero;
    /// <summary>
    /// Nearest free cell found for a drop. The value (-1, -1) marks the delete slot.
    /// </summary>
    private Vector2 bestIJ = Vector3.zero;
    /// <summary>
    /// Distance to the nearest free cell found so far. It starts at 999, so any candidate closer
    /// than that wins.
    /// </summary>
    private float bestDistance = 999;

    /// <summary>
    /// Result of RaycastAll, reused by LateUpdate and sorted nearest-first.
    /// </summary>
    private RaycastHit[] hits;

    /// <summary>
    /// Widgets of the running crafting job, kept so Update can refresh the recipe and the progress
    /// display. They are cleared when the job ends or is cancelled.
    /// </summary>
    private UILabel recipeLabel;
    private UIButton craftButton;
    private GameObject jobGroup;
    private UISprite jobGroupSprite;
    private UISprite jobGroupSprite2;
    private UIProgressBar jobGroupProgress;

    /// <summary>
    /// Seconds since the last call to DecreaseFood.
    /// </summary>
    private float foodDelta = 0.0f;
    /// <summary>
    /// Seconds since the torch last lost condition. It only advances while the torch is selected.
    /// </summary>
    private float torchDelta = 0.0f;

    /// <summary>
    /// Units finished in the running job, from 0 to jobUnits.
    /// </summary>
    private int jobCounter = 0;
    /// <summary>
    /// Seconds spent on the unit in progress.
    /// </summary>
    private float jobDelta = 0;
    /// <summary>
    /// True while a crafting job runs. It keeps the craft button disabled.
    /// </summary>
    private bool activeJob = false;

    private GameObject tempGameObject;
    private UILabel tempUiLabel;
    private Transform tempTransform;
    private Texture tempTexture;
    private bool tempBool;

    /// <summary>
    /// Language read from PlayerPrefs once in Start. The value "Russian" switches the recipe text,
    /// the craft-list sorting and the job labels.
    /// </summary>
    private string lang = "";
    /// <summary>
    /// Recipe shown in the panel, taken from the selected craft entry's UILocalize key.
    /// </summary>
    private string craftItemName = "";
    /// <summary>
    /// Snapshot of craftItemName and craftUnits taken by CraftItem, so browsing other recipes does
    /// not change the running job.
    /// </summary>
    private string jobItemName = "";
    /// <summary>
    /// Batch size for the next job. SetUnits, DecreaseUnits and IncreaseUnits keep it between 1 and
    /// 99.
    /// </summary>
    private int craftUnits = 1;
    private int jobUnits = 1;
    private bool canCraftItem = true;
    /// <summary>
    /// Seconds per unit for the running job, taken from the recipe.
    /// </summary>
    private float timeNeeded = 10;
    /// <summary>
    /// x scale of the UI Root, multiplied into every icon position so layouts follow NGUI's
    /// scaling. For example, at 0.5 the hotbar slot spacing of 51 becomes 25.5 world units.
    /// </summary>
    private float rootScale = 1;

    /// <summary>
    /// Builds the catalog before calling Load or laying out the starting items, because both look
    /// items up by name.
    /// </summary>
    void Start()
    {
        // Creative mode needs all three conditions: the CreativeMode pref set to 1, a stored UID
        // equal to this device's identifier, and the unlock entry matching a value built from that
        // identifier.
        creativeMode = PlayerPrefs.GetInt("CreativeMode") == 1 && ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier) && ObscuredPrefs.GetString("com.torteren.thesurvivor.unlockgameextras").Equals("*****"+SystemInfo.deviceUniqueIdentifier+"*****");

        // Read once here, so later changes to the UI Root scale do not reach icon positions.
        rootScale = GameObject.Find("UI Root").transform.localScale.x;
        lang = PlayerPrefs.GetString ("ValmerexLanguage");
        
        // The UI camera is found under the inventory's root object. It is used for tap raycasts
        // and for drag positions.
        m_Camera = inventory.transform.root.GetComponentInChildren<Camera>();
        m_Player = GetComponent<vp_FPPlayerEventHandler>();
        m_Inventory = m_Player.GetComponent<vp_Inventory>();
        m_FPCamera = m_Player.GetComponentInChildren<vp_FPCamera>();
        // Snapshot of the weapon identifiers present now; weapons added under the camera later are
        // not in the list.
        m_WeaponItems = m_FPCamera.GetComponentsInChildren<vp_ItemIdentifier>().ToList();

        // RenderDistance is stored with a " m" suffix; for example, "300 m" gives a far clip of
        // 300. A missing or non-numeric value makes int.Parse throw, which stops Start at this
        // point.
        m_Player.transform.GetChild(0).GetComponent<Camera>().farClipPlane = int.Parse(PlayerPrefs.GetString("RenderDistance").Replace(" m", string.Empty));

        // These paths are fixed. Find returns null for a missing child, and .gameObject then
        // throws.
        buildHelper = transform.Find("FPSCamera/BuildHelper").gameObject;
        foodHelper = transform.Find("FPSCamera/FoodHelper").gameObject;
        bandageHelper = transform.Find("FPSCamera/BandageHelper").gameObject;
        antiRadHelper = transform.Find("FPSCamera/AntiRadHelper").gameObject;
        
        // Row 0 icons live under Items and window icons under InventoryPane/Background. Removal
        // code looks icons up by name under these same two parents.
        cursor = inventory.transform.Find("Items/Cursor").gameObject;
        grid5x3 = inventoryWindow.transform.Find("InventoryPane/Background").gameObject;

        // Keys must exactly match sprite names, prefab names, UILocalize keys and save strings,
        // since all of these are looked up by item name. A duplicate key would make Add throw.
        items.Add("Wood", new Item(0, 0, 999));
        items.Add("Stone", new Item(0, 0, 999));
        items.Add("Iron Ore", new Item(0, 0, 999));
        items.Add("Sulfur Ore", new Item(0, 0, 999));
        items.Add("Raw Meat", new Item(0, 0, 999));
        items.Add("Wool", new Item(0, 0, 999));

        // Every ingredient named in a recipe must also be a catalog key, because SetCraftItemName
        // and CraftItemUnits index items with those names.
        items.Add("Torch", new Item(1, 0, 999, new string[] {"Wood", "Cloth"}, new int[] {1, 1}, 10));
        items.Add("Rock", new Item(1, 1, 1));
        items.Add("Wooden Club", new Item(1, 0, 999, new string[] {"Wood"}, new int[] {5}, 5));
        items.Add("Stone Club", new Item(1, 0, 999, new string[] {"Stone"}, new int[] {5}, 10));
        items.Add("Stone Hatchet", new Item(1, 0, 999, new string[] {"Wood", "Stone"}, new int[] {10, 10}, 15));
        items.Add("Stone Pickaxe", new Item(1, 0, 999, new string[] {"Wood", "Stone"}, new int[] {10, 20}, 15));
        items.Add("Iron Hatchet", new Item(1, 0, 999, new string[] {"Wood", "Iron"}, new int[] {10, 10}, 30));
        items.Add("Revolver", new Item(1, 0, 1, new string[] {"Wood", "Iron"}, new int[] {50, 100}, 60*30));
        items.Add("Revolver Ammo", new Item(1, 0, 999, new string[] {"Iron", "Gunpowder"}, new int[] {6, 6}, 6, 60*15));
        items.Add("Bloody Fire Axe", new Item(1, 0, 999));
        items.Add("Bloody Machete", new Item(1, 0, 999));
        items.Add("Bloody Spiked Bat", new Item(1, 0, 999));

        items.Add("Wooden Planks", new Item(0, 0, 999, new string[] {"Wood"}, new int[] {10}, 10));
        items.Add("Sheet Iron", new Item(0, 0, 999, new string[] { "Iron" }, new int[] { 10 }, 20));
        items.Add("Charcoal", new Item(0, 0, 999, new string[] {"Wood"}, new int[] {1}, 15));
        items.Add("Iron", new Item(0, 0, 999, new string[] {"Iron Ore"}, new int[] {1}, 15));
        items.Add("Sulfur", new Item(0, 0, 999, new string[] {"Sulfur Ore"}, new int[] {1}, 15));
        items.Add("Cooked Meat", new Item(0, "Food", 0, 999, new string[] { "Raw Meat" }, new int[] { 1 }, 15));
        items.Add("Cloth", new Item(0, 0, 999, new string[] {"Wool"}, new int[] {10}, 15));
        items.Add("Gunpowder", new Item(0, 0, 999, new string[] {"Charcoal", "Sulfur"}, new int[] {1, 1}, 15));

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
        items.Add("Wooden Floor", new Item(2, true, 0, 999, new string[] { "Wooden Planks", "Nails" }, new int[] { 4, 8 }, 15));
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

        // The strings "Bandage" and "AntiRad" match the applicable values that Update checks to
        // show the bandage and anti-radiation helpers.
        items.Add("Sterile Bandage", new Item(0, "Bandage", 0, 999));
        items.Add("Anti-Rad. Pills", new Item(0, "AntiRad", 0, 999));

        // Charcoal and Cooked Meat are in both this list and the furnace list. That sends them to
        // the either-station branch of SetCraftItemName.
        itemsCampfireNeeded.Add("Charcoal");
        itemsCampfireNeeded.Add("Cooked Meat");

        itemsFurnaceNeeded.Add("Iron");
        itemsFurnaceNeeded.Add("Sulfur");
        itemsFurnaceNeeded.Add("Charcoal");
        itemsFurnaceNeeded.Add("Cooked Meat");

        // Everything in this list needs a workbench, in addition to any furnace requirement.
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

        // Only index 0 of each array is filled and read. Some keys here, such as Iron Pickaxe and
        // Bed, have no catalog entry; ToggleCraftingCategory skips those because it also checks
        // items.ContainsKey.
        itemsRu.Add("Wood", new string[] { "Древесина", "", "", "", "" });
        itemsRu.Add("Stone", new string[] { "Камень", "", "", "", "" });
        itemsRu.Add("Iron Ore", new string[] { "Железная руда", "", "", "", "" });
        itemsRu.Add("Sulfur Ore", new string[] { "Серная руда", "", "", "", "" });
        itemsRu.Add("Raw Meat", new string[] { "Сырое мясо", "", "", "", "" });
        itemsRu.Add("Wool", new string[] { "Шерсть", "", "", "", "" });
        
        itemsRu.Add("Torch", new string[] { "Факел", "", "", "", "" });
        itemsRu.Add("Rock", new string[] { "Камень", "", "", "", "" });
        itemsRu.Add("Wooden Club", new string[] { "Деревянная дубина", "", "", "", "" });
        itemsRu.Add("Stone Club", new string[] { "Каменная дубина", "", "", "", "" });
        itemsRu.Add("Stone Hatchet", new string[] { "Каменный топорик", "", "", "", "" });
        itemsRu.Add("Stone Pickaxe", new string[] { "Каменная кирка", "", "", "", "" });
        itemsRu.Add("Iron Hatchet", new string[] { "Железный топорик", "", "", "", "" });
        itemsRu.Add("Iron Pickaxe", new string[] { "Железная кирка", "", "", "", "" });
        itemsRu.Add("Revolver", new string[] { "Револьвер", "", "", "", "" });
        itemsRu.Add("Revolver Ammo", new string[] { "Патроны для револьвера", "", "", "", "" });
        itemsRu.Add("Bloody Fire Axe", new string[] { "Окровавленный пожарный топор", "", "", "", "" });
        itemsRu.Add("Bloody Machete", new string[] { "Окровавленное мачете", "", "", "", "" });
        itemsRu.Add("Bloody Spiked Bat", new string[] { "Окровавленная бита с шипами", "", "", "", "" });
        
        itemsRu.Add("Wooden Planks", new string[] { "Доски", "", "", "", "" });
        itemsRu.Add("Sheet Iron", new string[] { "Листовое железо", "", "", "", "" });
        itemsRu.Add("Charcoal", new string[] { "Древесный уголь", "", "", "", "" });
        itemsRu.Add("Iron", new string[] { "Железо", "", "", "", "" });
        itemsRu.Add("Sulfur", new string[] { "Сера", "", "", "", "" });
        itemsRu.Add("Cooked Meat", new string[] { "Жареное мясо", "", "", "", "" });
        itemsRu.Add("Cloth", new string[] { "Ткань", "", "", "", "" });
        itemsRu.Add("Gunpowder", new string[] { "Порох", "", "", "", "" });

        itemsRu.Add("Campfire", new string[] { "Бивачный костёр", "", "", "", "" });
        itemsRu.Add("Furnace", new string[] { "Печь", "", "", "", "" });
        itemsRu.Add("Workbench", new string[] { "Верстак", "", "", "", "" });
        itemsRu.Add("Water Well", new string[] { "Колодец", "", "", "", "" });
        itemsRu.Add("Sleeping Bag", new string[] { "Спальный мешок", "", "", "", "" });
        itemsRu.Add("Bed", new string[] { "Кровать", "", "", "", "" });

        itemsRu.Add("Nails", new string[] { "Гвозди", "", "", "", "" });
        itemsRu.Add("Rivets", new string[] { "Заклёпки", "", "", "", "" });

        itemsRu.Add("Wooden Shelter", new string[] { "Деревянная хижина", "", "", "", "" });
        itemsRu.Add("Wooden Barricade", new string[] { "Деревянный забор", "", "", "", "" });
        itemsRu.Add("Wooden Spike Wall", new string[] { "Стена из шипов", "", "", "", "" });
        itemsRu.Add("Wooden Foundation", new string[] { "Деревянный фундамент", "", "", "", "" });
        itemsRu.Add("Wooden Floor", new string[] { "Деревянный пол", "", "", "", "" });
        itemsRu.Add("Wooden Wall", new string[] { "Деревянная стена", "", "", "", "" });
        itemsRu.Add("Wooden Doorway", new string[] { "Деревянный дверной проём", "", "", "", "" });
        itemsRu.Add("Wooden Window", new string[] { "Деревянный оконный проём", "", "", "", "" });
        itemsRu.Add("Wooden Stairway", new string[] { "Деревянный лестничный марш", "", "", "", "" });
        itemsRu.Add("Iron Foundation", new string[] { "Железный фундамент", "", "", "", "" });
        itemsRu.Add("Iron Floor", new string[] { "Железный пол", "", "", "", "" });
        itemsRu.Add("Iron Wall", new string[] { "Железная стена", "", "", "", "" });
        itemsRu.Add("Iron Doorway", new string[] { "Железный дверной проём", "", "", "", "" });
        itemsRu.Add("Iron Window", new string[] { "Железный оконный проём", "", "", "", "" });
        itemsRu.Add("Iron Stairway", new string[] { "Железный лестничный марш", "", "", "", "" });

        itemsRu.Add("Sterile Bandage", new string[] { "Стерильный бинт", "", "", "", "" });
        itemsRu.Add("Anti-Rad. Pills", new string[] { "Противорадиац. таблетки", "", "", "", "" });

        // A saved inventory replaces the starting layout entirely. Load grants weapons and ammo on
        // its own.
        if (ObscuredPrefs.HasKey("Inventory"))
        {
            Load();
        }
        else
        {
            // Fresh game: every catalog item whose units are above 0 at this point gets an icon
            // and the first free cell. The items come in key order, and PutStringInArray scans row
            // 0 first, so they fill the hotbar before the window.
            foreach (KeyValuePair<string, Item> entry in items)
            {
                if (entry.Value.units > 0)
                {
                    GameObject itemVisual = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                    itemVisual.name = entry.Key;
                    itemVisual.transform.GetComponent<UISprite>().spriteName = entry.Key;

                    UILabel itemLabel = itemVisual.transform.GetChild(0).GetComponent<UILabel>();
                    
                    // Child 0 of the icon prefab is the count label and child 1 is the condition
                    // fill sprite. The label's parent is the icon itself, which the layout loop
                    // below moves.
                    itemLabel.text = entry.Value.units.ToString();
                    entry.Value.uiLabel = itemLabel;
                    entry.Value.uiSprite = itemVisual.transform.GetChild(1).GetComponent<UISprite>();
                    // Items with a capacity of 1 show no count.
                    if (entry.Value.capacity == 1)
                    {
                        entry.Value.uiLabel.gameObject.SetActive(false);
                    }
                    PutStringInArray(inventoryList, entry.Key);
                }
            }

            // Places the icon of every occupied cell. Hotbar cell (0, y) goes to (-128 + 51y, 31)
            // times rootScale, with 1 subtracted from the vertical coordinate; for example, y = 2
            // at scale 1 gives (-26, 30). Window columns are 89 apart, and rows step down by 89
            // from 178, counted relative to the row's page.
            for (int x = 0; x < inventoryList.GetLength(0); x++)
            {
                for (int y = 0; y < inventoryList.GetLength(1); y++)
                {
                    if (inventoryList[x, y] != null)
                    {
                        UILabel itemLabel = items[inventoryList[x, y]].uiLabel;

                        // The drag code later splits this "x;y" label name to learn which cell the
                        // icon came from.
                        if (x == 0)
                        {
                            itemLabel.transform.parent.position = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                            itemLabel.transform.parent.parent = inventory.transform.Find("Items");
                            itemLabel.transform.parent.localScale = Vector3.one;
                            itemLabel.name = x + ";" + y;
                        }

                        if (x > 0)
                        {
                            // Whichever page branch below matches overwrites this first position;
                            // for rows 1-5 both give the same value.
                            itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                            itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                            itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1);
                            itemLabel.name = x + ";" + y;

                            if (x > 0 && x <= 5)
                            {
                                itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                            }
                            if (x > 5 && x <= 10)
                            {
                                // Pages share screen rows. Row 7 on page 2 uses offset 7 - 1 - 5 =
                                // 1 and lands at y = 178 - 89 = 89 times rootScale, the same place
                                // as row 2 on page 1.
                                itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 5), 0);
                            }
                            if (x > 10)
                            {
                                itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 10), 0);
                            }

                            // Only rows of the current page stay active. Page 1 hides rows above
                            // 5, page 2 hides rows outside 6-10, and page 3 hides rows up to 10.
                            // The hotbar is outside this test and always shows.
                            if (category == 1 && x > 5 || category == 2 && (x <= 5 || x > 10) || category == 3 && x <= 10)
                            {
                                itemLabel.transform.parent.gameObject.SetActive(false);
                            }
                            else
                            {
                                itemLabel.transform.parent.gameObject.SetActive(true);
                            }
                        }

                        // Ammo units are mirrored into vp_Inventory using the item's count.
                        if (inventoryList[x, y].Equals("Revolver Ammo"))
                        {
                            m_Inventory.TryGiveUnits(revolverAmmo, (int)items[inventoryList[x, y]].units);
                            
                        }
                        // A cell whose name equals a weapon type's name grants that weapon to
                        // vp_Inventory; the loop stops at the first match.
                        foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                        {
                            vp_ItemType weaponType = weapon.GetItemType();
                            if (weaponType == null)
                                continue;
                            if (string.IsNullOrEmpty(weapon.name))
                                continue;
                            if (inventoryList[x, y].Equals(weaponType.name))
                            {
                                m_Inventory.TryGiveItem(weaponType, 0);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the live catalog, not a copy, so callers see, and can change, the same Item objects
    /// this class uses.
    /// </summary>
    public SortedDictionary<string, Item> getItems()
    {
        return items;
    }

    void OnDrawGizmos()
    {

    }

    /// <summary>
    /// Makes the ghost visible and puts BuildGhostGreen on it, keeping each renderer's texture. If
    /// the root has no renderer, it does this for each direct child instead, and each of those
    /// children must have a renderer. Deeper children are not changed.
    /// </summary>
    void ShowGhost()
    {
        currentPlaceableTransform.gameObject.SetActive(true);
        // This runs every frame: the renderer's own copy that the ghost replaces is destroyed, so
        // copies don't pile up.
        if (currentPlaceableTransform.renderer)
        {
            Material ownMaterial = currentPlaceableTransform.renderer.material;
            Texture texture = currentPlaceableTransform.renderer.material.GetTexture(0);
            currentPlaceableTransform.renderer.material = BuildGhostGreen;
            currentPlaceableTransform.renderer.material.SetTexture(0, texture);
            Destroy(ownMaterial);
        }
        else
        {
            for (int x = 0; x < currentPlaceableTransform.childCount; x++)
            {
                Material ownMaterial = currentPlaceableTransform.GetChild(x).renderer.material;
                Texture texture = currentPlaceableTransform.GetChild(x).renderer.material.GetTexture(0);
                currentPlaceableTransform.GetChild(x).renderer.material = BuildGhostGreen;
                currentPlaceableTransform.GetChild(x).renderer.material.SetTexture(0, texture);
                Destroy(ownMaterial);
            }
        }
    }
    
    /// <summary>
    /// Counts the null cells. The 16-by-6 grid has 96 cells, so an empty grid gives 96 and a full
    /// one gives 0.
    /// </summary>
    private int GetFreeSpaceInArray(string[,] array)
    {
        int count = 0;
        foreach (string str in array)
        {
            if (str == null)
            {
                count++;
            }
        }
        return count;
    }
    
    /// <summary>
    /// Scans rows, then columns, for the first cell whose name compares equal under CompareTo, and
    /// returns it as (row, column), or (-1, -1) when absent. Callers test x == -1 for absence and x
    /// == 0 for a hotbar item.
    /// </summary>
    private Vector2 FindStringInArray(string[,] array, string str)
    {
        for (int x = 0; x < array.GetLength(0); x++)
        {
            for (int y = 0; y < array.GetLength(1); y++)
            {
                if (array[x, y] != null && array[x, y].CompareTo(str) == 0)
                {
                    return new Vector2(x, y);
                }
            }
        }
        return new Vector2(-1, -1);
    }
    
    /// <summary>
    /// Writes into the first empty cell in row-major order. Row 0 therefore fills before the
    /// window, and the window fills page 1, then 2, then 3, whatever page is visible. Returns false
    /// when all 96 cells are taken.
    /// </summary>
    private bool PutStringInArray(string[,] array, string str)
    {
        for (int x = 0; x < array.GetLength(0); x++)
        {
            for (int y = 0; y < array.GetLength(1); y++)
            {
                if (array[x, y] == null)
                {
                    array[x, y] = str;

                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Takes a world pickup's ValmerexPickup name and units. An item not yet in the grid first
    /// needs a free cell and gets a new icon, after which all icons are re-laid out. Units are then
    /// added up to capacity, the pickup object is destroyed and a HUD message is sent. Returns
    /// false, leaving the object in place, only when there is no free cell or the item is already
    /// at capacity.
    /// </summary>
    public bool PickupItem(GameObject item)
    {
        // pickupName must be a catalog key; otherwise the items lookups below throw
        // KeyNotFoundException.
        string valmerexPickupName = item.GetComponent<ValmerexPickup>().pickupName;
        int valmerexPickupUnits = item.GetComponent<ValmerexPickup>().pickupUnits;

        if (FindStringInArray(inventoryList, valmerexPickupName).x == -1)
        {
            if (GetFreeSpaceInArray(inventoryList) > 0)
            {
                PutStringInArray(inventoryList, valmerexPickupName);
                
                foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                {
                    vp_ItemType weaponType = weapon.GetItemType();
                    if (weaponType == null)
                        continue;
                    if (string.IsNullOrEmpty(weapon.name))
                        continue;
                    if (valmerexPickupName.Equals(weaponType.name))
                    {
                        m_Inventory.TryGiveItem(weaponType, 0);
                        break;
                    }
                }

                Item thisItem = items[valmerexPickupName];
                GameObject itemVisual = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                itemVisual.name = valmerexPickupName;
                itemVisual.transform.GetComponent<UISprite>().spriteName = valmerexPickupName;

                UILabel itemLabel = itemVisual.transform.GetChild(0).GetComponent<UILabel>();

                // The label shows the count from before this pickup until the count update after
                // the layout loop.
                itemLabel.text = thisItem.units.ToString();
                thisItem.uiLabel = itemLabel;
                thisItem.uiSprite = itemVisual.transform.GetChild(1).GetComponent<UISprite>();
                if (thisItem.capacity == 1)
                {
                    thisItem.uiLabel.gameObject.SetActive(false);
                }
                
                // The same layout pass as in Start, run over every cell because a new icon was
                // added.
                for (int x = 0; x < inventoryList.GetLength(0); x++)
                {
                    for (int y = 0; y < inventoryList.GetLength(1); y++)
                    {
                        if (inventoryList[x, y] != null)
                        {
                            itemLabel = items[inventoryList[x, y]].uiLabel;

                            if (x == 0)
                            {
                                itemLabel.transform.parent.position = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                                itemLabel.transform.parent.parent = inventory.transform.Find("Items");
                                itemLabel.transform.parent.localScale = new Vector3(1, 1, 1);
                                itemLabel.name = x + ";" + y;

                                // A weapon that lands in the hotbar is drawn at once and selected,
                                // and the cursor moves onto its cell.
                                if (inventoryList[x, y].Equals(valmerexPickupName))
                                {
                                    foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                                    {
                                        vp_ItemType weaponType = weapon.GetItemType();
                                        if (weaponType == null)
                                            continue;
                                        if (string.IsNullOrEmpty(weapon.name))
                                            continue;
                                        if (valmerexPickupName.Equals(weaponType.name))
                                        {
                                            m_Player.SetWeaponByName.Try(weapon.name);
                                            tempVector = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                                            cursor.transform.position = tempVector;
                                            currentItem = itemLabel.transform.parent.gameObject;
                                            cursor.SetActive(true);
                                            break;
                                        }
                                    }
                                }
                            }
                            if (x > 0)
                            {
                                itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                                itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                                itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1);
                                itemLabel.name = x + ";" + y;
                                
                                if (x > 0 && x <= 5)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                                }
                                if (x > 5 && x <= 10)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 5), 0);
                                }
                                if (x > 10)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 10), 0);
                                }
                                
                                if (category == 1 && x > 5 || category == 2 && (x <= 5 || x > 10) || category == 3 && x <= 10)
                                {
                                    itemLabel.transform.parent.gameObject.SetActive(false);
                                }
                                else
                                {
                                    itemLabel.transform.parent.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return false;
            }
        }
        // The whole pickup fits. For example, 990 of 999 plus 5 gives 995, and the message says
        // x5.
        if (items[valmerexPickupName].units + valmerexPickupUnits <= items[valmerexPickupName].capacity)
        {
            if (valmerexPickupName.Equals("Revolver Ammo"))
            {
                m_Inventory.TryGiveUnits(revolverAmmo, valmerexPickupUnits);
            }
            items[valmerexPickupName].units = items[valmerexPickupName].units + valmerexPickupUnits;
            items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();
            Destroy(item);

            if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
            { 
                vp_GlobalEvent<string>.Send("HUDText", "Вы взяли x" + valmerexPickupUnits + " " + valmerexPickupName);
            }
            else
            {
                vp_GlobalEvent<string>.Send("HUDText", "Picked up x" + valmerexPickupUnits + " " + valmerexPickupName);
            }
            return true;
        }
        else
        {
            // Partial fit. At 995 of 999, a pickup of 10 adds only valmerexRest = 4, sets the
            // count to 999 and reports x4. The pickup object is still destroyed.
            if (items[valmerexPickupName].units < items[valmerexPickupName].capacity)
            {
                int valmerexRest = items[valmerexPickupName].capacity - (int)items[valmerexPickupName].units;
                if (valmerexPickupName.Equals("Revolver Ammo"))
                {
                    m_Inventory.TryGiveUnits(revolverAmmo, valmerexRest);
                }
                items[valmerexPickupName].units = items[valmerexPickupName].capacity;
                items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();
                Destroy(item);

                if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
                {
                    vp_GlobalEvent<string>.Send("HUDText", "Вы взяли x" + valmerexRest + " " + valmerexPickupName);
                }
                else
                {
                    vp_GlobalEvent<string>.Send("HUDText", "Picked up x" + valmerexRest + " " + valmerexPickupName);
                }
                return true;
            }
        }
        // The item is already at capacity: nothing changes and the pickup stays in the world.
        return false;
    }

    /// <summary>
    /// Adds units by name under the same grid, icon, weapon, ammo and capacity rules as PickupItem,
    /// but has no world object to destroy. Returns false when there is no free cell or the item is
    /// already full.
    /// </summary>
    public bool PickupItem2(string valmerexPickupName, int valmerexPickupUnits)
    {        
        if (FindStringInArray(inventoryList, valmerexPickupName).x == -1)
        {
            if (GetFreeSpaceInArray(inventoryList) > 0)
            {
                PutStringInArray(inventoryList, valmerexPickupName);
                
                foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                {
                    vp_ItemType weaponType = weapon.GetItemType();
                    if (weaponType == null)
                        continue;
                    if (string.IsNullOrEmpty(weapon.name))
                        continue;
                    if (valmerexPickupName.Equals(weaponType.name))
                    {
                        m_Inventory.TryGiveItem(weaponType, 0);
                        break;
                    }
                }

                Item thisItem = items[valmerexPickupName];
                GameObject itemVisual = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                itemVisual.name = valmerexPickupName;
                itemVisual.transform.GetComponent<UISprite>().spriteName = valmerexPickupName;

                UILabel itemLabel = itemVisual.transform.GetChild(0).GetComponent<UILabel>();

                itemLabel.text = thisItem.units.ToString();
                thisItem.uiLabel = itemLabel;
                thisItem.uiSprite = itemVisual.transform.GetChild(1).GetComponent<UISprite>();
                if (thisItem.capacity == 1)
                {
                    thisItem.uiLabel.gameObject.SetActive(false);
                }
                
                for (int x = 0; x < inventoryList.GetLength(0); x++)
                {
                    for (int y = 0; y < inventoryList.GetLength(1); y++)
                    {
                        if (inventoryList[x, y] != null)
                        {
                            itemLabel = items[inventoryList[x, y]].uiLabel;

                            if (x == 0)
                            {
                                itemLabel.transform.parent.position = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                                itemLabel.transform.parent.parent = inventory.transform.Find("Items");
                                itemLabel.transform.parent.localScale = new Vector3(1, 1, 1);
                                itemLabel.name = x + ";" + y;
                                
                                if (inventoryList[x, y].Equals(valmerexPickupName))
                                {
                                    foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                                    {
                                        vp_ItemType weaponType = weapon.GetItemType();
                                        if (weaponType == null)
                                            continue;
                                        if (string.IsNullOrEmpty(weapon.name))
                                            continue;
                                        if (valmerexPickupName.Equals(weaponType.name))
                                        {
                                            m_Player.SetWeaponByName.Try(weapon.name);
                                            tempVector = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                                            cursor.transform.position = tempVector;
                                            currentItem = itemLabel.transform.parent.gameObject;
                                            cursor.SetActive(true);
                                            break;
                                        }
                                    }
                                }
                            }
                            if (x > 0)
                            {
                                itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                                itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                                itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1);
                                itemLabel.name = x + ";" + y;
                                
                                if (x > 0 && x <= 5)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                                }
                                if (x > 5 && x <= 10)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 5), 0);
                                }
                                if (x > 10)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 10), 0);
                                }
                                
                                if (category == 1 && x > 5 || category == 2 && (x <= 5 || x > 10) || category == 3 && x <= 10)
                                {
                                    itemLabel.transform.parent.gameObject.SetActive(false);
                                }
                                else
                                {
                                    itemLabel.transform.parent.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return false;
            }
        }
        // Capacity check as in PickupItem: all units are added when they fit, otherwise only the
        // room left, for example 999 - 995 = 4.
        if (items[valmerexPickupName].units + valmerexPickupUnits <= items[valmerexPickupName].capacity)
        {
            if (valmerexPickupName.Equals("Revolver Ammo"))
            {
                m_Inventory.TryGiveUnits(revolverAmmo, valmerexPickupUnits);
            }
            items[valmerexPickupName].units = items[valmerexPickupName].units + valmerexPickupUnits;
            items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();

            if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
            {
                vp_GlobalEvent<string>.Send("HUDText", "Вы взяли x" + valmerexPickupUnits + " " + valmerexPickupName);
            }
            else
            {
                vp_GlobalEvent<string>.Send("HUDText", "Picked up x" + valmerexPickupUnits + " " + valmerexPickupName);
            }
            return true;
        }
        else
        {
            if (items[valmerexPickupName].units < items[valmerexPickupName].capacity)
            {
                int valmerexRest = items[valmerexPickupName].capacity - (int)items[valmerexPickupName].units;
                if (valmerexPickupName.Equals("Revolver Ammo"))
                {
                    m_Inventory.TryGiveUnits(revolverAmmo, valmerexRest);
                }
                items[valmerexPickupName].units = items[valmerexPickupName].capacity;
                items[valmerexPickupName].uiLabel.text = items[valmerexPickupName].units.ToString();
                
                if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
                {
                    vp_GlobalEvent<string>.Send("HUDText", "Вы взяли x" + valmerexRest + " " + valmerexPickupName);
                }
                else
                {
                    vp_GlobalEvent<string>.Send("HUDText", "Picked up x" + valmerexRest + " " + valmerexPickupName);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Overwrites an item's count and label. The item must already have an icon, since uiLabel is
    /// used directly. At 0 it also frees the item's cell, destroys the icon (found by name under
    /// the hotbar or the inventory pane) and clears the selection if that item was selected.
    /// </summary>
    public void UpdateItem2(string itemName, int units)
    {
        Item thisItem = items[itemName];
        thisItem.units = units;
        thisItem.uiLabel.text = thisItem.units.ToString();
        
        if (thisItem.units == 0)
        {
            // FindStringInArray returns (-1, -1) for an item that is not in the grid, and indexing
            // with that throws, so a count of 0 requires the item to be in the grid.
            tempVector = FindStringInArray(inventoryList, itemName);
            inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
            
            if (inventory.transform.Find("Items/" + itemName))
            {
                thisItem.uiLabel = null;
                Destroy(inventory.transform.Find("Items/" + itemName).gameObject);
            }
            else
            {
                if (inventoryWindow.transform.Find("InventoryPane/Background/" + itemName))
                {
                    thisItem.uiLabel = null;
                    Destroy(inventoryWindow.transform.Find("InventoryPane/Background/" + itemName).gameObject);
                }
            }
            
            if (currentItem && currentItem.name.Equals(itemName))
            {
                currentItem = null;
                cursor.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handler for the page toggles, whose object names are "1", "2" and "3". It acts only when a
    /// toggle turns on, and only changes visibility: icon positions are already relative to their
    /// page, so no icon moves.
    /// </summary>
    public void ToggleInventoryCategory(UIToggle uiToggle)
    {
        if (uiToggle.value)
        {
            // int.Parse throws if a toggle wired to this handler has a non-numeric name.
            category = int.Parse(uiToggle.name);
            
            for (int x = 0; x < inventoryList.GetLength(0); x++)
            {
                for (int y = 0; y < inventoryList.GetLength(1); y++)
                {
                    if (inventoryList[x, y] != null)
                    {
                        UILabel itemLabel = items[inventoryList[x, y]].uiLabel;
                        
                        if (x > 0)
                        {
                            if (category == 1 && x > 5 || category == 2 && (x <= 5 || x > 10) || category == 3 && x <= 10)
                            {
                                itemLabel.transform.parent.gameObject.SetActive(false);
                            }
                            else
                            {
                                itemLabel.transform.parent.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the craft list for the toggled group from every catalog item with a recipe
    /// (itemsNeeded not null) whose category matches. English lists follow the catalog's key order.
    /// Russian lists are sorted by Russian name and include only items that have both a catalog
    /// entry and an itemsRu entry.
    /// </summary>
    public void ToggleCraftingCategory(UIToggle uiToggle)
    {
        // The recipe category: 0 for miscellaneous, 1 for tools and weapons, 2 for buildings.
        int craftingCategory = 0;

        // A toggle with an unknown name leaves craftingCategory at 0.
        if (uiToggle.value)
        {
            if (uiToggle.name.Equals("Miscellaneous"))
            {
                craftingCategory = 0;
            }
            if (uiToggle.name.Equals("ToolsWeapons"))
            {
                craftingCategory = 1;
            }
            if (uiToggle.name.Equals("Buildings"))
            {
                craftingCategory = 2;
            }

            int uiStartCounter = 0;
            foreach (UnityEngine.Transform child in craftingGrid.GetChildList())
            {
                craftingGrid.RemoveChild(child);
                Destroy(child.gameObject);
            }
            if (lang.Equals("Russian"))
            {
                List<KeyValuePair<string, string[]>> listRuSorted = itemsRu.ToList();
                listRuSorted.Sort((KeyValuePair<string, string[]> firstPair, KeyValuePair<string, string[]> nextPair) =>
                    {
                        // Russian sorting compares display names with string.CompareTo, so the
                        // order follows the current culture's rules.
                        return firstPair.Value[0].CompareTo(nextPair.Value[0]);
                    }
                );
                foreach (KeyValuePair<string, string[]> entry in listRuSorted)
                {
                    // items.ContainsKey filters out Russian names that have no catalog item.
                    if (items.ContainsKey(entry.Key) && items[entry.Key].itemsNeeded != null)
                    {
                        if (items[entry.Key].category == craftingCategory)
                        {
                            GameObject itemVisual = Instantiate(craftingGridItemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                            itemVisual.name = entry.Key;
                            itemVisual.transform.parent = craftingGrid.transform;
                            itemVisual.transform.localScale = Vector3.one;
                            itemVisual.transform.GetChild(0).GetComponent<UILocalize>().key = entry.Key;
                            itemVisual.transform.GetChild(1).GetComponent<UISprite>().spriteName = entry.Key;
                            // The first entry created has its UIToggle switched on, so the panel
                            // opens with one recipe selected; uiStartCounter limits this to a
                            // single entry.
                            if (uiStartCounter == 0)
                            {
                                itemVisual.transform.GetComponent<UIToggle>().value = true;
                                uiStartCounter = 1;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, Item> entry in items)
                {
                    if (entry.Value.itemsNeeded != null)
                    {
                        if (entry.Value.category == craftingCategory)
                        {
                            GameObject itemVisual = Instantiate(craftingGridItemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                            itemVisual.name = entry.Key;
                            itemVisual.transform.parent = craftingGrid.transform;
                            itemVisual.transform.localScale = Vector3.one;
                            // The UILocalize key carries the catalog name, which SetCraftItemName
                            // later reads back as the recipe to show.
                            itemVisual.transform.GetChild(0).GetComponent<UILocalize>().key = entry.Key;
                            itemVisual.transform.GetChild(1).GetComponent<UISprite>().spriteName = entry.Key;
                            if (uiStartCounter == 0)
                            {
                                itemVisual.transform.GetComponent<UIToggle>().value = true;
                                uiStartCounter = 1;
                            }
                        }
                    }
                }
            }

            // After the rebuild, the grid is repositioned and the scroll view is reset to the top,
            // with its scrollbar at 0.
            craftingGrid.Reposition();
            craftingGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            craftingGrid.transform.parent.GetComponent<UIScrollView>().verticalScrollBar.value = 0;
            craftingGrid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
        }
    }

    /// <summary>
    /// Writes the recipe panel for craftItemName and enables the craft button only when the item
    /// can be made and no job is running. Calls with a null toggle and label refresh the current
    /// recipe after counts or the batch size change. The text lists the owned count, the required
    /// stations and each ingredient as "batch*per-unit name (have)", then pads with newlines when
    /// fewer than six rows were counted.
    /// </summary>
    public void SetCraftItemName(UIToggle uiToggle, UILabel uiLabelGet, UILabel recipeLabel, UIButton craftButton)
    {
        if (uiToggle == null || uiToggle.value)
        {
            // A non-null label means a new recipe was picked. Its UILocalize key is the catalog
            // name set in ToggleCraftingCategory.
            if (uiLabelGet)
            {
                craftItemName = uiLabelGet.GetComponent<UILocalize>().key;
            }
            string textLabel = string.Empty;
            canCraftItem = true;

            Item item = items[craftItemName];
            int descriptionTableRow = 0;

            int unitsHave;
            if (lang.Equals("Russian"))
            {
                textLabel += "[1f241c]В инвентаре:[-] " + item.units + "\n\n";
            }
            else
            {
                textLabel += "[1f241c]In Inventory:[-] " + item.units + "\n\n";
            }
            if (lang.Equals("Russian"))
            {
                textLabel += "[1f241c]Что нужно (Сколько есть)[-]\n";
            }
            else
            {
                textLabel += "[1f241c]Items Need (Have)[-]\n";
            }

            // The two header rows are counted here, and each station or ingredient line adds one
            // more.
            descriptionTableRow = 2;
            // Creative mode lists no stations or ingredients and always allows crafting.
            if (creativeMode)
            {
                if (lang.Equals("Russian"))
                {
                    textLabel += "[ffffff]Творческий режим[-] [1f241c]вкл.[-]\n";
                }
                else
                {
                    textLabel += "[ffffff]Creative mode[-] [1f241c]on[-]\n";
                }
                canCraftItem = true;
                descriptionTableRow++;
            }
            else
            {
                // Items in both the campfire and furnace lists accept either station. If both are
                // missing, the line is flagged and crafting is blocked; if either is present, the
                // requirement shows as met.
                if (itemsCampfireNeeded.Contains(craftItemName))
                {
                    if ((!campfire) && (!furnace))
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[660000]Костёр или печь[-]\n";
                        }
                        else
                        {
                            textLabel += "[660000]Campfire Or Furnace[-]\n";
                        }
                        canCraftItem = false;
                        descriptionTableRow++;
                    }
                    if ((campfire) || (furnace))
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[ffffff]Костёр или печь[-]\n";
                        }
                        else
                        {
                            textLabel += "[ffffff]Campfire Or Furnace[-]\n";
                        }
                        canCraftItem = canCraftItem && true;
                        descriptionTableRow++;
                    }
                }
                else
                {
                    // Items in the furnace list only are blocked here when neither station is
                    // present. The furnace-only section below covers a campfire without a furnace.
                    if (itemsFurnaceNeeded.Contains(craftItemName))
                    {
                        if ((!campfire) && (!furnace))
                        {
                            if (lang.Equals("Russian"))
                            {
                                textLabel += "[660000]Печь[-]\n";
                            }
                            else
                            {
                                textLabel += "[660000]Furnace[-]\n";
                            }
                            canCraftItem = false;
                            descriptionTableRow++;
                        }
                    }
                }
                
                // Applies only to items that are in the campfire list but not in the furnace list.
                if ((itemsCampfireNeeded.Contains(craftItemName)) && (!itemsFurnaceNeeded.Contains(craftItemName)))
                {
                    if ((!campfire) && (furnace))
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[660000]Бивачный костёр[-]\n";
                        }
                        else
                        {
                            textLabel += "[660000]Campfire[-]\n";
                        }
                        canCraftItem = false;
                        descriptionTableRow++;
                    }
                    if (campfire && !furnace)
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[ffffff]Бивачный костёр[-]\n";
                        }
                        else
                        {
                            textLabel += "[ffffff]Campfire[-]\n";
                        }
                        canCraftItem = canCraftItem && false;
                        descriptionTableRow++;
                    }
                }
                // Furnace-only items. A campfire without a furnace blocks crafting, and a furnace
                // without a campfire shows the requirement as met. With both present, no station
                // line is written.
                if ((itemsFurnaceNeeded.Contains(craftItemName)) && (!itemsCampfireNeeded.Contains(craftItemName)))
                {
                    if (campfire && !furnace)
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[660000]Печь[-]\n";
                        }
                        else
                        {
                            textLabel += "[660000]Furnace[-]\n";
                        }
                        canCraftItem = false;
                        descriptionTableRow++;
                    }
                    if ((!campfire) && (furnace))
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[ffffff]Печь[-]\n";
                        }
                        else
                        {
                            textLabel += "[ffffff]Furnace[-]\n";
                        }
                        canCraftItem = canCraftItem && true;
                        descriptionTableRow++;
                    }
                }
                
                // The workbench line is counted in descriptionTableRow whether the requirement is
                // met or not.
                if (itemsWorkbenchNeeded.Contains(craftItemName))
                {
                    if (!workbench)
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[660000]Верстак[-]\n";
                        }
                        else
                        {
                            textLabel += "[660000]Workbench[-]\n";
                        }
                        canCraftItem = false;
                    }
                    else
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[ffffff]Верстак[-]\n";
                        }
                        else
                        {
                            textLabel += "[ffffff]Workbench[-]\n";
                        }
                        canCraftItem = canCraftItem && true;
                    }
                    descriptionTableRow++;
                }
                
                
                // Each ingredient amount is the per-unit need times craftUnits. For example, Stone
                // Hatchet takes 10 Wood and 10 Stone per unit, so at craftUnits 3 it needs 30 of
                // each. With 25 Wood the line reads "3*10 Wood (25)", the have-count is flagged,
                // and crafting is blocked.
                for (int i = 0; i < item.itemsNeeded.Length; i++)
                {
                    // Each ingredient name must be a catalog key, and in Russian it must also be
                    // an itemsRu key.
                    unitsHave = (int)items[item.itemsNeeded[i]].units;
                    
                    if (unitsHave >= item.unitsNeeded[i]*craftUnits)
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[1f241c]" + craftUnits + "[-]*" + item.unitsNeeded[i] + " " + itemsRu[item.itemsNeeded[i]][0] + " ([1f241c]" + unitsHave + "[-])\n";
                        }
                        else
                        {
                            textLabel += "[1f241c]" + craftUnits + "[-]*" + item.unitsNeeded[i] + " " + item.itemsNeeded[i] + " ([1f241c]" + unitsHave + "[-])\n";
                        }
                        canCraftItem = canCraftItem && true;
                        descriptionTableRow++;
                    }
                    else
                    {
                        if (lang.Equals("Russian"))
                        {
                            textLabel += "[1f241c]" + craftUnits + "[-]*" + item.unitsNeeded[i] + " " + itemsRu[item.itemsNeeded[i]][0] + " ([660000]" + unitsHave + "[-])\n";
                        }
                        else
                        {
                            textLabel += "[1f241c]" + craftUnits + "[-]*" + item.unitsNeeded[i] + " " + item.itemsNeeded[i] + " ([660000]" + unitsHave + "[-])\n";
                        }
                        canCraftItem = false;
                        descriptionTableRow++;
                    }
                }
            }
            // For example, 2 header rows, one station and two ingredients give 5, so one newline
            // is added; 6 or more rows add none.
            for (int i = 0; i < 6 - descriptionTableRow; i++)
            {
                textLabel += "\n";
            }

            // The button's first child label, counting inactive ones, is recoloured to match the
            // button's enabled state.
            craftButton.isEnabled = canCraftItem && !activeJob;
            if (canCraftItem && !activeJob)
            {
                craftButton.GetComponentsInChildren<UILabel>(true)[0].color = craftButton.defaultColor;
            }
            else
            {
                craftButton.GetComponentsInChildren<UILabel>(true)[0].color = craftButton.disabledColor;
            }

            recipeLabel.text = textLabel;
        }        
    }

    /// <summary>
    /// Handles a typed batch size. Empty input and a lone "-" are ignored and leave craftUnits
    /// unchanged. Other values are clamped to 1-99, written back to the input, and the recipe is
    /// refreshed: for example, "150" becomes 99 and "0" becomes 1. Non-numeric text makes int.Parse
    /// throw.
    /// </summary>
    public void SetUnits(UIInput unitsInput, UILabel recipeLabel, UIButton craftButton)
    {
        if (!unitsInput.value.Equals(string.Empty) && !unitsInput.value.Equals("-"))
        {
            int units = int.Parse(unitsInput.value);

            if (units < 1)
            {
                craftUnits = 1;
            }
            if (units > 99)
            {
                craftUnits = 99;
            }
            if (units >= 1 && units <= 99)
            {
                craftUnits = units;
            }
            unitsInput.value = craftUnits.ToString();
            SetCraftItemName(null, null, recipeLabel, craftButton);
        }
    }

    /// <summary>
    /// Lowers the batch by one, never below 1, and refreshes the input and the recipe.
    /// </summary>
    public void DecreaseUnits(UIInput unitsInput, UILabel recipeLabel, UIButton craftButton)
    {
        if (craftUnits > 1)
        {
            craftUnits--;
            unitsInput.value = craftUnits.ToString();
            SetCraftItemName(null, null, recipeLabel, craftButton);
        }
    }

    /// <summary>
    /// Raises the batch by one, never above 99, and refreshes the input and the recipe.
    /// </summary>
    public void IncreaseUnits(UIInput unitsInput, UILabel recipeLabel, UIButton craftButton)
    {
        if (craftUnits < 99)
        {
            craftUnits++;
            unitsInput.value = craftUnits.ToString();
            SetCraftItemName(null, null, recipeLabel, craftButton);
        }
    }

    /// <summary>
    /// Starts a job for the shown recipe and batch. It does not check ingredients itself; only the
    /// button being disabled by SetCraftItemName prevents impossible jobs. Nothing is consumed
    /// here: Update passes one unit at a time to CraftItemUnits, which takes the ingredients then.
    /// </summary>
    public void CraftItem(UILabel recipeLabel, UIButton craftButton, GameObject jobGroup)
    {
        jobItemName = craftItemName;
        jobUnits = craftUnits;
        timeNeeded = items[jobItemName].timeNeeded;
        
        this.recipeLabel = recipeLabel;
        this.craftButton = craftButton;
        activeJob = true;
        
        this.jobGroup = jobGroup;
        this.jobGroup.SetActive(true);
        // The job group's children: 0 and 1 are sprites that drain and fill for each unit, and 2
        // is the overall progress bar, whose child 1 shows the item and child 2 the batch text.
        jobGroupSprite = this.jobGroup.transform.GetChild(0).GetComponent<UISprite>();
        jobGroupSprite2 = this.jobGroup.transform.GetChild(1).GetComponent<UISprite>();
        jobGroupSprite.spriteName = craftItemName;
        jobGroupSprite2.spriteName = craftItemName;
        jobGroupProgress = this.jobGroup.transform.GetChild(2).GetComponent<UIProgressBar>();
        jobGroupProgress.transform.GetChild(1).GetComponent<UISprite>().spriteName = craftItemName;
        
        if (lang.Equals("Russian"))
        {
            jobGroupProgress.transform.GetChild(2).GetComponent<UILabel>().text = jobUnits + "*" + itemsRu[craftItemName][0];
        }
        else
        {
            jobGroupProgress.transform.GetChild(2).GetComponent<UILabel>().text = jobUnits + "*" + craftItemName;
        }
        
        // The button stays disabled for the whole job, since SetCraftItemName also checks
        // activeJob.
        craftButton.isEnabled = false;
        craftButton.GetComponentsInChildren<UILabel>(true)[0].color = craftButton.disabledColor;
    }

    /// <summary>
    /// Stops the job. Units already finished stay crafted, and the unit in progress costs nothing
    /// because ingredients are taken per finished unit.
    /// </summary>
    public void CancelJob(UILabel recipeLabel, UIButton craftButton, GameObject jobGroup)
    {
        jobDelta = 0;
        jobCounter = 0;
        activeJob = false;
        this.jobGroup = jobGroup;
        this.jobGroup.SetActive(false);
        this.jobGroup = null;

        // The panel stored when the job started is refreshed before those references are cleared,
        // and then the panel passed in. activeJob is already false, so the button re-enables when
        // the recipe is craftable.
        SetCraftItemName(null, null, this.recipeLabel, this.craftButton);

        this.recipeLabel = null;
        this.craftButton = null;

        jobGroupSprite = null;
        jobGroupSprite2 = null;
        jobGroupProgress = null;

        SetCraftItemName(null, null, recipeLabel, craftButton);
    }

    /// <summary>
    /// Produces units batches of a recipe. It gives the item a cell and an icon if needed; then,
    /// only if item.units + unitsProduced * units fits within capacity, it adds them and subtracts
    /// each ingredient's unitsNeeded * units. For example, with unitsProduced 6 and units 2, 12 are
    /// added and every ingredient amount is doubled. With no free cell it returns without crafting
    /// or saving; otherwise it always saves.
    /// </summary>
    private void CraftItemUnits(string itemName, int units)
    {
        if (FindStringInArray(inventoryList, itemName).x == -1)
        {
            if (GetFreeSpaceInArray(inventoryList) > 0)
            {
                PutStringInArray(inventoryList, itemName);
                Item thisItem = items[itemName];
                GameObject itemVisual = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                itemVisual.name = itemName;
                itemVisual.transform.GetComponent<UISprite>().spriteName = itemName;

                UILabel itemLabel = itemVisual.transform.GetChild(0).GetComponent<UILabel>();

                itemLabel.text = thisItem.units.ToString();
                thisItem.uiLabel = itemLabel;
                thisItem.uiSprite = itemVisual.transform.GetChild(1).GetComponent<UISprite>();
                if (thisItem.capacity == 1)
                {
                    thisItem.uiLabel.gameObject.SetActive(false);
                }
                
                for (int x = 0; x < inventoryList.GetLength(0); x++)
                {
                    for (int y = 0; y < inventoryList.GetLength(1); y++)
                    {
                        if (inventoryList[x, y] != null)
                        {
                            itemLabel = items[inventoryList[x, y]].uiLabel;

                            if (x == 0)
                            {
                                itemLabel.transform.parent.position = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                                itemLabel.transform.parent.parent = inventory.transform.Find("Items");
                                itemLabel.transform.parent.localScale = new Vector3(1, 1, 1);
                                itemLabel.name = x + ";" + y;
                            }

                            if (x > 0)
                            {
                                itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                                itemLabel.transform.parent.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                                itemLabel.transform.parent.localScale = new Vector3(1.8f, 1.8f, 1);
                                itemLabel.name = x + ";" + y;

                                if (x > 0 && x <= 5)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                                }
                                if (x > 5 && x <= 10)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 5), 0);
                                }
                                if (x > 10)
                                {
                                    itemLabel.transform.parent.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 10), 0);
                                }

                                if (category == 1 && x > 5 || category == 2 && (x <= 5 || x > 10) || category == 3 && x <= 10)
                                {
                                    itemLabel.transform.parent.gameObject.SetActive(false);
                                }
                                else
                                {
                                    itemLabel.transform.parent.gameObject.SetActive(true);
                                }
                            }

                            // Hides the count of every capacity-1 icon in the grid on each pass.
                            if (items[inventoryList[x, y]].capacity == 1)
                            {
                                itemLabel.gameObject.SetActive(false);
                            }
                        }
                    }
                }
                // A crafted weapon is granted to vp_Inventory but not drawn, unlike a weapon
                // picked up into the hotbar.
                foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                {
                    vp_ItemType weaponType = weapon.GetItemType();
                    if (weaponType == null)
                        continue;
                    if (string.IsNullOrEmpty(weapon.name))
                        continue;
                    if (itemName.Equals(weaponType.name))
                    {
                        m_Inventory.TryGiveItem(weaponType, 0);
                        break;
                    }
                }
            }
            else
            {
                return;
            }
        }

        Item item = items[itemName];
        Item itemNeeded = null;

        if (item.units + item.unitsProduced*units <= item.capacity)
        {
            if (itemName.Equals("Revolver Ammo"))
            {
                m_Inventory.TryGiveUnits(revolverAmmo, item.unitsProduced * units);
            }
            item.units = item.units + item.unitsProduced*units;
            item.uiLabel.text = item.units.ToString();
            
            for (int i = 0; i < item.itemsNeeded.Length; i++)
            {
                itemNeeded = items[item.itemsNeeded[i]];
                // In creative mode ingredients are never subtracted.
                if (!creativeMode)
                {
                    itemNeeded.units = itemNeeded.units - item.unitsNeeded[i]*units;
                    itemNeeded.uiLabel.text = itemNeeded.units.ToString();
                    // An ingredient brought down to exactly 0 loses its cell, its icon (searched
                    // by name under the hotbar, then the inventory pane) and the selection if it
                    // was selected.
                    if (itemNeeded.units == 0)
                    {
                        tempVector = FindStringInArray(inventoryList, item.itemsNeeded[i]);
                        inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

                        if (inventory.transform.Find("Items/" + item.itemsNeeded[i]))
                        {
                            itemNeeded.uiLabel = null;
                            Destroy(inventory.transform.Find("Items/" + item.itemsNeeded[i]).gameObject);
                        }
                        else
                        {
                            if (inventoryWindow.transform.Find("InventoryPane/Background/" + item.itemsNeeded[i]))
                            {
                                itemNeeded.uiLabel = null;
                                Destroy(inventoryWindow.transform.Find("InventoryPane/Background/" + item.itemsNeeded[i]).gameObject);
                            }
                        }
                        if (currentItem && currentItem.name.Equals(item.itemsNeeded[i]))
                        {
                            currentItem = null;
                            cursor.SetActive(false);
                        }
                    }
                }
            }
        }
        
        Save();
    }

    /// <summary>
    /// Places a real copy of the ghost. It finds the prefab from the ghost's name without
    /// "(Clone)", enforces the building limit, and parents the copy under whichever of TerrainRoot
    /// or its parent has an ObstaclePlacer. It then enables the copy's colliders and switches,
    /// spends one unit of the selected item and saves. Objects on the Obstacle layer also update
    /// the A* graph over their bounds.
    /// </summary>
    private void BuildItem()
    {
        int index = 0;
        foreach (GameObject prefab in placeablePrefabs)
        {
            if (prefab.name.Equals(currentPlaceableTransform.name.Replace("(Clone)",string.Empty)))
            {
                int buildingsCount = 0;
                // The building count comes from the ObstaclePlacer on TerrainRoot, or from its
                // parent when TerrainRoot has none.
                if (TerrainRoot.GetComponent<ObstaclePlacer>())
                {
                    buildingsCount = TerrainRoot.GetComponent<ObstaclePlacer>().GetPlayersBuildingsCount();
                }
                else
                {
                    buildingsCount = TerrainRoot.parent.GetComponent<ObstaclePlacer>().GetPlayersBuildingsCount();
                }
                // When 5 or more player buildings are already counted and no UID matching this
                // device is stored, an Android alert is shown and nothing is placed.
                if (buildingsCount >= 5)
                {
                    if (!ObscuredPrefs.HasKey("UID") || !ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier))
                    {
                        if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
                        {
                            EtceteraAndroid.showAlert("Внимание!", "Ваша копия игры не активирована для оффлайн режима!\r\nКоличество построек ограничено 5 на чанк!", "Сохранить и активировать", "Отмена");
                        }
                        else
                        {
                            EtceteraAndroid.showAlert("Attention!", "Your copy of the game is not activated for offline mode!\r\nNumber of buildings is limited to 5 per chunk!", "Save and Activate", "Cancel");
                        }
                        print("Your copy of the game is not activated for offline mode!");
                        return;
                    }
                }

                GameObject obj = Instantiate(prefab,currentPlaceableTransform.position,currentPlaceableTransform.rotation) as GameObject;
                // The new object is named after its prefab's index in placeablePrefabs, for
                // example "3".
                obj.name = "" + index;
                if (TerrainRoot.GetComponent<ObstaclePlacer>())
                {
                    obj.transform.parent = TerrainRoot;
                    if (obj.GetComponent<Building>())
                    {
                        TerrainRoot.GetComponent<ObstaclePlacer>().AddPlayersBuilding(obj);
                    }
                }
                else
                {
                    obj.transform.parent = TerrainRoot.parent;
                    if (obj.GetComponent<Building>())
                    {
                        TerrainRoot.parent.GetComponent<ObstaclePlacer>().AddPlayersBuilding(obj);
                    }
                }
                
                // The bounds start as a zero-size box at the ghost and grow to enclose every
                // collider. Colliders are enabled first because a disabled collider reports empty
                // bounds.
                Bounds bounds = new Bounds(currentPlaceableTransform.position, Vector3.zero);
                foreach (Collider col in obj.GetComponentsInChildren<Collider>())
                {
                    col.enabled = true;
                    bounds.Encapsulate(col.bounds);
                }
                foreach (vp_Switch buildingSwitch in obj.GetComponentsInChildren<vp_Switch>())
                {
                    buildingSwitch.enabled = true;
                }

                // currentItem must be the item this ghost belongs to, and each placement spends
                // one unit of it.
                Item item = items[currentItem.name];
                item.units = item.units - 1;
                item.uiLabel.text = item.units.ToString();
                // At zero, the cell and the hotbar icon go, and the ghost, the build helper and
                // the selection are cleared. With units left, the ghost stays for the next
                // placement.
                if (item.units == 0)
                {
                    tempVector = FindStringInArray(inventoryList, currentItem.name);
                    inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

                    if (inventory.transform.Find("Items/" + currentItem.name))
                    {
                        item.uiLabel = null;
                        Destroy(inventory.transform.Find("Items/" + currentItem.name).gameObject);
                    }

                    Destroy(currentPlaceableTransform.gameObject);
                    currentPlaceableTransform = null;
                    currentPlaceableTransformIndex = -1;
                    buildHelper.SetActive(false);
                    currentItem = null;
                    cursor.SetActive(false);
                }
                Save();
                
                if (obj.layer == LayerMask.NameToLayer("Obstacle"))
                {
                    // Only the area covered by the collider bounds is rescanned.
                    AstarPath.active.UpdateGraphs(bounds);
                }
                break;
            }
            index++;
        }
    }

    /// <summary>
    /// Raises thirst by 10 without using an item.
    /// </summary>
    private void Drink()
    {
        m_Player.Thirst.Set(m_Player.Thirst.Get() + 10);
    }

    /// <summary>
    /// Uses one unit of the selected item and adds 10 hunger. At zero it frees the cell, destroys
    /// the hotbar icon, hides the food helper and clears the selection. currentItem must be set.
    /// </summary>
    private void EatItem()
    {
        Item item = items[currentItem.name];
        item.units = item.units - 1;
        item.uiLabel.text = item.units.ToString();

        m_Player.Hunger.Set(m_Player.Hunger.Get() + 10);

        if (item.units == 0)
        {
            tempVector = FindStringInArray(inventoryList, currentItem.name);
            inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
            if (inventory.transform.Find("Items/" + currentItem.name))
            {
                item.uiLabel = null;
                Destroy(inventory.transform.Find("Items/" + currentItem.name).gameObject);
            }
            
            foodHelper.SetActive(false);
            currentItem = null;
            cursor.SetActive(false);
        }
    }

    /// <summary>
    /// Uses one unit of the selected item and stops bleeding. At zero it frees the cell, destroys
    /// the hotbar icon, hides the bandage helper and clears the selection.
    /// </summary>
    private void ApplyBandage()
    {
        Item item = items[currentItem.name];
        item.units = item.units - 1;
        item.uiLabel.text = item.units.ToString();

        m_Player.Bleeding.Set(false);

        if (item.units == 0)
        {
            tempVector = FindStringInArray(inventoryList, currentItem.name);
            inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
            if (inventory.transform.Find("Items/" + currentItem.name))
            {
                item.uiLabel = null;
                Destroy(inventory.transform.Find("Items/" + currentItem.name).gameObject);
            }

            bandageHelper.SetActive(false);
            currentItem = null;
            cursor.SetActive(false);
        }
    }

    /// <summary>
    /// Uses one unit of the selected item and lowers radiation by 10, never below 0: 4 becomes 0
    /// and 25 becomes 15. At zero the item is removed as in EatItem.
    /// </summary>
    private void ApplyAntiRadPills()
    {
        Item item = items[currentItem.name];
        item.units = item.units - 1;
        item.uiLabel.text = item.units.ToString();

        m_Player.Radiation.Set(Mathf.Max(0f, m_Player.Radiation.Get() - 10f));

        if (item.units == 0)
        {
            tempVector = FindStringInArray(inventoryList, currentItem.name);
            inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
            if (inventory.transform.Find("Items/" + currentItem.name))
            {
                item.uiLabel = null;
                Destroy(inventory.transform.Find("Items/" + currentItem.name).gameObject);
            }

            antiRadHelper.SetActive(false);
            currentItem = null;
            cursor.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the ghost each frame while a buildable is selected. Hits from a 16-unit ray through
    /// the screen centre are tried nearest first, and the first hit whose tag and collider fit the
    /// ghost's tag sets the pose and ends the loop. Snap surfaces are told apart by exact
    /// BoxCollider size.y values. If no hit fits, or nothing is hit, the ghost is hidden and parked
    /// at the origin.
    /// </summary>
    private void LateUpdate()
    {
        // Off by default each frame; only a successful snap turns it back on.
        buildHelper.SetActive(false);
        
        if (currentItem && currentPlaceableTransform)
        {
            //Build positioning
            hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), 16f);
            // RaycastAll returns hits in no set order, so they are sorted by distance.
            Array.Sort(hits, new RaycastSorter());

            if (hits.Length > 0)
            {
                bool ghostPlaced = false;
                foreach (RaycastHit raycastHit in hits)
                {
                    // Untagged hits are skipped, so they never block hits behind them.
                    if (raycastHit.transform.tag.Equals("Untagged")) {
                        continue;
                    }

                    ghostPlaced = false;

                    //Foundation|placeable
                    if (raycastHit.transform.tag.Equals("Floor") || raycastHit.transform.tag.Equals("Foundation"))
                    {
                        if (currentPlaceableTransform.tag.Equals("PlaceableObject") && !currentPlaceableTransform.tag.Equals("Untagged"))
                        {
                            // A placeable object stands on any point of a Floor or Foundation hit
                            // whose box has size.y of exactly 0.04, facing the player (player yaw
                            // minus 180).
                            if ((raycastHit.collider as BoxCollider).size.y == 0.04f) {
                                TerrainRoot = raycastHit.transform;
                                
                                buildHelper.SetActive(true);
                                ShowGhost();
                                currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
                                currentPlaceableTransform.rotation = Quaternion.Euler(0, transform.root.rotation.eulerAngles.y - 180, 0);
                                ghostPlaced = true;
                                break;
                            }
                        }
                    }

                    //Floor
                    if (raycastHit.transform.tag.Equals("Floor") && (!currentPlaceableTransform.tag.Equals("Foundation")) && !currentPlaceableTransform.tag.Equals("PlaceableObject") && !currentPlaceableTransform.tag.Equals("Untagged"))
                    {
                        // Ghosts other than foundations and placeable objects snap to a Floor hit
                        // only through boxes whose size.y is exactly 0.2.
                        if ((raycastHit.collider as BoxCollider).size.y == 0.2f) {
                            TerrainRoot = raycastHit.transform;

                            buildHelper.SetActive(true);
                            ShowGhost();
                            currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);

                            // A floor goes 4.5 units from the hit floor along whichever of its
                            // four horizontal axes points most directly at the hit box's centre.
                            // angle starts at 999, so the first axis is always taken at first. For
                            // example, a box centre to the floor's right gives root + right * 4.5.
                            if (currentPlaceableTransform.tag.Equals("Floor"))
                            {
                                float angle = 999;
                                Vector3 dir = TerrainRoot.forward;

                                Vector3 vectorHit = raycastHit.collider.bounds.center - TerrainRoot.position;

                                if (Vector3.Angle(vectorHit, TerrainRoot.forward) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, TerrainRoot.forward);
                                    dir = TerrainRoot.forward;
                                }
                                if (Vector3.Angle(vectorHit, -TerrainRoot.forward) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, -TerrainRoot.forward);
                                    dir = -TerrainRoot.forward;
                                }
                                if (Vector3.Angle(vectorHit, TerrainRoot.right) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, TerrainRoot.right);
                                    dir = TerrainRoot.right;
                                }
                                if (Vector3.Angle(vectorHit, -TerrainRoot.right) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, -TerrainRoot.right);
                                    dir = -TerrainRoot.right;
                                }

                                currentPlaceableTransform.position = TerrainRoot.position + dir * 4.5f;
                                currentPlaceableTransform.rotation = TerrainRoot.rotation;
                            }
                            // Walls and stairs sit at the hit edge's centre. angle is the angle
                            // between the player-to-floor direction and the floor's forward,
                            // signed by the y of their cross product.
                            if (currentPlaceableTransform.tag.Equals("Wall") || currentPlaceableTransform.tag.Equals("Stair"))
                            {
                                Vector3 edgeSize = (raycastHit.collider as BoxCollider).size;
                                currentPlaceableTransform.position = raycastHit.collider.bounds.center;

                                Vector3 vectorHit = TerrainRoot.position - new Vector3(transform.position.x, TerrainRoot.position.y, transform.position.z);
                                float angle = Vector3.Angle(vectorHit, TerrainRoot.forward);
                                
                                if (Vector3.Cross(vectorHit, TerrainRoot.forward).y < 0)
                                {
                                    angle = -angle;
                                }

                                // Edges longer along x turn 180 degrees when angle is in (-90, 90]
                                // and 0 otherwise. Edges longer along z turn 90 for (0, 180] and
                                // -90 for (-180, 0]. Equal x and z keep 0. For example, an x-long
                                // edge with angle 30 adds 180 to the floor's yaw.
                                float extraAngle = 0f;
                                if ((edgeSize.z < edgeSize.x) && ((angle > -90) && (angle <= 90)))
                                {
                                    extraAngle = 180f;
                                }
                                if (edgeSize.z < edgeSize.x)
                                {
                                    if ((angle <= -90) || (angle > 90))
                                    {
                                        extraAngle = 0f;
                                    }
                                }
                                if ((edgeSize.z > edgeSize.x) && ((angle > 0) && (angle <= 180)))
                                {
                                    extraAngle = 90f;
                                }
                                if ((edgeSize.z > edgeSize.x) && ((angle <= 0) && (angle > -180)))
                                {
                                    extraAngle = -90f;
                                }

                                currentPlaceableTransform.rotation = Quaternion.Euler(0, TerrainRoot.rotation.eulerAngles.y + extraAngle, 0);
                            }
                            ghostPlaced = true;
                            break;
                        }
                    }

                    //Foundation
                    if (raycastHit.transform.tag.Equals("Foundation") && (!currentPlaceableTransform.tag.Equals("Floor")) && !currentPlaceableTransform.tag.Equals("PlaceableObject") && !currentPlaceableTransform.tag.Equals("Untagged"))
                    {
                        // Foundation edges are boxes with size.y of exactly 0.6. Foundations
                        // extend 4.5 units outward as floors do, and walls and stairs sit 0.27
                        // above the edge centre.
                        if ((raycastHit.collider as BoxCollider).size.y == 0.6f) {
                            TerrainRoot = raycastHit.transform;

                            buildHelper.SetActive(true);
                            ShowGhost();
                            currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);

                            if (currentPlaceableTransform.tag.Equals("Foundation"))
                            {
                                float angle = 999;
                                Vector3 dir = TerrainRoot.forward;

                                Vector3 vectorHit = raycastHit.collider.bounds.center - TerrainRoot.position;

                                if (Vector3.Angle(vectorHit, TerrainRoot.forward) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, TerrainRoot.forward);
                                    dir = TerrainRoot.forward;
                                }
                                if (Vector3.Angle(vectorHit, -TerrainRoot.forward) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, -TerrainRoot.forward);
                                    dir = -TerrainRoot.forward;
                                }
                                if (Vector3.Angle(vectorHit, TerrainRoot.right) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, TerrainRoot.right);
                                    dir = TerrainRoot.right;
                                }
                                if (Vector3.Angle(vectorHit, -TerrainRoot.right) < angle)
                                {
                                    angle = Vector3.Angle(vectorHit, -TerrainRoot.right);
                                    dir = -TerrainRoot.right;
                                }

                                currentPlaceableTransform.position = TerrainRoot.position + dir * 4.5f;
                                currentPlaceableTransform.rotation = TerrainRoot.rotation;
                            }
                            // The same edge-angle rule as on floors, applied with the lifted
                            // centre.
                            if (currentPlaceableTransform.tag.Equals("Wall") || currentPlaceableTransform.tag.Equals("Stair"))
                            {
                                Vector3 edgeSize = (raycastHit.collider as BoxCollider).size;
                                Vector3 center = raycastHit.collider.bounds.center;
                                center.y += 0.27f;
                                currentPlaceableTransform.position = center;

                                Vector3 vectorHit = TerrainRoot.position - new Vector3(transform.position.x, TerrainRoot.position.y + 0.27f, transform.position.z);
                                float angle = Vector3.Angle(vectorHit, TerrainRoot.forward);

                                if (Vector3.Cross(vectorHit, TerrainRoot.forward).y < 0)
                                {
                                    angle = -angle;
                                }

                                float extraAngle = 0f;
                                if ((edgeSize.z < edgeSize.x) && ((angle > -90) && (angle <= 90)))
                                {
                                    extraAngle = 180f;
                                }
                                if (edgeSize.z < edgeSize.x)
                                {
                                    if ((angle <= -90) || (angle > 90))
                                    {
                                        extraAngle = 0f;
                                    }
                                }
                                if ((edgeSize.z > edgeSize.x) && ((angle > 0) && (angle <= 180)))
                                {
                                    extraAngle = 90f;
                                }
                                if ((edgeSize.z > edgeSize.x) && ((angle <= 0) && (angle > -180)))
                                {
                                    extraAngle = -90f;
                                }

                                currentPlaceableTransform.rotation = Quaternion.Euler(0, TerrainRoot.rotation.eulerAngles.y + extraAngle, 0);
                            }
                            ghostPlaced = true;
                            break;
                        }
                    }

                    //Stair
                    if (raycastHit.transform.tag.Equals("Stair") && (!currentPlaceableTransform.tag.Equals("Foundation")) && !currentPlaceableTransform.tag.Equals("Wall") && !currentPlaceableTransform.tag.Equals("PlaceableObject") && !currentPlaceableTransform.tag.Equals("Untagged"))
                    {
                        // Any Stair hit, with no size check, lets a ghost stack on it: a stair
                        // goes 4.5 above the hit stair, and a floor goes 4.5 above and half a
                        // module (2.25) forward. Both take the stair's rotation; other allowed
                        // ghosts stay at the hit point.
                        TerrainRoot = raycastHit.transform;

                        buildHelper.SetActive(true);
                        ShowGhost();
                        currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);

                        if (currentPlaceableTransform.tag.Equals("Floor"))
                        {
                            currentPlaceableTransform.position = new Vector3(TerrainRoot.position.x, TerrainRoot.position.y + 4.5f, TerrainRoot.position.z) + TerrainRoot.forward * (4.5f / 2);
                            currentPlaceableTransform.rotation = TerrainRoot.rotation;
                        }
                        if (currentPlaceableTransform.tag.Equals("Stair"))
                        {
                            currentPlaceableTransform.position = new Vector3(TerrainRoot.position.x, TerrainRoot.position.y + 4.5f, TerrainRoot.position.z);
                            currentPlaceableTransform.rotation = TerrainRoot.rotation;
                        }
                        ghostPlaced = true;
                        break;
                    }

                    //Wall|Doorway|Window
                    if (raycastHit.transform.tag.Equals("Wall") && (!currentPlaceableTransform.tag.Equals("Foundation")) && !currentPlaceableTransform.tag.Equals("Stair") && !currentPlaceableTransform.tag.Equals("PlaceableObject") && !currentPlaceableTransform.tag.Equals("Untagged"))
                    {
                        // Wall hits on boxes with size.y of exactly 0.2 take walls and floors on
                        // top. A wall sits at the edge's centre and is turned 90 degrees when the
                        // edge is longer along z.
                        if ((raycastHit.collider as BoxCollider).size.y == 0.2f) {

                            TerrainRoot = raycastHit.transform;

                            buildHelper.SetActive(true);
                            ShowGhost();
                            currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);

                            if (currentPlaceableTransform.tag.Equals("Wall"))
                            {
                                Vector3 edgeSize = (raycastHit.collider as BoxCollider).size;
                                currentPlaceableTransform.position = raycastHit.collider.bounds.center;
                                if (edgeSize.z > edgeSize.x)
                                {
                                    currentPlaceableTransform.rotation = Quaternion.Euler(0, TerrainRoot.rotation.eulerAngles.y + 90, 0);
                                }
                                else
                                {
                                    currentPlaceableTransform.rotation = TerrainRoot.rotation;
                                }
                            }
                            // A floor goes 4.5 above the wall's base and 2.25 out on the player's
                            // side. If the player-to-wall direction is within 90 degrees of the
                            // wall's forward, the player is behind the wall and the floor goes
                            // toward -forward.
                            if (currentPlaceableTransform.tag.Equals("Floor"))
                            {
                                Vector3 dir = TerrainRoot.forward;
                                
                                Vector3 pointCenter = new Vector3(TerrainRoot.position.x, TerrainRoot.position.y + 4.5f, TerrainRoot.position.z);

                                Vector3 vectorHit = pointCenter - new Vector3(transform.position.x, TerrainRoot.position.y + 4.5f, transform.position.z);

                                if (Vector3.Angle(vectorHit, TerrainRoot.forward) <= 90)
                                {
                                    dir = -TerrainRoot.forward;
                                }
                                if (Vector3.Angle(vectorHit, TerrainRoot.forward) > 90)
                                {
                                    dir = TerrainRoot.forward;
                                }

                                currentPlaceableTransform.position = pointCenter + dir * (4.5f / 2);
                                currentPlaceableTransform.rotation = TerrainRoot.rotation;
                            }
                            ghostPlaced = true;
                            break;
                        }
                    }

                    //Terrain
                    if (raycastHit.transform.tag.Equals("Terrain") && (!currentPlaceableTransform.tag.Equals("Wall")) && (!currentPlaceableTransform.tag.Equals("Floor")) && (!currentPlaceableTransform.tag.Equals("Stair")))
                    {
                        // Terrain takes every ghost except walls, floors and stairs. Foundations
                        // stay level and face the player; other ghosts are also tilted to the
                        // ground normal.
                        TerrainRoot = raycastHit.transform;

                        buildHelper.SetActive(true);
                        ShowGhost();
                        currentPlaceableTransform.position = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);

                        if (currentPlaceableTransform.tag.Equals("Foundation"))
                        {
                            currentPlaceableTransform.rotation = Quaternion.Euler(0, transform.root.rotation.eulerAngles.y - 180, 0);
                        }
                        else
                        {
                            currentPlaceableTransform.rotation = Quaternion.FromToRotation(Vector3.up, raycastHit.normal) * Quaternion.Euler(0, transform.root.rotation.eulerAngles.y - 180, 0);
                        }
                        ghostPlaced = true;
                        break;
                    }
                }
                // ghostPlaced is true only just before a break, so reaching this point with false
                // means no hit fitted.
                if (!ghostPlaced)
                {
                    buildHelper.SetActive(false);
                    currentPlaceableTransform.gameObject.SetActive(false);
                    currentPlaceableTransform.position = Vector3.zero;
                }
            }
            else
            {
                // With no hits at all, TerrainRoot is also cleared.
                TerrainRoot = null;

                buildHelper.SetActive(false);
                currentPlaceableTransform.gameObject.SetActive(false);
                currentPlaceableTransform.position = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Each frame: the hunger and torch timers, the crafting job and cursor visibility, then three
    /// passes over touch 0 for its Began, Ended and Moved phases. A tap selects a hotbar item or
    /// starts a drag in the window; a release drops the icon into the nearest free cell or the
    /// delete slot; a move makes the icon follow the finger.
    /// </summary>
    void Update()
    {
        foodDelta += Time.deltaTime;
        // Food spoils every 45 seconds while ComfortCold is true and every 90 seconds otherwise.
        if (foodDelta >= (45 * (m_Player.ComfortCold.Get() ? 1 : 2)))
        {
            DecreaseFood();
            foodDelta = 0;
        }

        // Every 2 seconds of holding the torch costs 0.005 condition, so one unit lasts about 200
        // ticks, or about 400 seconds.
        if (currentItem && currentItem.name.Equals("Torch"))
        {
            torchDelta += Time.deltaTime;
            if (torchDelta >= 2)
            {
                DecreaseCondition();
                torchDelta = 0;
            }
        }

        //job
        if (activeJob)
        {
            // Creative jobs craft the whole batch in one call and end in the same frame.
            if (creativeMode)
            {
                CraftItemUnits(jobItemName, jobUnits);
                jobDelta = 0;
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
            else
            {
                jobDelta += Time.deltaTime;
                // The first sprite drains and the second fills over each unit. The bar shows
                // (finished units + the fraction of the current one) / jobUnits; for example, 1 of
                // 4 done and halfway through the next gives 0.25 + 0.125 = 0.375.
                jobGroupSprite.fillAmount = 1 - jobDelta / timeNeeded;
                jobGroupSprite2.fillAmount = jobDelta / timeNeeded;
                jobGroupProgress.value = (float)jobCounter / jobUnits + jobDelta / (timeNeeded * jobUnits);
                
                // One unit is produced each time timeNeeded passes, and the recipe is then rebuilt
                // to show the new counts. The job ends when jobCounter reaches jobUnits.
                if (jobDelta >= timeNeeded)
                {
                    // Each finished unit is crafted and consumed on its own, not the whole batch
                    // at once.
                    jobGroupSprite.fillAmount = 0;
                    jobGroupSprite2.fillAmount = 0;
                    jobDelta = 0;
                    jobCounter++;

                    CraftItemUnits(jobItemName, 1);
                    
                    SetCraftItemName(null, null, recipeLabel, craftButton);
                }
                // Checked in the same frame, so the job ends right after its last unit. The panel
                // is refreshed with activeJob false, so the craft button can come back.
                if (jobCounter == jobUnits)
                {
                    jobDelta = 0;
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
        
        // The cursor shows only when the window is closed and an item is selected. GameObject's
        // implicit bool makes a destroyed selection count as none.
        cursor.SetActive(!inventoryWindow.activeSelf && currentItem);
        
        if (Input.touchCount > 0)
        {
            // Taps are ignored while climbing, reloading or running.
            if (Input.GetTouch(0).phase == TouchPhase.Began && !m_Player.Climb.Active && !m_Player.Reload.Active && !m_Player.Run.Active)
            {
                // The ray goes through the UI camera against the action layers, up to 100 units.
                // hit.collider.name is the item name, because each icon is named after its item.
                if (Physics.Raycast(m_Camera.ScreenPointToRay(Input.GetTouch(0).position), out hit, 100f, layerMaskForActions))
                {
                    if (!inventoryWindow.activeSelf)
                    {
                        // With the window closed, only hotbar icons respond: the item's cell must
                        // be in row 0.
                        if (FindStringInArray(inventoryList, hit.collider.name).x == 0)
                        {
                            tempVector = new Vector3(hit.collider.transform.position.x,hit.collider.transform.position.y, 0);
                            cursor.transform.position = tempVector;

                            // Tapping the selected item deselects it, removes its ghost, holsters
                            // the weapon (SetWeapon 0) and hides all use helpers.
                            if (currentItem && currentItem.Equals(hit.collider.gameObject))
                            {
                                currentItem = null;
                                cursor.SetActive(false);
                                
                                if (currentPlaceableTransform)
                                {
                                    Destroy(currentPlaceableTransform.gameObject);
                                    currentPlaceableTransform = null;
                                    currentPlaceableTransformIndex = -1;
                                }

                                m_Player.SetWeapon.TryStart(0);

                                foodHelper.SetActive(false);
                                bandageHelper.SetActive(false);
                                antiRadHelper.SetActive(false);
                            }
                            else
                            {
                                currentItem = hit.collider.gameObject;
                                cursor.SetActive(true);

                                // Each use helper is shown when the item's applicable value is
                                // Food, Bandage or AntiRad respectively, and hidden otherwise.
                                if (items[currentItem.name].applicable.Equals("Food"))
                                {
                                    foodHelper.SetActive(true);
                                }
                                else
                                {
                                    foodHelper.SetActive(false);
                                }
                                if (items[currentItem.name].applicable.Equals("Bandage"))
                                {
                                    bandageHelper.SetActive(true);
                                }
                                else
                                {
                                    bandageHelper.SetActive(false);
                                }
                                if (items[currentItem.name].applicable.Equals("AntiRad"))
                                {
                                    antiRadHelper.SetActive(true);
                                }
                                else
                                {
                                    antiRadHelper.SetActive(false);
                                }

                                if (currentPlaceableTransform)
                                {
                                    Destroy(currentPlaceableTransform.gameObject);
                                    currentPlaceableTransform = null;
                                    currentPlaceableTransformIndex = -1;
                                }
                                
                                // A buildable gets a new ghost from the prefab with the same name;
                                // it stays at the origin until LateUpdate places it, and its
                                // prefab index is kept.
                                int index = 0;
                                foreach (GameObject prefab in placeablePrefabs)
                                {
                                    if (prefab.name.Equals(currentItem.name))
                                    {
                                        currentPlaceableTransform = (Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject).transform;
                                        currentPlaceableTransformIndex = index;
                                        break;
                                    }
                                    index++;
                                }
                                
                                // A weapon held in vp_Inventory is drawn by identifier name; any
                                // other item holsters the current weapon.
                                bool weaponDrawn = false;
                                foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                                {
                                    vp_ItemType weaponType = weapon.GetItemType();
                                    if (weaponType == null)
                                        continue;
                                    if (string.IsNullOrEmpty(weapon.name))
                                        continue;
                                    if (m_Inventory.HaveItem(weaponType, -1) && currentItem.name.Equals(weaponType.name))
                                    {
                                        m_Player.SetWeaponByName.Try(weapon.name);
                                        weaponDrawn = true;
                                        break;
                                    }
                                }
                                if (!weaponDrawn)
                                {
                                    m_Player.SetWeapon.TryStart(0);
                                }
                                else
                                {
                                    weaponDrawn = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With the window open, a drag can start on any catalog item while the
                        // inventory or storage pane shows.
                        if (inventoryPane.activeSelf || storagePane.activeSelf)
                        {
                            if (items.ContainsKey(hit.collider.name))
                            {
                                currentDrag = hit.collider.gameObject;
                                tempVector = m_Camera.ScreenToWorldPoint(Input.GetTouch(0).position);
                                dragPoint = new Vector2(tempVector.x - currentDrag.transform.position.x, tempVector.y - currentDrag.transform.position.y);
                            }
                        }
                    }
                }
            }
        }

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Only a drag still in progress with the window open is dropped; any other touch
                // end just clears the drag.
                if (currentDrag && inventoryWindow.activeSelf)
                {
                    if (inventoryPane.activeSelf || storagePane.activeSelf)
                    {
                        tempVector = Vector3.zero;
                        bestVector = Vector3.zero;
                        bestDistance = 999;
                        string[,] array = null;
                        // The old cell comes from the icon's child label, named "row;column" when
                        // the icon was laid out.
                        string[] splittedOldIJ = currentDrag.transform.GetChild(0).name.Split(';');
                        oldIJ = new Vector2(int.Parse(splittedOldIJ[0]), int.Parse(splittedOldIJ[1]));
                        bestIJ = oldIJ;
                        
                        if (inventoryPane.activeSelf || storagePane.activeSelf)
                        {
                            array = inventoryList;
                        }
                        
                        // The window rows a drop can land on are those of the visible page: 1-5,
                        // 6-10 or 11-15.
                        int firstTabRow = 0;
                        int lastTabRow = 0;
                        
                        if (category == 1)
                        {
                            firstTabRow = 1;
                            lastTabRow = 5;
                        }
                        if (category == 2)
                        {
                            firstTabRow = 6;
                            lastTabRow = 10;
                        }
                        if (category == 3)
                        {
                            firstTabRow = 11;
                            lastTabRow = 15;
                        }
                        
                        // Hotbar slots are tried first, then the page's rows. Any empty cell
                        // nearer than the best so far wins and re-parents the icon at once, so the
                        // last re-parent is the winner. The dragged item's own cell still holds
                        // its name, so it is not a candidate.
                        for (int j = 0; j < array.GetLength(1); j++)
                        {
                            tempVector = new Vector3(-128 * rootScale + 51 * rootScale * j, 31 * rootScale - 1, 0);
                            if (inventoryList[0, j] == null && Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance)
                            {
                                bestIJ = new Vector2(0,j);
                                bestVector = tempVector;
                                bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
                                currentDrag.transform.parent = inventory.transform.Find("Items");
                                currentDrag.transform.GetChild(0).name = 0 + ";" + j;
                            }
                        }
                        for (int i = firstTabRow; i <= lastTabRow; i++)
                        {
                            for (int j = 0; j < array.GetLength(1); j++)
                            {
                                // Candidate positions use the same page-relative formula as the
                                // layout passes.
                                tempVector = new Vector3(-222.5f * rootScale + 89 * j * rootScale, 178 * rootScale - 89 * rootScale * (i - 1), 0);

                                if (category == 1)
                                {
                                    tempVector = new Vector3(-222.5f * rootScale + 89 * j * rootScale, 178 * rootScale - 89 * rootScale * (i - 1), 0);
                                }
                                if (category == 2)
                                {
                                    tempVector = new Vector3(-222.5f * rootScale + 89 * j * rootScale, 178 * rootScale - 89 * rootScale * (i - 1 - 5), 0);
                                }
                                if (category == 3)
                                {
                                    tempVector = new Vector3(-222.5f * rootScale + 89 * j * rootScale, 178 * rootScale - 89 * rootScale * (i - 1 - 10), 0);
                                }
                                
                                if (array[i, j] == null && Vector3.Distance(tempVector, currentDrag.transform.position) < bestDistance)
                                {
                                    bestIJ = new Vector2(i,j);
                                    bestVector = tempVector;
                                    bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
                                    if (inventoryPane.activeSelf)
                                    {
                                        currentDrag.transform.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                                    }
                                    if (storagePane.activeSelf)
                                    {
                                        currentDrag.transform.parent = inventoryWindow.transform.Find("StoragePane/Background");
                                    }
                                    currentDrag.transform.GetChild(0).name = i + ";" + j;
                                }
                            }
                        }
                        
                        // The delete slot exists only in the inventory pane, at (-222.5 - 133.5,
                        // -178) times rootScale, which is (-356, -178) at scale 1. Dropping within
                        // 0.1 units of it discards every unit of any item except Rock.
                        if (inventoryPane.activeSelf)
                        {
                            tempVector = new Vector3(-222.5f * rootScale - 89 * rootScale * 1.5f, -178 * rootScale - 89 * rootScale * 0, 0);
                            if (!currentDrag.name.Equals("Rock") && Vector3.Distance(tempVector, currentDrag.transform.position) < 0.1f)
                            {
                                bestIJ = new Vector2(-1,-1);
                                bestVector = tempVector;
                                bestDistance = Vector3.Distance(tempVector, currentDrag.transform.position);
                                currentDrag.transform.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                            }

                            if ((int)bestIJ.x == -1 && (int)bestIJ.y == -1)
                            {
                                // Discarding zeroes the count, frees the cell, destroys the icon,
                                // clears the selection and the ghost, and strips the matching
                                // weapon, or all revolver ammo, from vp_Inventory.
                                Item item = items[currentDrag.name];
                                item.units = 0;
                                item.uiLabel.text = "0";

                                tempVector = FindStringInArray(inventoryList, currentDrag.name);
                                inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

                                if (inventory.transform.Find("Items/" + currentDrag.name))
                                {
                                    Destroy(inventory.transform.Find("Items/" + currentDrag.name).gameObject);
                                }
                                else
                                {
                                    if (inventoryWindow.transform.Find("InventoryPane/Background/" + currentDrag.name))
                                    {
                                        Destroy(inventoryWindow.transform.Find("InventoryPane/Background/" + currentDrag.name).gameObject);
                                    }
                                }
                                if (currentItem && currentItem.name.Equals(currentDrag.name))
                                {
                                    currentItem = null;
                                    cursor.SetActive(false);
                                }
                                if (currentPlaceableTransform && currentPlaceableTransform.name.Contains(currentDrag.name))
                                {
                                    Destroy(currentPlaceableTransform.gameObject);
                                    currentPlaceableTransform = null;
                                    currentPlaceableTransformIndex = -1;
                                }
                                // The current weapon is compared with the item name with spaces
                                // removed, for example "Stone Hatchet" against "StoneHatchet".
                                if (m_Player.CurrentWeaponName.Get().Equals(currentDrag.name.Replace(" ", string.Empty)))
                                {
                                    m_Player.SetWeapon.TryStart(0);

                                    foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                                    {
                                        vp_ItemType weaponType = weapon.GetItemType();
                                        if (weaponType == null)
                                            continue;
                                        if (string.IsNullOrEmpty(weapon.name))
                                            continue;
                                        if (currentDrag.name.Equals(weaponType.name))
                                        {
                                            // The revolver is removed as a unit bank; other
                                            // weapons are removed as plain items.
                                            if (currentDrag.name.Equals("Revolver"))
                                            {
                                                m_Inventory.TryRemoveUnitBank(m_Inventory.GetItem(weaponType.name) as vp_UnitBankInstance);
                                            }
                                            else
                                            {
                                                m_Inventory.TryRemoveItem(m_Inventory.GetItem(weaponType.name));
                                            }
                                            break;
                                        }
                                    }
                                }
                                if (currentDrag.name.Equals("Revolver Ammo"))
                                {
                                    m_Inventory.TryRemoveUnits(revolverAmmo, m_Inventory.GetUnitCount(revolverAmmo));
                                }
                                currentDrag = null;
                                dragPoint = Vector2.zero;
                                return;
                            }
                        }

                        // If no empty cell was nearer than 999 units, bestVector is still zero and
                        // bestIJ is still the old cell.
                        currentDrag.transform.position = bestVector;
                        // Icons dropped into the window are drawn at 1.8 scale and stop being a
                        // ghost or a drawn weapon; icons dropped into the hotbar return to scale
                        // 1.
                        if ((int)bestIJ.x != 0)
                        {
                            currentDrag.transform.localScale = new Vector3(1.8f, 1.8f, 1);
                            if (currentPlaceableTransform && currentPlaceableTransform.name.Contains(currentDrag.name))
                            {
                                Destroy(currentPlaceableTransform.gameObject);
                                currentPlaceableTransform = null;
                                currentPlaceableTransformIndex = -1;
                            }
                            if (m_Player.CurrentWeaponName.Get().Equals(currentDrag.name.Replace(" ", string.Empty)))
                            {
                                m_Player.SetWeapon.TryStart(0);
                            }
                        }
                        else
                        {
                            currentDrag.transform.localScale = new Vector3(1, 1, 1);
                        }

                        // Only the inventory pane updates the grid. A drop while the storage pane
                        // shows moves the icon but leaves inventoryList unchanged.
                        if (inventoryPane.activeSelf)
                        {
                            // The old cell is cleared before the new one is written, so an item
                            // that stays in its cell (bestIJ equals oldIJ) keeps it.
                            inventoryList[(int)oldIJ.x, (int)oldIJ.y] = null;
                            inventoryList[(int)bestIJ.x, (int)bestIJ.y] = currentDrag.name;
                        }

                        // Moving the selected item to another row deselects it; moving it along
                        // the hotbar carries the cursor with it.
                        if (currentDrag.Equals(currentItem) && (int)bestIJ.x != (int)oldIJ.x)
                        {
                            currentItem = null;
                            cursor.SetActive(false);
                        }
                        if (currentDrag.Equals(currentItem) && (int)bestIJ.x == 0 && (int)oldIJ.x == 0)
                        {
                            tempVector = new Vector3(currentDrag.transform.position.x,currentDrag.transform.position.y, 0);
                            cursor.transform.position = tempVector;
                        }
                    }
                }
                currentDrag = null;
                dragPoint = Vector2.zero;
            }
        }
        if (Input.touchCount > 0)
        {
            // While the window is open, the dragged icon follows the finger at the grab offset and
            // is enlarged to 1.4 scale.
            if (Input.GetTouch(0).phase == TouchPhase.Moved && inventoryWindow.activeSelf)
            {
                tempVector = m_Camera.ScreenToWorldPoint(Input.GetTouch(0).position);
                if (currentDrag)
                {
                    currentDrag.transform.position = new Vector3(tempVector.x - dragPoint.x, tempVector.y - dragPoint.y, 0);
                    if (currentDrag.transform.localScale.x != 1.4f)
                    {
                        currentDrag.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes each occupied cell as "row;column;name;units;condition", joined by "|", to the
    /// Inventory key of ObscuredPrefs; for example "0;2;Torch;3;0.75|1;0;Wood;120;1". Counts over
    /// 999 are written as 10. Cutting the trailing "|" needs at least one occupied cell: with none
    /// the string is empty and Remove(-1) throws.
    /// </summary>
    public void Save()
    {
        string saveString = string.Empty;

        for (int x = 0; x < inventoryList.GetLength(0); x++)
        {
            for (int y = 0; y < inventoryList.GetLength(1); y++)
            {
                if (inventoryList[x, y] != null)
                {
                    saveString += x + ";" + y + ";" + inventoryList[x, y] + ";" + ((int)items[inventoryList[x, y]].units <= 999 ? "" + items[inventoryList[x, y]].units : "10") + ";" + items[inventoryList[x, y]].condition + "|";
                }
            }
        }
        saveString = saveString.Remove(saveString.Length - 1);
        
        ObscuredPrefs.SetString("Inventory", saveString);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Rebuilds grid cells, counts and icons from the saved string. Every item's count is first set
    /// to 0, so items absent from the save end up empty. Cells and icons are added without clearing
    /// existing ones, so Load expects an empty grid, as in Start. Each record needs five fields and
    /// a catalog name; otherwise parsing or the lookup throws.
    /// </summary>
    public void Load()
    {
        foreach (KeyValuePair<string, Item> entry in items)
        {
            if (entry.Value.units > 0)
            {
                entry.Value.units = 0;
            }
        }
        
        if (ObscuredPrefs.HasKey("Inventory"))
        {
            string[] lines = ObscuredPrefs.GetString("Inventory").Split('|');
            foreach (string line in lines)
            {
                string[] detail = line.Split(';');
                // A saved "Wooden Stair" is read as "Wooden Stairway", the catalog key.
                if (detail[2].Equals("Wooden Stair"))
                {
                    detail[2] = "Wooden Stairway";
                }
                // Counts over 999 are loaded as 10, matching Save.
                if (int.Parse(detail[3]) > 999)
                {
                    detail[3] = "10";
                }
                int x = int.Parse(detail[0]);
                int y = int.Parse(detail[1]);
                inventoryList[x, y] = detail[2];
                
                items[detail[2]].units = int.Parse(detail[3]);
                // A saved condition of 0 is loaded as full condition 1.
                items[detail[2]].condition = float.Parse(detail[4]) == 0 ? 1 : float.Parse(detail[4]);

                GameObject itemVisual = Instantiate(itemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                itemVisual.name = detail[2];
                itemVisual.transform.GetComponent<UISprite>().spriteName = detail[2];

                UILabel itemLabel = itemVisual.transform.GetChild(0).GetComponent<UILabel>();

                itemLabel.text = detail[3];
                items[detail[2]].uiLabel = itemLabel;
                items[detail[2]].uiSprite = itemVisual.transform.GetChild(1).GetComponent<UISprite>();
                if (items[detail[2]].capacity == 1)
                {
                    itemLabel.gameObject.SetActive(false);
                }
                itemVisual.transform.GetChild(1).GetComponent<UISprite>().fillAmount = float.Parse(detail[4]);

                if (x == 0)
                {
                    itemVisual.transform.parent = inventory.transform.Find("Items");
                    itemVisual.transform.position = new Vector3(-128 * rootScale + 51 * rootScale * y, 31 * rootScale - 1, 0);
                    itemVisual.transform.localScale = Vector3.one;
                    itemLabel.name = x + ";" + y;
                }

                if (x > 0)
                {
                    itemVisual.transform.parent = inventoryWindow.transform.Find("InventoryPane/Background");
                    itemVisual.transform.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                    itemVisual.transform.localScale = new Vector3(1.8f, 1.8f, 1);
                    itemLabel.name = x + ";" + y;

                    if (x > 0 && x <= 5)
                    {
                        itemVisual.transform.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1), 0);
                    }
                    if (x > 5 && x <= 10)
                    {
                        itemVisual.transform.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 5), 0);
                    }
                    if (x > 10)
                    {
                        itemVisual.transform.position = new Vector3(-222.5f * rootScale + 89 * rootScale * y, 178 * rootScale - 89 * rootScale * (x - 1 - 10), 0);
                    }

                    if (category == 1 && x > 5 || category == 2 && (x <= 5 || x > 10) || category == 3 && x <= 10)
                    {
                        itemVisual.SetActive(false);
                    }
                    else
                    {
                        itemVisual.SetActive(true);
                    }
                }

                // Ammo and weapons are given to vp_Inventory as in the fresh-start path of Start.
                if (detail[2].Equals("Revolver Ammo"))
                {
                    m_Inventory.TryGiveUnits(revolverAmmo, int.Parse(detail[3]));

                }
                foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                {
                    vp_ItemType weaponType = weapon.GetItemType();
                    if (weaponType == null)
                        continue;
                    if (string.IsNullOrEmpty(weapon.name))
                        continue;
                    if (detail[2].Equals(weaponType.name))
                    {
                        m_Inventory.TryGiveItem(weaponType, 0);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spoils meat that has an icon. Raw meat loses 0.025 condition per call, about 40 calls per
    /// unit (30 minutes at the 45-second interval). Cooked meat loses 0.0125, about 80 calls. At 0
    /// or below, condition resets to 1 and one unit is lost; losing the last unit frees the cell
    /// and removes the icon and the selection.
    /// </summary>
    public void DecreaseFood()
    {
        Item item = items["Raw Meat"];
        // Only meat whose icon has been created spoils here.
        if (item.uiSprite != null)
        {
            item.condition = item.condition - 0.025f;
            item.uiSprite.GetComponent<UISprite>().fillAmount = item.condition;
            if (item.condition <= 0)
            {
                item.condition = 1;
                item.uiSprite.GetComponent<UISprite>().fillAmount = item.condition;
                item.units = item.units - 1;
                item.uiLabel.text = item.units.ToString();
                if (item.units == 0)
                {
                    tempVector = FindStringInArray(inventoryList, "Raw Meat");
                    inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

                    if (inventory.transform.Find("Items/" + "Raw Meat"))
                    {
                        item.uiLabel = null;
                        Destroy(inventory.transform.Find("Items/" + "Raw Meat").gameObject);
                    }
                    else if (inventoryWindow.transform.Find("InventoryPane/Background/" + "Raw Meat"))
                    {
                        item.uiLabel = null;
                        Destroy(inventoryWindow.transform.Find("InventoryPane/Background/" + "Raw Meat").gameObject);
                    }
                    if (currentItem && currentItem.name.Equals("Raw Meat"))
                    {
                        currentItem = null;
                        cursor.SetActive(false);
                    }
                }
            }
        }

        item = items["Cooked Meat"];
        if (item.uiSprite != null)
        {
            item.condition = item.condition - 0.0125f;
            item.uiSprite.GetComponent<UISprite>().fillAmount = item.condition;
            if (item.condition <= 0)
            {
                item.condition = 1;
                item.uiSprite.GetComponent<UISprite>().fillAmount = item.condition;
                item.units = item.units - 1;
                item.uiLabel.text = item.units.ToString();
                if (item.units == 0)
                {
                    tempVector = FindStringInArray(inventoryList, "Cooked Meat");
                    inventoryList[(int)tempVector.x, (int)tempVector.y] = null;

                    if (inventory.transform.Find("Items/" + "Cooked Meat"))
                    {
                        item.uiLabel = null;
                        Destroy(inventory.transform.Find("Items/" + "Cooked Meat").gameObject);
                    }
                    else if (inventoryWindow.transform.Find("InventoryPane/Background/" + "Cooked Meat"))
                    {
                        item.uiLabel = null;
                        Destroy(inventoryWindow.transform.Find("InventoryPane/Background/" + "Cooked Meat").gameObject);
                    }

                    if (currentItem && currentItem.name.Equals("Cooked Meat"))
                    {
                        foodHelper.SetActive(false);
                        currentItem = null;
                        cursor.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wears the selected item, except Rock, by 0.005 per call. At 0 a unit is lost and condition
    /// returns to 1. Losing the last unit frees the cell and destroys the hotbar icon, and if the
    /// item is the equipped weapon it is holstered and removed from vp_Inventory. The selected item
    /// must have an icon, since uiSprite is used directly.
    /// </summary>
    public void DecreaseCondition()
    {
        if (currentItem && !currentItem.name.Equals("Rock"))
        {
            Item item = items[currentItem.name];
            item.condition = item.condition - 0.005f;
            item.uiSprite.GetComponent<UISprite>().fillAmount = item.condition;
            if (item.condition <= 0)
            {
                item.condition = 1;
                item.uiSprite.GetComponent<UISprite>().fillAmount = item.condition;
                item.units = item.units - 1;
                item.uiLabel.text = item.units.ToString();
                if (item.units == 0)
                {
                    tempVector = FindStringInArray(inventoryList, currentItem.name);
                    inventoryList[(int)tempVector.x, (int)tempVector.y] = null;
                    
                    if (inventory.transform.Find("Items/" + currentItem.name))
                    {
                        item.uiLabel = null;
                        Destroy(inventory.transform.Find("Items/" + currentItem.name).gameObject);
                    }

                    if (m_Player.CurrentWeaponName.Get().Equals(currentItem.name.Replace(" ", string.Empty)))
                    {
                        m_Player.SetWeapon.TryStart(0);

                        foreach (vp_ItemIdentifier weapon in m_WeaponItems)
                        {
                            vp_ItemType weaponType = weapon.GetItemType();
                            if (weaponType == null)
                                continue;
                            if (string.IsNullOrEmpty(weapon.name))
                                continue;
                            if (currentItem.name.Equals(weaponType.name))
                            {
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
    /// Drops the player back onto terrain. A ray goes straight down from height 100 for 250 units,
    /// covering surfaces between y = 100 and y = -150, against the Terrain layer only, and the
    /// player is placed 0.1 above the hit. With no hit, the player does not move.
    /// </summary>
    public void ZRestore()
    {
        Vector3 aboveHead = m_Player.Position.Get();
        aboveHead.y = 100f;
        if (Physics.Raycast(aboveHead, Vector3.down, out hit, 250f, 1 << LayerMask.NameToLayer("Terrain")))
        {
            m_Player.Position.Set(new Vector3(hit.point.x, hit.point.y + 0.1f, hit.point.z));
        }
    }

    /// <summary>
    /// Non-generic comparer for Array.Sort that orders RaycastHit values by distance, nearest
    /// first, unboxing each hit from object.
    /// </summary>
    private class RaycastSorter : IComparer
    {
        public int Compare(System.Object a, System.Object b)
        {
            RaycastHit rayHitA = (RaycastHit)a;
            RaycastHit rayHitB = (RaycastHit)b;
            return rayHitA.distance.CompareTo(rayHitB.distance);
        }
    }
}
