using System;
using System.Collections.Generic;
using System.Reflection;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The machines of the coffee restaurant (A_0001), on the server and CDN stand-in. A
// returning player who owns the restaurant logs in, the area's bundle is downloaded through
// MyAssetBundle and the shop is built by CoffeeShop's own steps (hall, decor, machines, sauces,
// tables, booster dishes); the player's input (Host.Tap / Host.Drag: press, move, release) then
// drives CoffeeShop.Update and the machines. The round's opening, guests and UI (ReadyEffect,
// GameUI, CustomerManager) are left out: the shop is set playing as PlayGame would set it.
[Collection("engine")]
public class CoffeeTests
{
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	// A player with the coffee restaurant bought and its first eight stages played, so that the
	// items of the stages up to the mixer's (9) are open.
	static PlayerRecord Owner()
	{
		var p = new PlayerRecord { Id = "100001", Coin = 1000, Gem = 10, Ticket = 3, DailyId = 0, DailyDate = DateTime.UtcNow.ToString("yyyy-MM-dd") };
		p.OpenAreas.Add("A_0003");
		p.OpenAreas.Add("A_0001");
		for (int stage = 1; stage <= 8; stage++)
			p.StagesOf("A_0001")[stage] = new StageRecord { Score = 100, Star = 2 };
		return p;
	}

	// Logs in, asks the area's items and stages, downloads the bundle and builds the shop as
	// ThemeManager.Start and CoffeeShop.InitCoffeeShop do, without the round's opening.
	static Host EnterCoffeeShop(ServerChain chain, int stage, params InGameItems[] boosters)
	{
		chain.EnterArea(AreaItems.A_0001, stage, boosters);

		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		camera.GetComponent<Camera>().orthographicSize = 540f;

		// ThemeManager holds the shop (machines reach it through m_CoffeeShop / m_ObjShop); kept
		// disabled so that its Start does not begin a whole round.
		ThemeManager theme = new GameObject("ThemeManager").AddComponent<ThemeManager>();
		theme.enabled = false;
		CoffeeShop shop = theme.gameObject.AddComponent<CoffeeShop>();
		theme.m_CoffeeShop = shop;
		theme.m_ObjShop = theme.gameObject;
		shop.InitGame();
		foreach (string step in new[] { "LoadHallBg", "LoadInterior", "LoadMachine", "LoadSauce" })
			Call(shop, step, AreaItems.A_0001);
		shop.CreateMainTable();
		Call(shop, "CreateItemGoods");
		typeof(GameManager).GetField("m_bPlayGame", Private).SetValue(shop, true);
		PlayerLoop.Frame();
		return new Host();
	}

	static void Call(CoffeeShop shop, string method, params object[] args)
	{
		typeof(CoffeeShop).GetMethod(method, Private).Invoke(shop, args);
	}

	static string Clip(GameObject go)
	{
		Spine.TrackEntry entry = go.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0);
		return entry == null ? null : entry.Animation.Name;
	}

	// Runs frames until the clip is `last` (or 40 s), noting each clip change and its time.
	static List<KeyValuePair<string, float>> Clips(GameObject go, string last)
	{
		var clips = new List<KeyValuePair<string, float>>();
		float start = Time.time;
		while (Time.time - start < 40f)
		{
			string clip = Clip(go);
			if (clips.Count == 0 || clips[clips.Count - 1].Key != clip)
				clips.Add(new KeyValuePair<string, float>(clip, Time.time - start));
			if (clip == last)
				break;
			PlayerLoop.Frame();
		}
		return clips;
	}

	static string[] Names(List<KeyValuePair<string, float>> clips)
	{
		return clips.ConvertAll(c => c.Key).ToArray();
	}

	static float Span(List<KeyValuePair<string, float>> clips, string clip)
	{
		int i = clips.FindIndex(c => c.Key == clip);
		return clips[i + 1].Value - clips[i].Value;
	}

	static Bowl Cup(Host host, string id)
	{
		host.Tap("UI_" + id);
		return host.Find(id).GetComponent<Bowl>();
	}

	// The espresso machine and the cups, ice and booster dishes, in stage 3 (iced americano G_1004: ice, espresso,
	// water in a tall glass): pressing the machine runs its slot from wait through start, play
	// (stretched to the operation time) and end to an espresso, which is dragged into the glass.
	[Fact]
	public void EspressoMachineBrewsAnEspressoThatGoesIntoAnIcedAmericano()
	{
		using (var chain = new ServerChain(returning: Owner()))
		{
			Host host = EnterCoffeeShop(chain, 3, InGameItems.IT_0008);
			Assert.Equal(2, GameObject.FindObjectsOfType<Bowl>().Length);	// the two booster dishes
			Assert.Equal("B_ITEM", GameObject.FindObjectOfType<Bowl>().name);

			Bowl glass = Cup(host, "B_1003");
			host.Drag("UI_S_1006", "B_1003");	// ice, taken from its button
			Assert.Throws<ArgumentException>(() => host.Find("S_1006"));	// poured in, used up

			GameObject machine = host.Find("M_1001");
			GameObject slot = machine.GetComponentInChildren<EspressoSlot>().gameObject;
			Assert.Equal("0_wait", Clip(slot));
			host.Tap("M_1001");
			var clips = Clips(slot, "4_end");
			Assert.Equal(new[] { "1_operation_start", "2_operation_play", "3_operation_end", "4_end" }, Names(clips));
			Assert.Equal(6f, Span(clips, "2_operation_play"), 1);	// operation level 1: 6 s
			Assert.InRange(Span(clips, "1_operation_start"), 0.4f, 0.6f);	// a 1 s clip at x2
			GameObject espresso = slot.GetComponent<EspressoSlot>().m_ProductObj;
			Assert.Equal("S_1002", espresso.name);

			host.Tap("M_1001");	// a slot holding an espresso does not start again
			Assert.Equal("4_end", Clip(slot));

			host.Drag("S_1002", "B_1003");
			host.Wait(0.5f);
			Assert.True(espresso == null);
			Assert.Equal("0_wait", Clip(slot));
			Assert.Equal(GoodsItems.None, glass.m_CompleteGoods);
			host.Drag("S_1003", "B_1003");	// water: the fixed sauce goes back to its spot
			host.Wait(0.5f);
			Assert.Equal(GoodsItems.G_1004, glass.m_CompleteGoods);
			Assert.Equal(new Vector3(212f, -238f, -160f), host.Find("S_1003").transform.position);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The milk steamer in stage 2 (latte G_1003: espresso and steamed milk in a mug): the milk jug dragged over
	// the steamer arms it, released there it starts; the steam plays for the operation time and
	// the milk, poured into the mug, sets the steamer waiting again. The jug stays on its spot.
	[Fact]
	public void MilkSteamerSteamsMilkForALatte()
	{
		using (var chain = new ServerChain(returning: Owner()))
		{
			Host host = EnterCoffeeShop(chain, 2);
			GameObject steamer = host.Find("M_1002");
			Assert.Equal("1_wait", Clip(steamer));
			Vector3 jug = host.Find("S_1004").transform.position;
			GameObject.FindObjectOfType<CoffeeShop>().SelectObject(host.Find("S_1004"));
			host.Find("S_1004").transform.position = steamer.transform.position + new Vector3(0f, 50f, 0f);
			PlayerLoop.Frame();
			Assert.Equal("2_operation_ready", Clip(steamer));
			GameObject.FindObjectOfType<CoffeeShop>().RemoveSelectObj();
			host.Wait(0.5f);
			Assert.Equal("1_wait", Clip(steamer));	// taken away unused: waits again

			host.Drag("S_1004", "M_1002");
			var clips = Clips(steamer, "6_end");
			Assert.Equal(new[] { "3_operation_start", "4_operation_play", "5_operation_end", "6_end" }, Names(clips));
			Assert.Equal(5f, Span(clips, "4_operation_play"), 1);	// operation level 1: 5 s
			Assert.Equal(jug, host.Find("S_1004").transform.position);
			GameObject milk = host.Find("S_1005");
			Assert.Same(steamer.transform, milk.transform.parent);

			Bowl mug = Cup(host, "B_1002");
			host.Drag("S_1005", "B_1002");	// milk first: the mug's recipe wants the espresso first
			host.Wait(0.5f);
			Assert.False(milk == null);
			Assert.Equal("6_end", Clip(steamer));
			host.Tap("M_1001");
			host.Wait(8f);
			host.Drag("S_1002", "B_1002");
			host.Drag("S_1005", "B_1002");
			host.Wait(0.5f);
			Assert.True(milk == null);
			Assert.Equal("1_wait", Clip(steamer));
			Assert.Equal(GoodsItems.G_1003, mug.m_CompleteGoods);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The oven in stage 5 (cookie G_1008): a cookie dragged from its button onto the oven closes it,
	// bakes for the operation time and waits baked; pressed, the oven opens on a baked cookie that
	// is the goods itself. The next cookie bakes as long; left past the burn time it opens burnt and
	// goes in the bin. With the booster IT_0007 the oven opens by itself and nothing burns.
	[Fact]
	public void ToastOvenBakesACookieBurnsOneLeftTooLongAndOpensItselfWithTheBooster()
	{
		using (var chain = new ServerChain(returning: Owner()))
		{
			Host host = EnterCoffeeShop(chain, 5);
			GameObject oven = host.Find("M_1003");
			Assert.Equal("wait", Clip(oven));
			int lv = GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_1009).Lv;
			string cookie = "lv" + lv + "_";

			host.Drag("UI_S_1009", "M_1003");
			Assert.Throws<ArgumentException>(() => host.Find("S_1009"));
			var clips = Clips(oven, cookie + "3_cookie_complete");
			Assert.Equal(new[] { cookie + "1_cookie_closed", cookie + "2_cookie_play", cookie + "3_cookie_complete" }, Names(clips));
			Assert.Equal(8f, Span(clips, cookie + "2_cookie_play"), 1);	// operation level 1: 8 s
			host.Wait(2f);
			host.Tap("M_1003");
			Assert.Equal(new[] { cookie + "4_cookie_open", "6_complete_wait" }, Names(Clips(oven, "6_complete_wait")));
			Bowl baked = oven.GetComponentInChildren<Bowl>();
			Assert.Equal("B_0000", baked.name);
			Assert.Equal(GoodsItems.G_1008, baked.m_CompleteGoods);
			Assert.False(oven.GetComponent<BoxCollider2D>().enabled);
			host.Drag("B_0000", "Trash");	// served or binned, the oven is free again
			host.Wait(0.5f);
			Assert.True(baked == null);
			Assert.Equal("wait", Clip(oven));

			// Left baked for the burn time (the machine's expire, 8 s): burnt waste.
			host.Drag("UI_S_1009", "M_1003");
			clips = Clips(oven, "6_complete_wait");
			Assert.Equal(new[] { cookie + "1_cookie_closed", cookie + "2_cookie_play", cookie + "3_cookie_complete",
				cookie + "5_cookie_open_fail", "6_complete_wait" }, Names(clips));
			Assert.Equal(8f, Span(clips, cookie + "2_cookie_play"), 1);	// the wait before the press is not taken off
			Assert.Equal(8f, Span(clips, cookie + "3_cookie_complete"), 1);
			Bowl burnt = oven.GetComponentInChildren<Bowl>();
			Assert.Equal(GoodsItems.None, burnt.m_CompleteGoods);
			host.Drag("B_0000", "Trash");
			host.Wait(0.5f);
			Assert.Equal("wait", Clip(oven));

			GameExtern.GetPtr().m_UseItemList.Add(InGameItems.IT_0007);
			host.Drag("UI_S_1009", "M_1003");
			clips = Clips(oven, "6_complete_wait");
			Assert.Equal(new[] { cookie + "1_cookie_closed", cookie + "2_cookie_play", cookie + "3_cookie_complete",
				cookie + "4_cookie_open", "6_complete_wait" }, Names(clips));
			Assert.Equal(GoodsItems.G_1008, oven.GetComponentInChildren<Bowl>().m_CompleteGoods);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Stage 9, which opens the mixer (with its tables): pressed, it starts, plays its x5 clip
	// over and over until the operation time is up, ends, and puts a mixed drink on its table.
	[Fact]
	public void MixerMixesADrinkOntoItsTable()
	{
		using (var chain = new ServerChain(returning: Owner()))
		{
			Host host = EnterCoffeeShop(chain, 9);
			GameObject mixer = host.Find("M_1004");
			Assert.Equal("wait", Clip(mixer));

			host.Tap("M_1004");
			var clips = Clips(mixer, "wait");
			Assert.Equal(new[] { "1_lv1_operation_start", "2_operation_play", "3_operation_end", "wait" }, Names(clips));
			Assert.InRange(Span(clips, "2_operation_play"), 6f, 6.3f);	// 6 s, rounded up to whole x5 clips
			Bowl drink = host.Find("B_0000").GetComponent<Bowl>();
			Assert.Equal(GoodsItems.G_1015, drink.m_CompleteGoods);
			Assert.Equal(new Vector3(413f, -250f, -161f), drink.transform.position);	// the one mixer table
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
