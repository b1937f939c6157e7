using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The engine stand-in at work under the game's own classes: coroutine downloads, Invoke, scene
// changes, world taps.
[Collection("engine")]
public class EngineTests
{
	// A notice dated around now, whose image is any file the server has (the notice itself).
	const string DatedNotice = "{\"lastest_version\":{\"android\":0},\"store\":{\"android\":\"\"},"
		+ "\"notice\":{\"id\":\"n1\",\"start_date\":\"2000-01-01\",\"end_date\":\"2100-01-01\","
		+ "\"image\":\"http://cdn.game-server.example/setting/notice.txt?{0}\",\"language\":[],\"link\":\"\"}}";

	static GameServer StartServer(string dir, string notice)
	{
		string cdn = Path.Combine(dir, "cdn");
		Directory.CreateDirectory(cdn);
		File.WriteAllText(Path.Combine(cdn, "notice.txt"), notice);
		GameServer server = GameServer.Start(0, cdn, null);
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + server.Port);
		return server;
	}

	static GameObject UiRoot()
	{
		return new GameObject("UI Root", typeof(UIPanel));
	}

	// Notice fetches notice.txt, then the image, each in a coroutine waiting on its WWW, and
	// shows the popup with the downloaded image; no callback yet, as the popup is up.
	[Fact]
	public void NoticeDownloadsFileAndImageInCoroutines()
	{
		string dir = TestHost.NewPlayerData();
		GameServer server = StartServer(dir, DatedNotice);
		try
		{
			Config.GetPtr().Init();
			UiRoot();
			bool done = false;
			new GameObject("Notice").AddComponent<Notice>().InitNotice(() => done = true);
			Assert.Null(GameObject.Find("NoticePopup(Clone)"));

			PlayerLoop.RunFor(0.2f);

			GameObject popup = GameObject.Find("NoticePopup(Clone)");
			Assert.NotNull(popup);
			Assert.NotNull(popup.GetComponentInChildren<UITexture>().mainTexture);
			Assert.False(done);
			Assert.Empty(PlayerLoop.Exceptions);
		}
		finally { server.Stop(); Environment.SetEnvironmentVariable("GAME_SERVER", null); }
	}

	// "Not today" ticks the box and closes the notice half a second later through Invoke.
	[Fact]
	public void NoticeClosesThroughInvoke()
	{
		string dir = TestHost.NewPlayerData();
		GameServer server = StartServer(dir, DatedNotice);
		try
		{
			Config.GetPtr().Init();
			UiRoot();
			bool done = false;
			new GameObject("Notice").AddComponent<Notice>().InitNotice(() => done = true);
			PlayerLoop.RunFor(0.2f);
			Host host = new Host();

			Assert.True(host.Click("NetShowBtn"));
			PlayerLoop.RunFor(0.3f);
			Assert.NotNull(GameObject.Find("NoticePopup(Clone)"));
			Assert.Equal("notice_check_1", host.Find("NetShowBtn").GetComponent<UISprite>().spriteName);
			Assert.False(done);

			PlayerLoop.RunFor(0.3f);
			Assert.Null(GameObject.Find("NoticePopup(Clone)"));
			Assert.True(done);
			Assert.Equal("n1", Config.GetPtr().m_NoticeID);
			Assert.Empty(PlayerLoop.Exceptions);
		}
		finally { server.Stop(); Environment.SetEnvironmentVariable("GAME_SERVER", null); }
	}

	// Extern.GoScene loads the next scene at the end of the frame: the scene's objects go, the
	// DontDestroyOnLoad singletons stay the same objects.
	[Fact]
	public void SceneChangeKeepsSingletons()
	{
		TestHost.NewPlayerData();
		string built = null;
		PlayerLoop.SceneBuilder = name => { built = name; new GameObject("IntroRoot"); };
		Config config = Config.GetPtr();
		config.Init();
		GameExtern gameExtern = GameExtern.GetPtr();
		Network network = Network.GetPtr();
		GameObject sceneObject = new GameObject("TitleThing");

		Extern.GoScene(SCENE.INTRO);
		Assert.Null(built);
		PlayerLoop.Frame();

		Assert.Equal("Intro", built);
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.True(sceneObject == null);
		Assert.NotNull(GameObject.Find("IntroRoot"));
		Assert.Same(config, Config.GetPtr());
		Assert.Same(gameExtern, GameExtern.GetPtr());
		Assert.Same(network, Network.GetPtr());
		Assert.True(config != null && gameExtern != null && network != null);
	}

	// A tap on a street ticket (built as FreeTicketManager builds them) reaches its handler
	// through Camera.main and Physics2D: the touch clip plays, then the ticket goes.
	[Fact]
	public void WorldTapReachesFreeTicket()
	{
		TestHost.NewPlayerData();
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		camera.GetComponent<Camera>().orthographicSize = 360;
		GameObject world = new GameObject("WorldManager");
		WorldManager manager = world.AddComponent<WorldManager>();
		manager.enabled = false; // the scene's startup (packets, bundles) is not part of this test
		manager.m_bEnableClick = true;
		FreeTicketManager.GetPtr().Init();
		PlayerLoop.Frame();

		FreeTicket ticket = UnityEngine.Object.FindObjectOfType<FreeTicket>();
		camera.transform.position = new Vector3(ticket.transform.position.x, ticket.transform.position.y, -1000);
		SkeletonAnimation ani = ticket.GetComponent<SkeletonAnimation>();
		Assert.Equal("ticket_wait", ani.state.GetCurrent(0).Animation.Name);

		Host host = new Host();
		ticket.name = "TappedTicket";
		host.Tap("TappedTicket");
		Assert.Equal("ticket_touch", ani.state.GetCurrent(0).Animation.Name);

		PlayerLoop.RunFor(1.1f);
		Assert.True(ticket == null);
	}

	// In the player, `screen` lists the Title scene's objects.
	[Fact]
	public void PlayerScreenShowsTitleScene()
	{
		TestHost.NewPlayerData();
		Host host = new Host();
		host.Start("Title");
		host.Wait(0.5f);
		string screen = host.Screen();
		Assert.Contains("UI Root", screen);
		Assert.Contains("Main Camera", screen);
		Assert.Contains("TitleManager", screen);
	}
}
