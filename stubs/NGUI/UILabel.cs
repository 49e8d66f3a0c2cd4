// Stand-in for NGUI (UI widgets): UILabel; not the real library, nothing is drawn, it holds what it was given.
using UnityEngine;

/// <summary>A text widget: holds its text; its colour is not kept.</summary>
public class UILabel : MonoBehaviour
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Color color { set { } }
}
