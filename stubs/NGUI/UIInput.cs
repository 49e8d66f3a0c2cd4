// Stand-in for NGUI (UI widgets): UIInput; not the real library, it holds the typed text and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text field. Before it has started, setting value only records it; after that, onChange runs
/// each time the text changes. Unlike the other controls, and as in NGUI, starting does not run
/// onChange (the crafting screen relies on it: its units field's handler needs a recipe chosen
/// first).
/// </summary>
public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	bool mStarted;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null)
				value = "";
			if (mValue == value)
				return;
			mValue = value;
			if (mStarted)
				EventDelegate.Execute(onChange);
		}
	}

	void Start()
	{
		mStarted = true;
	}
}
