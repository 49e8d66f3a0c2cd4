// Stand-in for NGUI (UI widgets): UIPopupList; not the real library, it holds its items and the chosen one and runs onChange when the choice changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list. Before it has started, setting value only records it; in Start a list with no
/// choice takes its first item (as NGUI does) and onChange runs once; after that, onChange runs each
/// time the choice changes.
/// </summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;
	bool mStarted;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			if (mStarted)
				EventDelegate.Execute(onChange);
		}
	}

	void Start()
	{
		mStarted = true;
		if (string.IsNullOrEmpty(mSelectedItem) && items != null && items.Count > 0)
			mSelectedItem = items[0];
		EventDelegate.Execute(onChange);
	}
}
