// Stand-in for Steamworks.NET's SteamController (namespace Steamworks): not the real library.
// The Steam client and its controllers are absent here: Init succeeds, no controller is ever connected,
// and RunFrame and Shutdown have nothing to do.
namespace Steamworks
{
	public static class SteamController
	{
		public static bool Init()
		{
			return true;
		}

		public static bool Shutdown()
		{
			return true;
		}

		public static void RunFrame()
		{
		}

		/// <summary>Fills handlesOut with the connected controllers and returns how many: none here,
		/// so the array is left as it is.</summary>
		public static int GetConnectedControllers(ControllerHandle_t[] handlesOut)
		{
			return 0;
		}
	}
}
