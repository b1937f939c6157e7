/*
 * Runs a pay-to-feed dog popup. Init hides the world menu, registers with PopupUIManager, builds
 * the UI prefab and a Spine dog, and the dog loops idle clips. OK with at least GUM_PRICE coins
 * sends a PUPPY request, and the reply picks the reward and starts the take clip. Each finished
 * clip calls EndDogMotion, which chains take into a reward or empty-handed clip and then back to
 * idle, launching a flying effect for gems and tickets. m_EnbleClick and the hidden buttons lock
 * the popup from the request until an empty result or DestroyBezier unlocks it.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// SetDogMotion maps each state to a Spine clip name, and EndDogMotion reads the current state to
/// pick the next one.
/// </summary>
public enum DOG_MOTION
{
	GET_EMPYT_0,
	GET_EMPYT_1,
	GET_EMPYT_2,
	GET_EMPYT_3,
	TAKE,
	GET_TICKET,
	GET_GEM,
	IDLE_0,
	IDLE_1,
}

/// <summary>
/// Set from the server reply; decides which clip follows TAKE.
/// </summary>
public enum DOG_REWARD
{
	EMPTY,
	GEM,
	TICKET,
}

public class DogPopup : MonoBehaviour {
	
	/// <summary>
	/// Cost of one feeding: ClickOk checks it, the price label shows it, and SendPuppyPacket
	/// animates its deduction.
	/// </summary>
	private const int GUM_PRICE = 1000;

	private static DogPopup _instance = null;
	/// <summary>
	/// Returns the DogPopup already in the scene, or adds one to a new GameObject; Unity's
	/// object-to-bool test also treats a destroyed instance as missing.
	/// </summary>
	public static DogPopup Instance
	{
		get
		{
			if( false == _instance)
			{
				_instance = FindObjectOfType(typeof(DogPopup)) as DogPopup;
				if( false == _instance )
				{
					_instance = new GameObject() {name="DogPopup"}.AddComponent(typeof(DogPopup)) as DogPopup;
				}
			}
			
			return _instance;
		}
	}
	
	GameObject objPrefab;
	GameObject objDog;
	GameObject objAlpha;
	
	
	DOG_MOTION m_CurMotion;
	SkeletonAnimation m_Ani;
	
	DOG_REWARD m_Reward;
	
	UIButton m_OkBtn;
	UIButton m_ExitBtn;
	
	UILabel m_labelGumPrice;
	
	/// <summary>
	/// Amount from the last reply, shown as "+N" by CreateNumberEffect.
	/// </summary>
	int m_GetCount;
	
	/// <summary>
	/// Set false by SendPuppyPacket and true again when a round finishes; blocks repeat sends and
	/// closing mid-round.
	/// </summary>
	bool m_EnbleClick = true;
	
	
	Dictionary<string, object>		logParams		= new Dictionary<string, object>();
	
	/// <summary>
	/// CreatePopup must run before CreateDog, because the dog is parented to objPrefab.
	/// </summary>
	public void Init()
	{
		WorldMenuUI.Instance.IsShow(false);
		
		PopupUIManager.Instance.AddPopup(gameObject);
		
		CreatePopup();
		CreateDog();
		
		Sound.Play( SND.MAIL_SND );
	}
	
	void CreateDog()
	{
		objDog = Instantiate(Resources.Load("Prefabs/WorldObject/Dog")) as GameObject;
		objDog.transform.parent = objPrefab.transform;
		objDog.gameObject.layer = objPrefab.layer;
		objDog.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objDog.transform.localPosition = new Vector3(0, -220, 0);
		
		m_Ani = objDog.GetComponentInChildren<SkeletonAnimation>();
		
		m_Ani.gameObject.layer = objPrefab.layer;
		// Every clip plays non-looping on track 0, so Complete fires once per clip and drives the
		// whole motion chain.
		m_Ani.state.Complete += EndDogMotion;
		
		
		SetDogMotion(DOG_MOTION.IDLE_1);
	}
	
	void SetDogMotion(DOG_MOTION motion)
	{
		m_CurMotion = motion;
		// Resets bones so pose changes from the previous clip do not carry into the next.
		m_Ani.skeleton.SetToSetupPose();
		
		switch(m_CurMotion)
		{
		case DOG_MOTION.GET_EMPYT_0:
			// Sounds are scheduled by method name through Invoke, so renaming the PlaySound
			// methods breaks them without a compile error.
			Invoke("PlaySoundFail", 2);
			m_Ani.state.SetAnimation(0, "bad1", false);
			break;
		case DOG_MOTION.GET_EMPYT_1:
			Invoke("PlaySoundFail", 2);
			m_Ani.state.SetAnimation(0, "bad2", false);
			break;
		case DOG_MOTION.GET_EMPYT_2:
			Invoke("PlaySoundFail", 2);
			m_Ani.state.SetAnimation(0, "bad3", false);
			break;
		case DOG_MOTION.GET_EMPYT_3:
			Invoke("PlaySoundFail", 2);
			m_Ani.state.SetAnimation(0, "bad4", false);
			break;
		case DOG_MOTION.TAKE:
			Sound.Play(SND.DOG_FEED_SND);
			// PlaySoundRun schedules the house sound 0.5 s later, so it plays 3 s after the take
			// clip starts.
			Invoke("PlaySoundRun", 2.5f);
			m_Ani.state.SetAnimation(0, "take", false);
			break;
		case DOG_MOTION.GET_TICKET:
			Invoke("PlaySoundSuccess", 2);
			m_Ani.state.SetAnimation(0, "tiket", false);
			break;
		case DOG_MOTION.GET_GEM:
			Invoke("PlaySoundSuccess", 2);
			m_Ani.state.SetAnimation(0, "jem", false);
			break;
		case DOG_MOTION.IDLE_0:
			m_Ani.state.SetAnimation(0, "idle", false);
			break;
		case DOG_MOTION.IDLE_1:
			m_Ani.state.SetAnimation(0, "idle2", false);
			break;
		}	
	}
	
	
	void PlaySoundSuccess()
	{
		Sound.Play(SND.DOG_GOOD_SND);
	}
	
	void PlaySoundFail()
	{
		Sound.Play(SND.DOG_FAIL_SND);
	}
	
	void PlaySoundRun()
	{
		Sound.Play(SND.DOG_RUN_SNG);
		Invoke("PlaySoundHouse", 0.5f);
	}
	
	void PlaySoundHouse()
	{
		Sound sound = Sound.Play(SND.DOG_HOUSE_SND);
		// Speed is changed only when Play returned a live Sound.
		if( sound == true )
		{
			sound.Speed(0.8f);
		}
	}
	
	void EndDogMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case DOG_MOTION.IDLE_1:
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		
		case DOG_MOTION.IDLE_0:
			// Range(0,100) yields 0..99: 0–69 (70%) repeats idle, 70–99 (30%) plays idle2, which
			// always returns to idle.
			int nRand = Random.Range(0, 100);
			if( nRand < 70 )
			{
				SetDogMotion(DOG_MOTION.IDLE_0);
			}
			else
			{
				SetDogMotion(DOG_MOTION.IDLE_1);
			}
			break;
			
		case DOG_MOTION.TAKE:
			switch(m_Reward)
			{
			case DOG_REWARD.EMPTY:
				// The integer overload excludes the maximum, so 0..3 pick one of the four empty
				// clips with equal chance.
				switch(Random.Range(0, 4))
				{
				case 0:
					SetDogMotion(DOG_MOTION.GET_EMPYT_0);
					break;
				case 1:
					SetDogMotion(DOG_MOTION.GET_EMPYT_1);
					break;
				case 2:
					SetDogMotion(DOG_MOTION.GET_EMPYT_2);
					break;
				case 3:
					SetDogMotion(DOG_MOTION.GET_EMPYT_3);
					break;
				}
				break;
				
			case DOG_REWARD.GEM:
				SetDogMotion(DOG_MOTION.GET_GEM);
				break;
				
			case DOG_REWARD.TICKET:
				SetDogMotion(DOG_MOTION.GET_TICKET);
				break;
			}
			break;
			
		case DOG_MOTION.GET_EMPYT_0:
		case DOG_MOTION.GET_EMPYT_1:
		case DOG_MOTION.GET_EMPYT_2:
		case DOG_MOTION.GET_EMPYT_3:
			// An empty result ends the round here: controls and the click gate come back, and the
			// price colour is refreshed for the lower coin total.
			m_OkBtn.gameObject.SetActive(true);
			m_ExitBtn.gameObject.SetActive(true);
			
			m_EnbleClick = true;
			
			SetDogMotion(DOG_MOTION.IDLE_0);
			
			UpdatePriceColor();
			
			UserMoneyUI.Instance.EnableButton(true);

			break;
			
		case DOG_MOTION.GET_TICKET:
			
			// Gem and ticket rounds stay locked here; DestroyBezier unlocks them. Both effects
			// start at the same point; the ticket flies to x 258, the gem to x -34.
			CreateRewardEffect(new Vector3(-173, -167, -1), new Vector2(258, 481), "ticket");
			
			SetDogMotion(DOG_MOTION.IDLE_0);
			
			break;
			
		case DOG_MOTION.GET_GEM:
			
			CreateRewardEffect(new Vector3(-173, -167, -1), new Vector2(-34, 481), "gem");
			
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		}
	}
	
	void CreatePopup()
	{
		GameObject camobj = GameObject.Find("Main Camera");
		
		objAlpha = Instantiate(Resources.Load("Prefabs/Dog/WorldMap_Alpha")) as GameObject;
		objAlpha.transform.position = new Vector3(camobj.transform.position.x, 0, -100);
		
		objPrefab = Instantiate(Resources.Load("Prefabs/Dog/DogPopup")) as GameObject;
		GameObject UIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = UIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		
		// Buttons are matched by GameObject name; m_OkBtn and m_ExitBtn stay null if the prefab
		// lacks OkBtn or ExitBtn.
		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btns)
		{
			if( btn.name.Equals("OkBtn") )
			{
				m_OkBtn = btn;
				btn.onClick.Add(new EventDelegate(ClickOk));
			}
			else if( btn.name.Equals("ExitBtn"))
			{
				m_ExitBtn = btn;
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
		}

		// The first UILabel found in the prefab is taken as the price label.
		m_labelGumPrice = objPrefab.GetComponentInChildren<UILabel>();
		m_labelGumPrice.text = Extern.GetByTheThousands(GUM_PRICE);
		
		UpdatePriceColor();
	}
	
	/// <summary>
	/// Example: 999 coins shows red, 1000 or more shows white.
	/// </summary>
	void UpdatePriceColor()
	{
		if(ModelManager.GetInstance().GetUserData().Coin < GUM_PRICE )
		{
			m_labelGumPrice.color = Color.red;
		}
		else
		{
			m_labelGumPrice.color = Color.white;
		}
	}
	
	void ClickOk()
	{
		Sound.Play(SND.SELECT_BT_SND);
		
		if( ModelManager.GetInstance().GetUserData().Coin >= GUM_PRICE )
		{
			SendPuppyPacket();
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
		}
	}
	
	void ClickClose()
	{
		// Ignored while a round is running.
		if( m_EnbleClick == false )
		{
			return;
		}
		
		UserMoneyUI.Instance.DisableNumberAni();
		UserMoneyUI.Instance.UpdateUserMoney();
		
		WorldMenuUI.Instance.IsShow(true);
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		
		Release();
	}
	
	
	/// <summary>
	/// Destroys the overlay, dog, prefab and this GameObject; the next Instance access builds a
	/// fresh popup.
	/// </summary>
	void Release()
	{
		Destroy(objAlpha);
		Destroy(objDog);
		
		Destroy(objPrefab);
		Destroy(gameObject);
	}
	
	
	/// <summary>
	/// The tag picks the prefab and becomes its name, which DoneBezierCurve reads. Control point:
	/// start y -167, target y 481, gap 648, so centre y = -167 - 324 = -491 and the path dips
	/// before rising.
	/// </summary>
	void CreateRewardEffect(Vector3 pos, Vector2 target, string tag)
	{
		GameObject UIRoot = GameObject.Find("UI Root");
		
		GameObject prefab = null;
		
		if( tag.Equals("gem") )
		{
			prefab = Instantiate(Resources.Load("Prefabs/Effect/GemEffect")) as GameObject;
		}
		else if( tag.Equals("ticket"))
		{
			prefab = Instantiate(Resources.Load("Prefabs/Effect/TicketEffect")) as GameObject;
		}
		
		CreateNumberEffect(UIRoot, pos);
		
		prefab.transform.parent = UIRoot.transform;
		
		prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		prefab.transform.localPosition = pos;
		prefab.name = tag;
		
		Bezier bezier = new GameObject("Bezier").AddComponent<Bezier>();

		Vector2 startPos = new Vector2(pos.x, pos.y);
		Vector2 endPos = target;
		Vector2 centerPos = new Vector2(pos.x, pos.y - System.Math.Abs(startPos.y - endPos.y) / 2.0f);
		bezier.InitBezier(gameObject, prefab, startPos, centerPos, endPos, 0.02f, false, true);
	}
	
	void CreateNumberEffect(GameObject parent, Vector3 pos)
	{
		GameObject objNumber = Instantiate(Resources.Load("Prefabs/Effect/NguiScoreEffect")) as GameObject;
		objNumber.transform.parent = parent.transform;
		objNumber.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objNumber.transform.localPosition = pos;
		
		UILabel label = objNumber.GetComponentInChildren<UILabel>();
		label.text = string.Format("+{0}", m_GetCount);
		
		Destroy(objNumber, 1f);
	}
	
	
	
	/// <summary>
	/// Any name other than "coin" or "gem" gets the ticket sprite.
	/// </summary>
	public void DoneBezierCurve(GameObject obj)
	{
		if( obj.name.Equals("coin") )
		{
			obj.GetComponentInChildren<UISprite>().spriteName = "cony_0";
		}
		else if( obj.name.Equals("gem") )
		{
			obj.GetComponentInChildren<UISprite>().spriteName = "jem_0";
		}
		else
		{
			obj.GetComponentInChildren<UISprite>().spriteName = "ticket_0";
		}
	}
	
	/// <summary>
	/// Restores the same controls as the empty branch of EndDogMotion and also refreshes the money
	/// display.
	/// </summary>
	public void DestroyBezier()
	{
		m_OkBtn.gameObject.SetActive(true);
		m_ExitBtn.gameObject.SetActive(true);
		
		m_EnbleClick = true;
		
		UserMoneyUI.Instance.EnableButton(true);
		UserMoneyUI.Instance.UpdateUserMoney();
		
		UpdatePriceColor();
	}
	
	
	/****************************************
	 * SERVER CONNECTION
	 ****************************************/
	void SendPuppyPacket()
	{
		// Second guard besides the coin check, so a double tap sends one request.
		if( m_EnbleClick == false )
		{
			return;
		}
		
		m_EnbleClick = false;
		
		UserMoneyUI.Instance.EnableButton(false);
		UserMoneyUI.Instance.EnableUseNumberAni();
		UserMoneyUI.Instance.SetCoinNumberAni(-GUM_PRICE);
		
		m_OkBtn.gameObject.SetActive(false);
		m_ExitBtn.gameObject.SetActive(false);
		
		// A new Request object per send; the reply arrives in DoneFun.
		Request rt = new GameObject("Request").AddComponent<Request>();
		rt.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		
		rt.DoneFun = RecvSendPuppyPacket;
		rt.m_nCmd = Cmds.PUPPY;
		VirtualServer.GetPtr().PushPacket(rt);
	}
	
	/// <summary>
	/// Only Errors.NO_ERROR is handled; on any other error the buttons stay hidden and m_EnbleClick stays
	/// false.
	/// </summary>
	void RecvSendPuppyPacket(JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:
			m_GetCount = 0;
			m_Reward = DOG_REWARD.EMPTY;
			
			// Gem is checked first and ticket second, so if both are positive the ticket reward
			// and count win.
			if( response["user"]["add_gem"].AsInt > 0 )
			{
				m_Reward = DOG_REWARD.GEM;
				m_GetCount = response["user"]["add_gem"].AsInt;
			}
			
			if( response["user"]["add_ticket"].AsInt > 0 )
			{
				m_Reward = DOG_REWARD.TICKET;
				m_GetCount = response["user"]["add_ticket"].AsInt;
			}
			
			// Started only after m_Reward is set, because the end of the take clip reads it.
			SetDogMotion(DOG_MOTION.TAKE);
			
			ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1010, 1);
			WorldManager.GetPtr().SendQuestPacket();
			
			logParams.Clear();
			logParams.Add("Reward Type", m_Reward.ToString());
			logParams.Add("Reward Cnt", m_GetCount);
			FacebookSDKManager.Instance.LogEvent("Willy", logParams);
			
			break;
		}
	}
}
