// The start: registers a builder per level, loads level 0 and reads the player's commands, one a line.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Start();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			Commands.Run(line);
	}

	// Registers the levels, loads level 0 and runs its first frame.
	public static void Start()
	{
		Register();
		Application.LoadLevel(0);
		Host.Step();
	}

	public static void Register()
	{
		Host.RegisterLevel(0, MenuLevels.Intro);
		Host.RegisterLevel(1, MenuLevels.Settings);
		Host.RegisterLevel(2, MenuLevels.MainMenu);
		Host.RegisterLevel(3, MenuLevels.LoadingScreen);
		Host.RegisterLevel(4, GameLevel.Build);
		Host.RegisterLevel(5, MenuLevels.Multiplayer);
		Host.RegisterLevel(6, MenuLevels.Settings);
		Host.RegisterLevel(7, MenuLevels.Activation);
		Host.RegisterLevel(8, MenuLevels.GameExtras);
	}
}
