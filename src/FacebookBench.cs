/*
 * Runs the Facebook bench in the world, whose animation shows login and gift state. At init a
 * logged-in user gets WAIT and a gift fetch, which switches the bench to GIFT when gifts arrive. A
 * logged-out user gets LOG_OFF. Each one-shot animation restarts its own state on completion, and
 * TOUCH returns to WAIT. Taps open the receive or send popup or offer a login. After login, the
 * code compares the Facebook ID stored at init with the current one, fetches the user's info, and
 * registers the ID with the server. It then either prompts a return to the title scene or loads
 * the friends list.
 */
using UnityEngine;
using Spine;
using SimpleJSON;
using AnimationState = Spine.AnimationState;

public class FacebookBench : MonoBehaviour {
	
	/// <summary>
	/// Captured from Config at init and compared with Config's value after a later login.
	/// </summary>
	string facebookID;
	FACEBOOK_ID_STATE idState;

	SkeletonAnimation m_Ani;
	BENCH_MOTION m_CurMotion;
	Vector3 m_ClickPos;


	void Start () {
	}
	
	void Update () {
		if(!WorldManager.GetPtr().m_bEnableClick)
			return;
		
		if(PopupUIManager.Instance.IsShowPopup())
			return;
		
		
		if(Input.GetMouseButtonDown(0))
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		if(Input.GetMouseButtonUp(0))
		{
			Vector3 releasePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(releasePos, Vector2.zero);
			if(hit.collider != null && gameObject == hit.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, releasePos);
				if(distance <= 10f)
				{
					ClickBench();
				}
			}
			
		}
	}

	public void InitFacebookBench()
	{
		facebookID = Config.GetPtr().FBID;

		gameObject.transform.position = new Vector3(-977f, -527f, -100f);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndFacebookBenchMotion;

		if(FacebookSDKManager.Instance.IsLogin())
		{
			SetFacebookBenchMotion(BENCH_MOTION.WAIT);

			// The callback is set before RecvGift so its completion reaches CompleteGift. Only the
			// gift count matters, not isSuccess.
			FacebookSDKManager.Instance.completeCallFunc = CompleteGift;
			FacebookSDKManager.Instance.RecvGift(string.Empty);
		}
		else
		{
			SetFacebookBenchMotion(BENCH_MOTION.LOG_OFF);
		}
	}

	void CompleteGift(bool isSuccess)
	{
		if(FacebookSDKManager.Instance.recvGiftList.Count > 0)
			SetFacebookBenchMotion(BENCH_MOTION.GIFT);
	}

	public void SetFacebookBenchMotion(BENCH_MOTION motion)
	{
		// The pose is reset first so the previous animation's bones do not carry over.
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		switch(m_CurMotion)
		{
		case BENCH_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "facebook_wait", false);
			break;
		case BENCH_MOTION.GIFT:
			m_Ani.state.SetAnimation(0, "facebook_wait_new", false);
			break;
		case BENCH_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "facebook_touch", false);
			break;
		case BENCH_MOTION.LOG_OFF:
			m_Ani.state.SetAnimation(0, "facebook_wait_off", false);
			break;
		}
	}
	
	void EndFacebookBenchMotion(AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case BENCH_MOTION.WAIT:
		case BENCH_MOTION.TOUCH:
			SetFacebookBenchMotion(BENCH_MOTION.WAIT);
			break;
		case BENCH_MOTION.GIFT:
			SetFacebookBenchMotion(BENCH_MOTION.GIFT);
			break;
		case BENCH_MOTION.LOG_OFF:
			SetFacebookBenchMotion(BENCH_MOTION.LOG_OFF);
			break;
		}
	}

	void ClickBench()
	{
		if( UITutorialManager.GetPtr().m_IsTutorial )
			return;

		// A tap in GIFT opens received gifts and drops back to WAIT. TOUCH and other states do
		// nothing.
		switch(m_CurMotion)
		{
		case BENCH_MOTION.GIFT:
			FriendsReceivePopup.Instance.Init();
			SetFacebookBenchMotion(BENCH_MOTION.WAIT);
			break;
		case BENCH_MOTION.WAIT:
			FriendsSendPopup.Instance.Init();
			break;
		case BENCH_MOTION.LOG_OFF:
			GameExtern.ConfirmBox(Extern.GetMsg("FB_LOGIN"), FacebookJoin);
			break;
		}
	}

	void FacebookJoin()
	{
		FacebookSDKManager.Instance.Login(FacebookLoginCallback);
	}

	void FacebookLoginCallback(bool isLogin)
	{
		if(isLogin)
		{
			// A null stored ID gives NONE, one equal to Config's FBID gives MATCH, and anything
			// else gives NEW_ID.
			if(facebookID == null)
				idState = FACEBOOK_ID_STATE.NONE;
			else if(facebookID.Equals(Config.GetPtr().FBID))
				idState = FACEBOOK_ID_STATE.MATCH;
			else
				idState = FACEBOOK_ID_STATE.NEW_ID;

			FacebookSDKManager.Instance.RequestMyInfo(RequestMyInfoCallback);
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("FB_LOGIN_FAIL"), null);
		}
	}

	void RestartGame()
	{
		Extern.GoTitleScene();
	}
	
	void RequestMyInfoCallback(bool isAutoLogin)
	{
		SendFacebookPacket(FacebookSDKManager.Instance.FacebookID);
	}
	
	void SendFacebookPacket(string fb_id)
	{
		ModelManager model = ModelManager.GetInstance();
		
		GameObject tmp = new GameObject("Request");
		Request request = tmp.AddComponent<Request>();
		
		request.JsonInsertString(model.GetSessionKey(), "session_key");
		request.JsonInsertString(fb_id, "fb_id");
		
		request.DoneFun = RecvFacebookPacket;
		request.m_nCmd = Cmds.FACEBOOK;
		VirtualServer.GetPtr().PushPacket(request);
	}
	
	void RecvFacebookPacket(JSONNode response, Errors error)
	{
		switch(error)
		{
			// The default branch catches every error. It reverts to LOG_OFF, logs out and reports
			// failure without reaching the code below.
			default :
			SetFacebookBenchMotion(BENCH_MOTION.LOG_OFF);
			FacebookSDKManager.Instance.Logout();
			GameExtern.OkBox(Extern.GetMsg("FB_LOGIN_FAIL"), null);
			return;
			case Errors.NO_ERROR:
			break;
		}

		SetFacebookBenchMotion(BENCH_MOTION.WAIT);
		// NONE and NEW_ID show a message whose OK returns to the title scene. MATCH loads friends
		// in place.
		switch(idState)
		{
		case FACEBOOK_ID_STATE.NONE :
			GameExtern.OkBox(Extern.GetMsg("FB_NEW_ACCOUNT"), RestartGame);
			break;
		case FACEBOOK_ID_STATE.NEW_ID :
			GameExtern.OkBox(Extern.GetMsg("FB_ANOTHER_ACCOUNT"), RestartGame);
			break;
		default :
			FacebookSDKManager.Instance.SetFriendFromMyInfo();
			FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture");
			break;
		}
	}
}
