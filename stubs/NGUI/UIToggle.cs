// Stand-in for NGUI (UI widgets): UIToggle; not the real library, it holds its state and runs onChange when the state changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A check box or, with a group number other than 0, one option of a group. Before the toggle has
/// started, setting value only records it; in Start onChange runs once with the recorded value (as
/// NGUI does); after that, onChange runs each time the value changes. A toggle set on turns off the
/// other toggles of its group in the scene (each of those runs its own onChange). Setting value off
/// is always obeyed (the scripts switch a tab off and on again to refresh it); only Click keeps an
/// option of a group on, as NGUI does for the player's clicks.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public int group = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive = false;
	bool mStarted;

	public bool value
	{
		get { return mIsActive; }
		set { Set(value); }
	}

	/// <summary>
	/// Host entry: the player clicks the toggle (NGUI's OnClick). Nothing happens when the component
	/// is disabled or its object inactive; a toggle of a group that is on stays on (choosing another
	/// option is what turns it off); otherwise the value flips. True when the value changed.
	/// </summary>
	public bool Click()
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return false;
		if (group != 0 && mIsActive)
			return false;
		value = !mIsActive;
		return true;
	}

	void Start()
	{
		mStarted = true;
		// NGUI: the recorded state is applied as a change, so onChange runs once.
		bool state = mIsActive;
		mIsActive = !state;
		Set(state);
	}

	void Set(bool state)
	{
		if (!mStarted) {
			mIsActive = state;
			return;
		}
		if (mIsActive == state)
			return;

		if (state && group != 0) {
			foreach (UIToggle other in Object.FindObjectsOfType<UIToggle>())
				if (other != this && other.group == group)
					other.Set(false);
		}

		mIsActive = state;
		EventDelegate.Execute(onChange);
	}
}
