using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ServerTests
{
	// TitleManager's login chain (session, USER_INFO, AREA_INFO, QUEST, each sent when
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
}
