using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Issue 4 / issue 16 A3-1: a machine advancing through its Spine states to a finished product.
// The grill restaurant (A_0003, the first area) on the server and CDN stand-in: the area's bundle
// is downloaded through MyAssetBundle, the Game scene runs stage 1, raw meat is dragged from its
// button onto a grill slot, and the steak turns blue, rare, medium, well done.
[Collection("engine")]
public class GrillTests
{
	// Logs in as the title does, asks the item and stage data of A_0003 as the stage map does,
	// downloads the area's bundle as the town does, then loads the Game scene for stage 1.
	static Host StartGrillRound(ServerChain chain)
	{
		chain.LoadStaticData();
		Errors error;
		JSONNode user = chain.Send(Cmds.USER_INFO, out error);
		LocalData.GetInstance().SetServerHashs(user["hash"]);
		chain.Send(Cmds.AREA_INFO, out error);
		chain.Send(Cmds.ITEM_INFO, out error, "area_id", "A_0003");
		Assert.Equal(Errors.NO_ERROR, error);
		chain.Send(Cmds.STAGE_INFO, out error, "area_id", "A_0003");
		Assert.Equal(Errors.NO_ERROR, error);

		MyAssetBundle bundle = new GameObject("MyAssetBundle").AddComponent<MyAssetBundle>();
		bool manifest = false, downloaded = false;
		bundle.StartCoroutine(bundle.InitMyAssetBundle(() => manifest = true));
		ServerChain.Pump(() => manifest);
		bundle.StartCoroutine(bundle.DownloadAssetBundle("A_0003", "Data", () => downloaded = true));
		ServerChain.Pump(() => downloaded);

		GameExtern.GetPtr().AreaItem = AreaItems.A_0003;
		GameExtern.GetPtr().Stage = 1;
		Host host = new Host();
		host.Start("Game");
		return host;
	}

	static string Clip(GameObject go)
	{
		Spine.TrackEntry entry = go.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0);
		return entry == null ? null : entry.Animation.Name;
	}

	[Fact]
	public void RawMeatOnTheGrillTurnsBlueRareMediumWellDone()
	{
		using (var chain = new ServerChain())
		{
			Host host = StartGrillRound(chain);
			// The Game scene's camera, like the town's, shows 1080 units in height.
			Camera.main.orthographicSize = 540f;

			// Stage 1 opens the grill with two slots (M_3001 slot level 1), the plate and meat buttons.
			GameObject slot = host.Find("M_3001_0");
			Assert.NotNull(slot.GetComponent<GrillSlot>());
			Assert.NotNull(host.Find("M_3001_1"));
			Assert.Equal("wait", Clip(host.Find("Grill(Clone)")));
			Assert.NotNull(host.Find("UI_B_3001"));
			host.Wait(2f);	// the ready banner drops in and out, then the round starts

			host.Drag("UI_S_3001", "M_3001_0");
			GameObject beef = host.Find("S_3001_Grill");
			Assert.Same(slot.transform, beef.transform.parent);
			Assert.False(slot.GetComponent<BoxCollider2D>().enabled);
			Assert.Null(GameObject.Find("S_3001"));	// the raw meat was used up

			// Each wait stage lasts the machine's operation time (4 s at level 1), each turn 0.5 s.
			List<string> clips = new List<string>();
			List<StuffItems> stuffs = new List<StuffItems>();
			for (float t = 0f; t < 15f; t += 0.05f)
			{
				string clip = Clip(beef);
				if (clips.Count == 0 || clips[clips.Count - 1] != clip)
				{
					clips.Add(clip);
					stuffs.Add(beef.GetComponent<Stuff>().m_StuffInfo.ID);
				}
				host.Wait(0.05f);
			}
			Assert.Equal(new[] { "1_blue_wait", "2_blue_rotate", "3_rare_wait", "4_rare_rotate", "5_medium_wait",
				"6_medium_rotate", "7_welldone_wait" }, clips.ToArray());
			Assert.Equal(new[] { StuffItems.S_3001, StuffItems.S_3001, StuffItems.S_3002, StuffItems.S_3002,
				StuffItems.S_3003, StuffItems.S_3003, StuffItems.S_3004 }, stuffs.ToArray());
			Assert.StartsWith("beef", beef.GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
