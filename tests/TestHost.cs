using System;
using System.IO;
using UnityEngine;

// Puts the engine in a fresh state with its own data folders, for one test.
public static class TestHost
{
	public static string NewPlayerData()
	{
		PlayerLoop.Reset();
		// What a new start of the program would not keep: a Facebook login and the current scene.
		Facebook.Unity.FB.LogOut();
		Extern.m_CurScene = SCENE.NONE;
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		PlayerLoop.DataPath = Path.Combine(dir, "Data");
		PlayerLoop.PersistentDataPath = Path.Combine(dir, "Persistent");
		return dir;
	}
}
