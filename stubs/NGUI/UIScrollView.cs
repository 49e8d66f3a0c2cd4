// Stand-in for NGUI (UI widgets): UIScrollView; not the real library, nothing scrolls on screen, it keeps how far it is scrolled and shows it on its scroll bar.
using UnityEngine;

/// <summary>
/// A scrolled area. It keeps its scroll position (0 = top, 1 = bottom): ResetPosition goes back to
/// the top, UpdateScrollbars shows the position on verticalScrollBar.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;

	[SerializeField] float mScrollPosition = 0f;

	public void ResetPosition()
	{
		mScrollPosition = 0f;
	}

	public void UpdateScrollbars()
	{
		if (verticalScrollBar != null)
			verticalScrollBar.value = mScrollPosition;
	}
}
