// Temporary: stands until example/GameLevel.cs (the game level) arrives; then this file goes.
using UnityEngine;

public static class GameLevel
{
	public static void Build()
	{
		SceneKit.Obj("AdvancedPlayer");
	}
}
