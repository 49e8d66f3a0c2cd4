/*
 * Makes the stored language preference match the system language, then shows one of two parallel
 * sets of text objects. Localization.language takes Russian or German as they are and English for
 * any other value. Only Russian swaps the object sets, so German shows the English ones.
 */
using UnityEngine;

public class ValmerexLocalization : MonoBehaviour
{
    public GameObject[] englishTexts;

    public GameObject[] russianTexts;

    private void Start()
    {
        // After this if/else the key holds the system language whether or not it was stored
        // before.
        if (!PlayerPrefs.HasKey("ValmerexLanguage"))
        {
            PlayerPrefs.SetString("ValmerexLanguage", Application.systemLanguage.ToString());

            PlayerPrefs.Save();
        }
        else if (!PlayerPrefs.GetString("ValmerexLanguage").Equals(Application.systemLanguage.ToString()))
        {
            PlayerPrefs.SetString("ValmerexLanguage", Application.systemLanguage.ToString());

            PlayerPrefs.Save();
        }

        // This is always true here, since the block above has just set the key.
        if (PlayerPrefs.HasKey("ValmerexLanguage"))
        {
            if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian") || PlayerPrefs.GetString("ValmerexLanguage").Equals("German"))
            {
                Localization.language = PlayerPrefs.GetString("ValmerexLanguage");
            }
            else
            {
                Localization.language = "English";
            }

            if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
            {
                // Each index pairs one English object with one Russian object, so russianTexts
                // must be at least as long as englishTexts or the indexing throws.
                for (var i = 0; i < englishTexts.Length; i++)
                {
                    englishTexts[i].SetActive(false);

                    russianTexts[i].SetActive(true);
                }
            }
            else
            {
                for (var i = 0; i < englishTexts.Length; i++)
                {
                    englishTexts[i].SetActive(true);

                    russianTexts[i].SetActive(false);
                }
            }
        }
    }

    private void Update()
    {
    }
}
