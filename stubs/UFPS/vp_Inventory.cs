// Stand-in for the UFPS first-person framework (vp_*): vp_Inventory; not the real library, it holds item instances and unit counts.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's UFPS inventory: item instances (a vp_UnitBankInstance for a vp_UnitBankType, else
/// a vp_ItemInstance) and a count of units for each vp_UnitType (the spare units, outside any unit
/// bank). No capacity limits, but a unit bank holds at most its type's Capacity.
/// </summary>
public class vp_Inventory : MonoBehaviour
{
	public List<vp_ItemInstance> ItemInstances = new List<vp_ItemInstance>();

	// Unit counts, by type object (not by name).
	readonly Dictionary<vp_UnitType, int> m_Units = new Dictionary<vp_UnitType, int>(ReferenceEqualityComparer.Instance);
	int m_NextID = 1;

	/// <summary>Adds one item of that type. id 0 gives the item a new id of its own (UFPS).</summary>
	public bool TryGiveItem(vp_ItemType type, int id)
	{
		if (type == null)
			return false;
		if (type is vp_UnitType)
			return TryGiveUnits((vp_UnitType)type, 1);
		if (id == 0)
			id = m_NextID++;
		else if (id >= m_NextID)
			m_NextID = id + 1;
		ItemInstances.Add(type is vp_UnitBankType ? new vp_UnitBankInstance(type, id) : new vp_ItemInstance(type, id));
		return true;
	}

	/// <summary>Removes that item. False if it is not held (or is a unit bank: see TryRemoveUnitBank).</summary>
	public bool TryRemoveItem(vp_ItemInstance item)
	{
		if (item == null || item is vp_UnitBankInstance)
			return false;
		return ItemInstances.Remove(item);
	}

	/// <summary>Removes that unit bank item. False if it is not held.</summary>
	public bool TryRemoveUnitBank(vp_UnitBankInstance bank)
	{
		if (bank == null)
			return false;
		return ItemInstances.Remove(bank);
	}

	public bool TryGiveUnits(vp_UnitType type, int amount)
	{
		if (type == null || amount < 0)
			return false;
		m_Units[type] = GetUnitCount(type) + amount;
		return true;
	}

	/// <summary>Removes up to amount units (UFPS: all that are left when there are fewer). False when none were held or amount is not above 0.</summary>
	public bool TryRemoveUnits(vp_UnitType type, int amount)
	{
		int count = GetUnitCount(type);
		if (type == null || count <= 0 || amount <= 0)
			return false;
		m_Units[type] = count > amount ? count - amount : 0;
		return true;
	}

	/// <summary>
	/// Fills that unit bank from the units held of its type's Unit, up to its type's Capacity (UFPS).
	/// False when it is full or there are no units to move.
	/// </summary>
	public bool TryReload(vp_UnitBankInstance bank)
	{
		vp_UnitBankType type = bank != null ? bank.Type as vp_UnitBankType : null;
		if (type == null)
			return false;
		int room = type.Capacity - bank.Count;
		int spare = GetUnitCount(type.Unit);
		int amount = room < spare ? room : spare;
		if (amount <= 0)
			return false;
		TryRemoveUnits(type.Unit, amount);
		bank.Count += amount;
		return true;
	}

	public int GetUnitCount(vp_UnitType type)
	{
		int count;
		if (type != null && m_Units.TryGetValue(type, out count))
			return count;
		return 0;
	}

	/// <summary>True if an item of that type (with that id, unless id is below 0) is held; for a unit type, if any units are.</summary>
	public bool HaveItem(vp_ItemType type, int id = -1)
	{
		if (type == null)
			return false;
		if (type is vp_UnitType)
			return GetUnitCount((vp_UnitType)type) > 0;
		foreach (vp_ItemInstance item in ItemInstances)
			if ((object)item.Type == (object)type && (id < 0 || item.ID == id))
				return true;
		return false;
	}

	/// <summary>The first item held whose type has that name, or null.</summary>
	public vp_ItemInstance GetItem(string name)
	{
		foreach (vp_ItemInstance item in ItemInstances)
			if (item.Type != null && item.Type.name == name)
				return item;
		return null;
	}
}
