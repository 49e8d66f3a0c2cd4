// Stand-in for NGUI (UI widgets): UISprite; not the real library, nothing is drawn, it holds what it was given.
using UnityEngine;

/// <summary>A sprite widget: holds how much of it is filled (0 to 1); its sprite's name is not kept.</summary>
public class UISprite : MonoBehaviour
{
	[SerializeField] float mFillAmount = 1f;

	public string spriteName { set { } }

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}
