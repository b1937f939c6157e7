using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The pasta restaurant's machines (A_0002) in a round of the Game scene. A returning
// player who owns A_0002 logs in, the area's data and bundle are fetched as the stage map fetches
// them, the Game scene starts (ThemeManager → PastaShop builds the shop from the bundle), and the
// machines are driven with the player's pointer: presses and drags that PastaShop.Update reads.
[Collection("engine")]
public class PastaTests
{
	static PlayerRecord Owner()
	{
		var p = new PlayerRecord { Id = "100021", Coin = 5000, Gem = 50, Ticket = 2 };
		p.OpenAreas.Add("A_0003");
		p.OpenAreas.Add("A_0002");
		p.StagesOf("A_0003")[1] = new StageRecord { Score = 150, Star = 3 };
		p.StagesOf("A_0002")[1] = new StageRecord { Score = 100, Star = 2 };	// no round tutorial
		p.StagesOf("A_0002")[2] = new StageRecord { Score = 150, Star = 2 };
		return p;
	}

	// Logs in, asks the item and stage data of A_0002, downloads its bundle, sets the boosters the
	// start popup would have bought and loads the Game scene until the round plays.
	static PastaShop EnterRound(ServerChain chain, int stage, params InGameItems[] boosters)
	{
		chain.EnterArea(AreaItems.A_0002, stage, boosters);

		new Host().Start("Game");
		ServerChain.Pump(() => GameObject.Find("GameUI(Clone)") != null);
		return ThemeManager.GetPtr().m_PastaShop;
	}

	// The player's drag between two objects.
	static void Drag(GameObject from, GameObject to)
	{
		new Host().Drag(from, to);
		PlayerLoop.RunFor(0.2f);	// the piece goes back (iTween 0.1 s) or is gone
	}

	static void Tap(GameObject go) { new Host().Tap(go); }

	static void RunUntil(Func<bool> done, float seconds)
	{
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
			PlayerLoop.Frame();
		Assert.True(done(), "not done after " + seconds + " s; " + string.Join("; ", PlayerLoop.Exceptions));
	}

	static string Clip(GameObject go)
	{
		Spine.TrackEntry entry = go.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0);
		return entry == null ? null : entry.Animation.Name;
	}

	static string Sprite(GameObject go) { return go.GetComponent<tk2dSprite>().spriteName; }

	static GameObject Noodle(int slot)
	{
		Transform s = GameObject.Find("M_2001").transform.GetChild(slot);
		return s.childCount > 1 ? s.GetChild(1).gameObject : null;	// child 0: the slot's skeleton
	}

	static GameObject Pan(int slot) { return ThemeManager.GetPtr().m_PastaShop.m_GasStove.m_PanList.Find(p => p.m_SlotID == slot).gameObject; }

	static Customer WaitingGuest(float seconds)
	{
		Customer guest = null;
		RunUntil(() => (guest = CustomerManager.GetPtr().m_CustomerList.Find(c => c.m_State == CUSTOMER_STATE.WAIT)) != null, seconds);
		return guest;
	}

	// Noodles boiled in a slot (clips heat, heat... done), put in a pan with olive oil.
	static void NoodlesAndOilInPan(int slot, int pan)
	{
		RunUntil(() => Noodle(slot) != null, 10f);
		Drag(Noodle(slot), Pan(pan));
		Drag(GameObject.Find("UI_S_2002"), Pan(pan));
	}

	// Each slot boils by itself (heat until the operation time, then done at x2), the noodles
	// appear in the slot; a press on the machine takes the nearest; dropped on a bowl they go back,
	// dropped on a pan they are used and the slot boils again.
	[Fact]
	public void NoodleSlotsBoilByThemselvesAndTheNoodlesGoInAPan()
	{
		using (var chain = new ServerChain(null, Owner()))
		{
			EnterRound(chain, 1);
			GameObject machine = GameObject.Find("M_2001");
			Assert.Equal(2, machine.GetComponentsInChildren<NoodleSlot>().Length);	// slot level 1
			GameObject slot = machine.transform.GetChild(0).gameObject;
			RunUntil(() => Noodle(0) != null, 10f);
			GameObject noodle = Noodle(0);
			Assert.Equal("S_2011", noodle.name);
			Assert.StartsWith("S_2011", Sprite(noodle));
			Assert.EndsWith("_left_off", Sprite(noodle));
			Assert.Equal("left_4_end", Clip(slot));

			// Pressed through the machine (the noodles have no box of their own): taken and held.
			Tap(machine);	// far from both noodles: nothing taken
			Assert.Null(GameManager.GetPtr().m_SelectObj);
			Tap(GameObject.Find("UI_B_2001"));
			GameObject bowl = GameObject.Find("B_2001");
			Vector3 home = noodle.transform.position;
			Drag(noodle, bowl);
			Assert.True(noodle != null);
			Assert.Equal(home, noodle.transform.position);
			Assert.EndsWith("_left_off", Sprite(noodle));
			Assert.Equal(GoodsItems.None, bowl.GetComponent<Bowl>().m_CompleteGoods);

			Drag(noodle, Pan(0));
			Assert.True(noodle == null);
			Assert.StartsWith("S_2011", Sprite(Pan(0).transform.Find("PastaPanStuff(Clone)").gameObject));

			// The slot boils again: heat, heat... for the operation time (6 s), then done at x2.
			List<string> clips = new List<string>();
			float start = Time.time;
			while (Noodle(0) == null && Time.time - start < 12f)
			{
				string clip = Clip(slot);
				if (clips.Count == 0 || clips[clips.Count - 1] != clip)
					clips.Add(clip);
				PlayerLoop.Frame();
			}
			Assert.Equal(new[] { "left_1_heat", "left_2_heat", "left_3_wait" }, clips.ToArray());
			Assert.InRange(Time.time - start, 6f, 7.6f);	// 6 s (from the drop, 0.2 s before) and the heat under way, then 1 s at x2
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The pans and the layered bowl: noodles and olive oil in a pan cook for the operation time, the
	// pan is dragged onto a bowl (aglio olio in Layer_0; a fresh pan takes its place), basil on top
	// (Layer_1), and the first two guests of stage 1 are served what they ordered. A pan left done burns.
	[Fact]
	public void PanCooksNoodlesWithASauceIsEmptiedIntoABowlAndBurnsIfLeft()
	{
		using (var chain = new ServerChain(null, Owner()))
		{
			EnterRound(chain, 1);
			Assert.Equal("1on", Clip(GameObject.Find("ElectricStove(Clone)")));	// stage 1: oil only
			NoodlesAndOilInPan(0, 0);
			GameObject pan = Pan(0);
			Assert.StartsWith("pan_cook", Clip(pan));
			Assert.NotNull(pan.transform.Find("WhiteSteam(Clone)"));
			Assert.Null(pan.transform.Find("PastaPanStuff(Clone)"));
			float cooking = Time.time;
			RunUntil(() => Clip(pan).StartsWith("pan_complete"), 6f);
			Assert.InRange(Time.time - cooking, 4.8f, 5.2f);

			Tap(GameObject.Find("UI_B_2001"));
			GameObject aglio = GameObject.Find("B_2001");
			Drag(pan, aglio);
			Assert.True(pan == null);
			Assert.Equal("M_2002_0", Pan(0).name);	// a fresh pan on the burner
			Bowl bowl = aglio.GetComponent<Bowl>();
			Assert.Equal(GoodsItems.G_2001, bowl.m_CompleteGoods);
			Transform layer0 = aglio.transform.Find("Layer_0");
			Assert.True(layer0.GetComponent<MeshRenderer>().enabled);
			Assert.StartsWith("S_2012", Sprite(layer0.gameObject));

			// A second pan, left when done, burns after the recipe's expire time (8 s).
			NoodlesAndOilInPan(1, 1);
			GameObject left = Pan(1);
			RunUntil(() => Clip(left).StartsWith("pan_complete"), 6f);
			float done = Time.time;
			RunUntil(() => Clip(left) == "pan_fail_oil", 9f);
			Assert.InRange(Time.time - done, 7.8f, 8.2f);
			Assert.NotNull(left.transform.Find("NewBlackSteam(Clone)"));

			// The first guest (C_0007) wants aglio olio, the second (C_1008) with basil.
			Customer first = WaitingGuest(20f);
			Assert.Equal(new[] { GoodsItems.G_2001 }, first.m_OrderList.ToArray());
			Drag(aglio, first.gameObject);
			Assert.True(aglio == null);
			Assert.Empty(first.m_OrderList);

			Drag(Noodle(0) ?? Noodle(1) ?? WaitNoodle(), Pan(0));
			Drag(GameObject.Find("UI_S_2002"), Pan(0));
			RunUntil(() => Clip(Pan(0)).StartsWith("pan_complete"), 6f);
			Tap(GameObject.Find("UI_B_2001"));
			GameObject basil = GameObject.Find("B_2001");
			Drag(Pan(0), basil);
			Drag(GameObject.Find("UI_S_2005"), basil);
			Assert.Null(GameObject.Find("S_2005"));	// the basil was used
			Assert.Equal(GoodsItems.G_2004, basil.GetComponent<Bowl>().m_CompleteGoods);
			Transform layer1 = basil.transform.Find("Layer_1");
			Assert.True(layer1.GetComponent<MeshRenderer>().enabled);
			Assert.StartsWith("S_2005", Sprite(layer1.gameObject));
			Customer second = WaitingGuest(20f);
			Assert.Equal(new[] { GoodsItems.G_2004 }, second.m_OrderList.ToArray());
			Drag(basil, second.gameObject);
			Assert.True(basil == null);
			Assert.Empty(second.m_OrderList);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	static GameObject WaitNoodle()
	{
		RunUntil(() => Noodle(0) != null || Noodle(1) != null, 10f);
		return Noodle(0) ?? Noodle(1);
	}

	// Boosters: IT_0011 puts two ready bowls out (served to any guest as its order), IT_0010 keeps a
	// done pan from burning.
	[Fact]
	public void BoosterBowlsServeAnyGuestAndTheBoosterKeepsPansFromBurning()
	{
		using (var chain = new ServerChain(null, Owner()))
		{
			EnterRound(chain, 1, InGameItems.IT_0011, InGameItems.IT_0010);
			Bowl[] boosters = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Bowl>(), b => b.name == "B_ITEM");
			Assert.Equal(2, boosters.Length);
			NoodlesAndOilInPan(0, 0);
			GameObject pan = Pan(0);
			RunUntil(() => Clip(pan).StartsWith("pan_complete"), 6f);
			PlayerLoop.RunFor(10f);
			Assert.StartsWith("pan_complete", Clip(pan));

			Customer guest = WaitingGuest(20f);
			Drag(boosters[0].gameObject, guest.gameObject);
			Assert.True(boosters[0] == null);
			Assert.Empty(guest.m_OrderList);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The pizza oven, opened on stage 1 in a copy of the data (cdn/data opens it on stage 6):
	// a press cooks for the operation time (8 s) and puts a pizza on the pizza table.
	[Fact]
	public void PizzaOvenBakesAPizzaOntoThePizzaTable()
	{
		string cdn = ServerChain.CopyCdn();
		string stages = Path.Combine(cdn, "data", "MySource_A_0002.json");
		File.WriteAllText(stages, File.ReadAllText(stages).Replace("\"M_2001\", \"M_2002\"]", "\"M_2001\", \"M_2002\", \"M_2003\"]"));
		string bundle = Path.Combine(PlayerLoop.ResourcesRoot, "..", "cdn", "bundles", "A_0002");
		Directory.CreateDirectory(Path.Combine(cdn, "bundles", "A_0002"));
		foreach (string file in Directory.GetFiles(bundle))
			File.Copy(file, Path.Combine(cdn, "bundles", "A_0002", Path.GetFileName(file)));
		using (var chain = new ServerChain(cdn, Owner()))
		{
			EnterRound(chain, 1);
			GameObject oven = GameObject.Find("M_2003");
			Assert.Equal("1_wait", Clip(oven));
			Tap(oven);
			Assert.StartsWith("2_cook", Clip(oven));
			float start = Time.time;
			RunUntil(() => GameObject.Find("B_0000") != null, 9f);
			Assert.InRange(Time.time - start, 7.8f, 8.2f);
			Assert.Equal("1_wait", Clip(oven));
			GameObject pizza = GameObject.Find("B_0000");
			Assert.StartsWith("S_2021", Sprite(pizza));
			Assert.Equal(new Vector3(-393f, -248f, -161f), pizza.transform.position);
			Assert.Equal(GoodsItems.G_2028, pizza.GetComponent<Bowl>().m_CompleteGoods);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The wine and the bottles on stage 3: the red bottle dropped on the wine station is hidden while it pours,
	// then comes back, and a glass of red wine stands on the station; served to the first guest
	// (C_0008 orders G_2029) the station waits again. Tomato opened on stage 2: the stove shows 2on.
	[Fact]
	public void WineStationPoursAGlassFromTheBottleDroppedOnIt()
	{
		using (var chain = new ServerChain(null, Owner()))
		{
			EnterRound(chain, 3);
			Assert.Equal("2on", Clip(GameObject.Find("ElectricStove(Clone)")));
			GameObject station = GameObject.Find("M_2004_0");
			GameObject bottle = GameObject.Find("S_2009");
			Vector3 home = bottle.transform.position;
			Drag(bottle, station);
			Assert.Equal("2_play", Clip(station));
			Assert.StartsWith("red", station.GetComponentInChildren<SkeletonAnimation>().skeleton.Skin.Name);
			Assert.False(bottle.GetComponent<MeshRenderer>().enabled);
			Assert.Equal(home, bottle.transform.position);
			RunUntil(() => station.transform.Find("B_0000") != null, 3f);
			Assert.True(bottle.GetComponent<MeshRenderer>().enabled);
			GameObject glass = station.transform.Find("B_0000").gameObject;
			Assert.StartsWith("S_2018", Sprite(glass));
			Assert.Equal(GoodsItems.G_2029, glass.GetComponent<Bowl>().m_CompleteGoods);
			Assert.Equal("3_end", Clip(station));
			PlayerLoop.RunFor(1f);
			Assert.Null(Clip(station));

			Customer guest = WaitingGuest(20f);
			Assert.Equal(new[] { GoodsItems.G_2029 }, guest.m_OrderList.ToArray());
			Drag(glass, guest.gameObject);
			Assert.True(glass == null);
			Assert.Empty(guest.m_OrderList);
			Assert.Equal("1_wait", Clip(station));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
