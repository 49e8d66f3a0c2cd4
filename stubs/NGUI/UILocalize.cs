// Stand-in for NGUI (UI widgets): UILocalize and Localization; not the real library, they hold the key and the language and put the text for the key on the label.
using UnityEngine;

/// <summary>
/// Puts the text for key in the current language on the UILabel of its object when it starts, when
/// it is enabled again and when the language changes. With no key, the label's text is the key (NGUI).
/// </summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted;

	void OnEnable()
	{
		if (mStarted)
			OnLocalize();
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	internal void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key) && label != null)
			key = label.text;
		if (!string.IsNullOrEmpty(key) && label != null)
			label.text = Localization.Get(key);
	}
}

/// <summary>
/// The current language. No language's texts are loaded here, so a key reads as the key itself, as NGUI
/// shows a key that has no text.
/// </summary>
public static class Localization
{
	static string mLanguage = "English";

	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (string.IsNullOrEmpty(value) || mLanguage == value)
				return;
			mLanguage = value;
			foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>())
				if (loc.enabled)
					loc.OnLocalize();
		}
	}

	public static string Get(string key)
	{
		return key;
	}
}
