using UnityEngine;

/// <summary>
/// Holds one item kind's stock and recipe data; every constructor sets condition to 1 and gives any
/// field it does not take a fixed default (placeable false, applicable empty, unitsProduced 1).
/// </summary>
public class Item_
{
	public int category;
	public bool placeable;
	public string applicable;
	/// <summary>
	/// The unit count is kept in the anti-cheat library's ObscuredInt type rather than a plain int.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units;
    public int capacity;
    public float condition;
    public UILabel uiLabel;
    public UISprite uiSprite;
    /// <summary>
    /// Matched to unitsNeeded by index, with the two arrays always assigned together; no
    /// constructor checks that their lengths agree.
    /// </summary>
    public string[] itemsNeeded;
    public int[] unitsNeeded;
    public int unitsProduced;
    public float timeNeeded;

    /// <summary>
    /// Builds an item with no recipe, so both recipe arrays stay null and timeNeeded is the default
    /// 10; code that reads the arrays sees null for such items.
    /// </summary>
    public Item_ (int category, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units, int capacity)
    {
        this.category = category;
        placeable = false;
        applicable = string.Empty;
        this.units = units;
        this.capacity = capacity;
        condition = 1f;
        itemsNeeded = null;
        unitsNeeded = null;
        unitsProduced = 1;
        timeNeeded = 10;
    }

    /// <summary>
    /// Stores the caller's arrays by reference, so later changes the caller makes to them show up
    /// in this item.
    /// </summary>
    public Item_(int category, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, float timeNeeded)
    {
        this.category = category;
        placeable = false;
        applicable = string.Empty;
        this.units = units;
        this.capacity = capacity;
        condition = 1f;
        this.itemsNeeded = itemsNeeded;
        this.unitsNeeded = unitsNeeded;
        unitsProduced = 1;
        this.timeNeeded = timeNeeded;
    }

    /// <summary>
    /// The only overload that sets unitsProduced; the others fix it at 1.
    /// </summary>
    public Item_(int category, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, int unitsProduced, float timeNeeded)
    {
        this.category = category;
        placeable = false;
        applicable = string.Empty;
        this.units = units;
        this.capacity = capacity;
        condition = 1f;
        this.itemsNeeded = itemsNeeded;
        this.unitsNeeded = unitsNeeded;
        this.unitsProduced = unitsProduced;
        this.timeNeeded = timeNeeded;
    }

    /// <summary>
    /// The only overload that sets placeable; the others leave it false.
    /// </summary>
    public Item_(int category, bool placeable, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, float timeNeeded)
    {
        this.category = category;
        this.placeable = placeable;
        applicable = string.Empty;
        this.units = units;
        this.capacity = capacity;
        condition = 1f;
        this.itemsNeeded = itemsNeeded;
        this.unitsNeeded = unitsNeeded;
        unitsProduced = 1;
        this.timeNeeded = timeNeeded;
    }

    /// <summary>
    /// Same defaults as the first constructor, but takes an applicable string in place of
    /// string.Empty.
    /// </summary>
    public Item_(int category, string applicable, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units, int capacity)
    {
        this.category = category;
        placeable = false;
        this.applicable = applicable;
        this.units = units;
        this.capacity = capacity;
        condition = 1f;
        itemsNeeded = null;
        unitsNeeded = null;
        unitsProduced = 1;
        timeNeeded = 10;
    }

    /// <summary>
    /// A recipe overload that also sets applicable, while unitsProduced stays 1 and placeable stays
    /// false.
    /// </summary>
    public Item_(int category, string applicable, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, float timeNeeded)
    {
        this.category = category;
        placeable = false;
        this.applicable = applicable;
        this.units = units;
        this.capacity = capacity;
        condition = 1f;
        this.itemsNeeded = itemsNeeded;
        this.unitsNeeded = unitsNeeded;
        unitsProduced = 1;
        this.timeNeeded = timeNeeded;
    }
}
