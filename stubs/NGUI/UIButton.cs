// Stand-in for NGUI (UI widgets): UIButton; not the real library, a click runs its onClick list of EventDelegates.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button. Click() (the host's entry: the player pressed it) runs onClick, unless the button is
/// not enabled (isEnabled false, or the component disabled) or its object is not active.
/// </summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mIsEnabled = true;
	[SerializeField] Color mDefaultColor = Color.white;
	[SerializeField] Color mDisabledColor = Color.grey;

	/// <summary>NGUI: false when the component is disabled; setting it does not touch the component itself.</summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	public Color defaultColor { get { return mDefaultColor; } }
	public Color disabledColor { get { return mDisabledColor; } }

	/// <summary>Host entry: the player clicks the button. True when onClick ran.</summary>
	public bool Click()
	{
		if (!isEnabled || !gameObject.activeInHierarchy)
			return false;
		EventDelegate.Execute(onClick);
		return true;
	}
}
