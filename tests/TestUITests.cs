using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TestUITests
{
	// D1: the player's debug start (the title as a guest, then TestUI): USER_INFO with an edited
	// field shows the user's record; SHOP_ANDROID, sent with its hash only, is refused and pays nothing.
	[Fact]
	public void DebugScreenSendsCommandsAndShowsTheReplies()
	{
		TestHost.NewPlayerData();
		GameServer server = GameServer.Start(0, null, null);
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + server.Port);
		try
		{
			Host host = new Host();
			host.StartTestUI();
			Assert.True(host.Click("2: USER_INFO"));
			Assert.Equal(ModelManager.GetInstance().GetSessionKey(), Field("session_key"));
			host.Type("session_key", "edited");
			Assert.Equal("edited", Field("session_key"));
			host.Click("SEND");
			ServerChain.Pump(() => Reply() != null);
			PlayerRecord player = server.GetPlayer(Config.GetPtr().GUID);
			Assert.Contains("\"user_id\":\"" + player.Id + "\"", Reply());

			int gem = player.Gem, coin = player.Coin;
			host.Click("17: SHOP_ANDROID");
			Assert.Null(Field("session_key"));
			host.Click("SEND");
			ServerChain.Pump(() => Reply() == "{}");
			Assert.Equal(gem, server.GetPlayer(player.Id).Gem);
			Assert.Equal(coin, server.GetPlayer(player.Id).Coin);
		}
		finally
		{
			server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
			PlayerLoop.Reset();
		}
	}

	static string Field(string name)
	{
		GUIHost.Control field = GUIHost.Shown.FirstOrDefault(c => c.Kind == "TextField" && c.Name == name);
		return field == null ? null : field.Text;
	}

	static string Reply()
	{
		GUIHost.Control area = GUIHost.Shown.FirstOrDefault(c => c.Kind == "TextArea");
		return area == null ? null : area.Text;
	}
}
