using SimpleJSON;
using UnityEngine;
using Xunit;

// The town (World scene): entering, scrolling, and the options popup opened from
// the town HUD (the start), on the server stand-in with a new player.
[Collection("engine")]
public class WorldTests
{
	// Logs in as TitleManager does (session, USER_INFO, AREA_INFO, QUEST), then loads the World
	// scene from the player's scene table and runs frames until the town takes clicks.
	static Host EnterTown(ServerChain chain)
	{
		TutorialSkipper.Add();	// past the new player's tutorials (TutorialTests)
		return chain.EnterTown();
	}

	static string Clip(string name)
	{
		return GameObject.Find(name).GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name;
	}

	// The town is built, the free first restaurant (A_0003) is bought and opens, the others
	// stay locked, the HUD shows the wallet, and the daily calendar pays day 1 (200 coins) into it.
	[Fact]
	public void EnteringTheTownBuysTheFirstRestaurantAndShowsTheDailyReward()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterTown(chain);
			ModelManager model = ModelManager.GetInstance();

			Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
			Assert.Equal(0, model.GetStageModel().GetAreaStars(AreaItems.A_0003));
			Assert.Equal("2_wait_0", Clip("Shop_A_0003"));
			Assert.Equal("0_lock", Clip("Shop_A_0002"));
			Assert.NotNull(host.Find("Shop_A_0003/StarIcon/Bar"));
			foreach (string name in new[] { "Post(Clone)", "LuckBall(Clone)", "Dog(Clone)", "FaceBookBench(Clone)", "TrafficLight(Clone)", "Sign_3(Clone)", "NeonSign_1(Clone)" })
				Assert.NotNull(GameObject.Find(name));
			Assert.Equal(7, Object.FindObjectsOfType<WorldChar>().Length);
			Assert.NotNull(host.Find("WorldMenuUI(Clone)/OptionBtn"));

			Assert.True(PopupUIManager.Instance.IsShowPopup());
			Assert.Equal("1 DAY", host.Find("Daily_0/Day").GetComponent<UILabel>().text);
			host.Wait(5f);
			Assert.Equal("1200", host.Find("UserMoneyUI(Clone)/CoinBack/Coin").GetComponent<UILabel>().text);
			Assert.True(host.Click("CloseBtn"));
			host.Wait(1f);
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			Assert.Null(GameObject.Find("DailyRewardPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The camera follows a drag (screen pixels, opposite way), flings on after the release,
	// and never leaves [0, 1920]; the sky texture scrolls with it.
	[Fact]
	public void DraggingScrollsTheTownWithinItsLimits()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterTown(chain);
			host.Wait(5f);
			host.Click("CloseBtn");
			host.Wait(1f);
			Transform camera = Camera.main.transform;
			Assert.Equal(0f, camera.position.x);

			Drag(900f, 400f, release: false);
			Assert.Equal(500f, camera.position.x, 3);
			Assert.NotEqual(Vector2.zero, GameObject.Find("Quad_BG").GetComponent<Renderer>().material.mainTextureOffset);
			PlayerLoop.SetMouse(new Vector3(400f, 300f, 0f), false);
			host.Wait(3f);
			Assert.InRange(camera.position.x, 600f, 1920f);

			for (int i = 0; i < 4; i++)
				Drag(100f, 1200f, release: true);
			host.Wait(3f);
			Assert.Equal(0f, camera.position.x);
			for (int i = 0; i < 4; i++)
				Drag(1200f, 100f, release: true);
			host.Wait(3f);
			Assert.Equal(1920f, camera.position.x);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	static void Drag(float fromX, float toX, bool release)
	{
		PlayerLoop.SetMouse(new Vector3(fromX, 300f, 0f), true);
		PlayerLoop.Frame();
		for (int i = 1; i <= 10; i++)
		{
			PlayerLoop.SetMouse(new Vector3(fromX + (toX - fromX) * i / 10f, 300f, 0f), true);
			PlayerLoop.Frame();
		}
		if (!release)
			return;
		PlayerLoop.SetMouse(new Vector3(toX, 300f, 0f), false);
		PlayerLoop.Frame();
	}

	// The HUD's OptionBtn opens the options popup (with the player's id), and its
	// CloseBtn closes it once the open tween has ended.
	[Fact]
	public void TheOptionButtonOpensAndClosesTheOptions()
	{
		using (var chain = new ServerChain())
		{
			Host host = EnterTown(chain);
			host.Wait(5f);
			host.Click("CloseBtn");
			host.Wait(1f);

			Assert.True(host.Click("OptionBtn"));
			Assert.True(PopupUIManager.Instance.IsShowPopup());
			string id = ModelManager.GetInstance().GetUserData().UserID;
			Assert.Equal("ID  " + id, host.Find("OptionPopup(Clone)/Bg/UserID").GetComponent<UILabel>().text);
			host.Wait(0.5f);
			Assert.True(host.Click("CloseBtn"));
			host.Wait(0.5f);
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			Assert.Null(GameObject.Find("OptionPopup(Clone)"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
