using UnityEngine;
using Xunit;

// The iTween and Spine stand-ins at work under the game's own guests.
[Collection("engine")]
public class UiTests
{
	// A guest on the world map hops to the next tile by iTween; the move's oncomplete (DoneMove)
	// picks the guest's next motion.
	[Fact]
	public void WorldCharHopEndsInItsOncomplete()
	{
		TestHost.NewPlayerData();
		new GameObject("WorldManager").AddComponent<WorldManager>().enabled = false; // no scene boot
		// The World scene's boot fills the tiles from Data/WorldCharPos; only that step is run here.
		typeof(WorldObjectManager).GetMethod("SetWorldTile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.Invoke(WorldObjectManager.GetPtr(), null);
		GameObject go = new GameObject("World_C_1001");
		SkeletonAnimation ani = go.AddComponent<SkeletonAnimation>();
		ani.defaultDuration = 100f; // no idle clip ends during the test
		WorldChar guest = go.AddComponent<WorldChar>();
		guest.InitWorldChar(GuestItems.C_1001, GuestQuestStatus.NoQuest);
		Spine.TrackEntry idle = ani.state.GetCurrent(0);
		Assert.Equal("wait_0", idle.Animation.Name);

		Vector3 from = go.transform.position;
		Vector3 to = from + new Vector3(200f, 100f, 0f);
		guest.Move(from, to);
		PlayerLoop.RunFor(1f);
		Assert.InRange(go.transform.position.x, from.x + 50f, to.x - 50f);
		Assert.Same(idle, ani.state.GetCurrent(0));

		PlayerLoop.RunFor(1.1f);
		Assert.NotSame(idle, ani.state.GetCurrent(0));
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
