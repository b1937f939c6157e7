using System.Linq;
using SimpleJSON;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The round common to the four restaurants, played
// in the first restaurant (A_0003, stage 1: guests C_0001 for a rare steak G_3001 and C_1001 for a
// medium one G_3004 first, four guests in 90 s; stage 6, whose guests outlast its 130 s) on the
// server and CDN stand-in, with the player's commands.
[Collection("engine")]
public class RoundTests
{
	// Logs in, buys the free first restaurant as the town does, asks its item and stage data as the
	// stage map does and downloads its bundle, then starts the stage (1 unless given) as StartPopup.ClickStart does
	// (Extern.GoScene(GAME)).
	internal static Host EnterRound(ServerChain chain, int stage = 1)
	{
		TutorialSkipper.Add();	// past the new player's tutorials (TutorialTests)
		chain.LogIn();
		Errors error;
		chain.Send(Cmds.AREA_BUY, out error, "area_id", "A_0003", "open_type", "1");
		chain.Send(Cmds.ITEM_INFO, out error, "area_id", "A_0003");
		chain.Send(Cmds.STAGE_INFO, out error, "area_id", "A_0003");
		Assert.Equal(Errors.NO_ERROR, error);
		Object.DontDestroyOnLoad(chain.DownloadBundle(AreaItems.A_0003).gameObject);

		GameExtern.GetPtr().AreaItem = AreaItems.A_0003;
		GameExtern.GetPtr().Stage = stage;
		PlayerLoop.SceneBuilder = Scenes.Build;
		Extern.GoScene(SCENE.GAME);
		Host host = new Host();
		host.Wait(0.1f);
		return host;
	}

	// Runs frames until the condition holds, at most the given game time.
	static void RunUntil(System.Func<bool> done, float seconds)
	{
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
			PlayerLoop.Frame();
		Assert.True(done(), "not done after " + seconds + " s; " + string.Join("; ", PlayerLoop.Exceptions));
	}

	static string Text(Host host, string name) { return host.Find(name).GetComponent<UILabel>().text; }

	static Customer Guest(string id) { return GameObject.Find(id + "(Clone)").GetComponent<Customer>(); }

	static GrillShop Shop { get { return ThemeManager.GetPtr().m_GrillShop; } }

	// Raw meat from its button onto grill slot 0, cooked to the doneness asked (S_3002 rare after
	// 4 s, S_3003 medium after 8.5 s), a plate from its button, the steak onto the plate.
	static Bowl PlateSteak(Host host, string steak, float cook)
	{
		host.Drag("UI_S_3001", "M_3001_0");
		host.Wait(cook);
		host.Tap("UI_B_3001");
		host.Drag(steak, "B_3001");
		host.Wait(0.2f);
		return host.Find("B_3001").GetComponent<Bowl>();
	}

	// The ready banner shows the first star goal and hands over to the HUD; the guests of
	// the stage's orders come in one by one, order, and their patience drains.
	[Fact]
	public void TheRoundOpensWithItsGoalThenGuestsComeInAndOrder()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterRound(chain);
			Assert.Equal("80", Text(host, "ReadyEffect(Clone)/Banner/Goal"));
			Assert.Contains("  Hall_Back [hall_back_0]\n  Hall_Back_Front [hall_back_0] RGBA(1.000, 1.000, 1.000, 0.000)\n", host.Screen());	// its front clear
			Assert.NotNull(host.Find("Trash"));
			Assert.NotNull(host.Find("Grill(Clone)/M_3001_1"));
			host.Wait(1.5f);
			Assert.Null(GameObject.Find("ReadyEffect(Clone)"));
			Assert.Equal("01:29", Text(host, "PlayTime"));	// 90 s, running since the banner left
			Assert.Equal("0/4", Text(host, "MaxPlayer"));
			Assert.Equal(new[] { "thema_A_0003", "C_0001", "C_1001", "C_0001", "C_1001" },	// four queue icons (the fifth order needs a booster)
				host.Find("ShopIcon").GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray());

			host.Wait(8f);	// the first enters after NextGenTime (4 s) and walks to its chair (3 s)
			Customer first = Guest("C_0001");
			Assert.Equal(CUSTOMER_STATE.WAIT, first.m_State);
			Assert.Equal("2/4", Text(host, "MaxPlayer"));
			Assert.NotNull(host.Find("Order_UI/G_3001/Layer_0"));
			UIProgressBar patience = host.Find("Order_UI/WaitBar").GetComponent<UIProgressBar>();
			float before = patience.value;
			host.Wait(5f);
			Assert.InRange(patience.value, before - 5f / 40f - 0.01f, before - 5f / 40f + 0.01f);	// 30 s of the stage + 10 s of the goods
			Assert.Equal("guest_gage_green", host.Find("Order_UI/WaitBar/BarFront").GetComponent<UISprite>().spriteName);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Raw meat dragged onto the grill, a plate put out, the rare steak dropped on it (the
	// recipe makes G_3001), the plate served to the guest who ordered it; the guest pays price and
	// tip in coins on its chair, and a tap collects them into the HUD.
	[Fact]
	public void TheDishAGuestOrderedIsServedAndItsCoinsCollected()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterRound(chain);
			host.Wait(1.5f);
			host.Drag("UI_S_3001", "M_3001_0");
			Assert.Equal("1_blue_wait", host.Find("M_3001_0/S_3001_Grill").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Bowl plate = PlateSteak(host, "S_3002", 4.5f);
			Assert.Equal(GoodsItems.G_3001, plate.m_CompleteGoods);
			Assert.Equal(new Vector3(94f, -222f, -161f), plate.transform.position);	// the first table

			ServerChain.Pump(() => Guest("C_0001").m_State == CUSTOMER_STATE.WAIT);
			host.Drag("B_3001", "C_0001(Clone)");
			Assert.True(plate == null);
			Assert.Empty(Guest("C_0001").m_OrderList);
			host.Wait(2f);
			Assert.Equal("1_100%_wait", host.Find("Cash_0").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.Equal("0", Text(host, "Coin"));

			host.Tap("Cash_0");
			Assert.Equal("+96", Text(host, "NumberEffect(Clone)"));	// price 80 + the full tip, 20 %
			Assert.Equal(96, Shop.m_TotalCoin.INT);
			Assert.Equal(16, Shop.m_TotalTip.INT);
			Assert.Equal("96", Text(host, "Coin"));
			Assert.Equal("ui_11", host.Find("Star_0").GetComponent<UISprite>().spriteName);	// goal 80 reached
			host.Wait(1f);
			Assert.Null(GameObject.Find("Cash_0"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A wrong dish: a rare steak offered to the guest who wants it medium is refused with a
	// complaint and the plate stays; thrown into the trash, it frees its table.
	[Fact]
	public void AWrongDishIsRefusedThenThrownAway()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterRound(chain);
			host.Wait(1.5f);
			Bowl plate = PlateSteak(host, "S_3002", 4.5f);
			ServerChain.Pump(() => GameObject.Find("C_1001(Clone)") != null && Guest("C_1001").m_State == CUSTOMER_STATE.WAIT);

			host.Drag("B_3001", "C_1001(Clone)");
			Assert.Equal("That's not what I ordered.", Text(host, "Ment_UI(Clone)/Text"));
			Assert.Equal(new[] { GoodsItems.G_3004 }, Guest("C_1001").m_OrderList.ToArray());
			Assert.False(plate == null);
			host.Wait(0.5f);

			host.Drag("B_3001", "Trash");
			Assert.True(plate == null);
			Assert.True(Shop.m_UseTrashCan);
			host.Tap("UI_B_3001");
			Assert.Equal(new Vector3(94f, -222f, -161f), host.Find("B_3001").transform.position);	// the first table is free again
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The pause button stops the clock and the guests' patience and hides the orders; the
	// music switch flips the saved setting; Resume (or the back key) goes on.
	[Fact]
	public void PauseStopsTheRoundUntilResumed()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterRound(chain);
			host.Wait(9f);
			Assert.True(host.Click("PauseBtn"));
			host.Wait(0.5f);
			Assert.Equal("1", Text(host, "PausePopup(Clone)/Bg/StageNumber"));
			Assert.Equal(Vector3.zero, host.Find("Order_UI").transform.localScale);
			string clock = Text(host, "PlayTime");
			float patience = host.Find("Order_UI/WaitBar").GetComponent<UIProgressBar>().value;
			host.Wait(3f);
			Assert.Equal(clock, Text(host, "PlayTime"));
			Assert.Equal(patience, host.Find("Order_UI/WaitBar").GetComponent<UIProgressBar>().value);

			int music = Config.GetPtr().MUSIC;
			host.Click("BgmBtn");
			Assert.Equal(music ^ 1, Config.GetPtr().MUSIC);
			Assert.Equal(music == 0 ? "pause_music_on" : "pause_music_off", host.Find("BgmBtn").GetComponent<UIButton>().normalSprite);
			host.Click("BgmBtn");

			host.Click("CloseBtn");
			Assert.Null(GameObject.Find("PausePopup(Clone)"));
			Assert.Equal(Vector3.one, host.Find("Order_UI").transform.localScale);
			host.Wait(1.1f);
			Assert.NotEqual(clock, Text(host, "PlayTime"));

			host.Key("escape");
			host.Wait(0.5f);
			Assert.True(Shop.m_bPause);
			host.Key("escape");
			Assert.False(Shop.m_bPause);
			Assert.Null(GameObject.Find("PausePopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A later stage (6) left alone: its guests outlast the play time, the hall
	// darkens late in the round, the warning shows at 10 s, time over sends every guest away, the
	// score is sent with STAGE_CLEAR and the result shows the failed round; OK goes back to the
	// stage map.
	[Fact]
	public void ALaterStageLeftAloneRunsIntoTimeOver()
	{
		using (var chain = new ServerChain(null, GrillTests.Returning("100053", 6)))
		{
			Host host = EnterRound(chain, 6);
			host.Wait(1.5f);
			RunUntil(() => Text(host, "PlayTime") == "00:09", 135f);
			Assert.NotNull(host.Find("Warning(Clone)"));
			Assert.False(Shop.m_bGameOver);
			host.Wait(10f);
			SpriteRenderer back = host.Find("Hall_Back").GetComponent<SpriteRenderer>();
			SpriteRenderer front = host.Find("Hall_Back_Front").GetComponent<SpriteRenderer>();
			Assert.Equal("hall_back_1", back.sprite.name);	// from 70 % of the round
			Assert.Equal("hall_back_2", front.sprite.name);
			Assert.Equal(1f, front.color.a);	// opaque from 90 %
			Assert.Contains("  Hall_Back [hall_back_1]\n  Hall_Back_Front [hall_back_2]\n", host.Screen());	// plain white shows no colour
			Assert.Equal("animation", host.Find("TimeOver(Clone)").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.Null(GameObject.Find("Warning(Clone)"));
			Assert.NotEmpty(Object.FindObjectsOfType<Customer>());
			Assert.All(Object.FindObjectsOfType<Customer>(), guest => Assert.Equal(CUSTOMER_STATE.GET_OUT, guest.m_State));
			ServerChain.Pump(() => GameObject.Find("ResultPopup(Clone)") != null);
			StageRecord record = chain.Server.GetPlayer(Config.GetPtr().GUID).StagesOf("A_0003")[6];
			Assert.Equal(0, record.Score);
			Assert.Equal(0, record.Star);
			Assert.Equal("0", Text(host, "TimeBonusScore"));
			Assert.Null(GameObject.Find("Back1"));	// under the first goal: the failed back

			host.Wait(3f);
			Assert.Equal("fail", host.Find("StarEffect").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.True(host.Click("OKBtn"));
			host.Wait(2f);
			Assert.NotNull(Object.FindObjectOfType<CycleStageManager>());
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Unserved: one guest served, the other three leave angry when their
	// patience runs out; the last one ends the round, the clock left is paid as time bonus, and the
	// result counts up to the score the server recorded, with its star. Back on the stage map the
	// tourist, whose trigger is a first star, gives his quest: rounds finished without the trash can.
	[Fact]
	public void WhenTheLastGuestLeavesTheClockLeftIsPaidAsTimeBonus()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterRound(chain);
			host.Wait(1.5f);
			PlateSteak(host, "S_3002", 4.5f);
			ServerChain.Pump(() => Guest("C_0001").m_State == CUSTOMER_STATE.WAIT);
			host.Drag("B_3001", "C_0001(Clone)");
			host.Wait(2f);
			host.Tap("Cash_0");
			RunUntil(() => GameObject.Find("Ment_UI(Clone)") != null && Text(host, "Ment_UI(Clone)/Text") == "Too slow!", 60f);
			RunUntil(() => Shop.m_bGameOver, 15f);
			int remaining = Shop.m_TimeBonus.INT;
			Assert.InRange(remaining, 20, 35);
			ServerChain.Pump(() => GameObject.Find("ResultPopup(Clone)") != null);
			Assert.Equal("00:00", Text(host, "PlayTime"));
			Assert.Equal(96 + remaining * 2, Shop.m_TotalCoin.INT);	// the area's TimeBonus: 2 coins a second
			StageRecord record = chain.Server.GetPlayer(Config.GetPtr().GUID).StagesOf("A_0003")[1];
			Assert.Equal(96 + remaining * 2, record.Score);
			Assert.Equal(1, record.Star);
			Assert.Equal("80", Text(host, "ReceiptsScore"));
			Assert.Equal("16", Text(host, "TipScore"));
			Assert.Equal((remaining * 2).ToString(), Text(host, "TimeBonusScore"));
			Assert.Null(GameObject.Find("Back2"));	// the first goal reached: the success back

			host.Wait(4f);
			Assert.Equal((96 + remaining * 2).ToString(), Text(host, "TotalScore"));
			Assert.Equal("star_1", host.Find("StarEffect").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.Equal("jem", host.Find("GemEffect_0").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.Equal("1star", host.Find("PopupNorma(Clone)").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);

			Assert.True(host.Click("OKBtn"));
			ServerChain.Pump(() => GameObject.Find("QuestPopup(Clone)") != null);
			host.Wait(2f);
			Assert.Equal("Tourist", Text(host, "QuestPopup(Clone)/Bg/CharacterName"));
			Assert.Equal("Finish 3 rounds without using the trash can.", Text(host, "QuestPopup(Clone)/Bg/Explain"));
			Assert.Equal("0/3", Text(host, "QuestPopup(Clone)/Bg/MissionCount"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
