// Stand-in for NGUI (UI widgets): UILocalize and Localization; not the real library, they hold the key and the language and put the text for the key on the label.
using System.Collections.Generic;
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
/// The current language and the texts of each language. A key with no text in the current language
/// reads as the key itself (NGUI). The host may give a language's texts with Set.
/// </summary>
public static class Localization
{
	static string mLanguage = "English";
	static readonly Dictionary<string, Dictionary<string, string>> mTexts = new Dictionary<string, Dictionary<string, string>>();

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

	/// <summary>Host entry: the texts (key to text) of one language.</summary>
	public static void Set(string languageName, Dictionary<string, string> dictionary)
	{
		mTexts[languageName] = dictionary ?? new Dictionary<string, string>();
	}

	public static string Get(string key)
	{
		Dictionary<string, string> texts;
		string text;
		if (key != null && mTexts.TryGetValue(mLanguage, out texts) && texts.TryGetValue(key, out text))
			return text;
		return key;
	}
}
