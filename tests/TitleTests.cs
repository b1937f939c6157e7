using System;
using System.IO;
using Facebook.Unity;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The player's start for the title jobs: fresh player data, the server and CDN stand-in on a free
// port (with its own notice.txt when given), and the Title scene loaded by the player's Host.
sealed class TitleRun : IDisposable
{
	readonly ServerChain m_Chain;
	public readonly GameServer Server;
	public readonly Host Host = new Host();

	public TitleRun(string notice = null)
	{
		string cdn = null;
		if (notice != null)
		{
			cdn = ServerChain.CopyCdn();
			File.WriteAllText(Path.Combine(cdn, "notice.txt"), notice);
		}
		m_Chain = new ServerChain(cdn);
		Server = m_Chain.Server;
		Host.Start("Title");
	}

	// The next start of the program: the engine is emptied, the saved data stays.
	public void Restart()
	{
		PlayerLoop.Reset();
		Host.Start("Title");
	}

	public void Until(Func<bool> done, float seconds = 30)
	{
		for (float t = 0; t < seconds && !done(); t += PlayerLoop.Step)
			PlayerLoop.Frame();
		Assert.True(done(), "not reached in " + seconds + " s; screen:\n" + Host.Screen());
	}

	public bool Has(string name)
	{
		try { Host.Find(name); return true; }
		catch (ArgumentException) { return false; }
	}

	public string Text(string name) { return Host.Find(name).GetComponent<UILabel>().text; }

	// Through the Facebook prompt as a guest, up to the touch screen.
	public void ToTouchScreen()
	{
		Until(() => Has("NoBtn"));
		Host.Click("NoBtn");
		Until(() => Has("TouchScreenUI(Clone)"));
	}

	public void Dispose()
	{
		FB.LogOut();
		m_Chain.Dispose();
	}
}

[Collection("engine")]
public class TitleTests
{
	// Config, messages and font, Facebook init, the tables downloaded with "n/N" on the
	// loading bar, then JsonParse and ModelManager up and the Facebook prompt shown.
	[Fact]
	public void BootDownloadsTheTablesThenAsksForFacebook()
	{
		using (TitleRun run = new TitleRun())
		{
			run.Until(() => run.Has("State") && run.Text("State").Contains("/"));
			Assert.Matches(@"^\d+/\d+$", run.Text("State"));
			run.Until(() => run.Has("NoBtn"));
			Assert.Equal("CHILDREN_DAY_M", Config.GetPtr().FONT.name);
			Assert.True(FB.IsInitialized);
			Assert.NotNull(Extern.m_JsonParse);
			Assert.Equal(Extern.GetMsg("FB_LOGIN"), run.Text("MsgLabel"));
			Assert.Equal(Extern.GetMsg("FINISH_DOWNLOAD_FILE"), run.Text("LoadingUI(Clone)/Title"));
		}
	}

	// A notice file with a newer version asks to update; Yes opens the store and the title
	// goes no further.
	[Fact]
	public void NewerVersionAsksToUpdate()
	{
		string notice = "{\"lastest_version\":{\"android\":" + (ModelManager.VERSION + 1) +
			"},\"store\":{\"android\":\"https://store.example/app\"}}";
		using (TitleRun run = new TitleRun(notice))
		{
			run.Until(() => run.Has("YesBtn"));
			Assert.Equal(Extern.GetMsg("UPDATE_VERSION"), run.Text("MsgLabel"));
			run.Host.Click("YesBtn");
			Assert.Contains("https://store.example/app", PlayerLoop.OpenedUrls);
			run.Host.Wait(3);
			Assert.False(run.Has("NoBtn"));
		}
	}

	// A dated image notice; the image opens the link, Close goes on to the login; on the next
	// start "not today" ticks its box and closes, and the start after that shows no notice.
	[Fact]
	public void DatedNoticeClosesAndCanBeHiddenForToday()
	{
		string notice = "{\"notice\":{\"id\":\"n1\",\"start_date\":\"" + DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd") +
			"\",\"end_date\":\"" + DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-dd") + "\",\"language\":[\"English\"]," +
			"\"image\":\"http://cdn-test.game-server.example/staticfiles_160602/MySource_Language_{0}.txt\"," +
			"\"link\":\"https://news.example/n1\"}}";
		using (TitleRun run = new TitleRun(notice))
		{
			run.Until(() => run.Has("NoticePopup(Clone)"));
			run.Host.Click("NoticePopup(Clone)/Bg");
			Assert.Contains("https://news.example/n1", PlayerLoop.OpenedUrls);
			run.Host.Click("CloseBtn");
			run.Until(() => run.Has("NoBtn"));
			Assert.False(run.Has("NoticePopup(Clone)"));

			run.Restart();
			run.Until(() => run.Has("NoticePopup(Clone)"));
			run.Host.Click("NetShowBtn");
			Assert.Equal("notice_check_1", run.Host.Find("NetShowBtn").GetComponent<UISprite>().spriteName);
			run.Until(() => run.Has("NoBtn"), 2);

			run.Restart();
			run.Until(() => run.Has("NoBtn"));
			Assert.False(run.Has("NoticePopup(Clone)"));
		}
	}

	// No on the Facebook prompt plays as a guest: the server knows the player by its guid and
	// the touch screen shows its text.
	[Fact]
	public void GuestReachesTheTouchScreen()
	{
		using (TitleRun run = new TitleRun())
		{
			run.ToTouchScreen();
			Assert.Equal(Extern.GetMsg("TOUCH_SCREEN"), run.Text("TouchScreenUI(Clone)/Label"));
			Assert.False(run.Has("LoadingUI(Clone)"));
			Assert.NotNull(run.Server.GetPlayer(Config.GetPtr().GUID));
		}
	}

	// Yes logs in through Facebook: the account is merged with the Facebook id and the
	// friends of Data/Friend are listed.
	[Fact]
	public void FacebookLoginMergesAndListsFriends()
	{
		using (TitleRun run = new TitleRun())
		{
			run.Until(() => run.Has("YesBtn"));
			run.Host.Click("YesBtn");
			run.Until(() => run.Has("TouchScreenUI(Clone)"));
			string fbId = FacebookSDKManager.Instance.FacebookID;
			Assert.False(string.IsNullOrEmpty(fbId));
			Assert.Equal(fbId, run.Server.GetPlayer(Config.GetPtr().GUID).FbId);
			Assert.True(FacebookSDKManager.Instance.myFriendDic.ContainsKey("10001"));
			Assert.True(FacebookSDKManager.Instance.myFriendDic.ContainsKey("10003"));
		}
	}

	// A tap on the touch screen takes a new player to the intro, and on the next start (config.dat
	// kept) the same player to the town.
	[Fact]
	public void TapGoesToIntroThenToTownOnTheNextStart()
	{
		using (TitleRun run = new TitleRun())
		{
			run.ToTouchScreen();
			run.Host.Tap("TouchScreenUI(Clone)");
			run.Until(() => Application.loadedLevelName == "Intro");

			run.Restart();
			run.ToTouchScreen();
			run.Host.Tap("TouchScreenUI(Clone)");
			run.Until(() => Application.loadedLevelName == "World");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<WorldManager>());
		}
	}

	// The comic: the first caption is typed out, each tap shows the next cut, the last cut of
	// the fourth toon ends in the town.
	[Fact]
	public void IntroComicEndsInTheTown()
	{
		using (TitleRun run = new TitleRun())
		{
			run.ToTouchScreen();
			run.Host.Tap("TouchScreenUI(Clone)");
			run.Until(() => run.Has("Toon_1(Clone)"));
			string first = JsonParse.GetInstance().GetIntroScene("scene1")[0].Text;
			run.Until(() => run.Text("Caption") == first);
			for (int step = 1; step <= 4; step++)
			{
				string toon = "Toon_" + step + "(Clone)";
				run.Until(() => run.Has(toon));
				for (int cut = 2; cut <= (step == 4 ? 6 : 7); cut++)
				{
					run.Host.Tap(toon);
					Assert.Equal("cut" + cut, run.Host.Find(toon).GetComponent<SkeletonAnimation>().AnimationName);
				}
			}
			run.Until(() => Application.loadedLevelName == "World");
		}
	}

	// The skip button leaves the comic for the town.
	[Fact]
	public void SkipLeavesTheIntro()
	{
		using (TitleRun run = new TitleRun())
		{
			run.ToTouchScreen();
			run.Host.Tap("TouchScreenUI(Clone)");
			run.Until(() => run.Has("SkipBtn"));
			run.Host.Click("SkipBtn");
			run.Until(() => Application.loadedLevelName == "World");
		}
	}

	// The Resume scene sends the player back through the title's chain.
	[Fact]
	public void ResumeGoesBackThroughTitle()
	{
		using (TitleRun run = new TitleRun())
		{
			run.ToTouchScreen();
			Application.LoadLevel("Resume");
			run.Until(() => Application.loadedLevelName == "Title");
			run.Until(() => run.Has("NoBtn"));
		}
	}

	// The indicator shows while a request is out; with the server gone the request fails
	// twice and its message box says so.
	[Fact]
	public void StoppedServerShowsIndicatorThenError()
	{
		using (TitleRun run = new TitleRun())
		{
			run.Until(() => run.Has("NoBtn"));
			run.Server.Stop();
			run.Host.Click("NoBtn");
			run.Until(() => run.Has("Indicate(Clone)"));
			// Network sends a failed request once more after 5 s of wall-clock time.
			for (DateTime end = DateTime.UtcNow.AddSeconds(10); !run.Has("OkBtn") && DateTime.UtcNow < end; )
			{
				PlayerLoop.Frame();
				System.Threading.Thread.Sleep(30);
			}
			run.Until(() => run.Has("OkBtn"), 0);
			Assert.False(run.Has("Indicate(Clone)"));
			Assert.Contains(run.Text("MsgLabel"), new[] { Extern.GetMsg("CHECK_SERVER"), Extern.GetMsg("UNSTABLE_NETWORK") });
		}
	}
}
