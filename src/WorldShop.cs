/*
 * Runs one area's shop building on the world map, together with its child icon that shows a timed
 * income reward. InitWorldShop picks the locked or waiting state from the area's star count and
 * builds the icon that fits that state. Update turns taps into shop or icon clicks and, once a
 * second, calls UpdateTime to refresh the countdown, progress bar and blinking coin from the
 * stored next restaurant time. Clicking the icon when income is due sends a DAILY_INCOME request;
 * its reply shows coin effects, feeds a quest trigger that goes out as a QUEST_TRIGGER request,
 * and may schedule a local push. Shop clicks are passed on to WorldManager.CollisionObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldShop : MonoBehaviour {
	private enum WORLDSHOP_MOTION
	{
		NONE = 0, 
		LOCK, 
		OPEN, 
		WAIT, 
		TOUCH, 
	}

	/// <summary>
	/// Star count an area needs before income can be collected when no next time has been stored
	/// yet.
	/// </summary>
	private const int MIN_STAR = 25;
	/// <summary>
	/// Length of the income wait in seconds, which is one day; UpdateTime divides the remaining
	/// time by it to fill the progress bar.
	/// </summary>
	private const float RESTAURANT_COOLTIME = 86400.0f;

	private AreaItems m_Area;
	private SkeletonAnimation m_Ani = null;
	private WORLDSHOP_MOTION m_CurMotion = WORLDSHOP_MOTION.NONE;
	private GameObject m_Icon = null;
	private Vector3 m_ClickPos = Vector3.zero;
	private UIProgressBar m_Bar = null;
	private UILabel m_labelTime = null;
	private UISprite m_sprCoin = null;
	/// <summary>
	/// Counter that alternates the coin sprite between two images each time UpdateTime runs while
	/// income is due.
	/// </summary>
	private int m_changeFrame = 0;

	/// <summary>
	/// Seconds gathered since the last UpdateTime call; it is reset to 0 rather than reduced by one
	/// second.
	/// </summary>
	private float m_Time;

	/// <summary>
	/// Set while a DAILY_INCOME request is pending, so that repeated icon taps do not send a second
	/// request.
	/// </summary>
	private bool m_SendPacket = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		// These early returns also skip the once-a-second timer below, so the countdown pauses
		// while clicks are disabled or a popup is open.
		if (!WorldManager.GetPtr().m_bEnableClick) 
		{
			return;
		}

		if (PopupUIManager.Instance.IsShowPopup()) 
		{
			return;
		}

		if (Input.GetMouseButtonDown(0)) 
		{
			if (PopupUIManager.Instance.IsShowPopup()) 
			{
				return;
			}
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		
		if (Input.GetMouseButtonUp(0)) 
		{
			if (PopupUIManager.Instance.IsShowPopup()) 
			{
				return;
			}
			
			Vector3 ScreenToWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(ScreenToWorld, Vector2.zero);
			if (hit.collider != null)
			{
				float fDist = Vector3.Distance (m_ClickPos, ScreenToWorld);
				// One release can match both checks, the icon and the shop itself, but a single
				// raycast hit is only one of the two objects.
				if(m_Icon == hit.collider.gameObject && fDist <= 10.0f)
				{
					ClickStarIcon(gameObject);
				}
				if (gameObject == hit.collider.gameObject && fDist <= 10.0f)
				{
					ClickShop ();
				}
			}
		}

		// Example: at 60 frames per second about 60 frames pass before m_Time reaches 1 and
		// UpdateTime runs.
		m_Time += Time.deltaTime;
		if (m_Time >= 1.0f) {
			m_Time = 0;
			UpdateTime();
		}
	}
	
	/// <summary>
	/// In WAIT a tap plays the touch animation, and the collision is reported when that animation
	/// ends. In other states, such as LOCK, it is reported at once. A tap during TOUCH is ignored.
	/// </summary>
	void ClickShop ()
	{
		if (m_CurMotion != WORLDSHOP_MOTION.TOUCH) 
		{
			if ( m_CurMotion == WORLDSHOP_MOTION.WAIT )
			{
				SetWorldShopMotion (WORLDSHOP_MOTION.TOUCH);
			} 
			else 
			{
				WorldManager.GetPtr().CollisionObject (gameObject);
			}
		}
	}

	/// <summary>
	/// A star count of 0 or more starts the shop in WAIT, and a negative count starts it in LOCK.
	/// CreateIcon runs after the motion is set because the icon type depends on it.
	/// </summary>
	public void InitWorldShop(AreaItems item, int star)
	{
		m_Area = item;
		gameObject.name = "Shop_" + item;

		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndWorldShopMotion;

		// 상점을 구매했으면.
		if ( star >= 0 ) 
		{
			SetWorldShopMotion(WORLDSHOP_MOTION.WAIT);
		}
		else
		{
			SetWorldShopMotion(WORLDSHOP_MOTION.LOCK);
		}

		CreateIcon ();
	}
	
	/// <summary>
	/// LOCK and WAIT loop; OPEN and TOUCH play once, and only TOUCH has a follow-up in
	/// EndWorldShopMotion.
	/// </summary>
	void SetWorldShopMotion(WORLDSHOP_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		
		switch(m_CurMotion)
		{
		case WORLDSHOP_MOTION.LOCK:
			m_Ani.state.SetAnimation(0, "0_lock", true);
			break;
			
		case WORLDSHOP_MOTION.OPEN:
			m_Ani.state.SetAnimation(0, "1_open", false);
			break;
			
		case WORLDSHOP_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "2_wait_0", true);
			break;
			
		case WORLDSHOP_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "2_wait_1", false);
			break;
		}
	}

	/// <summary>
	/// Switching to WAIT before CreateIcon makes the icon rebuild with the star version instead of
	/// the lock.
	/// </summary>
	public void BuyShop()
	{
		SetWorldShopMotion (WORLDSHOP_MOTION.WAIT);
		CreateIcon ();
	}

	/// <summary>
	/// Only the end of TOUCH is handled: it reports the collision, then returns the shop to its
	/// waiting loop.
	/// </summary>
	void EndWorldShopMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		WORLDSHOP_MOTION curShopMotion = m_CurMotion;
		
		switch(curShopMotion)
		{
		case WORLDSHOP_MOTION.TOUCH:
			WorldManager.GetPtr().CollisionObject (gameObject);
			SetWorldShopMotion(WORLDSHOP_MOTION.WAIT);
			break;
		}
	}
	
	/// <summary>
	/// Rebuilds the icon from the current motion, so it must be called after that motion is set. A
	/// locked shop keeps m_labelTime unset, and UpdateTime then does nothing.
	/// </summary>
	void CreateIcon ()
	{
		// Remove Existing Icon
		if (m_Icon) 
		{
			Object.Destroy (m_Icon);
		}

		GameObject prefab = null;
		if ( m_CurMotion == WORLDSHOP_MOTION.LOCK )
		{
			prefab = Resources.Load("Prefabs/WorldObject/ThemaLock") as GameObject;
		}
		else
		{
			prefab = Resources.Load("Prefabs/WorldObject/ThemaStar") as GameObject;
		}
		
		m_Icon = UnityEngine.Object.Instantiate (prefab);
		m_Icon.transform.parent = this.gameObject.transform;
		// The icon is parented to the shop before the position is set, so the star table's offset
		// is applied relative to the shop.
		m_Icon.transform.localPosition = WorldObjectManager.GetPtr ().GetWorldStarPos (m_Area);
		m_Icon.name = "StarIcon";

		if(m_CurMotion != WORLDSHOP_MOTION.LOCK)
		{
			m_Bar = m_Icon.GetComponentInChildren<UIProgressBar>();
			m_Bar.value = 1.0f;

			m_labelTime = m_Icon.GetComponentInChildren<UILabel>();
			int nStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(m_Area);
			AreaAutoSales sales = JsonParse.GetInstance().GetItemInfo(m_Area).GetSalesGroup(nStar);

			UISprite[] sprites = m_Icon.GetComponentsInChildren<UISprite>();
			foreach (UISprite spr in sprites)
			{
				// The Icon sprite shows the grade of the sales group that matches the area's
				// current stars, or is hidden when no group matches.
				if (spr.name.Equals("Icon"))
				{
					if (sales == null)
					{
						spr.enabled = false;
					}
					else
					{
						spr.spriteName = "world_star_" + sales.Grade;
					}
				}
				if (spr.name.Equals("FullCoin"))
				{
					m_sprCoin = spr;
				}
			}
		}
		UpdateTime ();
	}

	/// <summary>
	/// A DateTime with zero ticks means no next time is stored. In that case income is requested
	/// once the area has MIN_STAR stars. Otherwise income is requested only after the stored time
	/// has passed, and any other tap falls through to a normal shop click.
	/// </summary>
	void ClickStarIcon (GameObject obj)
	{
		System.DateTime time = ModelManager.GetInstance().GetUserData().GetNextRestaurantTime(m_Area);
		if (time.Ticks == 0) 
		{
			int nStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(m_Area);
			if(nStar >= MIN_STAR)
			{
				SendDailyInComePacket ();
			}
			else
			{
				ClickShop ();
			}
		} 
		else 
		{
			if (Extern.GetRemainderTimeFromSecond (time) > 0) 
			{
				ClickShop ();
			} 
			else 
			{
				SendDailyInComePacket();
			}
		}
	}

	/// <summary>
	/// Called about once a second and on each icon rebuild. It chooses between an empty label with
	/// a blinking coin when income is due, or a countdown with a shrinking bar while waiting.
	/// </summary>
	void UpdateTime ()
	{
		if (m_labelTime == null)
			return;

		System.DateTime time = ModelManager.GetInstance().GetUserData().GetNextRestaurantTime(m_Area);
		if (time.Ticks == 0) 
		{
			m_labelTime.text = string.Empty;
			m_sprCoin.enabled = false;

			int nStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(m_Area);
			if( nStar >= MIN_STAR )
			{
				m_sprCoin.enabled = true;
				// Pre-increment makes the first call show world_ui_4, the next world_ui_3, and so
				// on alternating.
				if (++m_changeFrame % 2 == 0)
				{
					m_sprCoin.spriteName = "world_ui_3";
				}
				else
				{
					m_sprCoin.spriteName = "world_ui_4";
				}
			}

		}
		else
		{
			m_labelTime.text = Extern.GetRemainderTimeFromString(time, false);
			// Example: with 43200 seconds left the bar reads 43200 / 86400 = 0.5, and it empties
			// as the time nears.
			m_Bar.value = (float)(time - Extern.GetCurTime ()).TotalSeconds / RESTAURANT_COOLTIME;

			// Once the time has passed, the bar value reached on the last waiting update stays,
			// the coin starts blinking and the label is cleared.
			if (Extern.GetRemainderTimeFromSecond (time) > 0) 
			{
				m_sprCoin.enabled = false;
			} 
			else 
			{
				m_sprCoin.enabled = true;

				if (++m_changeFrame % 2 == 0)
				{
					m_sprCoin.spriteName = "world_ui_3";
				}
				else
				{
					m_sprCoin.spriteName = "world_ui_4";
				}
				m_labelTime.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Plays the income sound and a floating coin count, then a looping star animation at the icon
	/// for the current sales grade, removed after 3 seconds.
	/// </summary>
	void CreateInComeEffect (int coin)
	{
		Sound.Play (SND.REST_GET_MONEY_SND, false);

		CoinEffect (coin);

		string strPrefab = "Prefabs/Effect/ComeInEffect";
		
		int nStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(m_Area);
		AreaAutoSales sales = JsonParse.GetInstance().GetItemInfo(m_Area).GetSalesGroup(nStar);
		
		GameObject prefab = Resources.Load (strPrefab) as GameObject;
		GameObject comeincoin = UnityEngine.Object.Instantiate (prefab);
		comeincoin.transform.position = m_Icon.transform.position;

		// For these two areas the effect is turned 180 degrees around Y, mirroring it.
		if (m_Area == AreaItems.A_0001 || m_Area == AreaItems.A_0004)
		{
			comeincoin.transform.localRotation = Quaternion.Euler(0, 180, 0);
		}

		SkeletonAnimation comeAni = comeincoin.GetComponent<SkeletonAnimation>();
		comeAni.skeleton.SetToSetupPose();
		comeAni.state.SetAnimation(0, "star_" + sales.Grade, true);
		
		Object.Destroy (comeincoin, 3.0f);
	}

	/// <summary>
	/// Example: an icon at (100, 200, 0) gives a label that moves from (50, 200, -10) to (50, 300,
	/// -10) while fading from opaque to clear. Both tweens last one second, the same time as the
	/// Destroy delay.
	/// </summary>
	void CoinEffect(int coin)
	{
		Vector3 pos = m_Icon.transform.position;
		pos.x -= 50.0f;
		pos.z -= 10.0f;
		
		GameObject prefab = Resources.Load("Prefabs/Effect/GetCoinEffect") as GameObject;
		GameObject coineffect = UnityEngine.Object.Instantiate(prefab);
		coineffect.transform.position = pos;
		
		UILabel labelCount = coineffect.GetComponentInChildren<UILabel>();
		labelCount.text = "+" + coin;
		
		TweenPosition tweenPos = coineffect.AddComponent<TweenPosition>();
		tweenPos.from = pos;
		
		pos.y += 100.0f;
		tweenPos.to = pos;
		tweenPos.duration = 1.0f;
		tweenPos.method = UITweener.Method.Linear;
		
		TweenAlpha tweenAlph = coineffect.AddComponent<TweenAlpha>();
		tweenAlph.from = 1.0f;
		tweenAlph.to = 0.0f;
		tweenAlph.duration = 1.0f;
		tweenAlph.method = UITweener.Method.Linear;
		
		Object.Destroy (coineffect, tweenPos.duration);
	}

	/// <summary>
	/// Sends the session key and this shop's area id, with RecvDailyInComePacket as the callback.
	/// </summary>
	void SendDailyInComePacket() {
		if (m_SendPacket)
			return;
		
		m_SendPacket = true;
		Request req = (new GameObject("Request")).AddComponent<Request>();
		req.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		req.JsonInsertString(m_Area.ToString(), "area_id");
		req.DoneFun = new DoneFunc(this.RecvDailyInComePacket);
		req.m_nCmd = Cmds.DAILY_INCOME;
		VirtualServer.GetPtr().PushPacket(req);
	}

	private void RecvDailyInComePacket(SimpleJSON.JSONNode response, Errors error)
	{
		// The pending flag is cleared before the result is checked, so a failed request also
		// allows a new tap.
		m_SendPacket = false;
		switch (error) {
		case Errors.NO_ERROR:
		{
			UserMoneyUI.Instance.UpdateUserMoney ();
			int nCoin = response ["user"] ["add_coin"].AsInt;
			
			CreateInComeEffect (nCoin);
			
			ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_2002, nCoin);
			SendTriggerPacket();

			// Only the first restaurant_time entry is read. A local push is scheduled only when
			// that entry is for area A_0003 and its next time is still in the future, using the
			// remaining seconds as the delay.
			SimpleJSON.JSONNode restaurantTime = response["user"]["restaurant_time"][0];
			AreaItems areaId = (AreaItems)System.Enum.Parse(typeof(AreaItems), restaurantTime["area_id"].Value);
			if (areaId == AreaItems.A_0003)
			{
				System.DateTime nextDateTime = System.DateTime.Parse(restaurantTime["next_time"].Value);
				int remainSecond = Extern.GetRemainderTimeFromSecond(nextDateTime);
				if (remainSecond > 0)
				{
					Extern.LocalPush(remainSecond, LOCAL_PUSH.TAX);
				}
			}

			break;
		}
		default:	
		{
			GameExtern.OkBox (error.ToString(), null);
			break;
		}
		}
	}

	public void SendTriggerPacket() {
		string trigger = ModelManager.GetInstance().GetGuestQuestManager().GetTriggerString();
		
		// An empty trigger string means nothing to report, so no request is made.
		if (trigger.Length == 0)
			return;
		
		Request req = (new GameObject("Request")).AddComponent<Request>();
		req.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		req.JsonInsertString(trigger, "trigger");
		req.DoneFun = new DoneFunc(this.RecvTriggerPacket);
		req.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.GetPtr().PushPacket(req);
	}
	
	// QUEST_TRIGGER
	private void RecvTriggerPacket(SimpleJSON.JSONNode response, Errors error)
	{
		switch (error) {
		case Errors.NO_ERROR:
		{
			if(response["quest"].Count > 0)
			{
				List<GuestQuestItems> firedList = new List<GuestQuestItems>();
				for (int i = 0; i < response["quest"].Count; ++i)
				{
					// Each fired quest id is parsed by name into GuestQuestItems, and Enum.Parse
					// throws if the name is not a member. The whole list is then shown in one
					// quest popup as NotEnought; error replies are ignored.
					firedList.Add((GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value));
				}

				QuestPopupManager.Instance.InitQuestManager(firedList, GuestQuestStatus.NotEnought, true);        
			}
			break;
		}
		default:

			break;
		}
	}
}
