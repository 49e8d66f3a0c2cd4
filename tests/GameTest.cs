// Drives the game as the start does: the level builders of example/, the engine stand-in's frame loop and the
// player's commands. The engine is one global world, so the tests run one at a time.
using System;
using System.IO;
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

	public void Dispose()
	{
		Host.Reset(prefsPath);
		Console.SetOut(console);
		File.Delete(prefsPath);
	}
}
