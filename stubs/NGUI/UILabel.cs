// Stand-in for NGUI (UI widgets): UILabel; not the real library, nothing is drawn, it holds what it was given.
using UnityEngine;

/// <summary>A text widget: holds its text and colour.</summary>
public class UILabel : MonoBehaviour
{
	[SerializeField] string mText = "";
	[SerializeField] Color mColor = Color.white;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}
}
