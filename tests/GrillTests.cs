using System.Collections.Generic;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// A machine advancing through its Spine states to a finished product.
// The grill of the first restaurant (A_0003) on the server and CDN stand-in: the area's bundle is
// downloaded through MyAssetBundle, the grill is built as GrillShop builds it, raw meat is dragged
// onto a slot (the engine's triggers pick the slot) and dropped as GrillShop drops it; the steak
// turns blue, rare, medium, well done, then danger and burnt; a second one, taken at rare, goes on a
// plate.
// The Game scene itself is not started: its round start needs Resources views of the round flow
// (Prefabs/Effect/ReadyEffect, Prefabs/UI/GameUI, guests...) that do not exist yet.
[Collection("engine")]
public class GrillTests
{
	static string Clip(GameObject go)
	{
		Spine.TrackEntry entry = go.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0);
		return entry == null ? null : entry.Animation.Name;
	}

	// GameManager.SelectObject on a pressed object, then dragged over the target (the piece hangs 50
	// above the pointer): the engine's triggers make the target the drop target ("Selected").
	static void DragOver(GameManager game, GameObject obj, GameObject target)
	{
		game.SelectObject(obj);
		PlayerLoop.Frame();
		Vector3 over = target.transform.position;
		obj.transform.position = new Vector3(over.x, over.y + 50f, obj.transform.position.z);
		PlayerLoop.Frame();
		Assert.Same(target, game.m_CollisionObj);
	}

	static GameObject MakeMeat()
	{
		GameObject meat = Object.Instantiate(MyAssetBundle.LoadPrefab("A_0003", "S_3001"));
		meat.AddComponent<Stuff>().InitStuff(GameExtern.InputSutff(StuffItems.S_3001));
		return meat;
	}

	// GrillShop's release over a grill slot (CheckCollisionGrill).
	static GameObject DropOnSlot(GameManager game, GrillSlot slot)
	{
		Assert.True(slot.Collision(game.m_SelectObj.name));
		game.DeleteSelectObj("success");
		game.RemoveSelectObj();
		PlayerLoop.Frame();
		Transform beef = slot.GetComponentInChildren<SkeletonAnimation>().transform;
		Assert.Same(slot.transform, beef.parent);
		Assert.Equal("S_3001_Grill", beef.name);
		Assert.False(slot.GetComponent<BoxCollider2D>().enabled);
		return beef.gameObject;
	}

	[Fact]
	public void SteakTurnsBlueRareMediumWellDoneThenBurnsOrIsPlated()
	{
		using (var chain = new ServerChain())
		{
			chain.EnterArea(AreaItems.A_0003, 1);
			ModelManager model = ModelManager.GetInstance();
			Assert.NotNull(MyAssetBundle.LoadSprite("A_0003", "hall_back_2"));	// the hall's late-round back

			// GrillShop.CreateGrillMachine: the grill at the player's levels (slot level 1: two slots).
			int level = model.GetItemData().GetOperationLv("M_3001");
			int slots = model.GetItemData().GetSlotLv("M_3001");
			MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_3001, level, slots);
			Grill grill = Object.Instantiate(MyAssetBundle.LoadPrefab("A_0003", "Grill")).AddComponent<Grill>();
			grill.InitGrill(model, machine);
			PlayerLoop.Frame();
			Assert.Equal(2, grill.m_SlotList.Count);
			Assert.Equal("wait", Clip(grill.gameObject));
			GrillSlot slot = grill.m_SlotList[0];
			Assert.Equal("M_3001_0", slot.name);

			// GrillShop.CollisionObject on UI_S_3001 makes the raw meat and picks it up; it is dragged
			// onto slot 0 and released there.
			GameManager game = GameManager.GetPtr();
			game.InitGame();	// the round's InfoManager (stage 1 of A_0003, bundle text GoodsLayerInfo)
			GameObject meat = MakeMeat();
			DragOver(game, meat, slot.gameObject);
			Assert.Equal(1.1f, slot.transform.localScale.x, 3);
			GameObject beef = DropOnSlot(game, slot);
			Assert.Null(GameObject.Find("S_3001"));	// the raw meat was used up

			// Each wait stage lasts the machine's operation time (4 s at level 1), each turn 0.5 s;
			// well done turns to danger, and after the burn time the steak is burnt waste.
			Assert.Equal(4, machine.OperationTime);
			List<string> clips = new List<string>();
			List<StuffItems> stuffs = new List<StuffItems>();
			List<float> times = new List<float>();
			float start = Time.time;
			while (Time.time - start < 40f && (clips.Count == 0 || clips[clips.Count - 1] != "9_fail"))
			{
				string clip = Clip(beef);
				if (clips.Count == 0 || clips[clips.Count - 1] != clip)
				{
					clips.Add(clip);
					stuffs.Add(beef.GetComponent<Stuff>().m_StuffInfo.ID);
					times.Add(Time.time - start);
				}
				PlayerLoop.Frame();
			}
			Assert.Equal(new[] { "1_blue_wait", "2_blue_rotate", "3_rare_wait", "4_rare_rotate", "5_medium_wait",
				"6_medium_rotate", "7_welldone_wait", "8_welldone_danger", "9_fail" }, clips.ToArray());
			Assert.Equal(new[] { StuffItems.S_3001, StuffItems.S_3001, StuffItems.S_3002, StuffItems.S_3002,
				StuffItems.S_3003, StuffItems.S_3003, StuffItems.S_3004, StuffItems.S_3004, StuffItems.S_3005 }, stuffs.ToArray());
			Assert.StartsWith("beef", beef.GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
			float[] stage = { 4f, 0.5f, 4f, 0.5f, 4f, 0.5f, 4f, 8f };	// the last: burn time (machine expire)
			for (int i = 0; i < stage.Length; i++)
				Assert.InRange(times[i + 1] - times[i], stage[i] - 0.1f, stage[i] + 0.1f);

			// Slot 1: taken at rare (what stage 1's first guest orders, G_3001) and put on a plate made
			// as GrillShop.CreateBowl makes it; the plate shows the steak and the slot is free again.
			GrillSlot slot1 = grill.m_SlotList[1];
			DragOver(game, MakeMeat(), slot1.gameObject);
			GameObject beef1 = DropOnSlot(game, slot1);
			ServerChain.Pump(() => Clip(beef1) == "3_rare_wait");
			Assert.Equal("S_3002", beef1.name);
			Bowl plate = Object.Instantiate(MyAssetBundle.LoadPrefab("A_0003", "B_3001")).AddComponent<Bowl>();
			plate.InitBowl("B_3001", TABLE_TYPE.FIRST, 0, new Vector3(94f, -222f, -161f), Vector3.one, GoodsType.Combine);
			DragOver(game, beef1, plate.gameObject);
			Assert.Equal(StuffItems.S_3002, game.CheckCollisionBowl(new List<Bowl> { plate }));
			game.RemoveSelectObj();
			PlayerLoop.Frame();
			Assert.True(beef1 == null);
			Assert.True(slot1.GetComponent<BoxCollider2D>().enabled);
			Assert.Equal(GoodsItems.G_3001, plate.m_CompleteGoods);
			foreach (tk2dSprite layer in plate.GetComponentsInChildren<tk2dSprite>())
				if (layer.name.StartsWith("Layer_"))
					Assert.Equal(layer.name == "Layer_0", layer.GetComponent<MeshRenderer>().enabled);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// A returning player who cleared the stages before the given one (the stage data then opens its
	// items, as STAGE_INFO's reply does); logs in, downloads the bundle and starts the stage as
	// StartPopup does (Extern.GoScene(GAME)); returns once the ready banner has left.
	internal static PlayerRecord Returning(string id, int stage)
	{
		var p = new PlayerRecord { Id = id, Coin = 1200, Gem = 10, Ticket = 3, DailyId = 0, DailyDate = System.DateTime.UtcNow.ToString("yyyy-MM-dd") };
		p.OpenAreas.Add("A_0003");
		for (int i = 1; i < stage; i++)
			p.StagesOf("A_0003")[i] = new StageRecord { Score = 500, Star = 3 };
		return p;
	}

	static Host EnterRound(ServerChain chain, int stage)
	{
		TutorialSkipper.Add();
		chain.EnterArea(AreaItems.A_0003, 1);
		Object.DontDestroyOnLoad(GameObject.Find("MyAssetBundle"));
		GameExtern.GetPtr().Stage = stage;
		PlayerLoop.SceneBuilder = Scenes.Build;
		Extern.GoScene(SCENE.GAME);
		Host host = new Host();
		host.Wait(1.6f);
		return host;
	}

	static Customer SeatedGuest(string id)
	{
		ServerChain.Pump(() => GameObject.Find(id + "(Clone)") != null
			&& GameObject.Find(id + "(Clone)").GetComponent<Customer>().m_State == CUSTOMER_STATE.WAIT);
		return GameObject.Find(id + "(Clone)").GetComponent<Customer>();
	}

	// Stage 3 opens the auto wine (one at slot level 1). It pours by itself; the glass (a Bowl
	// holding S_3012, G_3038) served to stage 3's second guest, who ordered G_3038, restarts it.
	[Fact]
	public void AutoWinePoursAGlassByItselfAndServingItRestartsIt()
	{
		using (var chain = new ServerChain(null, Returning("100051", 3)))
		{
			Host host = EnterRound(chain, 3);
			GameObject wine = host.Find("M_3002");
			ServerChain.Pump(() => Clip(wine) == "4_complete_lv1");
			Bowl glass = wine.GetComponentInChildren<Bowl>();
			Assert.Equal("B_0000", glass.name);
			Assert.Equal(GoodsItems.G_3038, glass.m_CompleteGoods);

			Customer guest = SeatedGuest("C_0001");
			Assert.Equal(new[] { GoodsItems.G_3038 }, guest.m_OrderList.ToArray());
			host.Drag("M_3002/B_0000", "C_0001(Clone)");
			Assert.Empty(guest.m_OrderList);
			Assert.True(glass == null);

			// The next glass: start, the play clip slowed to the operation time, end, then the glass.
			List<string> clips = new List<string>();
			List<float> times = new List<float>();
			ServerChain.Pump(() =>
			{
				string clip = Clip(wine);
				if (clips.Count == 0 || clips[clips.Count - 1] != clip) { clips.Add(clip); times.Add(Time.time); }
				return clip == "4_complete_lv1";
			});
			Assert.Equal(new[] { "1_start_lv1", "2_play_lv1", "3_end_lv1", "4_complete_lv1" }, clips.ToArray());
			int operation = Extern.m_JsonParse.GetItemInfo(MachineItems.M_3002, 1, 1).OperationTime;
			Assert.InRange(times[2] - times[1], operation - 0.1f, operation + 0.1f);
			Assert.Equal(GoodsItems.G_3038, wine.GetComponentInChildren<Bowl>().m_CompleteGoods);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// Stage 7 opens the fried onion (one onion table at slot level 1). A press fries it for half
	// the operation time, then the second half; the onion (a Bowl holding S_3014, G_3039) lands on
	// the onion table and is served to the stage's first guest, who ordered it.
	[Fact]
	public void FriedOnionPressedFriesAndServesAnOnion()
	{
		using (var chain = new ServerChain(null, Returning("100052", 7)))
		{
			Host host = EnterRound(chain, 7);
			GameObject onion = host.Find("M_3003");
			Assert.Equal("1_wait_lv1", Clip(onion));
			host.Tap("M_3003");
			float start = Time.time;
			Assert.Equal("2_play_lv1", Clip(onion));
			int half = Extern.m_JsonParse.GetItemInfo(MachineItems.M_3003, 1, 1).OperationTime / 2;
			ServerChain.Pump(() => Clip(onion) == "3_play_lv1");
			Assert.InRange(Time.time - start, half - 0.1f, half + 0.1f);
			ServerChain.Pump(() => Clip(onion) == "1_wait_lv1");
			Assert.InRange(Time.time - start, 2 * half - 0.1f, 2 * half + 0.1f);
			Bowl fried = host.Find("B_0000").GetComponent<Bowl>();
			Assert.Equal(GoodsItems.G_3039, fried.m_CompleteGoods);
			Assert.Equal(new Vector3(655f, -295f, -161f), fried.transform.position);

			Customer guest = SeatedGuest("C_0002");
			Assert.Contains(GoodsItems.G_3039, guest.m_OrderList);
			host.Drag("B_0000", "C_0002(Clone)");
			Assert.DoesNotContain(GoodsItems.G_3039, guest.m_OrderList);
			Assert.True(fried == null);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
