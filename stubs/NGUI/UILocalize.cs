// Stand-in for NGUI (UI widgets): UILocalize and Localization; not the real library, they hold the key and the language and put the text for the key on the label.
using System.Collections.Generic;
using System.IO;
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
/// The current language and the game's texts: the text asset Localization (Resources/Localization.csv beside the
/// program, loaded once), whose first row is KEY and the language names and each other row a key and its texts.
/// A key with no text in the current language reads as the key itself, as in NGUI.
/// </summary>
public static class Localization
{
	static string mLanguage = "English";
	static string[] mLanguages;
	static Dictionary<string, string[]> mTexts;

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
		if (mTexts == null)
			Load();
		int column = System.Array.IndexOf(mLanguages, mLanguage);
		string[] texts;
		if (column > 0 && mTexts.TryGetValue(key, out texts))
			return texts[column];
		return key;
	}

	static void Load()
	{
		string[] lines = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization.csv"));
		mLanguages = lines[0].Split(',');
		mTexts = new Dictionary<string, string[]>();
		for (int i = 1; i < lines.Length; i++)
		{
			string[] fields = lines[i].Split(',');
			mTexts[fields[0]] = fields;
		}
	}
}
