/*
 * Holds one inventory item's data: its category number, stack count and capacity, placement and
 * use flags, wear, UI widgets and an optional crafting recipe. Six constructor overloads fill all
 * fields except the UI widgets. Any argument an overload lacks gets the same default as in the
 * others, so callers pick the overload that matches the data they have.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Item
{
	public int category;
	public bool placeable;
	public string applicable;
	/// <summary>
	/// ObscuredInt keeps the stack count encoded in memory and converts implicitly to and from int,
	/// so it reads like a plain count.
	/// </summary>
	public ObscuredInt units;
	public int capacity;
	/// <summary>
	/// Every constructor starts this at 1.0, and none takes it as an argument.
	/// </summary>
	public float condition;

	public UILabel uiLabel;
	public UISprite uiSprite;

	// Craft
	public string[] itemsNeeded;
	/// <summary>
	/// Both recipe arrays are stored as given, sharing the caller's references, and nothing checks
	/// that their lengths agree. The overloads without recipe arguments leave them null.
	/// </summary>
	public int[] unitsNeeded;
	public int unitsProduced;
	public float timeNeeded;

	public Item(int category, ObscuredInt units, int capacity)
	{
		this.category = category;
		this.placeable = false;
		this.applicable = string.Empty;
		this.units = units;
		this.capacity = capacity;
		this.condition = 1.0f;
		this.itemsNeeded = null;
		this.unitsNeeded = null;
		this.unitsProduced = 1;
		this.timeNeeded = 10.0f;
	}
	
	public Item(int category, ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, float timeNeeded)
	{
		this.category = category;
		this.placeable = false;
		this.applicable = string.Empty;
		this.units = units;
		this.capacity = capacity;
		this.condition = 1.0f;
		this.itemsNeeded = itemsNeeded;
		this.unitsNeeded = unitsNeeded;
		this.unitsProduced = 1;
		this.timeNeeded = timeNeeded;
	}
	
	/// <summary>
	/// Only this overload lets the output per craft differ from 1.
	/// </summary>
	public Item(int category, ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, int unitsProduced, float timeNeeded)
	{
		this.category = category;
		this.placeable = false;
		this.applicable = string.Empty;
		this.units = units;
		this.capacity = capacity;
		this.condition = 1.0f;
		this.itemsNeeded = itemsNeeded;
		this.unitsNeeded = unitsNeeded;
		this.unitsProduced = unitsProduced;
		this.timeNeeded = timeNeeded;
	}

	public Item(int category, bool placeable, ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, float timeNeeded)
	{
		this.category = category;
		this.placeable = placeable;
		this.applicable = string.Empty;
		this.units = units;
		this.capacity = capacity;
		this.condition = 1.0f;
		this.itemsNeeded = itemsNeeded;
		this.unitsNeeded = unitsNeeded;
		this.unitsProduced = 1;
		this.timeNeeded = timeNeeded;
	}

	public Item(int category, string applicable, ObscuredInt units, int capacity)
	{
		this.category = category;
		this.placeable = false;
		this.applicable = applicable;
		this.units = units;
		this.capacity = capacity;
		this.condition = 1.0f;
		this.itemsNeeded = null;
		this.unitsNeeded = null;
		this.unitsProduced = 1;
		this.timeNeeded = 10.0f;
	}
	
	public Item(int category, string applicable, ObscuredInt units, int capacity, string[] itemsNeeded, int[] unitsNeeded, float timeNeeded)
	{
		this.category = category;
		this.placeable = false;
		this.applicable = applicable;
		this.units = units;
		this.capacity = capacity;
		this.condition = 1.0f;
		this.itemsNeeded = itemsNeeded;
		this.unitsNeeded = unitsNeeded;
		this.unitsProduced = 1;
		this.timeNeeded = timeNeeded;
	}
}
