using System;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The stage map of a restaurant (CircleStage scene), and the town's tap that leads into it: a player
// logs in, enters the town, taps the grill restaurant (A_0003) and is taken through the bundle
// download and the fade to the stage map; the side menus, the carousel and the popups are then
// driven with the player's own commands (Host.Tap / Click / mouse frames), on the server and CDN
// stand-in. The stage-map tutorials are in TutorialTests; here the tutorials are skipped.
[Collection("engine")]
public class StageTests
{
	// Logs in as TitleManager does, enters the town (closing the daily calendar) and taps the first
	// restaurant; returns once the stage map's side menus stand.
	static Host EnterStageMap(ServerChain chain, Func<bool> whileLoading = null)
	{
		TutorialSkipper.Add();	// past the new player's tutorials (TutorialTests)
		Host host = chain.EnterTown();
		if (GameObject.Find("DailyRewardPopup(Clone)") != null)
		{
			host.Wait(5f);
			host.Click("CloseBtn");
			host.Wait(1f);
		}
		// A bundle earlier tests of this process left loaded (once each) would skip the download
		// and its bar, as a new player's first visit has them.
		for (int i = 0; whileLoading != null && i < 10; i++)
			MyAssetBundle.UnloadAssetBundle("A_0003");
		host.Tap("Shop_A_0003");
		if (whileLoading != null)
			ServerChain.Pump(whileLoading);
		ServerChain.Pump(() => Seek(host, "StageMenuRight(Clone)") != null);
		host.Wait(0.5f);
		return host;
	}

	// A player who owns the grill restaurant with three stars on its first stage.
	static PlayerRecord ThreeStars()
	{
		var p = new PlayerRecord { Id = "100031", Coin = 1200, Gem = 10, Ticket = 3, DailyId = 0, DailyDate = DateTime.UtcNow.ToString("yyyy-MM-dd") };
		p.OpenAreas.Add("A_0003");
		p.StagesOf("A_0003")[1] = new StageRecord { Score = 200, Star = 3 };
		return p;
	}

	// The active object so named (or ending that path), or null.
	static GameObject Seek(Host host, string name)
	{
		try { return host.Find(name); }
		catch (ArgumentException) { return null; }
	}

	static string Sprite(Host host, string name) { return host.Find(name).GetComponent<UISprite>().spriteName; }
	static string Text(Host host, string name) { return host.Find(name).GetComponent<UILabel>().text; }
	static int Coin() { return ModelManager.GetInstance().GetUserData().Coin; }

	// The tap bounces the shop, the loading bar shows while the area's bundle downloads,
	// then the fade leads to the stage map: ten stages (the try stage marked), the next stages'
	// unlock hints from the bundle, the side menus and the wallet.
	[Fact]
	public void TappingTheRestaurantLoadsItsStageMap()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain, () => GameObject.Find("LoadingUI(Clone)") != null);

			Assert.Equal("CircleStage", Application.loadedLevelName);
			Assert.Equal(1, GameExtern.GetPtr().Stage);
			for (int n = 1; n <= 10; n++)
				Assert.NotNull(Seek(host, "Stage_" + n));
			Assert.Null(Seek(host, "Stage_11"));
			Assert.Equal("icon_2", Sprite(host, "Stage_1/Icon"));
			Assert.Equal("icon_0", Sprite(host, "Stage_2/Icon"));
			Assert.Equal("2", Text(host, "Stage_2/Number"));
			Assert.Equal("open_3006", host.Find("Stage_2/OpenGoods(Clone)/Goods").GetComponent<UITexture>().mainTexture.name);
			Assert.Equal("thema_A_0003", Sprite(host, "StageMenuLeft(Clone)/UpgradeBtn"));
			Assert.NotNull(Seek(host, "StageMenuRight(Clone)/ExitBtn"));
			Assert.Equal("1200", Text(host, "UserMoneyUI(Clone)/CoinBack/Coin"));
			Assert.Null(GameObject.Find("LoadingUI(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// ExitBtn goes back to the town.
	[Fact]
	public void ExitGoesBackToTheTown()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			Assert.True(host.Click("ExitBtn"));
			ServerChain.Pump(() => WorldManager.GetPtr().m_bEnableClick);
			Assert.Equal("World", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("Shop_A_0003"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A drag turns the carousel 2 degrees a frame, the release of a swipe flings it on until it
	// slows to a stop, and it stays within [0, stages x 30] degrees. The turn is read from the
	// bottom slot's place on the ellipse.
	[Fact]
	public void DraggingSpinsTheCarouselWithinItsLimits()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			Func<float> turned = () =>
			{
				Vector3 p = GameObject.Find("CircelSlot_6").transform.position;
				return 180f - (Mathf.Atan2(p.y / 370f, p.x / 715f) * Mathf.Rad2Deg - 90f + 360f) % 360f;
			};
			Assert.Equal(0f, turned(), 1);

			Drag(400f, 500f);
			host.Wait(2f);
			Assert.Equal(0f, turned(), 1);

			// The player's swipe from stage 3 to stage 1: five moving frames turn 10 degrees; the
			// release frame already flings 5 more, and the fling dies out within about two seconds.
			host.Drag("Stage_3", "Stage_1");
			float atRelease = turned();
			Assert.Equal(15f, atRelease, 1);
			host.Wait(1f);
			float moving = turned();
			Assert.True(moving > atRelease + 10f);
			host.Wait(2f);
			float stopped = turned();
			Assert.True(stopped > moving);
			host.Wait(1f);
			Assert.Equal(stopped, turned());

			for (int i = 0; i < 12; i++)
			{
				Drag(900f, 700f);
				host.Wait(2f);
			}
			Assert.InRange((turned() + 360f) % 360f, 300f, 305f);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Press, ten held frames moving evenly to toX, release there (screen pixels, away from stages).
	static void Drag(float fromX, float toX)
	{
		PlayerLoop.SetMouse(new Vector3(fromX, 650f, 0f), true);
		PlayerLoop.Frame();
		for (int i = 1; i <= 10; i++)
		{
			PlayerLoop.SetMouse(new Vector3(fromX + (toX - fromX) * i / 10f, 650f, 0f), true);
			PlayerLoop.Frame();
		}
		PlayerLoop.SetMouse(new Vector3(toX, 650f, 0f), false);
		PlayerLoop.Frame();
	}

	// A stage past the try stage does not open; the try stage opens its start popup.
	[Fact]
	public void OnlyStagesUpToTheTryStageOpen()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			host.Tap("Stage_2");
			host.Wait(1f);
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			Assert.Null(GameObject.Find("StartPopup(Clone)"));

			host.Tap("Stage_1");
			host.Wait(1.5f);
			Assert.Equal(1, GameExtern.GetPtr().Stage);
			Assert.Equal("1", Text(host, "StageNumber"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A booster bought in the start popup goes to the server with INGAME_ITEM, whose answer
	// starts the round with it.
	[Fact]
	public void StartingWithABoosterBuysItAndEntersTheRound()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			host.Tap("Stage_1");
			host.Wait(1.5f);
			Assert.Equal("lock", Sprite(host, "ItemBtn_1"));
			Assert.Equal("300", Text(host, "ItemPrice_0"));
			Assert.Equal("Log in with Facebook to see your friends' scores.", Text(host, "StartPopup(Clone)/Bg/RankBack/Explain"));
			Assert.NotNull(Seek(host, "StartPopup(Clone)/PopupNorma(Clone)"));

			Assert.True(host.Click("ItemBtn_0"));
			Assert.Equal("IT_0001_on", Sprite(host, "ItemBtn_0"));
			Assert.True(host.Click("StartBtn"));
			ServerChain.Pump(() => Application.loadedLevelName == "Game");

			Assert.Equal(new[] { InGameItems.IT_0001 }, GameExtern.GetPtr().m_UseItemList.ToArray());
			Assert.Equal(900, Coin());
		}
	}

	// The start popup's refusals and plain start: a booster the wallet cannot pay is refused with a message and
	// stays off; StartBtn without boosters starts the round at once, nothing bought.
	[Fact]
	public void ABoosterBeyondTheWalletIsRefusedAndTheRoundStartsWithout()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			ModelManager.GetInstance().GetUserData().Coin = 100;
			host.Tap("Stage_1");
			host.Wait(1.5f);

			Assert.True(host.Click("ItemBtn_0"));
			Assert.Equal("IT_0001_off", Sprite(host, "ItemBtn_0"));
			Assert.Equal(Extern.GetMsg("NOT_ENOUGH_COIN"), Text(host, "MsgLabel"));

			Assert.True(host.Click("StartBtn"));
			ServerChain.Pump(() => Application.loadedLevelName == "Game");
			Assert.Empty(GameExtern.GetPtr().m_UseItemList);
			Assert.Equal(100, Coin());
		}
	}

	// An upgrade is paid by ITEM_UPGRADE and the cell shows its next level once the effect
	// has played; the interior tab builds its own cells.
	[Fact]
	public void UpgradingAnItemRaisesItsLevel()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			Assert.True(host.Click("UpgradeBtn"));
			host.Wait(2f);
			Assert.Equal("3_1", Sprite(host, "cell_B_3001_Price/Grade"));
			Assert.Equal("Opens at stage 2", Text(host, "cell_S_3006_Price/Explain"));

			Assert.True(host.Click("cell_B_3001_Price/UpgradeBtn_B_3001"));
			host.Wait(2f);
			Assert.Equal("3_2", Sprite(host, "cell_B_3001_Price/Grade"));
			Assert.Equal("25", Text(host, "cell_B_3001_Price/CurValue"));
			Assert.Equal("B_3001_P_2", host.Find("cell_B_3001_Price/Icon").GetComponent<UITexture>().mainTexture.name);
			Assert.Equal(900, Coin());
			Assert.Equal(2, ModelManager.GetInstance().GetItemData().GetPriceLv("B_3001"));

			Assert.True(host.Click("InteriorTapBtn"));
			host.Wait(1f);
			Assert.NotNull(Seek(host, "InteriorScrollView/Grid/cell_I_3001_PlayTime"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The upgrade's limits: at the top level the cell gets the Max button and the server refuses another
	// level; an upgrade the wallet cannot pay is refused before any request.
	[Fact]
	public void UpgradesStopAtTheTopLevelAndAtAnEmptyWallet()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			host.Click("UpgradeBtn");
			host.Wait(2f);
			host.Click("cell_B_3001_Price/UpgradeBtn_B_3001");
			host.Wait(2f);
			host.Click("cell_B_3001_Price/UpgradeBtn_B_3001");
			host.Wait(2f);
			Assert.Equal("3_3", Sprite(host, "cell_B_3001_Price/Grade"));
			Assert.Equal("btn_max", Sprite(host, "cell_B_3001_Price/UpgradeBtn_B_3001"));
			Assert.Equal(300, Coin());

			host.Click("cell_B_3001_Price/UpgradeBtn_B_3001");
			host.Wait(1f);
			Assert.Equal(Extern.GetMsg("NOT_ENOUGH_MONEY"), Text(host, "MsgLabel"));
			Assert.Equal(3, ModelManager.GetInstance().GetItemData().GetPriceLv("B_3001"));
			host.Click("DefaultPopup(Clone)/Container/OkBtn");
			host.Wait(1f);

			ModelManager.GetInstance().GetUserData().Coin = 100;
			host.Click("cell_S_3001_Price/UpgradeBtn_S_3001");
			host.Wait(1f);
			Assert.Equal(1, ModelManager.GetInstance().GetItemData().GetPriceLv("S_3001"));
			Assert.NotNull(GameObject.Find("DefaultPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The recipe book lists the area's recipes with their bundle pictures; one of a later
	// stage is faded.
	[Fact]
	public void TheRecipeBookShowsTheAreasRecipes()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			Assert.True(host.Click("RecipeBtn"));
			host.Wait(2f);
			Assert.Equal("Rare Steak", Text(host, "cell_5/Name"));
			Assert.Equal("picturebook_5", host.Find("cell_5/Icon").GetComponent<UITexture>().mainTexture.name);
			Assert.Equal("material_6", host.Find("cell_6/Material").GetComponent<UITexture>().mainTexture.name);
			Assert.Equal(1f, host.Find("cell_5/Name").GetComponent<UILabel>().alpha);
			Assert.Equal(0.2f, host.Find("cell_6/Name").GetComponent<UILabel>().alpha, 3);

			Assert.True(host.Click("CloseBtn"));
			host.Wait(1f);
			Assert.Null(GameObject.Find("RecipesPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The visitors popup lists the guests the area's stages bring, in stage order; those of
	// stages still to come are locked and tell their stage.
	[Fact]
	public void TheVisitorsPopupListsTheRestaurantsGuests()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterStageMap(chain);
			Assert.True(host.Click("VisitorBtn"));
			host.Wait(2f);
			Transform grid = host.Find("VisitorScrollView/Grid").transform;
			Assert.Equal(6, grid.childCount);
			Assert.Equal("cell_C_0001", grid.GetChild(0).name);
			Assert.Equal("cell_C_1001", grid.GetChild(1).name);
			Assert.Equal("cell_C_0002", grid.GetChild(2).name);
			Assert.Equal("Amy", Text(host, "cell_C_0001/Name"));
			Assert.Equal("wait_0", host.Find("cell_C_0001/Circle_C_0001(Clone)/Body").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.Null(Seek(host, "cell_C_0001/Lock"));
			Assert.NotNull(Seek(host, "cell_C_0002/Lock"));
			Assert.Null(Seek(host, "cell_C_0002/Circle_C_0002(Clone)"));
			Assert.Equal("Opens at stage 2", Text(host, "cell_C_0002/Ment"));

			Assert.True(host.Click("CloseBtn"));
			host.Wait(1f);
			Assert.Null(GameObject.Find("VisitorPopup(Clone)"));
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// InfoBtn shows the restaurant's stars out of all and the grades' rewards.
	[Fact]
	public void TheInfoButtonShowsTheRestaurantsStars()
	{
		using (var chain = new ServerChain(returning: ThreeStars()))
		{
			Host host = EnterStageMap(chain);
			Assert.True(host.Click("InfoBtn"));
			host.Wait(2f);
			Assert.Equal("3/30", Text(host, "LevelUpPopup(Clone)/Bg/StarCount"));
			Assert.Equal("levelup_2", Sprite(host, "LevelUpPopup(Clone)/Bg/Star_0"));
			Assert.Equal("1_wait", host.Find("LevelUpStar(Clone)/Star").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.True(host.Click("OKBtn"));
			host.Wait(1f);
			Assert.Null(GameObject.Find("LevelUpPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Back from a round that raised the restaurant's grade, the stage map opens the level-up
	// popup by itself, its star playing the grade's start then wait clips.
	[Fact]
	public void ARaisedGradeOpensTheLevelUpByItself()
	{
		using (var chain = new ServerChain(returning: ThreeStars()))
		{
			Host host = EnterStageMap(chain);
			Assert.Equal(1, Extern.m_OldGrade);
			Extern.m_OldGrade = 0;
			Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
			ServerChain.Pump(() => Seek(host, "LevelUpStar(Clone)") != null);
			Func<string> clip = () => host.Find("LevelUpStar(Clone)/Star").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name;
			Assert.Equal("1_start", clip());
			Assert.Null(Seek(host, "LevelUpPopup(Clone)/Bg/StarCount"));
			host.Wait(2f);
			Assert.Equal("1_wait", clip());
			Assert.Equal(1, Extern.m_OldGrade);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A booster on sale in the special store (folded in StageMenuRight) is bought for its
	// sale price in gems with SHOP_ITEM; its button then shows it sold out ("free").
	[Fact]
	public void TheSpecialStoreSellsABoosterOnSale()
	{
		PlayerRecord p = ThreeStars();
		p.GameItems["ITI_0001"] = new SaleRecord { Date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Sale = 1 };
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterStageMap(chain);
			Assert.Null(Seek(host, "OpenWidget"));
			Assert.True(host.Click("SpecialBtn"));
			Assert.NotNull(Seek(host, "OpenWidget/ItemBtn_0/TimeBack"));
			Assert.False(host.Find("OpenWidget/ItemBtn_1").GetComponent<UIButton>().enabled);

			Assert.True(host.Click("OpenWidget/ItemBtn_0"));
			host.Wait(1.5f);
			Assert.Equal("5", Text(host, "BuyPrice"));
			Assert.Equal("btn05", Sprite(host, "BuyBtn"));
			Assert.NotEqual("", Text(host, "RemainTime"));
			Assert.True(host.Click("BuyBtn"));
			host.Wait(1.5f);

			Assert.Null(Seek(host, "SpecialStorePopup(Clone)"));
			Assert.Equal(5, ModelManager.GetInstance().GetUserData().Gem);
			Assert.Equal("free", Sprite(host, "OpenWidget/ItemBtn_0/TimeBack"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The special store's refusal: a price beyond the player's gems opens the not-enough-gems box, no purchase.
	[Fact]
	public void TheSpecialStoreRefusesWithoutEnoughGems()
	{
		PlayerRecord p = ThreeStars();
		p.Gem = 3;
		p.GameItems["ITI_0001"] = new SaleRecord { Date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Sale = 1 };
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterStageMap(chain);
			host.Click("SpecialBtn");
			host.Click("OpenWidget/ItemBtn_0");
			host.Wait(1.5f);
			Assert.True(host.Click("BuyBtn"));
			host.Wait(1f);
			Assert.Equal(Extern.GetMsg("NOT_ENOUGH_GEM"), Text(host, "MsgLabel"));
			Assert.Equal(3, ModelManager.GetInstance().GetUserData().Gem);
			Assert.NotNull(Seek(host, "SpecialStorePopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Back from a round on a shareable stage with Facebook logged in, the share popup opens by
	// itself; OkBtn shares, reports FACEBOOK_SOCIAL (coins rewarded) and remembers the share.
	[Fact]
	public void AShareableStageOffersAFacebookShareAfterTheRound()
	{
		PlayerRecord p = ThreeStars();
		for (int stage = 2; stage <= 5; stage++)
			p.StagesOf("A_0003")[stage] = new StageRecord { Score = 200, Star = 1 };
		using (var chain = new ServerChain(returning: p))
		{
			Host host = EnterStageMap(chain);
			Facebook.Unity.FB.LogInWithReadPermissions(null, null);
			GameExtern.GetPtr().Stage = 5;
			Config.GetPtr().SetFocusStage(AreaItems.A_0003, 6);	// as ResultPopup leaves it after a clear
			int coin = Coin();
			Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
			ServerChain.Pump(() => Seek(host, "FacebookSharePopup(Clone)") != null);
			host.Wait(1f);
			Assert.Equal(Extern.GetMsg("FB_SHARE_MENT_A_0003_5"), Text(host, "FacebookSharePopup(Clone)/Bg/Explain"));

			Assert.True(host.Click("OkBtn"));
			host.Wait(1.5f);
			Assert.Null(Seek(host, "FacebookSharePopup(Clone)"));
			Assert.True(Config.GetPtr().IsDoneShare("A_0003_5"));
			Assert.True(Coin() > coin);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
