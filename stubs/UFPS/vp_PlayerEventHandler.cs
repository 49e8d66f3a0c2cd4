// Stand-in for the UFPS first-person framework (vp_*): vp_PlayerEventHandler and vp_FPPlayerEventHandler, the player's events; not the real library.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// The player's events, on the player object. Values (Health, Position, ...) are read and written
/// through vp_Value; activities (Reload, Run, Climb, SetWeapon) start and stop; SetWeaponByName is
/// an attempt. As in UFPS, the components of the player bind to the events by method name: when an
/// activity X starts or stops, the methods OnStart_X / OnStop_X of every enabled MonoBehaviour on
/// the player and its active children are called (so the reloader of the wielded weapon gets
/// OnStart_Reload, and put-away weapons, being inactive, get nothing). TryAttempt(name) calls their
/// OnAttempt_name methods.
///
/// Weapons are the children of the player's vp_FPCamera that hold a vp_Weapon, numbered from 1 in
/// the order of their names (UFPS). The wielded weapon is active, the others inactive; in its first
/// Update the handler puts away every weapon not wielded (UFPS does the same), so weapon objects
/// should be active when the level starts. Switching is immediate: SetWeapon starts and stops at
/// once.
/// </summary>
public class vp_PlayerEventHandler : MonoBehaviour
{
	// The player's condition.
	public vp_Value<float> Health;
	public vp_Value<float> Stamina;
	public vp_Value<float> Mind;
	public vp_Value<float> Thirst;
	public vp_Value<float> Hunger;
	public vp_Value<float> Radiation;
	public vp_Value<float> Armor;
	public vp_Value<bool> Bleeding;
	public vp_Value<bool> ComfortCold;
	public vp_Value<int[]> Protection;

	// The player's position is its transform's.
	public vp_Value<Vector3> Position;

	// The wielded weapon's object name ("" when none). When its vp_ItemIdentifier's type is a
	// vp_UnitBankType (the Revolver), the ammo count is the units loaded in its unit bank in the
	// player's vp_Inventory and the clip count the spare units of the bank type's Unit held there;
	// otherwise both are 0 (UFPS).
	public vp_Value<string> CurrentWeaponName;
	public vp_Value<int> CurrentWeaponAmmoCount;
	public vp_Value<int> CurrentWeaponClipCount;

	public vp_Activity Reload;
	public vp_Activity Run;
	public vp_Activity Climb;
	public vp_Activity<int> SetWeapon;
	public vp_Attempt<string> SetWeaponByName;

	readonly List<vp_Activity> m_Activities = new List<vp_Activity>();
	vp_FPCamera m_FPCamera;
	vp_Weapon m_CurrentWeapon;
	bool m_WeaponsReady;

	static readonly Dictionary<string, MethodInfo> s_Bound = new Dictionary<string, MethodInfo>();

	public vp_PlayerEventHandler()
	{
		Health = new vp_Value<float>(100f);
		Stamina = new vp_Value<float>(100f);
		Mind = new vp_Value<float>(100f);
		Thirst = new vp_Value<float>(100f);
		Hunger = new vp_Value<float>(100f);
		Radiation = new vp_Value<float>(0f);
		Armor = new vp_Value<float>(0f);
		Bleeding = new vp_Value<bool>(false);
		ComfortCold = new vp_Value<bool>(false);
		Protection = new vp_Value<int[]>(new int[5]);

		Position = new vp_Value<Vector3>(
			delegate() { return transform.position; },
			delegate(Vector3 v) { transform.position = v; });

		CurrentWeaponName = new vp_Value<string>("");
		CurrentWeaponAmmoCount = new vp_Value<int>(
			delegate() { vp_UnitBankInstance bank = CurrentBank(); return bank != null ? bank.Count : 0; },
			delegate(int v) { vp_UnitBankInstance bank = CurrentBank(); if (bank != null) bank.Count = v; });
		CurrentWeaponClipCount = new vp_Value<int>(
			delegate() { vp_UnitBankType type = CurrentBankType(); vp_Inventory inventory = Inventory(); return type != null && inventory != null ? inventory.GetUnitCount(type.Unit) : 0; },
			delegate(int v) { });		// read-only in UFPS

		// A reload needs a wielded weapon with spare units for it (UFPS: CanStart_Reload of the weapon
		// handler). When it stops, the inventory fills the weapon's unit bank from the spare units,
		// before the components' OnStop_Reload run.
		Reload = Bind(new vp_Activity("Reload"));
		Reload.m_CanStart = delegate() { return !string.IsNullOrEmpty(CurrentWeaponName.Get()) && CurrentWeaponClipCount.Get() > 0; };
		Reload.m_OnStopping = delegate() { vp_UnitBankInstance bank = CurrentBank(); if (bank != null) Inventory().TryReload(bank); };
		Run = Bind(new vp_Activity("Run"));
		Climb = Bind(new vp_Activity("Climb"));

		SetWeapon = Bind(new vp_Activity<int>("SetWeapon"));
		SetWeapon.m_CanStartWith = delegate(int index) { return index >= 0 && index <= Weapons().Count; };
		SetWeapon.m_OnStarted = delegate() {
			List<vp_Weapon> weapons = Weapons();
			int index = SetWeapon.Argument;
			Wield(index >= 1 && index <= weapons.Count ? weapons[index - 1] : null);
			SetWeapon.Stop();
		};

		SetWeaponByName = new vp_Attempt<string>(delegate(string weaponName) {
			List<vp_Weapon> weapons = Weapons();
			for (int i = 0; i < weapons.Count; i++)
				if (weapons[i].name == weaponName)
					return SetWeapon.TryStart(i + 1);
			return false;
		});
	}

	T Bind<T>(T activity) where T : vp_Activity
	{
		activity.m_Handler = this;
		m_Activities.Add(activity);
		return activity;
	}

	/// <summary>
	/// Host entry: the attempt of that name (e.g. "AutoReload"). Calls every bound OnAttempt_name
	/// method; true if any of them answered true.
	/// </summary>
	public bool TryAttempt(string name)
	{
		return CallBound("OnAttempt_" + name, false, null);
	}

	protected virtual void Update()
	{
		if (!m_WeaponsReady)
			Wield(m_CurrentWeapon);

		float deltaTime = Time.deltaTime;
		foreach (vp_Activity activity in m_Activities.ToArray())
			activity.Tick(deltaTime);
	}

	// The weapons under the player's camera, in the order of their names.
	List<vp_Weapon> Weapons()
	{
		List<vp_Weapon> list = new List<vp_Weapon>();
		if (m_FPCamera == null)
			m_FPCamera = GetComponentInChildren<vp_FPCamera>();
		if (m_FPCamera == null)
			return list;
		Transform cam = m_FPCamera.transform;
		for (int i = 0; i < cam.childCount; i++) {
			vp_Weapon weapon = cam.GetChild(i).GetComponent<vp_Weapon>();
			if (weapon != null)
				list.Add(weapon);
		}
		list.Sort(delegate(vp_Weapon a, vp_Weapon b) { return string.CompareOrdinal(a.name, b.name); });
		return list;
	}

	vp_Inventory Inventory()
	{
		return GetComponent<vp_Inventory>();
	}

	// The wielded weapon's item type when it is a unit bank type, else null.
	vp_UnitBankType CurrentBankType()
	{
		if (m_CurrentWeapon == null)
			return null;
		vp_ItemIdentifier identifier = m_CurrentWeapon.GetComponent<vp_ItemIdentifier>();
		return identifier != null ? identifier.GetItemType() as vp_UnitBankType : null;
	}

	// The unit bank of the wielded weapon's type held in the player's inventory (UFPS: the current
	// weapon's instance), or null.
	vp_UnitBankInstance CurrentBank()
	{
		vp_UnitBankType type = CurrentBankType();
		vp_Inventory inventory = Inventory();
		if (type == null || inventory == null)
			return null;
		foreach (vp_ItemInstance item in inventory.ItemInstances)
			if ((object)item.Type == (object)type && item is vp_UnitBankInstance)
				return (vp_UnitBankInstance)item;
		return null;
	}

	// Wields that weapon (none: null) and puts the others away. A reload under way ends first, so the
	// weapon that started it also finishes it.
	void Wield(vp_Weapon weapon)
	{
		m_WeaponsReady = true;
		if (Reload.Active && weapon != m_CurrentWeapon)
			Reload.Stop();
		foreach (vp_Weapon other in Weapons())
			if (other != weapon && other.gameObject.activeSelf)
				other.gameObject.SetActive(false);
		if (weapon != null && !weapon.gameObject.activeSelf)
			weapon.gameObject.SetActive(true);
		m_CurrentWeapon = weapon;
		CurrentWeaponName.Set(weapon != null ? weapon.name : "");
	}

	// Calls methodName on every enabled MonoBehaviour of the player and its active children that has
	// it (with the argument when the method takes one). True if any returned true.
	internal bool CallBound(string methodName, bool hasArgument, object argument)
	{
		bool any = false;
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) {
			if (mb == null || !mb.enabled || !mb.gameObject.activeInHierarchy)
				continue;
			MethodInfo method = BoundMethod(mb.GetType(), methodName, hasArgument ? argument : null, hasArgument);
			if (method == null)
				continue;
			object[] args = method.GetParameters().Length == 1 ? new object[] { argument } : null;
			object result = null;
			try {
				result = method.Invoke(mb, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
			}
			if (result is bool && (bool)result)
				any = true;
		}
		return any;
	}

	// The most derived method of that name, private ones included, taking nothing or (when there is
	// an argument) the argument.
	static MethodInfo BoundMethod(Type type, string name, object argument, bool hasArgument)
	{
		string key = type.FullName + "|" + name + "|" + (hasArgument && argument != null ? argument.GetType().FullName : "-");
		MethodInfo found;
		if (s_Bound.TryGetValue(key, out found))
			return found;
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name != name || m.ContainsGenericParameters)
					continue;
				ParameterInfo[] info = m.GetParameters();
				if (info.Length == 0 || (hasArgument && info.Length == 1 && (argument == null ? !info[0].ParameterType.IsValueType : info[0].ParameterType.IsInstanceOfType(argument)))) {
					found = m;
					break;
				}
			}
		}
		s_Bound[key] = found;
		return found;
	}
}

/// <summary>The first-person player's event handler: the same events.</summary>
public class vp_FPPlayerEventHandler : vp_PlayerEventHandler
{
}
