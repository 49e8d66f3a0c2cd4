/*
 * Hides all child renderers while the player is more than 50 units away and shows them within that
 * range, switching only when the distance crosses the threshold.
 */
using UnityEngine;

public class ValmerexCulling : MonoBehaviour
{
	private Transform playerTransform;

	private bool renderersVisible = false;

	private float delta = 0.5f;

	void Start()
	{
		playerTransform = GameObject.Find("AdvancedPlayer").transform;

		// The flag starts opposite to what the distance calls for, so the first Update, which
		// passes its 0.5 check at once, applies the right state.
		if(Vector3.Magnitude(playerTransform.position - transform.position) > 50.0f)
		{
			renderersVisible = true;
		}
		else
		{
			renderersVisible = false;
		}
	}
	
	void Update()
	{
		delta += Time.deltaTime;

		if(delta >= 0.5f)
		{
			if(Vector3.Magnitude(playerTransform.position - transform.position) > 50.0f)
			{
				if(renderersVisible == true)
				{
					foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
					{
						renderer.enabled = false;
						renderersVisible = false;
					}
				}
			}
			else
			{
				if(renderersVisible == false)
				{
					foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
					{
						renderer.enabled = true;
						renderersVisible = true;
					}
				}
			}
		}
	}
}
