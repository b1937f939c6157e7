using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's commands on the engine: wait, tap, drag, click, type, key, screen. The program
/// reads them from standard input; tests call the same methods in-process.
/// </summary>
public class Host
{
	public bool QuitRequested { get { return PlayerLoop.QuitRequested; } }

	public void Start(string scene)
	{
		PlayerLoop.SceneBuilder = Scenes.Build;
		PlayerLoop.LoadLevelNow(scene);
		PlayerLoop.Frame();
	}

	// The debug screen: the Title chain as a guest up to the touch screen (static data, session,
	// user info), then the TestUI scene in its place.
	public void StartTestUI()
	{
		Start("Title");
		Reach("NoBtn");
		Click("NoBtn");
		Reach("TouchScreenUI(Clone)");
		PlayerLoop.LoadLevelNow("TestUI");
		PlayerLoop.Frame();
	}

	void Reach(string name)
	{
		for (int frame = 0; frame < 900; frame++)
		{
			try { Find(name); return; }
			catch (ArgumentException) { PlayerLoop.Frame(); }
		}
		Find(name);
	}

	public string Command(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "wait":
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				return "";
			case "tap":
				Tap(words[1]);
				return "";
			case "drag":
				Drag(words[1], words[2]);
				return "";
			case "click":
				return Click(line.Substring(6).Trim()) ? "" : "! nothing to click\n";
			case "type":
				Type(words[1], words.Length > 2 ? words[2] : "");
				return "";
			case "key":
				Key(words[1]);
				return "";
			case "background":
				Background(float.Parse(words[1], CultureInfo.InvariantCulture));
				return "";
			case "screen":
				return Screen();
			default:
				return "! unknown command: " + words[0] + "\n";
		}
	}

	public void Wait(float seconds)
	{
		PlayerLoop.RunFor(seconds);
	}

	// An active object by name, or by the end of its path ("StageMenuLeft/RecipeBtn").
	public GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject root in PlayerLoop.AllRootObjects())
			Find(root.transform, name, ref found);
		if (found == null)
			throw new ArgumentException("no active object named " + name);
		return found;
	}

	static void Find(Transform t, string name, ref GameObject found)
	{
		if (!t.gameObject.activeSelf)
			return;
		if (PathOf(t).EndsWith("/" + name) || t.name == name)
			found = t.gameObject;
		foreach (Transform child in t)
			Find(child, name, ref found);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
	}

	public void Tap(string name) { Tap(Find(name)); }

	public void Tap(GameObject go)
	{
		Vector3 point = PlayerLoop.ScreenOf(go);
		PlayerLoop.SetMouse(point, true);
		PlayerLoop.Frame();
		PlayerLoop.SetMouse(point, false);
		PlayerLoop.Frame();
	}

	public void Drag(string from, string to) { Drag(Find(from), Find(to)); }

	// Released on the last step's frame, as a swipe ends with the finger still moving, so the
	// release carries that step's speed.
	public void Drag(GameObject from, GameObject to)
	{
		Vector3 start = PlayerLoop.ScreenOf(from);
		Vector3 end = PlayerLoop.ScreenOf(to);
		PlayerLoop.SetMouse(start, true);
		PlayerLoop.Frame();
		for (int i = 1; i <= 5; i++)
		{
			PlayerLoop.SetMouse(Vector3.Lerp(start, end, i / 5f), true);
			PlayerLoop.Frame();
		}
		PlayerLoop.SetMouse(end, false);
		PlayerLoop.Frame();
	}

	// The GUI button with that text (OnGUI), else the NGUI button so named.
	public bool Click(string name)
	{
		if (GUIHost.Click(name))
		{
			PlayerLoop.Frame();
			return true;
		}
		bool done = NGUIHost.Click(Find(name));
		PlayerLoop.Frame();
		return done;
	}

	// The GUI text field so named (after its label), else the UIInput so named.
	public void Type(string name, string text)
	{
		if (GUIHost.Type(name, text))
		{
			PlayerLoop.Frame();
			return;
		}
		NGUIHost.Type(Find(name), text);
		PlayerLoop.Frame();
	}

	public void Key(string key)
	{
		if (key != "escape")
			throw new ArgumentException("only the escape key is known");
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Frame();
	}

	// The app sent to the background for that many seconds, then back (OnApplicationPause true,
	// false); no frame runs meanwhile, and the clock moves on by them for the whole game and its
	// server: they are added to the offset that libfaketime reads from FAKETIME_TIMESTAMP_FILE.
	public void Background(float seconds)
	{
		PlayerLoop.Broadcast("OnApplicationPause", true);
		string file = Environment.GetEnvironmentVariable("FAKETIME_TIMESTAMP_FILE");
		double offset = double.Parse(File.ReadAllText(file).Trim(), CultureInfo.InvariantCulture);
		File.WriteAllText(file, "+" + (offset + seconds).ToString(CultureInfo.InvariantCulture));
		PlayerLoop.Broadcast("OnApplicationPause", false);
		PlayerLoop.Frame();
	}

	// What is shown: every active object, with its label text, sprite and playing clip.
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in PlayerLoop.AllRootObjects())
			Print(root.transform, 0, sb);
		return sb.Append(GUIHost.Describe()).ToString();
	}

	static void Print(Transform t, int depth, StringBuilder sb)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf)
			return;
		sb.Append(' ', depth * 2).Append(go.name);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null && label.enabled)
			sb.Append(" \"").Append(label.text).Append('"');
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled)
			sb.Append(" [").Append(sprite.spriteName).Append(']');
		UITexture texture = go.GetComponent<UITexture>();
		if (texture != null && texture.enabled && texture.mainTexture != null)
			sb.Append(" {").Append(texture.mainTexture.name).Append('}');
		tk2dSprite tk2d = go.GetComponent<tk2dSprite>();
		if (tk2d != null)
			sb.Append(" [").Append(tk2d.spriteName).Append(']');
		SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
		if (renderer != null && renderer.sprite != null)
			sb.Append(" [").Append(renderer.sprite.name).Append(']').Append(renderer.color == Color.white ? "" : " " + renderer.color);
		if (go.GetComponent<Camera>() != null)
			sb.Append(' ').Append(t.position.ToString());
		SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
		if (skeleton != null && skeleton.state != null && skeleton.state.GetCurrent(0) != null)
			sb.Append(" <").Append(skeleton.state.GetCurrent(0).Animation.Name).Append('>');
		UIButton button = go.GetComponent<UIButton>();
		if (button != null)
			sb.Append(button.isEnabled ? " (button)" : " (button, off)");
		sb.Append('\n');
		foreach (Transform child in t)
			Print(child, depth + 1, sb);
	}
}
