using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The options popup opened from the town HUD and what it leads to, the back
// key, the message boxes, the quit prompt and the app sent to the background, on the
// server stand-in with a new player.
[Collection("engine")]
public class OptionTests
{
	// The options opened from the HUD (their open tween ended).
	static Host OpenOptions(ServerChain chain)
	{
		Host host = EnterTown(chain);
		Assert.True(host.Click("OptionBtn"));
		host.Wait(0.5f);
		return host;
	}

	// Logs in as TitleManager does, goes to the World scene (the player's scene table) and closes
	// the daily calendar.
	static Host EnterTown(ServerChain chain)
	{
		TutorialSkipper.Add();	// past the new player's tutorials (TutorialTests)
		chain.LogIn();
		// As the title goes to the town (Extern.GoScene sets the scene the back key and the pause read).
		PlayerLoop.SceneBuilder = Scenes.Build;
		Extern.GoScene(SCENE.WORLD, SCENE.TITLE);
		Host host = new Host();
		host.Wait(0.1f);
		ServerChain.Pump(() => WorldManager.GetPtr().m_bEnableClick);
		host.Wait(5f);
		host.Click("CloseBtn");
		host.Wait(1f);
		return host;
	}

	static string Text(Host host, string name) { return host.Find(name).GetComponent<UILabel>().text; }
	static string Sprite(Host host, string name) { return host.Find(name).GetComponent<UISprite>().spriteName; }
	static bool Has(string name) { return GameObject.Find(name) != null; }

	static void NoErrors()
	{
		Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n", PlayerLoop.Exceptions));
	}

	static void Until(Func<bool> done, float seconds = 30f)
	{
		for (float t = 0; t < seconds && !done(); t += PlayerLoop.Step)
			PlayerLoop.Frame();
		Assert.True(done());
	}

	// The music and sound switches are saved in config.dat and obeyed by Sound (a kind
	// switched off plays nothing; the town's music pauses and goes on).
	[Fact]
	public void MusicAndSoundSwitchesAreSavedAndObeyed()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			AudioSource music = GameObject.Find("WORLD_MAP_SND").GetComponent<AudioSource>();
			Assert.True(music.isPlaying);

			host.Click("BgmBtn");
			host.Click("SoundEffectBtn");
			Assert.Equal("setting_music_off", Sprite(host, "BgmBtn"));
			Assert.Equal("setting_sound_off", Sprite(host, "SoundEffectBtn"));
			Assert.False(music.isPlaying);
			Assert.Null(Sound.Play(SND.SELECT_BT_SND));
			Assert.Null(Sound.Play(SND.WORLD_MAP_SND, true));
			JSONNode saved = JSON.Parse(Crypt.DecryptRJ256FromKey(Extern.LoadFile(Extern.GetFilePath("config.dat")), Extern.SAVE_KEY, Extern.SAVE_IV));
			Assert.Equal("0", saved["music"].Value);
			Assert.Equal("0", saved["sound"].Value);

			host.Click("BgmBtn");
			host.Click("SoundEffectBtn");
			Assert.True(music.isPlaying);
			Assert.NotNull(Sound.Play(SND.SELECT_BT_SND));
			NoErrors();
		}
	}

	// From the title's Facebook log in to the town; the options log out (guest id shown),
	// then log in again through the confirm box and the FACEBOOK command; the bench follows on
	// close.
	[Fact]
	public void FacebookLogsOutAndInFromTheOptions()
	{
		using (TitleRun run = new TitleRun())
		{
			run.Until(() => run.Has("YesBtn"));
			run.Host.Click("YesBtn");
			run.Until(() => run.Has("TouchScreenUI(Clone)"));
			run.Host.Tap("TouchScreenUI(Clone)");
			run.Until(() => run.Has("SkipBtn"));
			run.Host.Click("SkipBtn");
			run.Until(() => run.Has("WorldMenuUI(Clone)/OptionBtn") && WorldManager.GetPtr().m_bEnableClick);
			run.Host.Wait(5f);
			run.Host.Click("CloseBtn");
			run.Host.Wait(1f);
			run.Host.Click("OptionBtn");
			run.Host.Wait(0.5f);
			string fbId = FacebookSDKManager.Instance.FacebookID;
			Assert.Equal("setting_facebook_on", Sprite(run.Host, "FacebookBtn"));

			run.Host.Click("FacebookBtn");
			Assert.False(FacebookSDKManager.Instance.IsLogin());
			Assert.Equal("Facebook Logout!", run.Text("DefaultPopup(Clone)/Container/MsgLabel"));
			Assert.Equal("ID  " + ModelManager.GetInstance().GetUserData().UserID, run.Text("UserID"));
			run.Host.Click("OkBtn");
			run.Host.Wait(0.5f);

			run.Host.Click("FacebookBtn");
			run.Host.Click("YesBtn");
			run.Until(() => Sprite(run.Host, "FacebookBtn") == "setting_facebook_on");
			Assert.True(FacebookSDKManager.Instance.IsLogin());
			Assert.Equal(fbId, run.Server.GetPlayer(Config.GetPtr().GUID).FbId);
			run.Host.Wait(0.5f);
			run.Host.Click("CloseBtn");
			run.Host.Wait(0.5f);
			Assert.False(run.Has("OptionPopup(Clone)"));
			Assert.Equal("facebook_wait", GameObject.Find("FaceBookBench(Clone)").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			NoErrors();
		}
	}

	// The language list shows one cell per supported language; the current one is ignored,
	// No keeps the language, Yes saves the new one and goes back to Title, whose texts come from
	// the Korean table.
	[Fact]
	public void ChangingTheLanguageRestartsAtTitle()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			host.Click("LanguageBtn");
			host.Wait(1f);
			Assert.Equal("country_1", Sprite(host, "Grid/cell_10/Icon"));
			Assert.Equal("Korean", Text(host, "Grid/cell_23/Label"));

			host.Click("cell_10");
			Assert.False(Has("DefaultPopup(Clone)"));
			host.Click("cell_23");
			Assert.Equal(Extern.GetMsg("CHANGE_LANGUAGE"), Text(host, "DefaultPopup(Clone)/Container/MsgLabel"));
			host.Click("NoBtn");
			Assert.Equal(SystemLanguage.English, Config.GetPtr().LANGUAGE);
			host.Wait(0.5f);

			host.Click("cell_23");
			host.Click("YesBtn");
			Until(() => Application.loadedLevelName == "Title" && Has("NoBtn"));
			Assert.Equal(SystemLanguage.Korean, Config.GetPtr().LANGUAGE);
			Assert.Equal("페이스북으로 로그인할까요?", Text(host, "MsgLabel"));
			NoErrors();
		}
	}

	// The credits open over the options and close back to them.
	[Fact]
	public void CreditsOpenFromTheOptions()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			host.Click("CreditsBtn");
			host.Wait(0.5f);
			Assert.Equal("Credits", Text(host, "CreditsPopup(Clone)/Bg/Text"));
			host.Click("CloseBtn");
			host.Wait(0.5f);
			Assert.False(Has("CreditsPopup(Clone)"));
			Assert.True(PopupUIManager.Instance.IsContains("OptionPopup"));
			NoErrors();
		}
	}

	// An empty code is refused by the popup, an unknown one by the server; one of the server's
	// coupon table pays into the wallet once (REWARD_CODE) and is refused the second time.
	[Fact]
	public void CouponIsCheckedThenRedeemedOnce()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			Func<string, string> redeem = code =>
			{
				host.Click("CouponBtn");
				host.Wait(0.5f);
				host.Type("Input", code);
				host.Click("OkBtn");
				host.Wait(0.5f);
				string message = Text(host, "DefaultPopup(Clone)/Container/MsgLabel");
				host.Click("OkBtn");
				host.Wait(0.5f);
				return message;
			};

			Assert.Equal("This coupon code is not valid.", redeem(""));
			host.Click("CloseBtn");
			host.Wait(0.5f);
			Assert.Equal("This coupon code is not valid.", redeem("NOSUCHCODE"));
			host.Click("CloseBtn");
			host.Wait(0.5f);
			Assert.Equal("Coupon applied! Gems 5, coins 300, tickets 2.", redeem("WELCOMEGIFT"));
			Assert.False(Has("CouponPopup(Clone)"));
			Assert.Equal("1500", Text(host, "UserMoneyUI(Clone)/CoinBack/Coin"));
			Assert.Equal("This coupon has already been used.", redeem("WELCOMEGIFT"));
			NoErrors();
		}
	}

	// The back key closes the top popup, then the next; with none open (outside a round) it
	// opens the quit prompt.
	[Fact]
	public void BackKeyClosesTopPopupThenAsksToQuit()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			host.Click("CouponBtn");
			host.Wait(0.5f);

			host.Key("escape");
			host.Wait(0.5f);
			Assert.False(Has("CouponPopup(Clone)"));
			Assert.True(Has("OptionPopup(Clone)"));
			host.Key("escape");
			host.Wait(0.5f);
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			host.Key("escape");
			Assert.Equal("Quit the game?", Text(host, "ExitPopup(Clone)/Container/MsgLabel"));
			NoErrors();
		}
	}

	// OK runs its callback and closes; No runs the No callback only; a close box's Close
	// closes; the back key on a Yes/No box counts as No.
	[Fact]
	public void MessageBoxesRunTheirCallbacksAndClose()
	{
		TestHost.NewPlayerData();
		Config.GetPtr().Init();
		new GameObject("UI Root", typeof(UIPanel));
		Host host = new Host();
		string said = "";
		GameExtern.OkBox("Done", () => said += "ok;");
		host.Click("OkBtn");
		host.Wait(0.5f);
		GameExtern.ConfirmBox("Sure?", () => said += "yes;", () => said += "no;");
		host.Click("NoBtn");
		host.Wait(0.5f);
		GameExtern.CloseBox("Not enough coins");
		Assert.Throws<ArgumentException>(() => host.Find("OkBtn"));
		host.Click("CloseBtn");
		host.Wait(0.5f);
		Assert.Equal("ok;no;", said);
		Assert.Null(GameObject.Find("DefaultPopup(Clone)"));

		GameExtern.ConfirmBox("Sure?", () => said += "yes;", () => said += "no;");
		host.Key("escape");
		host.Wait(0.5f);
		Assert.Equal("ok;no;no;", said);
		Assert.False(PopupUIManager.Instance.IsShowPopup());
		NoErrors();
	}

	// The quit prompt: No and Close close it, the store button opens its link, Yes quits.
	[Fact]
	public void QuitPromptClosesOpensTheStoreOrQuits()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			host.Click("CloseBtn");
			host.Wait(0.5f);
			foreach (string button in new[] { "NoBtn", "CloseBtn" })
			{
				host.Key("escape");
				host.Click(button);
				Assert.False(Has("ExitPopup(Clone)"));
				Assert.False(PopupUIManager.Instance.IsShowPopup());
			}
			host.Key("escape");
			host.Click("ConnectBtn");
			Assert.Contains("market://details?id=com.samplestudio.project.FB", PlayerLoop.OpenedUrls);
			Assert.False(PlayerLoop.QuitRequested);
			host.Click("YesBtn");
			Assert.True(PlayerLoop.QuitRequested);
			NoErrors();
		}
	}

	// Back from the background after nine minutes the town goes on; after more than ten
	// minutes the Resume scene restarts at Title.
	[Fact]
	public void LongBackgroundRestartsThroughResume()
	{
		using (var chain = new ServerChain())
		{
			Host host = OpenOptions(chain);
			host.Background(540);
			Assert.Equal("World", Application.loadedLevelName);

			host.Background(601);
			Assert.Equal("Resume", Application.loadedLevelName);
			Until(() => Application.loadedLevelName == "Title");
			NoErrors();
		}
	}

	// The back key and the background inside a round (the first restaurant's stage 1, started from its stage map): the
	// back key with no popup open pauses the round, and so does the app sent to the background.
	[Fact]
	public void BackKeyAndBackgroundPauseTheRound()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterTown(chain);
			host.Tap("Shop_A_0003");
			Until(() => Has("Stage_1"));
			host.Wait(1f);
			host.Tap("Stage_1");
			host.Wait(1f);
			host.Click("StartBtn");
			Until(() => Application.loadedLevelName == "Game" && Has("GameUI(Clone)"));
			host.Wait(5f);
			Assert.False(PopupUIManager.Instance.IsShowPopup());

			host.Key("escape");
			Assert.Equal("1", Text(host, "PausePopup(Clone)/Bg/StageNumber"));
			host.Wait(0.5f);
			host.Click("CloseBtn");
			host.Wait(0.5f);
			Assert.False(Has("PausePopup(Clone)"));

			PlayerLoop.Broadcast("OnApplicationPause", true);
			PlayerLoop.Frame();
			Assert.True(Has("PausePopup(Clone)"));
			NoErrors();
		}
	}
}
