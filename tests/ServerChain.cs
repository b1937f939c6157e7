using System;
using System.IO;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;

// The title's start for tests: a fresh engine, the server and CDN stand-in on a free port, the
// static tables loaded through StaticData and JsonParse, and requests sent as the game sends them.
public sealed class ServerChain : IDisposable
{
	public readonly GameServer Server;

	// returning: a player the server already knows, given this device's GUID.
	public ServerChain(string cdnDir = null, PlayerRecord returning = null)
	{
		string dir = TestHost.NewPlayerData();
		string stateFile = null;
		if (returning != null)
		{
			Config.GetPtr().Init();
			returning.Guid = Config.GetPtr().GUID;
			var state = new ServerState { NextUserId = int.Parse(returning.Id) + 1 };
			state.Players[returning.Id] = returning;
			stateFile = Path.Combine(dir, "server-state.json");
			state.Save(stateFile);
		}
		Server = GameServer.Start(0, cdnDir, stateFile);
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + Server.Port);
		new GameObject("UI Root", typeof(UIPanel));
	}

	// TitleManager's order: Config and messages, the tables from the CDN, JsonParse, ModelManager.
	public ModelManager LoadStaticData()
	{
		Extern.InitVariable();
		bool loaded = false;
		new GameObject("StaticData").AddComponent<StaticData>().LoadStaticFileFromCdn(() => loaded = true);
		Pump(() => loaded);
		Extern.m_JsonParse = JsonParse.GetInstance();
		return ModelManager.GetInstance();
	}

	// Pushes a request through VirtualServer (which opens the session first) and runs frames
	// until its DoneFun has run.
	public JSONNode Send(Cmds cmd, out Errors error, params string[] keysAndValues)
	{
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		for (int i = 0; i < keysAndValues.Length; i += 2)
			request.JsonInsertString(keysAndValues[i + 1], keysAndValues[i]);
		JSONNode reply = null;
		Errors result = Errors.NO_ERROR;
		bool done = false;
		request.DoneFun = (response, e) => { reply = response; result = e; done = true; };
		request.m_nCmd = cmd;
		VirtualServer.GetPtr().PushPacket(request);
		Pump(() => done);
		PlayerLoop.Frame();	// Network drops the answered request from its queue on the next frame
		error = result;
		return reply;
	}

	public static void Pump(Func<bool> done)
	{
		for (int frame = 0; frame < 600 && !done(); frame++)
			PlayerLoop.Frame();
		if (!done())
			throw new TimeoutException("not done after 600 frames; " + string.Join("; ", PlayerLoop.Exceptions));
	}

	// The title's login as TitleManager runs it: the tables, USER_INFO (its hashes kept),
	// AREA_INFO and QUEST.
	public void LogIn()
	{
		LoadStaticData();
		Errors error;
		JSONNode user = Send(Cmds.USER_INFO, out error);
		LocalData.GetInstance().SetServerHashs(user["hash"]);
		Send(Cmds.AREA_INFO, out error);
		Send(Cmds.QUEST, out error);
	}

	// Logs in, then loads the World scene from the player's scene table and runs frames until the
	// town takes clicks.
	public Host EnterTown()
	{
		LogIn();
		Host host = new Host();
		host.Start("World");
		Pump(() => WorldManager.GetPtr().m_bEnableClick);
		return host;
	}

	// The area's bundle as the town gets it: the manifest, then the download through MyAssetBundle.
	public MyAssetBundle DownloadBundle(AreaItems area)
	{
		MyAssetBundle bundle = new GameObject("MyAssetBundle").AddComponent<MyAssetBundle>();
		bool manifest = false, downloaded = false;
		bundle.StartCoroutine(bundle.InitMyAssetBundle(() => manifest = true));
		Pump(() => manifest);
		bundle.StartCoroutine(bundle.DownloadAssetBundle(area.ToString(), "Data", () => downloaded = true));
		Pump(() => downloaded);
		return bundle;
	}

	// Logs in, asks the area's items and stages as the stage map does, sets the stage and the
	// boosters the start popup would have bought, and downloads the area's bundle.
	public void EnterArea(AreaItems area, int stage, params InGameItems[] boosters)
	{
		LogIn();
		Errors error;
		Send(Cmds.ITEM_INFO, out error, "area_id", area.ToString());
		Xunit.Assert.Equal(Errors.NO_ERROR, error);
		Send(Cmds.STAGE_INFO, out error, "area_id", area.ToString());
		Xunit.Assert.Equal(Errors.NO_ERROR, error);
		GameExtern.GetPtr().AreaItem = area;
		GameExtern.GetPtr().Stage = stage;
		GameExtern.GetPtr().m_UseItemList.Clear();
		GameExtern.GetPtr().m_UseItemList.AddRange(boosters);
		DownloadBundle(area);
	}

	// A copy of cdn/ whose data folder the test may change.
	public static string CopyCdn()
	{
		string from = Path.Combine(PlayerLoop.ResourcesRoot, "..", "cdn", "data");
		string to = Path.Combine(Path.GetTempPath(), "game-tests-cdn-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(to, "data"));
		foreach (string file in Directory.GetFiles(from))
			File.Copy(file, Path.Combine(to, "data", Path.GetFileName(file)));
		return to;
	}

	public void Dispose()
	{
		Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		PlayerLoop.Reset();
	}
}
