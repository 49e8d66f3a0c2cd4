// Stand-in for the UFPS first-person framework (vp_*): the item types and item instances of the inventory; not the real library.
using System;

/// <summary>A kind of item (an asset in UFPS). Its name is the item's name, e.g. "Stone Hatchet".</summary>
public class vp_ItemType : UnityEngine.Object
{
}

/// <summary>A kind of unit counted in the inventory, e.g. "Revolver Ammo".</summary>
public class vp_UnitType : vp_ItemType
{
}

/// <summary>A kind of item that holds units (a weapon with a clip, e.g. the Revolver): up to Capacity units of type Unit.</summary>
public class vp_UnitBankType : vp_ItemType
{
	public vp_UnitType Unit;
	public int Capacity;
}

/// <summary>One item held in a vp_Inventory.</summary>
[Serializable]
public class vp_ItemInstance
{
	public vp_ItemType Type;
	public int ID;

	public vp_ItemInstance(vp_ItemType type, int id)
	{
		Type = type;
		ID = id;
	}
}

/// <summary>One item of a vp_UnitBankType held in a vp_Inventory, with the units it holds.</summary>
[Serializable]
public class vp_UnitBankInstance : vp_ItemInstance
{
	public int Count;

	public vp_UnitBankInstance(vp_ItemType type, int id) : base(type, id)
	{
	}
}
