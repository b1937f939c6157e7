using System.IO;
using System.Linq;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The sushi restaurant's machines (A_0004) in a sushi round. A returning player who owns
// the restaurant logs in on the server and CDN stand-in, the area's bundle is downloaded through
// MyAssetBundle, and the Game scene is loaded: ThemeManager builds SushiShop, which builds the
// machines of the stage. Each machine is then driven with the pointer as the player drives it.
[Collection("engine")]
public class SushiTests
{
	// Logs in as a player who owns A_0003 and A_0004, asks the area's items and stages as the stage
	// map does, downloads the bundle as the town does and loads the Game scene.
	static void PlaySushiRound(ServerChain chain, int stage, params InGameItems[] boosters)
	{
		chain.EnterArea(AreaItems.A_0004, stage, boosters);

		PlayerLoop.SceneBuilder = Scenes.Build;
		PlayerLoop.LoadLevelNow("Game");
		PlayerLoop.RunFor(3f);	// the ready banner (1 s, then its tweens) before play starts
	}

	static PlayerRecord SushiOwner()
	{
		PlayerRecord owner = new PlayerRecord { Id = "100021", Coin = 5000, Gem = 50, Ticket = 5 };
		owner.OpenAreas.AddRange(new[] { "A_0003", "A_0004" });
		return owner;
	}

	// A copy of the CDN whose stage 1 of A_0004 also opens this machine and its stuff (the shipped
	// data opens the fried shrimp on stage 6, the green tea on stage 8).
	static string CdnOpening(string machine, string stuff)
	{
		string cdn = ServerChain.CopyCdn();
		string file = Path.Combine(cdn, "data", "MySource_A_0004.json");
		string data = File.ReadAllText(file);
		string opened = "\"machine\": [\"M_4001\", \"M_4003\"], \"stuff\": [\"S_4001\", \"S_4005\", \"S_4006\"]";
		Assert.Contains(opened, data);
		File.WriteAllText(file, data.Replace(opened, opened.Replace("\"M_4003\"", "\"M_4003\", \"" + machine + "\"")
			.Replace("\"S_4006\"", "\"S_4006\", \"" + stuff + "\"")));
		return cdn;
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.True(go != null, name + " not in the scene");
		return go;
	}

	static string Clip(GameObject go)
	{
		Spine.TrackEntry entry = go.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0);
		return entry == null ? null : entry.Animation.Name;
	}

	static string Sprite(GameObject go) { return go.GetComponent<tk2dSprite>().spriteName; }

	// The player's finger: press at a world point, drag to another (the piece hangs 50 above it), lift.
	static void Press(Vector3 at)
	{
		PlayerLoop.SetMouse(PlayerLoop.WorldToScreen(at), true);
		PlayerLoop.Frame();
	}

	static void Drag(Vector3 from, Vector3 to)
	{
		Press(from);
		for (int i = 1; i <= 5; i++)
		{
			PlayerLoop.SetMouse(PlayerLoop.WorldToScreen(Vector3.Lerp(from, to, i / 5f)), true);
			PlayerLoop.Frame();
		}
		PlayerLoop.SetMouse(PlayerLoop.WorldToScreen(to), false);
		PlayerLoop.Frame();
	}

	static void Tap(Vector3 at)
	{
		Press(at);
		PlayerLoop.SetMouse(PlayerLoop.WorldToScreen(at), false);
		PlayerLoop.Frame();
	}

	// The goods on a rail dish (guests' order cells carry the goods' name too).
	static GameObject RailGoods(string goods)
	{
		RailDish dish = Object.FindObjectsOfType<RailDish>().FirstOrDefault(d => d.name == goods);
		return dish == null ? null : dish.gameObject;
	}

	static Vector3 Below(GameObject target) { return target.transform.position - new Vector3(0f, 50f, 0f); }

	// Rice from the basket and a topping from its button onto the plate of the main table.
	static Bowl MakeSushi(string topping)
	{
		Bowl plate = Find("B_4001").GetComponent<Bowl>();
		Drag(Find("RiceBasket").transform.position, Below(plate.gameObject));
		Drag(Find("UI_" + topping).transform.position, Below(plate.gameObject));
		return plate;
	}

	static void WaitFor(System.Func<bool> done, float seconds)
	{
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
			PlayerLoop.Frame();
		Assert.True(done(), "not done after " + seconds + " s; " + string.Join("; ", PlayerLoop.Exceptions));
	}

	[Fact]
	public void RiceAndSalmonMakeSalmonSushiOnThePlate()
	{
		using (var chain = new ServerChain(returning: SushiOwner()))
		{
			PlaySushiRound(chain, 1);
			Bowl plate = Find("B_4001").GetComponent<Bowl>();
			Assert.Equal(new Vector3(0f, -240f, -161f), plate.transform.position);

			// Rice: the plate shows rice (BP_4001); then salmon completes the salmon sushi G_4001.
			Drag(Find("RiceBasket").transform.position, Below(plate.gameObject));
			Assert.Equal("BP_4001_1", Sprite(plate.gameObject));
			Drag(Find("UI_S_4005").transform.position, Below(plate.gameObject));
			Assert.Null(GameObject.Find("S_4005"));
			Assert.Equal(GoodsItems.G_4001, plate.m_CompleteGoods);
			GameObject make = Find("MakeAni_G_4001(Clone)");
			string level = GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_4005).Lv.ToString();
			Assert.Equal("Make_G_4001_" + level, Clip(make));
			Assert.Equal(2f, make.GetComponentInChildren<SkeletonAnimation>().timeScale);
			Assert.False(plate.GetComponent<MeshRenderer>().enabled);
			Assert.False(plate.GetComponent<BoxCollider2D>().enabled);

			// The making clip (1.5 s at x2) ends: the plate shows the finished sushi and can be taken.
			WaitFor(() => make == null, 1f);
			Assert.Equal("G_4001_" + level, Sprite(plate.gameObject));
			Assert.True(plate.GetComponent<MeshRenderer>().enabled);
			Assert.True(plate.GetComponent<BoxCollider2D>().enabled);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	[Fact]
	public void CookerRefillsTheBasketAfterItsCookingTime()
	{
		using (var chain = new ServerChain(returning: SushiOwner()))
		{
			PlaySushiRound(chain, 1);
			GameObject cooker = Find("M_4001");
			MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4001,
				ModelManager.GetInstance().GetItemData().GetOperationLv("M_4001"), ModelManager.GetInstance().GetItemData().GetSlotLv("M_4001"));
			System.Func<int> rice = () => Object.FindObjectsOfType<Stuff>().Count(s => s.name == "S_4002");
			Assert.Equal(machine.SlotCount, rice());
			Assert.Equal("1_wait", Clip(cooker));

			// A rice used on the plate; the basket is not refilled by itself.
			Drag(Find("RiceBasket").transform.position, Below(Find("B_4001")));
			PlayerLoop.RunFor(machine.OperationTime + 1f);
			Assert.Equal(machine.SlotCount - 1, rice());

			// Pressed: 2_start, then 3_play for the operation time, 4_end, and the basket is full again.
			Tap(cooker.transform.position);
			Assert.Equal("2_start", Clip(cooker));
			WaitFor(() => Clip(cooker) == "3_play", 1f);
			float start = Time.time;
			WaitFor(() => Clip(cooker) == "4_end", machine.OperationTime + 1f);
			Assert.InRange(Time.time - start, machine.OperationTime - 0.1f, machine.OperationTime + 0.1f);
			WaitFor(() => Clip(cooker) == "1_wait", 1f);
			Assert.Equal(machine.SlotCount, rice());
			Assert.All(Object.FindObjectsOfType<Stuff>().Where(s => s.name == "S_4002"), s => Assert.False(s.GetComponent<BoxCollider2D>().enabled));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	[Fact]
	public void SalmonSushiGoesRoundTheRailToTheGuestWhoOrderedIt()
	{
		using (var chain = new ServerChain(returning: SushiOwner()))
		{
			PlaySushiRound(chain, 1);
			Bowl plate = MakeSushi("S_4005");
			PlayerLoop.RunFor(1f);

			// The finished plate dropped on the rail goes to start slot 0; a new plate takes the table.
			GameObject rail = Find("RotationRail(Clone)");
			Drag(Below(plate.gameObject) + new Vector3(0f, 50f, 0f), new Vector3(-840f, -340f, 0f));
			Assert.Equal(new Vector3(-930f, -285f, -150f), plate.transform.position);
			Assert.False(plate.GetComponent<BoxCollider2D>().enabled);
			Assert.Equal(30, rail.GetComponentsInChildren<RailDishCollider>().Length);
			Bowl next = Object.FindObjectsOfType<Bowl>().Single(b => b.name == "B_4001" && b != plate);
			Assert.Equal(new Vector3(0f, -240f, -161f), next.transform.position);

			// When an empty dish passes the hand-over angle the plate slides onto it: the dish carries
			// the salmon sushi and the plate is gone.
			WaitFor(() => plate == null, 10f);
			GameObject sushi = RailGoods("G_4001");
			Assert.Equal("RailSpot_Hide(Clone)", sushi.transform.parent.name);
			Assert.Equal("G_4001_" + GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_4005).Lv, Sprite(sushi));

			// The guest who ordered salmon sushi takes it when its dish passes in front of its chair.
			Customer guest = Object.FindObjectsOfType<Customer>().Single(c => c.m_OrderList.Contains(GoodsItems.G_4001));
			WaitFor(() => sushi == null, 90f);
			Assert.DoesNotContain(GoodsItems.G_4001, guest.m_OrderList);

			// A finished plate dropped straight on a passing dish rides it, and a new plate takes the table.
			plate = MakeSushi("S_4005");
			PlayerLoop.RunFor(1f);
			GameObject dish = Object.FindObjectsOfType<RailDishCollider>().Where(d => d.transform.position.y > 0f).OrderBy(d => Mathf.Abs(d.transform.position.x)).First().gameObject;
			Drag(plate.transform.position, Below(dish));
			Assert.True(plate == null);
			Assert.Equal("G_4001", dish.GetComponentInChildren<RailDish>().name);
			Assert.Equal(new Vector3(0f, -240f, -161f), Find("B_4001").transform.position);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// The third guest sits beside the start rail; a finished plate dropped on the start rail still
	// goes to start slot 0 and rides the rail.
	[Fact]
	public void PlateOnTheStartRailBesideASeatedGuestRidesTheRail()
	{
		using (var chain = new ServerChain(returning: SushiOwner()))
		{
			PlaySushiRound(chain, 1);
			WaitFor(() => Object.FindObjectsOfType<Customer>().Any(c => c.m_ChairID == 2 && c.m_State == CUSTOMER_STATE.WAIT), 30f);
			Bowl plate = MakeSushi("S_4005");
			PlayerLoop.RunFor(1f);
			Drag(plate.transform.position, Find("M_4003_S").transform.position);
			Assert.Equal(new Vector3(-930f, -285f, -150f), plate.transform.position);
			WaitFor(() => RailGoods("G_4001") != null, 10f);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	static readonly Vector3 RailDrop = new Vector3(-840f, -340f, 0f);

	// A goods-as-bowl (B_0000) made by a machine on its table, pressed and dropped on the rail.
	static GameObject MachineGoods(Vector3 table)
	{
		return Object.FindObjectsOfType<Bowl>().SingleOrDefault(b => b.name == "B_0000" && b.transform.position == table - new Vector3(0f, 0f, 1f))?.gameObject;
	}

	[Fact]
	public void SteamedEggIsMadeOnceThenAgainWhenTakenToTheRail()
	{
		PlayerRecord owner = SushiOwner();
		owner.StagesOf("A_0004")[1] = new StageRecord { Score = 100, Star = 3 };
		owner.StagesOf("A_0004")[2] = new StageRecord { Score = 150, Star = 3 };
		using (var chain = new ServerChain(returning: owner))
		{
			PlaySushiRound(chain, 3);
			GameObject steamer = Find("M_4004");
			int op = ModelManager.GetInstance().GetItemData().GetOperationLv("M_4004");
			MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4004, op, 1);
			Assert.Equal("1_wait_lv" + op, Clip(steamer));

			// Pressed: 3_play slowed to the operation time under the steam, then 4_end and the egg.
			Tap(steamer.transform.position);
			Assert.Equal("3_play_lv" + op, Clip(steamer));
			Assert.NotNull(steamer.transform.Find("EggSteam(Clone)"));
			float start = Time.time;
			WaitFor(() => Clip(steamer) == "4_end_lv" + op, machine.OperationTime + 1f);
			Assert.InRange(Time.time - start, machine.OperationTime - 0.1f, machine.OperationTime + 0.1f);
			Vector3 table = new Vector3(-443f, -212f, -160f);
			WaitFor(() => MachineGoods(table) != null, 1f);
			GameObject egg = MachineGoods(table);
			Assert.Equal(GoodsItems.G_4008, egg.GetComponent<Bowl>().m_CompleteGoods);

			// Pressing again does nothing while the egg waits; taken to the rail, the steamer is idle
			// again and the egg goes round as G_4008 (its sprite at the level of S_4012).
			Tap(steamer.transform.position);
			Assert.Equal("1_wait_lv" + op, Clip(steamer));
			Drag(egg.transform.position, RailDrop);
			Assert.Equal(new Vector3(-930f, -285f, -150f), egg.transform.position);
			Assert.Null(steamer.transform.Find("EggSteam(Clone)"));
			Tap(steamer.transform.position);
			Assert.Equal("3_play_lv" + op, Clip(steamer));
			WaitFor(() => RailGoods("G_4008") != null, 10f);
			Assert.Equal("G_4008_" + GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_4012).Lv, Sprite(RailGoods("G_4008")));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	[Fact]
	public void FriedShrimpIsTakenDuringDangerOrBurnsUnlessTheBoosterIsOn()
	{
		using (var chain = new ServerChain(CdnOpening("M_4005", "S_4014"), SushiOwner()))
		{
			PlaySushiRound(chain, 1);
			GameObject fryer = Find("M_4005");
			int op = ModelManager.GetInstance().GetItemData().GetOperationLv("M_4005");
			MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4005, op, 1);
			Vector3 table = new Vector3(423f, -297f, -160f);

			// Pressed: 2_play for the operation time, then 3_danger; pressed then, fried shrimp (G_4009).
			Tap(fryer.transform.position);
			Assert.Equal("2_play_lv" + op, Clip(fryer));
			float start = Time.time;
			WaitFor(() => Clip(fryer) == "3_danger_lv" + op, machine.OperationTime + 1f);
			Assert.InRange(Time.time - start, machine.OperationTime - 0.1f, machine.OperationTime + 0.1f);
			Tap(fryer.transform.position);
			Assert.Equal("1_wait_lv" + op, Clip(fryer));
			GameObject shrimp = MachineGoods(table);
			Assert.Equal(GoodsItems.G_4009, shrimp.GetComponent<Bowl>().m_CompleteGoods);
			Drag(shrimp.transform.position, RailDrop);
			Assert.Null(MachineGoods(table));

			// Left in danger, it burns after the burn time (the machine's expire): burnt S_4016.
			Tap(fryer.transform.position);
			WaitFor(() => Clip(fryer) == "3_danger_lv" + op, machine.OperationTime + 1f);
			start = Time.time;
			WaitFor(() => MachineGoods(table) != null, 10f);
			Assert.InRange(Time.time - start, 6f - 0.1f, 6f + 0.1f);
			GameObject burnt = MachineGoods(table);
			Assert.StartsWith("S_4016", Sprite(burnt));
			Assert.Equal(GoodsItems.None, burnt.GetComponent<Bowl>().m_CompleteGoods);
			Drag(burnt.transform.position, Find("Trash").transform.position - new Vector3(0f, 30f, 0f));
			Assert.True(burnt == null);

			// With the fry-delay booster (IT_0004) the shrimp waits in danger without burning.
			GameExtern.GetPtr().m_UseItemList.Add(InGameItems.IT_0004);
			Tap(fryer.transform.position);
			WaitFor(() => Clip(fryer) == "3_danger_lv" + op, machine.OperationTime + 1f);
			PlayerLoop.RunFor(10f);
			Assert.Equal("3_danger_lv" + op, Clip(fryer));
			Assert.Null(MachineGoods(table));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	[Fact]
	public void GreenTeaPoursByItselfAgainOnceItsCupIsTaken()
	{
		using (var chain = new ServerChain(CdnOpening("M_4006", "S_4025"), SushiOwner()))
		{
			PlaySushiRound(chain, 1);
			GameObject pot = Find("M_4006");
			int op = ModelManager.GetInstance().GetItemData().GetOperationLv("M_4006");
			MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4006, op, 1);
			Vector3 table = new Vector3(674f, -310f, -160f);

			// It has waited since the round was built; it pours: 2_start, 3_play (pouring steam), 4_end,
			// a cup of tea (G_4011) on its table, 5_endwait until the cup is taken.
			WaitFor(() => Clip(pot) == "3_play_lv" + op, machine.OperationTime + 2f);
			PlayerLoop.RunFor(0.1f);
			Assert.NotNull(pot.transform.Find("GreenTeaSteam2(Clone)"));
			WaitFor(() => Clip(pot) == "5_endwait_lv" + op, 3f);
			GameObject cup = MachineGoods(table);
			Assert.Equal(GoodsItems.G_4011, cup.GetComponent<Bowl>().m_CompleteGoods);
			PlayerLoop.RunFor(machine.OperationTime + 1f);
			Assert.Single(Object.FindObjectsOfType<Bowl>().Where(b => b.m_CompleteGoods == GoodsItems.G_4011));

			// The cup taken to the rail: waiting again (steam), and after the operation time it pours.
			Drag(cup.transform.position, RailDrop);
			Assert.Equal("1_wait_lv" + op, Clip(pot));
			Assert.NotNull(pot.transform.Find("GreenTeaSteam(Clone)"));
			float start = Time.time;
			WaitFor(() => Clip(pot) == "2_start_lv" + op, machine.OperationTime + 1f);
			Assert.InRange(Time.time - start, machine.OperationTime - 0.1f, machine.OperationTime + 0.1f);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	[Fact]
	public void BoosterBowlIsServedByHandAsTheGuestsOrder()
	{
		using (var chain = new ServerChain(returning: SushiOwner()))
		{
			PlaySushiRound(chain, 1, InGameItems.IT_0005);
			GameObject[] boosters = Object.FindObjectsOfType<Bowl>().Where(b => b.name == "B_ITEM").Select(b => b.gameObject).ToArray();
			Assert.Equal(2, boosters.Length);

			WaitFor(() => Object.FindObjectsOfType<Customer>().Any(c => c.m_State == CUSTOMER_STATE.WAIT), 20f);
			Customer guest = Object.FindObjectsOfType<Customer>().First(c => c.m_State == CUSTOMER_STATE.WAIT);
			GoodsItems wanted = guest.m_OrderList[0];
			Drag(boosters[0].transform.position, guest.transform.position);
			Assert.True(boosters[0] == null);
			Assert.DoesNotContain(wanted, guest.m_OrderList);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
