using UnityEngine;

public class ValmerexLensFlare : MonoBehaviour
{
    private Transform playerTransform;

    private Light l1;

    private Light l2;

    /// <summary>
    /// Starts at 0.5 so the first refresh comes about half a second after start, then once per
    /// second.
    /// </summary>
    private float delta = 0.5f;

    private void Start()
    {
        l1 = GetComponent<Light>();

        l2 = transform.parent.GetComponent<Light>();

        if (!PlayerPrefs.HasKey("ShowShadows") || PlayerPrefs.GetInt("ShowShadows") == 0)
        {
            l2.shadows = LightShadows.None;
        }
        else
        {
            l2.shadows = LightShadows.Soft;
        }

        if (!PlayerPrefs.HasKey("ShowFog") || PlayerPrefs.GetInt("ShowFog") == 0)
        {
            RenderSettings.fog = false;
        }
        else
        {
            RenderSettings.fog = true;
        }

        // A missing key counts as off, so flares stay hidden until a nonzero value is saved.
        if (!PlayerPrefs.HasKey("ShowLensFlares") || PlayerPrefs.GetInt("ShowLensFlares") == 0)
        {
            gameObject.SetActive(false);
        }

        playerTransform = GameObject.Find("AdvancedPlayer").transform;
    }

    private void Update()
    {
        delta += Time.deltaTime;

        if (delta >= 1)
        {
            transform.rotation = Quaternion.LookRotation(playerTransform.position - transform.position);

            l1.color = l2.color;

            l1.intensity = l2.intensity;

            delta = 0;
        }
    }
}
