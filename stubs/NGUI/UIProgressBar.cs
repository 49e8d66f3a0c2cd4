// Stand-in for NGUI (UI widgets): UIProgressBar and UISlider; not the real library, they hold a value from 0 to 1 and run onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar holding a value from 0 to 1 (values outside are clamped, as in NGUI). Before it has
/// started, setting value only records it; in Start onChange runs once with the recorded value;
/// after that, onChange runs each time the value changes.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;
	bool mStarted;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = value < 0f ? 0f : (value > 1f ? 1f : value);
			if (mValue == v)
				return;
			mValue = v;
			if (mStarted)
				EventDelegate.Execute(onChange);
		}
	}

	protected virtual void Start()
	{
		mStarted = true;
		EventDelegate.Execute(onChange);
	}
}

/// <summary>A progress bar the player can drag: the same value and onChange.</summary>
public class UISlider : UIProgressBar
{
}
