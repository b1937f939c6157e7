using UnityEngine;
using Xunit;

// The NGUI, iTween and Spine stand-ins at work under the game's own popups and objects.
[Collection("engine")]
public class UiTests
{
	static Host NewUi()
	{
		TestHost.NewPlayerData();
		Config.GetPtr().Init();
		new GameObject("UI Root", typeof(UIPanel));
		return new Host();
	}

	// The credits popup ignores Close until its open tween has called EndOpen; Close then runs
	// the close tween, whose end calls Release and removes the popup.
	[Fact]
	public void PopupWaitsForOpenTweenAndClosesThroughRelease()
	{
		Host host = NewUi();
		CreditsPopup.Instance.Init();
		host.Click("CloseBtn");
		Assert.True(PopupUIManager.Instance.IsShowPopup());

		host.Wait(0.4f);
		Assert.Equal(Vector3.one, host.Find("CreditsPopup(Clone)/Bg").transform.localScale);
		host.Click("CloseBtn");
		Assert.False(PopupUIManager.Instance.IsShowPopup());
		Assert.NotNull(GameObject.Find("CreditsPopup(Clone)"));

		host.Wait(0.4f);
		Assert.Null(GameObject.Find("CreditsPopup(Clone)"));
		Assert.Null(GameObject.Find("CreditsPopup"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// A click on the message box's Yes runs the game's callback and closes the box.
	[Fact]
	public void ConfirmBoxClickRunsCallbackAndCloses()
	{
		Host host = NewUi();
		bool yes = false, no = false;
		GameExtern.ConfirmBox("Sure?", () => yes = true, () => no = true);
		host.Wait(0.4f);
		Assert.Contains("MsgLabel \"Sure?\"", host.Screen());
		Assert.Throws<System.ArgumentException>(() => host.Find("OkBtn"));

		Assert.True(host.Click("YesBtn"));
		Assert.True(yes);
		Assert.False(no);
		host.Wait(0.4f);
		Assert.Null(GameObject.Find("DefaultPopup(Clone)"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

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
