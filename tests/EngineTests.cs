using UnityEngine;
using Xunit;

// The engine stand-in at work under the game's own classes: world taps.
[Collection("engine")]
public class EngineTests
{
	// A tap on a street ticket (built as FreeTicketManager builds them) reaches its handler
	// through Camera.main and Physics2D: the touch clip plays, then the ticket goes.
	[Fact]
	public void WorldTapReachesFreeTicket()
	{
		TestHost.NewPlayerData();
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		camera.GetComponent<Camera>().orthographicSize = 360;
		GameObject world = new GameObject("WorldManager");
		WorldManager manager = world.AddComponent<WorldManager>();
		manager.enabled = false; // the scene's startup (packets, bundles) is not part of this test
		manager.m_bEnableClick = true;
		FreeTicketManager.GetPtr().Init();
		PlayerLoop.Frame();

		FreeTicket ticket = UnityEngine.Object.FindObjectOfType<FreeTicket>();
		camera.transform.position = new Vector3(ticket.transform.position.x, ticket.transform.position.y, -1000);
		SkeletonAnimation ani = ticket.GetComponent<SkeletonAnimation>();
		Assert.Equal("ticket_wait", ani.state.GetCurrent(0).Animation.Name);

		Host host = new Host();
		ticket.name = "TappedTicket";
		host.Tap("TappedTicket");
		Assert.Equal("ticket_touch", ani.state.GetCurrent(0).Animation.Name);

		PlayerLoop.RunFor(1.1f);
		Assert.True(ticket == null);
	}
}
