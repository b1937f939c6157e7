using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TestUITests
{
	// The player's debug start (the title as a guest, then TestUI): USER_INFO with an edited
	// field shows the user's record.
	[Fact]
	public void DebugScreenSendsCommandsAndShowsTheReplies()
	{
		using (var chain = new ServerChain())
		{
			GameServer server = chain.Server;
			Host host = new Host();
			host.StartTestUI();
			Assert.True(host.Click("2: USER_INFO"));
			Assert.Equal(ModelManager.GetInstance().GetSessionKey(), Field("session_key"));
			host.Type("session_key", "edited");
			Assert.Equal("edited", Field("session_key"));
			host.Click("SEND");
			// Reply gives null until a TextArea is shown, so this waits for the reply.
			ServerChain.Pump(() => Reply() != null);
			PlayerRecord player = server.GetPlayer(Config.GetPtr().GUID);
			Assert.Contains("\"user_id\":\"" + player.Id + "\"", Reply());
		}
	}

	static string Field(string name)
	{
		GUIHost.Control field = GUIHost.Shown.FirstOrDefault(c => c.Kind == "TextField" && c.Name == name);
		// Null when this frame's GUI shows no TextField of that name.
		return field == null ? null : field.Text;
	}

	static string Reply()
	{
		GUIHost.Control area = GUIHost.Shown.FirstOrDefault(c => c.Kind == "TextArea");
		return area == null ? null : area.Text;
	}
}
