using System;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The town's restaurants, mail, quests, dog, lottery, litter, ads, friends and decorations, on the
// server stand-in (entering and scrolling the town are in WorldTests).
[Collection("engine")]
public class TownTests
{
	// A player the server already knows: the grill (A_0003) bought, with the given stars per stage.
	static PlayerRecord Returning(int coin, params int[] stars)
	{
		var p = new PlayerRecord { Id = "100001", Coin = coin, Gem = 10, Ticket = 3, DailyId = 0, DailyDate = System.DateTime.UtcNow.ToString("yyyy-MM-dd") };
		p.OpenAreas.Add("A_0003");
		for (int i = 0; i < stars.Length; i++)
			p.StagesOf("A_0003")[i + 1] = new StageRecord { Score = 100, Star = stars[i] };
		return p;
	}

	// Logs in as TitleManager does, loads World and runs frames until the town takes clicks.
	static Host EnterTown(ServerChain chain, params string[] stageInfoOf)
	{
		TutorialSkipper.Add();	// past the new player's tutorials (TutorialTests)
		chain.LogIn();
		Errors error;
		foreach (string area in stageInfoOf)
			chain.Send(Cmds.STAGE_INFO, out error, "area_id", area);
		UnityEngine.Random.InitState(3);	// where the strolling guests stand
		Host host = new Host();
		host.Start("World");
		ServerChain.Pump(() => WorldManager.GetPtr().m_bEnableClick);
		host.Wait(1f);
		return host;
	}

	static string Text(Host host, string name)
	{
		return host.Find(name).GetComponent<UILabel>().text;
	}

	static string Coins(Host host)
	{
		return Text(host, "UserMoneyUI(Clone)/CoinBack/Coin");
	}

	static string Clip(GameObject go)
	{
		return go.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0).Animation.Name;
	}

	// After the grill's stage map was seen (STAGE_INFO: its last stage has a star), 13 stars reach
	// the 9-star tier alone (3,000 coins) and the no-star tier (15 gems) stays on, too dear for 10
	// gems; the tier opens the sushi bar, whose building plays its opening, and closing the popup
	// enters the new restaurant.
	[Fact]
	public void BuyingTheNextRestaurant()
	{
		using (var chain = new ServerChain(returning: Returning(5000, 2, 2, 2, 1, 1, 1, 1, 1, 1, 1)))
		{
			Host host = EnterTown(chain, "A_0003");
			host.Tap("Shop_A_0004");
			host.Wait(2f);
			Assert.Equal("Steak Grill(13/30)", Text(host, "PreviousStarCount"));
			Assert.False(host.Find("OpenBtn_2").GetComponent<UIButton>().isEnabled);
			Assert.False(host.Find("OpenBtn_3").GetComponent<UIButton>().isEnabled);
			Assert.True(host.Click("OpenBtn_0"));
			Assert.Equal(Extern.GetMsg("NOT_ENOUGH_GEM"), Text(host, "MsgLabel"));
			Assert.True(host.Click("OkBtn"));
			Assert.True(host.Click("OpenBtn_1"));
			Assert.True(host.Click("YesBtn"));
			host.Wait(1f);
			Assert.Equal("2000", Coins(host));
			Assert.Equal("2_wait_0", Clip(GameObject.Find("Shop_A_0004")));
			Assert.True(host.Click("OkBtn"));
			Assert.Equal("1_open", Clip(host.Find("Container/Shop_A_0004(Clone)")));
			host.Wait(2f);
			Assert.True(host.Click("CloseBtn"));
			host.Wait(1f);
			Assert.Equal(AreaItems.A_0004, GameExtern.GetPtr().AreaItem);
			Assert.Null(GameObject.Find("OpenThemaPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// With the grill's last stage unplayed only the no-star tier is on, and the server takes its
	// 15 gems.
	[Fact]
	public void OpeningARestaurantForGemsBeforeItsStars()
	{
		PlayerRecord p = Returning(1200);
		p.Gem = 20;
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterTown(chain);
			host.Tap("Shop_A_0004");
			host.Wait(2f);
			Assert.False(host.Find("OpenBtn_1").GetComponent<UIButton>().isEnabled);
			Assert.True(host.Click("OpenBtn_0"));
			Assert.True(host.Click("YesBtn"));
			host.Wait(1f);
			Assert.Equal("5", Text(host, "UserMoneyUI(Clone)/GemBack/Gem"));
			Assert.Equal("2_wait_0", Clip(GameObject.Find("Shop_A_0004")));
		}
	}

	// A restaurant never collected pays its grade's income once it holds 25 stars (grade 4,
	// 400 coins) with the coin effects, and the next collect is a day away.
	[Fact]
	public void CollectingARestaurantsIncome()
	{
		PlayerRecord p = Returning(1200, 3, 3, 3, 3, 3, 3, 3, 2, 1, 1);
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterTown(chain);
			host.Tap("Shop_A_0003/StarIcon");
			host.Wait(0.5f);
			Assert.Equal("+400", Text(host, "GetCoinEffect(Clone)/Label"));
			Assert.Equal("star_4", Clip(GameObject.Find("ComeInEffect(Clone)")));
			Assert.Equal("1600", Coins(host));
			Assert.True(Extern.GetRemainderTimeFromSecond(ModelManager.GetInstance().GetUserData().GetNextRestaurantTime(AreaItems.A_0003)) > 80000);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A player back the next day gets the calendar's third day (one ticket), stamped, and the
	// ticket reaches the wallet; closing it leaves the town free.
	[Fact]
	public void TheNextDaysLoginReward()
	{
		PlayerRecord p = Returning(1200);
		p.DailyId = 1;
		p.DailyDate = "2020-01-01";
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterTown(chain);
			Assert.Equal("3 DAY", Text(host, "Daily_2/Day"));
			host.Wait(4f);
			Assert.Equal("daily_stamp", host.Find("Daily_2/Stamp").GetComponent<UISprite>().spriteName);
			Assert.Equal("4", Text(host, "UserMoneyUI(Clone)/TicketBack/Ticket"));
			Assert.True(host.Click("CloseBtn"));
			host.Wait(1f);
			Assert.Null(GameObject.Find("DailyRewardPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The mail carrier's finished quest: tapping him shows the card with the stamp, OK collects
	// the ticket, which flies to the wallet, and he leaves the town.
	[Fact]
	public void CollectingAQuestReward()
	{
		PlayerRecord p = Returning(1200);
		p.Quests["GQ_1024"] = new QuestRecord { Count = 3, Status = 2 };
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterTown(chain);
			host.Tap("World_C_2006(Clone)");
			host.Wait(1f);
			Assert.Equal("3/3", Text(host, "QuestPopup(Clone)/Bg/MissionCount"));
			Assert.Equal("complete", Clip(host.Find("QuestPopup(Clone)/Stamp")));
			Assert.True(host.Click("OkBtn"));
			host.Wait(0.5f);
			Assert.NotNull(GameObject.Find("ticket"));
			host.Wait(2f);
			Assert.Equal("4", Text(host, "UserMoneyUI(Clone)/TicketBack/Ticket"));
			Assert.Null(GameObject.Find("QuestPopup(Clone)"));
			Assert.Null(GameObject.Find("World_C_2006(Clone)"));
			Assert.Equal(0, (int)chain.Server.GetPlayer("100001").Quest("GQ_1024").Status);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The post a new player receives from the server, with a reward code: the event tab lists it
	// beside the CDN's notice, its detail shows the rewards of the server's coupon table, and
	// accepting opens the coupon popup with the code, which pays them.
	[Fact]
	public void ReadingMailAndTakingItsReward()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterTown(chain);
			host.Wait(4f);
			Assert.True(host.Click("CloseBtn"));	// the first day's login reward
			host.Wait(1f);
			Assert.Equal("post_left_wait_new", Clip(GameObject.Find("Post(Clone)")));
			host.Tap("Post(Clone)");
			host.Wait(1f);
			Assert.True(host.Click("EventTapBtn"));
			host.Wait(0.5f);
			Assert.Equal("Welcome gift", Text(host, "EventScrollView/Grid/cell_1/MailTitle"));
			Assert.Equal("Welcome", Text(host, "EventScrollView/Grid/cell_N_0001/MailTitle"));
			Assert.True(host.Click("cell_1/MoreBtn"));
			Assert.Equal("5", Text(host, "reward_cell_Gem/Count"));
			Assert.True(host.Click("DecideBtn"));
			host.Wait(0.5f);
			Assert.Equal("WELCOMEGIFT", Text(host, "CouponNumber"));
			Assert.True(host.Click("CouponPopup(Clone)/Container/OkBtn"));
			host.Wait(1f);
			Assert.Equal("15", Text(host, "UserMoneyUI(Clone)/GemBack/Gem"));
			Assert.Equal("1500", Coins(host));
			Assert.Equal("5", Text(host, "UserMoneyUI(Clone)/TicketBack/Ticket"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Feeding the dog takes 1,000 coins and the dog digs; whatever it finds is what the server
	// added; too few coins afterwards only warns.
	[Fact]
	public void FeedingTheDog()
	{
		using (var chain = new ServerChain(returning: Returning(1500)))
		{
			Host host = EnterTown(chain);
			host.Tap("Dog(Clone)");
			host.Wait(0.5f);
			Assert.True(host.Click("OkBtn"));
			host.Wait(0.5f);
			Assert.Equal("500", Coins(host));
			Assert.Equal("take", Clip(host.Find("DogPopup(Clone)/Dog(Clone)")));
			host.Wait(8f);
			PlayerRecord p = chain.Server.GetPlayer("100001");
			Assert.Equal(p.Gem.ToString(), Text(host, "UserMoneyUI(Clone)/GemBack/Gem"));
			Assert.Equal(p.Ticket.ToString(), Text(host, "UserMoneyUI(Clone)/TicketBack/Ticket"));
			Assert.True(host.Click("OkBtn"));
			Assert.NotNull(GameObject.Find("DefaultPopup(Clone)"));
			Assert.Equal(500, p.Coin);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Four numbers picked on the slip, a coin spin (500) draws four balls and the prize table
	// shows the match count the server sent; exit brings the town back.
	[Fact]
	public void PlayingTheLuckBall()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			host.Tap("LuckBall(Clone)");
			host.Wait(1f);
			Assert.True(host.Click("Paper(Clone)"));
			host.Wait(0.5f);
			foreach (string n in new[] { "No_3", "No_7", "No_12", "No_20" })
				Assert.True(host.Click(n));
			host.Wait(0.5f);
			Assert.Equal(4, GameObject.FindObjectsOfType<PowerBallPaper>()[0].GetChoiceNumberList().Count);
			Assert.True(host.Click("CoinBtn"));
			host.Wait(1f);
			Assert.Equal("700", Text(host, "CoinCnt"));
			int balls = 0;
			for (int i = 0; i < 400 && balls < 4; i++)
			{
				PlayerLoop.Frame();
				balls = Math.Max(balls, GameObject.FindObjectsOfType<tk2dSprite>().Length);
			}
			Assert.Equal(4, balls);
			host.Wait(8f);
			Assert.True(host.Click("ExitBtn"));
			host.Wait(1f);
			Assert.Null(GameObject.Find("BackGround(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Litter from can.dat; the cleaning that reaches the count pays coins (STREET_CLEANING),
	// the can goes and the file no longer holds it. A piece is cleaned once, however often tapped.
	[Fact]
	public void CleaningUpLitter()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			chain.LoadStaticData();
			string json = "{\"create_time\":\"" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "\",\"clean_cnt\":\"6\",\"max_clean_cnt\":\"7\",\"can\":[{\"id\":\"0\",\"kind\":\"1\"},{\"id\":\"3\",\"kind\":\"2\"}]}";
			Extern.SaveFile(Extern.GetFilePath("can.dat"), Crypt.EncryptRJ256FromKey(json, Extern.SAVE_KEY, Extern.SAVE_IV));
			Host host = EnterTown(chain);
			host.Tap("Can_0");
			host.Wait(0.5f);
			Assert.Equal("+30", Text(host, "GetCoinEffect(Clone)/Label"));
			host.Wait(2f);
			Assert.Null(GameObject.Find("Can_0"));
			Assert.Equal("1230", Coins(host));
			string saved = Crypt.DecryptRJ256FromKey(Extern.LoadFile(Extern.GetFilePath("can.dat")), Extern.SAVE_KEY, Extern.SAVE_IV);
			Assert.DoesNotContain("\"0\"", JSONNode.Parse(saved)["can"].ToString());
			Assert.True(host.Click("OkBtn"));	// the first cleaning brings the street sweeper's quest
			host.Wait(1f);
			host.Tap("Can_3");
			host.Tap("Can_3");	// again while it plays its touch: no second cleaning
			host.Wait(2f);
			saved = Crypt.DecryptRJ256FromKey(Extern.LoadFile(Extern.GetFilePath("can.dat")), Extern.SAVE_KEY, Extern.SAVE_IV);
			Assert.Equal("1", JSONNode.Parse(saved)["clean_cnt"].Value);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A free ticket in the town plays the ad and pays one ticket with the reward effect.
	[Fact]
	public void TheFreeTicketsAd()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			if (GameObject.Find("FreeTicket(Clone)") == null)
				FreeTicketManager.GetPtr().Init();
			host.Tap("FreeTicket(Clone)");
			host.Wait(2f);
			Assert.Equal("1_ticket", Clip(GameObject.Find("AdsReward(Clone)")));
			host.Wait(2f);
			Assert.Equal("4", Text(host, "UserMoneyUI(Clone)/TicketBack/Ticket"));
			Assert.Null(GameObject.Find("AdsReward(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The neon sign asks, plays the ad, pays coins and goes off with the cooldown running; away
	// past its 30 minutes (the game restarts through the title), the next ad pays again.
	[Fact]
	public void TheNeonSignsAd()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			host.Tap("NeonSign_0(Clone)");
			host.Wait(0.5f);
			Assert.True(host.Click("YesBtn"));
			host.Wait(5f);
			Assert.Equal("1300", Coins(host));
			Assert.Equal("neon_0_off", Clip(GameObject.Find("NeonSign_0(Clone)")));
			Assert.True(Extern.GetRemainderTimeFromSecond(Config.GetPtr().m_AdsWatchTime) > 0);

			host.Background(1900);
			ServerChain.Pump(() => Application.loadedLevelName == "Title");
			host = EnterTown(chain);
			if (GameObject.Find("DailyRewardPopup(Clone)") != null)	// the clock passed midnight
			{
				host.Wait(4f);
				host.Click("CloseBtn");
				host.Wait(1f);
			}
			int coins = int.Parse(Coins(host));
			host.Tap("NeonSign_0(Clone)");
			host.Wait(0.5f);
			Assert.True(host.Click("YesBtn"));
			host.Wait(5f);
			Assert.Equal((coins + 100).ToString(), Coins(host));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Litter gathers while the game is away: none in a new town, two pieces (one each half hour)
	// back in the town after an hour.
	[Fact]
	public void LitterGathersWhileTheGameIsAway()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			Assert.Empty(GameObject.FindObjectsOfType<Can>());
			host.Background(3600);
			EnterTown(chain);
			Assert.Equal(2, GameObject.FindObjectsOfType<Can>().Length);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Logged out, the bench asks to log in and links the account; logged in, it opens the
	// gift popup with the friends, "select all" and OK pay the sender's coins; InviteBtn opens the
	// invite popup (empty here: the Facebook stand-in has no invitable friends).
	[Fact]
	public void TheFacebookBenchAndSendingGifts()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			host.Tap("FaceBookBench(Clone)");
			host.Wait(0.5f);
			Assert.Equal("Log in with Facebook?", Text(host, "MsgLabel"));
			Assert.True(host.Click("YesBtn"));
			host.Wait(1f);
			Assert.Equal(Facebook.Unity.FB.LocalUserId, chain.Server.GetPlayer("100001").FbId);
			Assert.True(host.Click("OkBtn"));
			host.Wait(1f);

			host = EnterTown(chain);
			host.Tap("FaceBookBench(Clone)");	// a friend's gift waits first: its popup closed untaken
			host.Wait(1f);
			Assert.True(host.Click("CloseBtn"));
			host.Wait(1f);
			Assert.Equal("facebook_wait", Clip(GameObject.Find("FaceBookBench(Clone)")));
			host.Tap("FaceBookBench(Clone)");
			host.Wait(1f);
			Assert.Equal("Alex Baker", Text(host, "cell_0/Name"));
			Assert.True(host.Click("SelectBtn"));
			Assert.Equal("3/30", Text(host, "LimitCount"));
			Assert.True(host.Click("OkBtn"));
			host.Wait(1f);
			Assert.Equal("1230", Coins(host));
			Assert.Null(GameObject.Find("FriendsSendPopup(Clone)"));
			host.Tap("FaceBookBench(Clone)");
			host.Wait(1f);
			Assert.True(host.Click("InviteBtn"));
			host.Wait(1f);
			Assert.NotNull(GameObject.Find("FriendsInvitePopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
			Facebook.Unity.FB.LogOut();	// the stand-in's identity outlives the engine's reset
		}
	}

	// The ticket a friend sent (Facebook's pending requests) waits on the bench; the receive popup
	// lists its sender once however often the town was visited, and accepting it pays the ticket
	// (FACEBOOK_SOCIAL) and deletes the request from Facebook.
	[Fact]
	public void ReceivingAFriendsGiftTicket()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			host.Tap("FaceBookBench(Clone)");
			host.Wait(0.5f);
			Assert.True(host.Click("YesBtn"));
			host.Wait(1f);
			Assert.True(host.Click("OkBtn"));
			host.Wait(1f);

			EnterTown(chain);
			host = EnterTown(chain);	// each town visit asks Facebook for the pending requests again
			Assert.Equal("facebook_wait_new", Clip(GameObject.Find("FaceBookBench(Clone)")));
			host.Tap("FaceBookBench(Clone)");
			host.Wait(1f);
			Assert.Equal("Alex Baker x1", Text(host, "cell_0/Name"));
			Assert.True(host.Click("OkBtn"));
			host.Wait(1f);
			Assert.Equal("4", Text(host, "UserMoneyUI(Clone)/TicketBack/Ticket"));
			Assert.Equal(0, Facebook.Unity.FB.ReceivedRequests.Count);
			Assert.Null(GameObject.Find("FriendsReceivePopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
			Facebook.Unity.FB.LogOut();
		}
	}

	// The traffic light, a sign and the TV play their touch clip and go back to waiting.
	[Fact]
	public void DecorativeTaps()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			host.Tap("TrafficLight(Clone)");
			host.Tap("Sign_3(Clone)");
			host.Tap("Tv(Clone)");
			Assert.Equal("traffic_touch", Clip(GameObject.Find("TrafficLight(Clone)")));
			Assert.Equal("sign_3_touch", Clip(GameObject.Find("Sign_3(Clone)")));
			Assert.Equal("tv_touch", Clip(GameObject.Find("Tv(Clone)")));
			host.Wait(3f);
			Assert.Equal("traffic_wait", Clip(GameObject.Find("TrafficLight(Clone)")));
			Assert.Equal("tv_wait", Clip(GameObject.Find("Tv(Clone)")));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A strolling guest without a quest takes a tap with no popup, and the town goes on taking taps.
	[Fact]
	public void TappingAGuestWithoutAQuest()
	{
		using (var chain = new ServerChain(returning: Returning(1200)))
		{
			Host host = EnterTown(chain);
			host.Tap("World_C_0001(Clone)");
			host.Wait(1f);
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			host.Tap("TrafficLight(Clone)");
			Assert.Equal("traffic_touch", Clip(GameObject.Find("TrafficLight(Clone)")));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
