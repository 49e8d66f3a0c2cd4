/*
 * Keeps a flare light matching its parent's light and turned toward the player object. Start
 * applies the stored shadow, fog and lens-flare preferences once, and deactivates this object when
 * flares are off. Update then re-aims the object about once per second and copies the parent
 * light's color and intensity.
 */
using UnityEngine;

public class ValmerexLensFlare : MonoBehaviour
{
    private Transform playerTransform;

    private Light flareLight;

    private Light sunLight;

    /// <summary>
    /// Starting at 0.5 makes the first refresh come about half a second after the first Update.
    /// </summary>
    private float delta = 0.5f;

    private void Start()
    {
        flareLight = GetComponent<Light>();

        sunLight = transform.parent.GetComponent<Light>();

        // A missing key counts as off, like a stored 0.
        if (!PlayerPrefs.HasKey("ShowShadows") || PlayerPrefs.GetInt("ShowShadows") == 0)
        {
            sunLight.shadows = LightShadows.None;
        }
        else
        {
            sunLight.shadows = LightShadows.Soft;
        }

        if (!PlayerPrefs.HasKey("ShowFog") || PlayerPrefs.GetInt("ShowFog") == 0)
        {
            RenderSettings.fog = false;
        }
        else
        {
            RenderSettings.fog = true;
        }

        if (!PlayerPrefs.HasKey("ShowLensFlares") || PlayerPrefs.GetInt("ShowLensFlares") == 0)
        {
            gameObject.SetActive(false);
        }

        // The .transform call throws if the scene has no object named AdvancedPlayer.
        playerTransform = GameObject.Find("AdvancedPlayer").transform;
    }

    private void Update()
    {
        delta += Time.deltaTime;

        if (delta >= 1)
        {
            transform.rotation = Quaternion.LookRotation(playerTransform.position - transform.position);

            flareLight.color = sunLight.color;

            flareLight.intensity = sunLight.intensity;

            // Resetting to zero drops any overshoot past one second instead of carrying it into
            // the next interval.
            delta = 0;
        }
    }
}
