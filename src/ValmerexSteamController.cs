/*
 * Wraps Steam Controller input for the object's enabled lifetime: OnEnable initializes the API and
 * fills a 16-slot handle array with connected controllers, Update pumps RunFrame only after a
 * successful init, and OnDisable shuts it down.
 */
using UnityEngine;
using Steamworks;

public class ValmerexSteamController : MonoBehaviour {
	public bool m_ControllerInitialized;
	public ControllerHandle_t[] m_ControllerHandles;

	void OnEnable()
	{ 					
		// controller init
		m_ControllerInitialized = SteamController.Init();

		// get controllers
		m_ControllerHandles = new ControllerHandle_t[16];
		SteamController.GetConnectedControllers(m_ControllerHandles);
	}

	void OnDisable()
	{
		// controller shutdown
		m_ControllerInitialized = false;
		SteamController.Shutdown();
	}

	void Start()
	{
		
	}
	// Update is called once per frame
	void Update()
	{
		if (m_ControllerInitialized)
		{
			SteamController.RunFrame();
		}
	}
}
