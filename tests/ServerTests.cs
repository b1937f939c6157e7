using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ServerTests
{
	// Issue 7: TitleManager's login chain (session, USER_INFO, AREA_INFO, QUEST, each sent when
	// the hash its Recv handler stored differs) through Request, VirtualServer, Network and
	// ModelManager against the stand-in, for a returning player on a new device: the balances and
	// the open area reach the model, whose own area and quest hashes then match the server's.
	[Fact]
	public void LoginChainReachesTheModel()
	{
		var returning = new PlayerRecord { Id = "100007", Coin = 500, Gem = 7, Ticket = 2 };
		returning.OpenAreas.Add("A_0003");
		returning.StagesOf("A_0003")[1] = new StageRecord { Score = 120, Star = 2 };
		using (var chain = new ServerChain(null, returning))
		{
			ModelManager model = chain.LoadStaticData();
			Errors error;

			JSONNode user = chain.Send(Cmds.USER_INFO, out error);
			Assert.Equal(Errors.NO_ERROR, error);
			Assert.True(VirtualServer.GetPtr().GetConnectStatus());
			LocalData.GetInstance().SetServerHashs(user["hash"]);
			Assert.Equal("100007", model.GetUserData().UserID);
			Assert.Equal(500, model.GetUserData().Coin);
			Assert.Equal(7, model.GetUserData().Gem);
			Assert.Equal(2, model.GetUserData().Ticket);

			Assert.False(LocalData.GetInstance().CompareHash(HashItems.AREAS));
			chain.Send(Cmds.AREA_INFO, out error);
			Assert.Equal(Errors.NO_ERROR, error);
			Assert.Equal(2, model.GetStageModel().GetAreaStars(AreaItems.A_0003));
			Assert.Equal(-1, model.GetStageModel().GetAreaStars(AreaItems.A_0001));
			Assert.False(LocalData.GetInstance().CompareHash(HashItems.QUEST));
			chain.Send(Cmds.QUEST, out error);
			Assert.Equal(Errors.NO_ERROR, error);

			Assert.True(LocalData.GetInstance().CompareHash(HashItems.AREAS));
			Assert.True(LocalData.GetInstance().CompareHash(HashItems.QUEST));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// What the server refuses reaches the caller's DoneFun as the client's error: an unknown
	// coupon, a store purchase, a second neon-sign ad within its cool time.
	[Fact]
	public void RefusalsComeBackAsTheClientsErrors()
	{
		using (var chain = new ServerChain())
		{
			ModelManager model = chain.LoadStaticData();
			Errors error;

			chain.Send(Cmds.REWARD_CODE, out error, "code", "NOSUCHCODE");
			Assert.Equal(Errors.INVALID_REWARD_CODE, error);
			chain.Send(Cmds.SHOP_ANDROID, out error);
			Assert.Equal(Errors.INVALID_ANDROID_PURCHASE_DATA, error);
			chain.Send(Cmds.WATCH_ADS, out error, "kind", "0");
			Assert.Equal(Errors.NO_ERROR, error);
			chain.Send(Cmds.WATCH_ADS, out error, "kind", "0");
			Assert.Equal(Errors.E_CANT_WATCH_ADS, error);
			Assert.Equal(1000 + 100, model.GetUserData().Coin);
		}
	}
}
