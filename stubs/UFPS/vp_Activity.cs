// Stand-in for the UFPS first-person framework (vp_*): vp_Activity, a player event that starts and stops; not the real library.
using System;

/// <summary>
/// Something the player does for a while (Reload, Run, Climb, SetWeapon). TryStart refuses when it
/// is already active; otherwise it becomes active and runs the OnStart_&lt;name&gt; methods bound by
/// the player's event handler. It stops (running the OnStop_&lt;name&gt; methods) when Stop is called
/// or, when AutoDuration is above 0, by itself AutoDuration seconds after it started (counted by
/// the handler's Update in game time). AutoDuration is read after the start methods have run, so
/// they may set it (as vp_FPWeaponReloader does).
/// </summary>
public class vp_Activity
{
	public float AutoDuration;

	internal readonly string m_Name;
	internal vp_PlayerEventHandler m_Handler;
	internal Func<bool> m_CanStart;		// the handler's own condition, if any
	internal Action m_OnStarted;		// the handler's own work once the bound start methods have run
	internal Action m_OnStopping;		// the handler's own work before the bound stop methods run

	bool m_Active;
	bool m_AutoStop;
	float m_TimeLeft;

	public vp_Activity(string name)
	{
		m_Name = name;
	}

	public bool Active
	{
		get { return m_Active; }
	}

	/// <summary>False when already active or not allowed; with startIfAllowed false it only tells whether it could start (UFPS).</summary>
	public bool TryStart(bool startIfAllowed)
	{
		if (m_Active)
			return false;
		if (m_CanStart != null && !m_CanStart())
			return false;
		if (startIfAllowed)
			Begin();
		return true;
	}

	public void Stop()
	{
		if (!m_Active)
			return;
		m_Active = false;
		m_AutoStop = false;
		if (m_OnStopping != null)
			m_OnStopping();
		if (m_Handler != null)
			m_Handler.CallBound("OnStop_" + m_Name, HasArgument, ArgumentObject);
	}

	void Begin()
	{
		m_Active = true;
		m_AutoStop = false;
		if (m_Handler != null)
			m_Handler.CallBound("OnStart_" + m_Name, HasArgument, ArgumentObject);
		if (m_Active && m_OnStarted != null)
			m_OnStarted();
		if (m_Active && AutoDuration > 0f) {
			m_AutoStop = true;
			m_TimeLeft = AutoDuration;
		}
	}

	// Called by the handler each frame with the game time that passed.
	internal void Tick(float deltaTime)
	{
		if (!m_Active || !m_AutoStop)
			return;
		m_TimeLeft -= deltaTime;
		if (m_TimeLeft <= 0.00001f)
			Stop();
	}

	internal virtual bool HasArgument { get { return false; } }
	internal virtual object ArgumentObject { get { return null; } }
}

/// <summary>An activity started with an argument (SetWeapon: the weapon's number, 0 = none).</summary>
public class vp_Activity<V> : vp_Activity
{
	public V Argument;

	internal Func<V, bool> m_CanStartWith;	// the handler's own condition on the argument, if any

	public vp_Activity(string name) : base(name)
	{
	}

	public bool TryStart(V argument)
	{
		if (Active)
			return false;
		if (m_CanStartWith != null && !m_CanStartWith(argument))
			return false;
		Argument = argument;
		return base.TryStart(true);
	}

	internal override bool HasArgument { get { return true; } }
	internal override object ArgumentObject { get { return Argument; } }
}
