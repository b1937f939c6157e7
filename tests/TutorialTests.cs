using System;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The tutorials of a new player (language table sections tuto and ui_tuto): in the town, on the
// grill's stage map and in its upgrade popup, in the first round and the grill's picture hint, driven with the player's own commands on the server stand-in.
[Collection("engine")]
public class TutorialTests
{
	// Logs in as TitleManager does and loads the town; returns once it takes clicks.
	static Host EnterTown(ServerChain chain)
	{
		return chain.EnterTown();
	}

	// Logs in, asks A_0003's data as the stage map does, downloads its bundle and starts the stage as
	// StartPopup.ClickStart does.
	static Host EnterRound(ServerChain chain, int stage)
	{
		chain.LogIn();
		Errors error;
		chain.Send(Cmds.AREA_BUY, out error, "area_id", "A_0003", "open_type", "0");
		chain.Send(Cmds.ITEM_INFO, out error, "area_id", "A_0003");
		chain.Send(Cmds.STAGE_INFO, out error, "area_id", "A_0003");
		UnityEngine.Object.DontDestroyOnLoad(chain.DownloadBundle(AreaItems.A_0003).gameObject);
		GameExtern.GetPtr().AreaItem = AreaItems.A_0003;
		GameExtern.GetPtr().Stage = stage;
		PlayerLoop.SceneBuilder = Scenes.Build;
		Extern.GoScene(SCENE.GAME);
		Host host = new Host();
		ServerChain.Pump(() => GameObject.Find("GameUI(Clone)") != null);
		return host;
	}

	static string Text(Host host, string name) { return host.Find(name).GetComponent<UILabel>().text; }
	static bool Has(string name) { return GameObject.Find(name) != null; }

	// A press on Norma's balloon once its words are typed: the next step.
	static void Next(Host host)
	{
		host.Wait(3f);
		host.Tap("Balloon");
	}

	// The town's tutorial with the first map tutorial: after the daily calendar Norma talks, the camera pans the
	// town and back, the hand points at the first restaurant, whose tap goes straight to its stage
	// map; there "Stage_0" points at stage 1, whose tap opens the start popup and ends it.
	[Fact]
	public void TheTownTutorialLeadsToTheFirstRestaurantsStageOne()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterTown(chain);
			host.Wait(5f);
			host.Click("CloseBtn");	// the daily calendar
			ServerChain.Pump(() => UITutorialManager.GetPtr().m_IsTutorial);
			host.Wait(3f);
			Assert.Equal("Hello! I am Norma. This is your town.", Text(host, "Balloon/Text"));
			Assert.False(Has("QuestPopup(Clone)"));	// the quest popup waits for the tutorial

			host.Tap("Balloon");
			host.Wait(3f);
			Assert.Equal(1920f, Camera.main.transform.position.x, 0);
			host.Wait(3.5f);
			Assert.Equal(0f, Camera.main.transform.position.x, 0);
			Next(host);
			Assert.True(Has("PointHand(Clone)"));
			host.Tap("Shop_A_0003");
			ServerChain.Pump(() => Has("StageMenuRight(Clone)") && Has("Balloon_Left(Clone)"));

			Assert.NotNull(UnityEngine.Object.FindObjectOfType<CycleStageManager>());
			Next(host);
			Assert.True(Has("PointHand(Clone)"));
			host.Tap("Stage_1");
			host.Wait(1f);
			Assert.True(Has("StartPopup(Clone)"));
			Assert.False(UITutorialManager.GetPtr().m_IsTutorial);
			Assert.False(Has("PointHand(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The upgrade tutorial: with stage 1 starred and the counter at slot level 1, the map's
	// "Stage_1" points at the upgrade button; the popup's "Upgrade_T_3001" points at the counter's
	// button, whose press upgrades it for free (ITEM_UPGRADE_FREE); the popup closes only after.
	[Fact]
	public void TheStageTwoTutorialUpgradesTheCounterForFree()
	{
		var p = new PlayerRecord { Id = "100041", Coin = 1200, Gem = 10, Ticket = 3, DailyId = 0, DailyDate = DateTime.UtcNow.ToString("yyyy-MM-dd") };
		p.OpenAreas.Add("A_0003");
		p.StagesOf("A_0003")[1] = new StageRecord { Score = 100, Star = 1 };
		using (var chain = new ServerChain(null, p))
		{
			Host host = EnterTown(chain);
			host.Wait(1f);
			Assert.False(UITutorialManager.GetPtr().m_IsTutorial);	// stars in the grill: no town tutorial
			host.Tap("Shop_A_0003");
			ServerChain.Pump(() => Has("StageMenuRight(Clone)") && Has("Balloon_Right(Clone)"));
			Next(host);
			host.Click("UpgradeBtn");
			ServerChain.Pump(() => Has("UpgradePopup(Clone)") && Has("Balloon_Left(Clone)"));
			Next(host);
			Assert.True(Has("PointHand(Clone)"));
			host.Click("CloseBtn");
			Assert.True(Has("UpgradePopup(Clone)"));	// closed only after the tutorial
			host.Click("UpgradeBtn_T_3001");
			ServerChain.Pump(() => ModelManager.GetInstance().GetItemData().GetSlotLv("T_3001") == 2);
			Assert.Equal(1200, ModelManager.GetInstance().GetUserData().Coin);
			Next(host);
			Assert.False(UITutorialManager.GetPtr().m_IsTutorial);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// In a new player's first round only the first guest comes and waits; the steps take raw
	// meat to grill slot 1 (held at rare), a plate, the steak onto it and the plate to the guest.
	[Fact]
	public void TheFirstRoundsTutorialServesTheFirstGuest()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterRound(chain, 1);
			Assert.True(TutorialManager.GetPtr().m_IsTutorial);
			Next(host);
			host.Drag("UI_S_3001", "M_3001_0");	// not the slot it points at
			Assert.False(Has("S_3001_Grill"));
			host.Wait(0.5f);
			host.Drag("UI_S_3001", "M_3001_1");
			Next(host);
			host.Wait(6f);
			Assert.Equal("S_3002", host.Find("M_3001_1/S_3002").name);	// held at rare
			host.Tap("UI_B_3001");
			host.Wait(0.2f);
			host.Drag("S_3002", "B_3001");
			host.Wait(0.2f);
			Assert.False(Has("C_1001(Clone)"));	// one guest in the tutorial
			Assert.Equal("01:30", Text(host, "PlayTime"));	// the clock waits
			host.Drag("B_3001", "C_0001(Clone)");
			Next(host);
			Assert.False(TutorialManager.GetPtr().m_IsTutorial);
			Assert.True(Has("Cash_0"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// After the grill's goods tutorial of stage 2 ends, Norma shows picture hint 2; the clock
	// waits until its button closes it.
	[Fact]
	public void ThePictureHintFollowsTheGrillsTutorialUntilClosed()
	{
		var p = new PlayerRecord { Id = "100042", Coin = 1200, Gem = 10, Ticket = 3, DailyId = 0, DailyDate = DateTime.UtcNow.ToString("yyyy-MM-dd") };
		p.OpenAreas.Add("A_0003");
		p.StagesOf("A_0003")[1] = new StageRecord { Score = 100, Star = 1 };
		using (var chain = new ServerChain(null, p))
		{
			Host host = EnterRound(chain, 2);
			Next(host);
			Assert.True(Has("ImageHint_2(Clone)"));
			host.Wait(2f);
			Assert.Equal("01:40", Text(host, "PlayTime"));
			host.Click("ImageHint_2(Clone)/CloseBtn");
			host.Wait(2f);
			Assert.False(Has("ImageHint_2(Clone)"));
			Assert.NotEqual("01:40", Text(host, "PlayTime"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}

// A player who presses a tutorial's skip (ClickSkip) as soon as one starts and closes the grill's
// picture hint that follows; other tests' new players add it to get past the tutorials.
public class TutorialSkipper : MonoBehaviour
{
	public static void Add()
	{
		GameObject go = new GameObject("TutorialSkipper");
		go.AddComponent<TutorialSkipper>();
		DontDestroyOnLoad(go);
	}

	void Update()
	{
		UITutorialManager ui = FindObjectOfType<UITutorialManager>();
		if (ui != null && ui.m_IsTutorial)
			ui.gameObject.SendMessage("ClickSkip");
		TutorialManager round = FindObjectOfType<TutorialManager>();
		if (round != null && round.m_IsTutorial)
			round.gameObject.SendMessage("ClickSkip");
		ImageTutorialManager image = FindObjectOfType<ImageTutorialManager>();
		if (image != null && image.m_IsTutorial)
		{
			UIButton close = null;
			foreach (UIButton button in FindObjectsOfType<UIButton>())
				if (button.transform.parent != null && button.transform.parent.name.StartsWith("ImageHint_"))
					close = button;
			if (close != null)
				NGUIHost.Click(close.gameObject);
		}
	}
}
