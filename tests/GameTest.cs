// Drives the game as the start does: the level builders of example/, the engine stand-in's frame loop and the
// player's commands. The engine is one global world, so the tests run one at a time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static ActivationServer.Server s_Server;

	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	protected GameTest()
	{
		if (s_Server == null)
			s_Server = ActivationServer.Server.Start(0);
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + s_Server.Port);
		Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", null);
		Console.SetOut(output);
		Host.Reset(prefsPath);
		Prime31.EtceteraAndroidManager.alertCancelled();
		Program.Register();
	}

	// What the game printed so far.
	protected string Out { get { return output.ToString(); } }

	// Forgets what was printed so far.
	protected void Clear() { output.GetStringBuilder().Clear(); }

	protected void Do(params string[] lines)
	{
		foreach (string line in lines)
			Commands.Run(line);
	}

	// Loads a level as the game would and runs its first frames.
	protected void Load(int level)
	{
		Application.LoadLevel(level);
		Host.Step();
		Host.Step();
	}

	// Walks through the settings screen, which writes the settings the game reads, then loads the game level.
	protected void StartGame()
	{
		Load(1);
		Load(4);
	}

	protected static GameObject Find(string path)
	{
		GameObject go = Host.Find(path);
		Assert.True(go != null, "no object " + path);
		return go;
	}

	protected static T Get<T>(string path) { return Find(path).GetComponent<T>(); }

	// In the game level: the player's inventory script and event handler.
	protected static ValmerexInventory Inventory { get { return Get<ValmerexInventory>("AdvancedPlayer"); } }
	protected static vp_FPPlayerEventHandler Player { get { return Get<vp_FPPlayerEventHandler>("AdvancedPlayer"); } }

	// Gives units of an item as a rock, a tree or a loot pickup does (ValmerexInventory.PickupItem2).
	protected static void Give(string item, int units) { Inventory.PickupItem2(item, units); }

	// The units of an item the player holds.
	protected static int Units(string item) { return (int)Inventory.getItems()[item].units; }

	protected const string HotbarIcon = "UI Root/Controls/Inventory/Items/";

	protected static string Text(string path) { return Get<UILabel>(path).text; }

	// Where a UI object shows on the screen: the UI's world (x, y) is the screen's (640 + x, 360 + y).
	protected static string OnScreen(string path)
	{
		Vector3 p = Find(path).transform.position;
		return (Screen.width / 2f + p.x).ToString(CultureInfo.InvariantCulture) + " " + (Screen.height / 2f + p.y).ToString(CultureInfo.InvariantCulture);
	}

	// Taps the item's icon in the hotbar; a tap on the selected item deselects it.
	protected void TapHotbar(string item)
	{
		Assert.StartsWith("0;", Find(HotbarIcon + item).transform.GetChild(0).name);
		Do("tap " + OnScreen(HotbarIcon + item));
	}

	// Selects a placeable item in the hotbar (unless it is selected) and builds it where its ghost lands, 4 m
	// ahead of the player; returns the piece built, or null.
	protected GameObject Build(string item)
	{
		GameObject cursor = Find(HotbarIcon + "Cursor");
		if (!cursor.activeSelf || cursor.transform.position != Find(HotbarIcon + item).transform.position)
			TapHotbar(item);
		Building[] before = UnityEngine.Object.FindObjectsOfType<Building>();
		Do("click AdvancedPlayer/FPSCamera/BuildHelper");
		Building built = UnityEngine.Object.FindObjectsOfType<Building>().FirstOrDefault(b => !before.Contains(b));
		return built != null ? built.gameObject : null;
	}

	public void Dispose()
	{
		Host.Reset(prefsPath);
		Console.SetOut(console);
		File.Delete(prefsPath);
	}
}
