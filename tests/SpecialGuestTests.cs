using System.Linq;
using SimpleJSON;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// Special guests, whose feature comes from the guest table's hurdle and whose
// feature value comes from the stage order's hrudle. The grill's stage 9 (A_0003) brings C_1003
// (PLAYTIME_BUFF 10 s) first, for fried onions G_3039 from the fryer M_3003, then C_0001, then
// C_1002 (HIDE_ORDER, hidden 4 s), then C_0003 (TIP_2X, 2: the tip paid twice); values in
// cdn/data (MySource_guest.json hurdle, MySource_A_0003.json stages 4-10 hrudle).
[Collection("engine")]
public class SpecialGuestTests
{
	static Customer Guest(string id)
	{
		GameObject go = GameObject.Find(id + "(Clone)");
		return go == null ? null : go.GetComponent<Customer>();
	}

	static bool Waiting(string id) { return Guest(id) != null && Guest(id).m_State == CUSTOMER_STATE.WAIT; }

	static GrillShop Shop { get { return ThemeManager.GetPtr().m_GrillShop; } }

	// The cell of C_1002's order (G_3019) in its balloon: null before it orders, a question mark
	// (OrderHide) while hidden, the plate's layers while shown.
	static GameObject OrderCell()
	{
		foreach (UIProgressBar bar in Object.FindObjectsOfType<UIProgressBar>())
		{
			Transform cell = bar.transform.parent.Find("G_3019");
			if (cell != null)
				return cell.gameObject;
		}
		return null;
	}

	static bool Hidden() { UISprite s = OrderCell().GetComponent<UISprite>(); return s != null && s.spriteName == "order_hide"; }

	// C_1003 pays with a time machine: served at full patience, its clock flies to the HUD and the
	// round gets its hrudle (10 s) back. C_1002 hides its order after 3 s for its hrudle (4 s), then
	// shows it again. C_0003, served both its dishes at full patience, pays its tip a second time
	// (hrudle 2: tip x (2 - 1)) in another pile.
	[Fact]
	public void SpecialGuestsActOnTheirFeatureWithTheOrdersValue()
	{
		using (var chain = new ServerChain())
		{
			Host host = RoundTests.EnterRound(chain, 9);
			host.Wait(1.5f);
			host.Tap("M_3003");	// the fryer: fried onions (G_3039) on its table as B_0000
			ServerChain.Pump(() => Waiting("C_1003") && Object.FindObjectsOfType<Bowl>().Any(b => b.m_CompleteGoods == GoodsItems.G_3039));
			float clock = Shop.m_GameUI.m_PlayTime, served = Time.time;
			host.Drag("B_0000", "C_1003(Clone)");
			ServerChain.Pump(() => GameObject.Find("TimeEffect(Clone)") != null);
			Assert.Equal("timeslip", host.Find("C_1003(Clone)/Body").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			ServerChain.Pump(() => Shop.m_GameUI.m_PlayTime < clock);
			Assert.InRange(clock + (Time.time - served) - Shop.m_GameUI.m_PlayTime, 9.9f, 10.1f);

			ServerChain.Pump(() => OrderCell() != null);
			float shown = Time.time;
			Assert.False(Hidden());
			ServerChain.Pump(() => Hidden());
			Assert.InRange(Time.time - shown, 2.95f, 3.05f);
			float hidden = Time.time;
			ServerChain.Pump(() => !Hidden());
			Assert.InRange(Time.time - hidden, 3.95f, 4.05f);
			Assert.NotNull(OrderCell().transform.Find("Layer_3"));

			ServerChain.Pump(() => Guest("C_0003") != null);
			host.Drag("UI_S_3001", "M_3001_0");
			host.Tap("UI_B_3001");
			host.Tap("M_3003");
			host.Wait(9f);	// medium
			foreach (string stuff in new[] { "S_3003", "S_3006", "UI_S_3008" })
			{
				host.Drag(stuff, "B_3001");
				host.Wait(0.2f);	// the sauce bottle goes back to its place
			}
			Assert.Equal(GoodsItems.G_3014, host.Find("B_3001").GetComponent<Bowl>().m_CompleteGoods);
			Cash[] before = Object.FindObjectsOfType<Cash>();
			ServerChain.Pump(() => Waiting("C_0003"));
			host.Drag("B_3001", "C_0003(Clone)");
			host.Wait(0.2f);
			host.Drag("B_0000", "C_0003(Clone)");
			ServerChain.Pump(() => Object.FindObjectsOfType<Cash>().Length > before.Length);
			Cash[] piles = Object.FindObjectsOfType<Cash>().Except(before).ToArray();
			Assert.Equal(2, piles.Length);
			Assert.True(piles[0].m_TipValue.INT > 0);
			Assert.Equal(piles[0].m_TipValue.INT, piles[1].m_TipValue.INT);
			Assert.Equal(piles[1].m_TipValue.INT, piles[1].m_CashValue.INT);	// the second pile is the tip alone
			Assert.Equal("tip", host.Find("C_0003(Clone)/Body").GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
