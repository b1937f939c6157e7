using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 손님의 상태를 나타낸다 (입장,대기,퇴장)
public enum CUSTOMER_STATE
{
	NONE,
	GET_IN,
	WAIT,
	GOOD_MOVE,		//그냥 귀여운 애니메이션 하나 넣자.
	MENT,
	ORDER,
	GET_OUT,
	SPECIAL_ACT,
}

// 손님 모션 
public enum CUSTOMER_MOTION
{
	NONE,
	MOVE,
	WAIT_0,
	WAIT_1,
	WAIT_2,
	HAPPY,
	GOOD,
	ANGRY,
	ANGRY_MOVE,
	GIVE,
	SONG,
	TIP,
	TIME_MACHINE,
	ACT,
}

#if DUPLICATE_ENUMS // the build keeps the copy in Enum.cs
public enum FEEL_EFFECT_TYPE
{
	NONE,
	SONG,
	ANGRY,
}
#endif

public class Customer : MonoBehaviour
{
	const int ORDER_SHOW_TIME = 3;
	const float MOVE_SPEED = 1.5f;
	const int START_YPOS = -410;
	
	public CUSTOMER_STATE m_State;	// 손님 행동 상태
	public GuestStruct m_Data = null;			// 손님 DATA
	
	public int m_FeatureValue;
	
	// 메뉴 이동에 필요한 변수들.
	List<Vector3> m_GetInMoveList = null;	// 손님 이동 위치정보(출입구에서 의자까지의 경로)
	List<Vector3> m_GetOutMoveList = new List<Vector3>();	// 손님 이동 위치정보(의자에서 출입구까지의 경로)	
	GameObject m_OrderBalloon = null;		// 주문 말풍선
	GameObject m_MentBalloon = null;		// 멘트 말풍선
	MentType m_MentType;
	UIProgressBar m_WaitBar = null;			// 대기시간
	UISprite m_FrontGauge = null;
	UISprite m_BgGauge = null;
	float m_MaxWaitTime;					// 대기시간값
	float m_WaitTime;						// 대기상태인시간값
	public int m_ChairID;					// 손님이 차지하고 있는 의자의 ID
	public bool m_bService;					// 손님 퇴장시 서비스 평가 : true 정상, false 비정상(시간초과로 인한 퇴장)
	
	// 주문에 필요한 변수들.
	public List<GoodsItems> m_OrderList = null;		// 주문 리스트
	bool m_OneMoreOrder = false;
	public List<GoodsItems> m_OneMoreOrderList = null;
	
	// 애니메이션에 필요한 변수.
	int m_Focus = 0;
	int m_SongCnt = 0;
	int m_ActCnt = 0;
	float m_AddWaitTime = 0;
	float m_AddWaitTimeGap = 0;
	/// <summary>
	/// Indexed directly by m_ChairID in GetOrderPos, so chair IDs must stay within 0..3 or the
	/// lookup throws.
	/// </summary>
	Vector3[] m_BalloonPos = {	new Vector3(-300, 400, -13),
								new Vector3(300, 400, -12),
								new Vector3(-670, 370, -15),
								new Vector3(670, 370, -14)
							 };
	/// <summary>
	/// One slot per skeleton: 0 is the main character, 1 the sub character. m_Focus picks which one
	/// reacts to serving and gauge events.
	/// </summary>
	CUSTOMER_MOTION[] m_CurMotion = new CUSTOMER_MOTION[2];
	List<SkeletonAnimation> m_AniList = new List<SkeletonAnimation>();
	
	GameObject m_TimeEffect = null;
	
	// 손님 감정 이펙트 관리.
	GameObject m_FeelEffect = null;
	/// <summary>
	/// default(FEEL_EFFECT_TYPE) is NONE, so no feel effect is active until CreateFeelEffect runs.
	/// </summary>
	FEEL_EFFECT_TYPE m_CurFeelEffect = new FEEL_EFFECT_TYPE();
	
	// 계산에 사용하는 값.
	DataType m_GoodsPrice = new DataType();
	DataType m_GoodsTip = new DataType();
	
	// 기획 변경으로 인한 UI 좌표 보정.
	public List<ORDER_CELL> m_OrderCellList = new List<ORDER_CELL>();
	Vector3 m_OldScale;
	
	void Start()
	{
	}
	
	void Update()	
	{
		if(GameManager.GetPtr().m_bPause)
		{
			return;
		}
		// 대기 상태면, 대기시간을 업데이터 한다.
		if (m_State == CUSTOMER_STATE.WAIT)
		{
			UpdateWaitBar();
		}
	}
	
	public void Pause()
	{
		// 애니메이션 정지.
		for(int i=0; i<m_AniList.Count; i++)
		{
			m_AniList[i].timeScale = 0;
		}
		
		// 이동 중지.
		iTween.Pause(gameObject);
	}
	
	public void Resume()
	{
		// 애니메이션 재개.
		for(int i=0; i<m_AniList.Count; i++)
		{
			m_AniList[i].timeScale = 1;
		}
		
		// 이동 재개.
		iTween.Resume(gameObject);
	}
	
	// 대기 시간과 메터기의 수치를 보정한다.
	void UpdateWaitBar()
	{
		// 튜토리얼일 때는 대기 타임을 체크하지 않는다.
		if(TutorialManager.GetPtr().m_IsTutorial)
		{
			return;
		}
		
		// 시간 지도사 서브 특성. 시간이 오버되는 순간까지는 손님이 화가 나지 않는다.
		if(GameManager.GetPtr().m_GameUI.CheckTimeOver() == false && m_Data.Feature == 6)
		{
			return;
		}
		
		if(m_OrderBalloon == null)
		{
			return;
		}
		
		// 서큐버스 및 느린 대기시간 처리.
		if(m_AddWaitTime > 0)
		{
			CreateFeelEffect(FEEL_EFFECT_TYPE.SONG);
			
			m_BgGauge.enabled = true;
			m_BgGauge.spriteName = "guest_gageback_blue";
			// The buff is paid back in equal per-frame steps. AddWaitTimeFromBuff sets the step to
			// total/400, so a refill takes 400 frames, not a fixed number of seconds. Example: max
			// 60s at 50% gives 30s back in steps of 0.075s.
			m_AddWaitTime -= m_AddWaitTimeGap;
			AddWaitTime(m_AddWaitTimeGap);
			m_FrontGauge.spriteName = "guest_gage_blue";
			
			if(m_AddWaitTime <= 0)
			{
				DeleteFeelEffect();
			}
		}
		else
		{
			// A multiplier on elapsed time. Below 1 the gauge drains slower (blue), above 1 faster
			// (red), and exactly 1 is normal, which also clears the feel effect.
			float wait_time = CustomerManager.GetPtr().GetWaitTimeControl(this, m_Data.ID, m_Data.Gender);
			if(wait_time < 1)
			{
				m_BgGauge.enabled = true;
				m_BgGauge.spriteName = "guest_gageback_blue";
			}
			else if(wait_time > 1)
			{
				m_BgGauge.enabled = true;
				m_BgGauge.spriteName = "guest_gageback_red";
				m_FrontGauge.spriteName = "guest_gage_red";	
			}
			else
			{
				m_BgGauge.enabled = false;
				DeleteFeelEffect();
			}
		
			float value = Time.deltaTime * wait_time;
			m_WaitTime += value;
		}
		// The gauge shows the remaining fraction. Example: waited 45 of a 60s maximum gives 0.25.
		float bar_value = 1 - (m_WaitTime / m_MaxWaitTime);	// UI Value 로 변환
		m_WaitBar.value = bar_value;
		
		if(bar_value <= 0)
		{
			// This sets GET_OUT, so Update stops calling this method and the exit runs only once.
			DisAppearOrderBalloon(false);	// 대기시간 초과에 의한 나가기.
		}
		else if(bar_value > 0 && bar_value < 0.25f)
		{
			// The gauge colour follows the remaining time only when neither a buff nor a
			// multiplier tint is active, so those tints are not overwritten.
			if(m_AddWaitTime <= 0 && m_BgGauge.enabled == false)
			{
				m_FrontGauge.spriteName = "guest_gage_red";
				
				// 모션이 설정되어 있다면 불만 모션을 취한다.
				if((int)m_CurMotion[m_Focus] != (int)CUSTOMER_MOTION.NONE)
				{
					// 시간 지도사 서브 특성. 시간은 오버했지만, 화가나지 않는다.
					if(m_Data.Feature == (int)CUSTOMER_FEATURE.EXTEND_TIME)
					{
						SetCustomerMotion(CUSTOMER_MOTION.GOOD, m_Focus);
						
					}
					else
					{
						SetCustomerMotion(CUSTOMER_MOTION.ANGRY, m_Focus);
					}
				}
			}
		}
		else if(bar_value >= 0.25f && bar_value < 0.5f)
		{
			if(m_AddWaitTime <= 0 && m_BgGauge.enabled == false)
			{
				m_FrontGauge.spriteName = "guest_gage_yellow";
			}
		}
		else
		{
			if(m_AddWaitTime <= 0 && m_BgGauge.enabled == false)
			{
				m_FrontGauge.spriteName = "guest_gage_green";
			}
		}
	}
	
	public void AddWaitTimeFromBuff(int percent)
	{
		if(m_State == CUSTOMER_STATE.GET_OUT)	// 퇴장에는 불필요.
		{
			return;
		}
		
		// A percent of the maximum wait. Example: 20 with a 60s maximum queues 12s to be given
		// back.
		m_AddWaitTime = m_MaxWaitTime * (percent / 100.0f);
		m_AddWaitTimeGap = m_AddWaitTime / 400;
		
		SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
	}
	
	// 대기 시간을 보정한다.
	public void AddWaitTime(float sec)
	{
		// 게임 오버 상태라면 넘긴다.
		if(GameManager.GetPtr().m_bGameOver)
		{
			return;
		}
		
		// 이미 손님이 퇴장하는 중이면 넘긴다.
		if(m_State == CUSTOMER_STATE.GET_OUT)
		{
			return;
		}
		
		// 주문 메뉴가 없으면 넘긴다.
		if(m_OrderList.Count <= 0)
		{
			return;
		}
		
		// MaxWaitTime까지만 늘린다.
		if(m_WaitTime >= m_MaxWaitTime)
		{
			return;
		}
		
		// Waited time is subtracted, so a positive sec lengthens the remaining wait.
		m_WaitTime -= sec;
		
		// 10초 이상 눌리면 음수가 될 수 있으므로 보정.
		if(m_WaitTime <= 0)
		{
			m_WaitTime = 0;
		}
		
		// 특정 모션을 취하고 있지 않는다면 대기 모션을 취한다.
		if((int)m_CurMotion[m_Focus] == (int)CUSTOMER_MOTION.NONE)
		{
			float bar_value = 1 - (m_WaitTime / m_MaxWaitTime);	// UI Value 로 변환
			if(bar_value >= 0.3f)
			{
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, m_Focus);
			}
		}
	}
	
	// 손님 시간 복귀기 사용.
	public void UseTrashCan()
	{
		// 상태 변경.
		m_State = CUSTOMER_STATE.SPECIAL_ACT;
		
		// 모션 변경.
		SetCustomerMotion(CUSTOMER_MOTION.ACT, m_Focus);
		
		// 사운드 출력.
		Sound.Play(SND.GUEST_EVENT_4_SND, false);
	}
	
	// 손님의 대기시간 리셋.
	public void ZeroWaitTime()
	{
		if(m_State == CUSTOMER_STATE.WAIT ||
			m_State == CUSTOMER_STATE.MENT ||
			m_State == CUSTOMER_STATE.SPECIAL_ACT)
		{
			m_State = CUSTOMER_STATE.WAIT;
			// Setting waited time to the maximum drives the bar to 0 on the next gauge update,
			// which sends the customer out unserved.
			m_WaitTime = m_MaxWaitTime;
		}
	}
	
	// 손님 객체를 만들어준다.
	public void CreateCustomer(GuestItems id, int chair_id, List<Vector3> move_list, List<GoodsItems> list, int feature_value)
	{
		// 오더리스트를 복사한다.
		m_OrderList = new List<GoodsItems>(list);
		m_OneMoreOrderList = new List<GoodsItems>(list);
		
		// 캐릭터 정보를 가져온다.
		m_Data = Extern.m_JsonParse.GetItemInfo(id);
		
		// 특성 값 설정.
		m_FeatureValue = feature_value;
		
		// 의자 ID 설정.
		m_ChairID = chair_id;
		
		m_GetInMoveList = move_list;
		
		m_GoodsPrice.INT = 0;
		m_GoodsTip.INT = 0;
		
		// 손님 대기시간 설정.
		StageStruct stage = Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage);
		// Maximum wait = stage base + default wait of the ordered goods + interior upgrade bonus.
		m_MaxWaitTime = stage.Waittime + Extern.m_JsonParse.GetGoodsDefaultWaitTime(list)
										+ GameManager.GetPtr().GetInteirorValue(UpgradeAttribute.WaitTime);
		
		// 손님 시작위치 변경.
		if(m_ChairID % 2 != 0)
		{
			gameObject.transform.position = new Vector3(1130, START_YPOS, m_GetInMoveList[0].z - m_ChairID);
		}
		else
		{
			gameObject.transform.position = new Vector3(-1130, START_YPOS, m_GetInMoveList[0].z - m_ChairID);
			gameObject.transform.localRotation = Quaternion.Euler(0,180,0);
		}
		
		// 가는 길과 오는길이 동일.
		m_GetOutMoveList.Insert(0, gameObject.transform.position);
		
		// 애니메이션 설정.
		SkeletonAnimation[] anim_list = gameObject.GetComponentsInChildren<SkeletonAnimation>();
		// With several skeletons, the children named "Main" and "Sub" are used. If a name is not
		// found, index 0 is used in its place.
		if(anim_list.Length > 1)
		{
			int main_index = 0;
			int sub_index = 0;
			for(int i=0; i<anim_list.Length; i++)
			{
				if(anim_list[i].gameObject.name.Contains("Main"))
				{
					main_index = i;
				}
				
				if(anim_list[i].gameObject.name.Contains("Sub"))
				{
					sub_index = i;
				}
			}
			m_AniList.Add(anim_list[main_index]);
			m_AniList.Add(anim_list[sub_index]);
		}
		else
		{
			// At least one SkeletonAnimation child is required.
			m_AniList.Add(anim_list[0]);
		}
		
		for(int i=0; i<m_AniList.Count; i++)
		{
			// 콜백 설정.
			if(i == 0)
			{
				m_AniList[i].state.Complete += CompleteCustomerMotion;
			}
			else if(i == 1)
			{
				m_AniList[i].state.Complete += CompleteCustomerMotion2;
			}
			
			// 이동 모션 설정.
			SetCustomerMotion(CUSTOMER_MOTION.MOVE, i);
		}
		
		// 입장 이동 시작.
		GetInMove();
		
		// 입장 사운드.
		Sound.Play(SND.GUEST_IN_SND, false);
	}
	
	void GetInMove()
	{
		// 나가는 경로도 설정.
		m_GetOutMoveList.Insert(0, m_GetInMoveList[0]);
		
		Hashtable args = new Hashtable();
		args.Add("x", m_GetInMoveList[0].x);
		args.Add("y", m_GetInMoveList[0].y);
		args.Add("time", MOVE_SPEED);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("oncomplete", "DoneGetInMove");
		args.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, args);
		
		// The entry path is consumed one waypoint per tween. DoneGetInMove continues until the
		// list is empty.
		m_GetInMoveList.RemoveAt(0);
	}
	
	// 손님 입장 완료.
	void DoneGetInMove()
	{
		if(m_GetInMoveList.Count > 0)
		{
			GetInMove();
		}
		else
		{
			// If play time is over by the time the customer is seated, the customer turns straight
			// back out.
			if(GameManager.GetPtr().m_GameUI.CheckTimeOver())
			{
				ExitCustomer();
			}
			else
			{
				if(m_AniList.Count > 0)
				{
					for(int i=0; i<m_AniList.Count; i++)
					{
						SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, i);
					}
				}
				
				GuestMentStruct order = Extern.m_JsonParse.GetItemInfo(m_Data.ID).OrderMent;
				// A non-empty order ment is shown first. Releasing that ment then opens the order
				// balloon.
				if(order.Ment.Equals(string.Empty) == false)
				{
					Ment(order);	// 주문 멘트 말풍선 표시
				}
				else
				{
					// 대기시간 말풍선 표시.
					Order();
				}
			}
		}
	}
	
	void GetOutMove()
	{
		if(m_GetOutMoveList.Count >= 0)
		{
			Hashtable args = new Hashtable();
			args.Add("x", m_GetOutMoveList[0].x);
			args.Add("y", m_GetOutMoveList[0].y);
			args.Add("time", MOVE_SPEED);
			args.Add("easetype", iTween.EaseType.linear);
			args.Add("oncomplete", "DoneGetOutMove");
			args.Add("oncompletetarget", gameObject);
			iTween.MoveTo(gameObject, args);
			
			m_GetOutMoveList.RemoveAt(0);
		}
	}
	
	void DoneGetOutMove()
	{
		if(m_GetOutMoveList.Count > 0)
		{
			GetOutMove();
		}
		else
		{
			// Final exit waypoint reached: unregister, free the chair, then destroy this object.
			CustomerManager.GetPtr().DeleteCustomer(this);
			ChairManager.GetPtr().SetEmptyChair(m_ChairID);
			Destroy(gameObject);
		}
	}

	public void SetCustomerMotion(CUSTOMER_MOTION motion, int focus)
	{
		// Only the focused skeleton is restarted. The other keeps its current motion.
		m_CurMotion[focus] = motion;
		
		for(int i=0; i<m_AniList.Count; i++)
		{
			if(i != focus)
			{
				continue;
			}

			// Reset to the setup pose so bones left by the previous animation do not carry over.
			m_AniList[i].skeleton.SetToSetupPose ();			
			switch (m_CurMotion[i])
			{
				case CUSTOMER_MOTION.ANGRY:
					m_AniList[i].state.SetAnimation(0, "angry", true);
					break;
				case CUSTOMER_MOTION.ANGRY_MOVE:
					m_AniList[i].state.SetAnimation(0, "angry_move", true);
					break;
				case CUSTOMER_MOTION.GOOD:
					m_AniList[i].state.SetAnimation(0, "good", false);
					break;
				case CUSTOMER_MOTION.GIVE:
					m_AniList[i].state.SetAnimation(0, "good", false);
					break;
				case CUSTOMER_MOTION.HAPPY:
					m_AniList[i].state.SetAnimation(0, "happy", true);
					break;
				case CUSTOMER_MOTION.MOVE:
					m_AniList[i].state.SetAnimation(0, "move", true);
					break;
				case CUSTOMER_MOTION.WAIT_0:
					m_AniList[i].state.SetAnimation(0, "wait_0", false);
					break;
				case CUSTOMER_MOTION.WAIT_1:
					m_AniList[i].state.SetAnimation(0, "wait_1", false);
					break;
				case CUSTOMER_MOTION.WAIT_2:
					m_AniList[i].state.SetAnimation(0, "wait_2", false);
					break;
				case CUSTOMER_MOTION.SONG:
					m_AniList[i].state.SetAnimation(0, "song", false);
					break;
				case CUSTOMER_MOTION.TIP:
					m_AniList[i].state.SetAnimation(0, "tip", false);
					break;
				case CUSTOMER_MOTION.TIME_MACHINE:
					m_AniList[i].state.SetAnimation(0, "timeslip", false);
					break;
				case CUSTOMER_MOTION.ACT:
					m_AniList[i].state.SetAnimation(0, "act", false);
					break;
			}
		}
	}
	
	public void CompleteCustomerMotion (Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// 기본 메인 캐릭터.
		switch (m_CurMotion[0])
		{
			case CUSTOMER_MOTION.WAIT_0:	// 기본
			case CUSTOMER_MOTION.WAIT_1:	// 기지개
			case CUSTOMER_MOTION.WAIT_2:	// 식욕 뿜뿜
			{
				// Idle variation split: 70% WAIT_0, 15% WAIT_1, 15% WAIT_2.
				int random = UnityEngine.Random.Range(0, 100);
				if(random < 70)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 0);
				}
				else if(random >= 70 && random < 85)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_1, 0);
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, 0);
				}
			}
				break;
			case CUSTOMER_MOTION.GIVE:
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 0);
				break;
			case CUSTOMER_MOTION.GOOD:
				// While a ment balloon is still up, payment is left to ReleaseMentBalloon.
				if(m_MentBalloon == null)
				{
					DoneService();
				}
				break;
			case CUSTOMER_MOTION.SONG:
				// 3번 틀어질 때도 노래부르는 개체 추가.
				if(m_SongCnt++ >= 2)
				{
					SetExitMotion(0);
					ExitCustomer();
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.SONG, 0);
				}
				break;
			case CUSTOMER_MOTION.ACT:
				// After the third act, ZeroWaitTime sets the wait to the maximum, so the customer
				// leaves.
				if(m_ActCnt++ >= 2)
				{
					ZeroWaitTime();
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.ACT, 0);
				}
				break;
			case CUSTOMER_MOTION.TIP:
			case CUSTOMER_MOTION.TIME_MACHINE:
				SetExitMotion(0);
				ExitCustomer();
				break;
		}
	}
	
	void SetExitMotion(int idx)
	{
		DeleteFeelEffect();
		
		if(m_bService)
		{
			if(m_GoodsTip.INT > 0)
			{
				SetCustomerMotion(CUSTOMER_MOTION.HAPPY, idx);
			}
			else
			{
				SetCustomerMotion(CUSTOMER_MOTION.MOVE, idx);
			}
		}
		else
		{
			// 시간 지도사 서브 특성. 시간은 오버했지만, 화가나지 않는다.
			if(m_Data.Feature == (int)CUSTOMER_FEATURE.EXTEND_TIME)
			{
				SetCustomerMotion(CUSTOMER_MOTION.MOVE, idx);
			}
			else
			{
				SetCustomerMotion(CUSTOMER_MOTION.ANGRY_MOVE, idx);
			}
		}
	}
	
	public void CompleteCustomerMotion2 (Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// 후면 캐릭터
		switch (m_CurMotion[1])
		{
			case CUSTOMER_MOTION.WAIT_0:	// 기본
			case CUSTOMER_MOTION.WAIT_1:	// 기지개
			case CUSTOMER_MOTION.WAIT_2:	// 식욕 뿜뿜
			{
				int random = UnityEngine.Random.Range(0, 100);
				if(random < 70)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 1);
				}
				else if(random >= 70 && random < 85)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_1, 1);
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, 1);
				}
			}
				break;
			case CUSTOMER_MOTION.GIVE:
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 1);
				break;
			case CUSTOMER_MOTION.GOOD:
				if(m_MentBalloon == null)
				{
					DoneService();
				}
				break;
			case CUSTOMER_MOTION.SONG:
				if(m_SongCnt++ >= 2)
				{
					SetExitMotion(1);
					ExitCustomer();
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.SONG, 1);
				}
				break;
			case CUSTOMER_MOTION.ACT:
				if(m_ActCnt++ >= 2)
				{
					ZeroWaitTime();
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.ACT, 1);
				}
				break;
			case CUSTOMER_MOTION.TIP:
			case CUSTOMER_MOTION.TIME_MACHINE:
				SetExitMotion(1);
				ExitCustomer();
				break;
		}
	}
	
	// 멘트 말풍선을 출력한다.
	void Ment(GuestMentStruct ment)
	{
		GameObject ui_root = GameObject.Find("UI Root");
		
		m_MentType = ment.Balloon;
		m_State = CUSTOMER_STATE.MENT;
		MentType balloon = ment.Balloon;
		// Wrong is drawn with the Alert sprite. m_MentType keeps Wrong, so releasing the ment
		// restores the existing order balloon instead of building a new one.
		if(balloon == MentType.Wrong)
		{
			balloon = MentType.Alert;
		}
		
		// 말풍선 출력.
		m_MentBalloon = (GameObject)Instantiate(CustomerManager.GetPtr().GetBalloonPrefab("Ment_UI"));
		m_MentBalloon.transform.parent = ui_root.transform;
		
		m_MentBalloon.transform.localScale = new Vector3(1, 1, 1);
		m_MentBalloon.transform.localPosition = GetOrderPos();
		AppearBalloon(m_MentBalloon, BALLOON_TYPE.MENT);
		
		// 말풍선 배경과 말풍선 색깔을 맞춘다.
		UISprite[] cp_sp = m_MentBalloon.GetComponentsInChildren<UISprite>();
		foreach(UISprite sp in cp_sp)
		{
			if(sp.name.Equals("MentBg"))
			{
				sp.spriteName = "balloon_"+(int)balloon;
			}
		}
		
		UILabel label = m_MentBalloon.GetComponentInChildren<UILabel>();
		label.trueTypeFont = Config.GetPtr().FONT;
		label.text = ment.Ment;
	}
	
	void EnableOrderBalloon(bool show)
	{
		if(m_OrderBalloon)
		{
			if(show)
			{
				m_OrderBalloon.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				m_OrderBalloon.transform.localScale = new Vector3(0, 0, 0);
			}
		}
	}
	
	// 주문 말풍선을 출력한다.
	void Order()
	{
		GameObject ui_root = GameObject.Find("UI Root");
		m_State = CUSTOMER_STATE.ORDER;
		
		// 말풍선 출력.
		m_OrderBalloon = (GameObject)Instantiate(CustomerManager.GetPtr().GetBalloonPrefab("Order_UI"));
		m_OrderBalloon.name = "Order_UI";
		m_OrderBalloon.transform.parent = ui_root.transform;
		m_OrderBalloon.transform.localScale = new Vector3(1, 1, 1);
		m_OrderBalloon.transform.localPosition = GetOrderPos();
		
		// 대기 시간 바를 가져온다.
		m_WaitBar = m_OrderBalloon.GetComponentInChildren<UIProgressBar>();
		
		// OrderList 만큼 음식을 표시한다.
		CreateOrderList();
		AppearBalloon(m_OrderBalloon, BALLOON_TYPE.ORDER);
		
		// 바에 있는 스프라이트들중 전면과 뒷배경 이미지를 가져온다.
		UISprite[] sp_list = m_WaitBar.GetComponentsInChildren<UISprite>();
		foreach(UISprite sp in sp_list)
		{
			if(sp.name.Equals("BarFront"))
			{
				m_FrontGauge = sp;
				
				// 시간 지도사 서브. 대기시간 게이지 꺼주기.
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.EXTEND_TIME)
				{
					sp.enabled = false;
				}
			}
			
			if(sp.name.Equals("BarBack"))
			{
				m_BgGauge = sp;
				
				// 시간 지도사 서브. 대기시간 게이지 꺼주기.
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.EXTEND_TIME)
				{
					sp.enabled = false;
				}
			}
			
			if(sp.name.Equals("DefaultBg"))
			{
				// 시간 지도사 서브. 대기시간 게이지 배경 꺼주기.
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.EXTEND_TIME)
				{
					sp.enabled = false;
				}
			}
		}
		
		// 서큐버스 손님.
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.HIDE_ORDER)
		{
			// 3초간 메뉴판 표시.
			Invoke ("HideOrderBalloon", ORDER_SHOW_TIME);
		}
		
		// 튜토리얼 : 음식의 색을 변경.
		if(TutorialManager.GetPtr().m_IsTutorial)
		{
			SetGoodsColor(TutorialManager.GetPtr().GetGoodsColor());
		}
	}
	
	public void SetGoodsColor(Color color)
	{
		if(m_OrderBalloon == null)
		{
			return;
		}
		
		tk2dSprite[] sp_list = m_OrderBalloon.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sp in sp_list)
		{
			sp.color = color;
		}
	}
	
	void HideOrderBalloon()
	{
		if(m_OrderBalloon == null)
		{
			return;
		}
		
		// 주문 메뉴판 가리기.
		foreach(ORDER_CELL cell in m_OrderCellList)
		{
			// Parent, position and name are captured before Destroy. The replacement then keeps
			// the slot, and the name DeleteOrderList matches against.
			GameObject parent = cell.m_Obj.transform.parent.gameObject;
			Vector3 pos = cell.m_Obj.transform.localPosition;
			string name = cell.m_Obj.name;
			
			// 기존 이미지 삭제.
			Destroy(cell.m_Obj);
			
			// HideOrderPrefabs;
			cell.m_Obj = (GameObject)Instantiate(CustomerManager.GetPtr().GetBalloonPrefab("OrderHide"));
			cell.m_Obj.name = name;
			cell.m_Obj.transform.parent = parent.transform;
			cell.m_Obj.transform.localPosition = pos;
			cell.m_Obj.transform.localScale = new Vector3(1, 1, 1);
		}
		
		// 특성 값(초) 뒤 다시 켜주기.
		Invoke ("ShowOrderBalloon", m_FeatureValue);	
	}
	
	void ShowOrderBalloon()
	{
		if(m_OrderBalloon == null)
		{
			return;
		}
		
		// 주문 메뉴판 켜주기.
		for(int i=0; i<m_OrderCellList.Count; i++)
		{
			ORDER_CELL cell = m_OrderCellList[i];
			GameObject parent = cell.m_Obj.transform.parent.gameObject;
			Vector3 pos = cell.m_Obj.transform.localPosition;
			string name = cell.m_Obj.name;
			
			// 기존 이미지 삭제.
			Destroy(cell.m_Obj);
		
			Vector3 scale = Vector3.zero;
			
			if(m_Data.Feature != (int)CUSTOMER_FEATURE.ORDER_ALL)
			{
				// Cell i always corresponds to m_OrderList[i]. DeleteOrderList removes from both
				// lists together to keep them aligned.
				GoodsInfo info = GameManager.GetPtr().m_Info.GetInfo(m_OrderList[i]);
				
				// 음식 타입에 따라 이미지를 다르게 가져온다.
				if(info.GoodsType == GoodsType.Completion)
				{
					switch(GameExtern.GetPtr().AreaItem)
					{
						case AreaItems.A_0001:
							cell.m_Obj = GameExtern.GetPtr().GetCompletionImageFromA_0001(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0002:
							cell.m_Obj = GameExtern.GetPtr().GetCompletionImageFromA_0002(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0003:
							cell.m_Obj = GameExtern.GetPtr().GetCompletionImageFromA_0003(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0004:
							cell.m_Obj = GameExtern.GetPtr().GetCompletionImageFromA_0004(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
					}
				}
				else
				{
					switch(GameExtern.GetPtr().AreaItem)
					{
						case AreaItems.A_0001:
							cell.m_Obj = GameExtern.GetPtr().GetCombineImageFromA_0001(CustomerManager.GetPtr().m_CombineOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0002:
							cell.m_Obj = GameExtern.GetPtr().GetCombineImageFromA_0002(CustomerManager.GetPtr().m_CombineOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0003:
							cell.m_Obj = GameExtern.GetPtr().GetCombineImageFromA_0003(CustomerManager.GetPtr().m_CombineOrder, info, m_OrderList[i], out scale);
							break;
					}
				}
				
				// 옵젝 이름 - 주문 항목.
				cell.m_Obj.name = name;
				
				// [기획 변경] 1튜플 -> FVF 타입 전화에 따른 주문서 항목 위치 수정
				cell.m_Obj.transform.parent = parent.transform;
				cell.m_Obj.transform.localPosition = pos;
				
				// UI 스케일 보정.
				cell.m_Obj.transform.localScale = scale;
			}
		}
		
		// 3초간 메뉴판 표시.
		Invoke ("HideOrderBalloon", ORDER_SHOW_TIME);
	}
	
	void CreateOrderList()
	{
		for(int i=0; i<m_OrderList.Count; i++)
		{
			GameObject obj = null;
			Vector3 scale = Vector3.zero;
			if(m_Data.Feature != (int)CUSTOMER_FEATURE.ORDER_ALL)
			{
				GoodsInfo info = GameManager.GetPtr().m_Info.GetInfo(m_OrderList[i]);
				
				// 음식 타입에 따라 이미지를 다르게 가져온다.
				if(info.GoodsType == GoodsType.Completion)
				{
					switch(GameExtern.GetPtr().AreaItem)
					{
						case AreaItems.A_0001:
							obj = GameExtern.GetPtr().GetCompletionImageFromA_0001(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0002:
							obj = GameExtern.GetPtr().GetCompletionImageFromA_0002(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0003:
							obj = GameExtern.GetPtr().GetCompletionImageFromA_0003(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0004:
							obj = GameExtern.GetPtr().GetCompletionImageFromA_0004(CustomerManager.GetPtr().m_CompletionOrder, info, m_OrderList[i], out scale);
							break;
					}
				}
				else
				{
					switch(GameExtern.GetPtr().AreaItem)
					{
						case AreaItems.A_0001:
							obj = GameExtern.GetPtr().GetCombineImageFromA_0001(CustomerManager.GetPtr().m_CombineOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0002:
							obj = GameExtern.GetPtr().GetCombineImageFromA_0002(CustomerManager.GetPtr().m_CombineOrder, info, m_OrderList[i], out scale);
							break;
						case AreaItems.A_0003:
							obj = GameExtern.GetPtr().GetCombineImageFromA_0003(CustomerManager.GetPtr().m_CombineOrder, info, m_OrderList[i], out scale);
							break;
					}
				}
				
				obj.transform.parent = m_OrderBalloon.transform;
				// The name is the GoodsItems enum name. DeleteOrderList and Enum.Parse depend on
				// it.
				obj.name = m_OrderList[i].ToString();
			
				// [기획 변경] 1튜플 == 11기준으로 작아짐.
				obj.transform.localScale = scale;
			}
			// 1튜플.
			else
			{
				// 튜플 이미지.
				obj = (GameObject)Instantiate(CustomerManager.GetPtr().GetBalloonPrefab("OrderAll"));
				obj.transform.parent = m_OrderBalloon.transform;
				obj.name = m_OrderList[i].ToString();
				obj.transform.localScale = new Vector3(1, 1, 1);
			}
			
			ORDER_CELL cell = new ORDER_CELL(obj, scale);
			m_OrderCellList.Add(cell);
		}
		
		// 오더 리스트 다시 출력해준다.
		UpdateOrderObject();
	}
	
	void UpdateOrderObject()
	{
		// 오더 리스트가 비었다면? 끝.
		if(m_OrderList.Count <= 0)
		{
			// An empty list means everything was served, so the customer leaves with service true.
			DisAppearOrderBalloon(true);
			return;	
		}
		
		int offset = 0;
		// Centres the cells 100 units apart. Example: 3 items give offset 100, so x is -100, 0 and
		// 100.
		offset = (m_OrderList.Count*100/2) - (100/2);
		
		for(int i=0; i<m_OrderList.Count; i++)
		{
			// [기획 변경] 숫자를 100 곱해서 계산해준다.
			m_OrderCellList[i].m_Obj.transform.localPosition = new Vector3(-offset+(i*100), 0, 0);
			
			// [기획 변경] 첫번째 음식만 원래 스케일, 나머지는 0.3
			if(m_Data.Feature == (int)CUSTOMER_FEATURE.ORDER_FIRST)
			{
				if(i == 0)
				{
					m_OrderCellList[i].m_Obj.transform.localScale = m_OrderCellList[i].m_Scale;
				}
				else
				{
					m_OrderCellList[i].m_Obj.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
				}
			}
		}
	}
	
	void DeleteOrderList(string goods)
	{
		// 1튜플은 주문 완성 시, 첫번째 포지션의 itemsKey로 null값이 되도록 한다.
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.ORDER_ALL)
		{
			// ORDER_ALL accepts any dish, so the first cell is the one removed.
			goods = m_OrderCellList[0].m_Obj.name;
		}
		
		foreach(ORDER_CELL cell in m_OrderCellList)
		{
			if(cell.m_Obj == null)
			{
				continue;
			}
			
			if(cell.m_Obj.name.Equals(goods))
			{
				GoodsItems remove = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods);
				m_OrderList.Remove(remove);
				m_OrderCellList.Remove(cell);
				Destroy(cell.m_Obj);
				// This break is required: the list was modified inside foreach, and continuing the
				// loop would throw.
				break;
			}
		}
		
		UpdateOrderObject();
	}
	
	Vector3 GetOrderPos()
	{
		return m_BalloonPos[m_ChairID];
	}
	
	void AppearBalloon(GameObject obj, BALLOON_TYPE type)
	{
		TweenScale tween_scale = obj.AddComponent<TweenScale>();
		tween_scale.from = new Vector3(0,0,0);
		tween_scale.to = new Vector3(1,1,1);
		tween_scale.duration = 0.2f;
		
		if(type == BALLOON_TYPE.ORDER)
		{
			// The end of the order tween starts WAIT. The end of the ment tween schedules the ment
			// to close after 1s.
			tween_scale.callWhenFinished = "WaitTimeCount";
		}
		else
		{
			tween_scale.callWhenFinished = "ShowMentBalloon";
		}
		
		tween_scale.eventReceiver = gameObject;	// 해당 스크립트가 존재하는 오브젝트!
	}
	
	// 말풍선이 사라짐.
	void ShowMentBalloon()
	{
		// 잠시 후 사라짐.
		Invoke("DisAppearMentBalloon", 1);
	}
	
	void DisAppearMentBalloon()
	{
		if(m_MentBalloon != null)
		{		
			TweenScale tween_scale = m_MentBalloon.AddComponent<TweenScale>();
			tween_scale.from = new Vector3(1,1,1);
			tween_scale.to = new Vector3(0,0,0);
			tween_scale.duration = 0.1f;
			tween_scale.callWhenFinished = "ReleaseMentBalloon";
			tween_scale.eventReceiver = gameObject;	// 해당 스크립트가 존재하는 오브젝트!
		}
	}
	
	void ReleaseMentBalloon()
	{
		if(GameManager.GetPtr().m_bPause)
		{
			// Destruction is retried every 0.1s while the game is paused.
			Invoke("ReleaseMentBalloon", 0.1f);
			return;
		}
		
		Destroy(m_MentBalloon);
		m_MentBalloon = null;
		
		// Normal and Alert open the order. Wrong restores the hidden order and resumes WAIT. Any
		// other type is an exit ment and finishes service.
		switch(m_MentType)
		{
			case MentType.Normal:
			case MentType.Alert:
				Order();
				break;
			case MentType.Wrong:
				if(GameManager.GetPtr().m_GameUI.CheckTimeOver() == false)
				{
					EnableOrderBalloon(true);
				}
				
				m_State = CUSTOMER_STATE.WAIT;
				break;
			default:
				DoneService();
				break;
		}
	}
	
	// 대기 시간 지속. 의자에 앉은 후 호출된다.
	void WaitTimeCount()
	{
		m_State = CUSTOMER_STATE.WAIT;
	}
	
	void DisAppearOrderBalloon(bool service)
	{
		m_bService = service;
		// GET_OUT stops the gauge and makes every collision handler reject dishes.
		m_State = CUSTOMER_STATE.GET_OUT;
		
		if(m_OrderBalloon != null)
		{		
			TweenScale tween_scale = m_OrderBalloon.AddComponent<TweenScale>();
			tween_scale.from = new Vector3(1,1,1);
			tween_scale.to = new Vector3(0,0,0);
			tween_scale.duration = 0.1f;
			tween_scale.callWhenFinished = "ReleaseOrderBalloon";
			tween_scale.eventReceiver = gameObject;	// 해당 스크립트가 존재하는 오브젝트!
		}
	}
	
	void ReleaseOrderBalloon()
	{
		if(GameManager.GetPtr().m_bPause)
		{
			Invoke("ReleaseOrderBalloon", 0.1f);
			return;
		}
		
		Destroy(m_OrderBalloon);
		m_OrderBalloon = null;
			
		GuestMentStruct ment = null;
		if(m_bService)
		{
			ment = Extern.m_JsonParse.GetItemInfo(m_Data.ID).HappyMent;
			// When GOOD completes with no ment balloon up, the completion callback calls
			// DoneService.
			SetCustomerMotion(CUSTOMER_MOTION.GOOD, m_Focus);
		}
		else
		{
			ment = Extern.m_JsonParse.GetItemInfo(m_Data.ID).AngryMent;
		}
		
		// 퇴장 멘트 출력.
		if(ment.Ment.Equals(string.Empty) == false)
		{
			m_State = CUSTOMER_STATE.MENT;
			Ment(ment);
		}
		else
		{
			// An angry exit with no ment pays immediately. A served exit relies on the GOOD
			// completion instead.
			if(m_bService == false)
			{
				DoneService();	
			}
		}
	}
	
	// 서비스 평가 후, 손님 퇴장.
	void DoneService()
	{
		// TIP 계산.
		MONEY_EFFECT type = MONEY_EFFECT.NOT_TIP;
		type = SetTip();
		
		// 서큐버스 손님은 '주문이 1개 더 있어요~ '가 출력되면, 퇴장하지 않고 의자에 남아있는다.
		if(type != MONEY_EFFECT.NOT_TIP &&	// 서클라이머스만 true 값이다. 서클라이머스가 아니면 그냥 지나간다.
			CheckOneMoreOrder() == true)
		{
			return;
		}
		
		// 돈 이펙트 수치 변경.
		// TIP이 0인 상태에서 돈 이펙트가 나오는 조건. : 서비스 평가는 유효하지만, 모션상으로 150%를 채우지 않은 상태.
		// 여기서는 tip_value가 0이면 서비스 불만족으로 체킹되었기 때문에 그냥 0만 보냈다.
		ChairManager.GetPtr().SetMoneyToChair(type, m_ChairID, (m_GoodsPrice.INT + m_GoodsTip.INT), m_GoodsTip.INT, gameObject.transform.position);
		CustomerManager.GetPtr().SetService(m_bService);
		
		for(int i=0; i<m_AniList.Count; i++)
		{
			if(m_bService && type == MONEY_EFFECT.TIP_100)
			{
				switch((CUSTOMER_FEATURE)m_Data.Feature)
				{
				case CUSTOMER_FEATURE.ALL_WAITTIME_BUFF:
					SetCustomerMotion(CUSTOMER_MOTION.SONG, i);
					CustomerManager.GetPtr().WaitTimeBuff(m_FeatureValue, m_Data.ID);
					Sound.Play(SND.GUEST_EVENT_1_SND, false);
					break;
				case CUSTOMER_FEATURE.TIP_2X:	//투덜이 대형 처리.
					Vector3 pos = gameObject.transform.position;
					pos.x -= 120; 
					// Pays an extra amount of tip × (m_FeatureValue - 1) on top of the normal
					// payment. Example: tip 10 with value 2 adds another 10.
					m_GoodsTip.INT *= (m_FeatureValue-1);
					ChairManager.GetPtr().SetMoneyToChair(type, m_ChairID, m_GoodsTip.INT, m_GoodsTip.INT, pos);
					SetCustomerMotion(CUSTOMER_MOTION.TIP, i);
					break;
				case CUSTOMER_FEATURE.PLAYTIME_BUFF:	// 손님이 시간이 느려지는 타임머신 서비스를 주고 퇴장. 시간을 늘린다.
					SetCustomerMotion(CUSTOMER_MOTION.TIME_MACHINE, i);
					Vector3 time_eff_pos = gameObject.transform.position;
					if(m_ChairID % 2 == 0)
					{
						CreateTimeEffect(new Vector3(time_eff_pos.x + 95, time_eff_pos.y + (500-87), -10));
					}
					else
					{
						CreateTimeEffect(new Vector3(time_eff_pos.x - 95, time_eff_pos.y + (500-87), -10));
					}
					Sound.Play(SND.GUEST_EVENT_2_SND, false);
					break;
				default:
					SetExitMotion(i);
					ExitCustomer();
					break;
				}
			}
			else
			{
				SetExitMotion(i);
				ExitCustomer();
			}
		}
	}
	
	public void CreateTimeEffect(Vector3 pos)
	{
		GameObject ui_root = GameObject.Find("UI Root");
		
		m_TimeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/TimeEffect")) as GameObject;
		m_TimeEffect.transform.parent = ui_root.transform;
		m_TimeEffect.transform.localScale = new Vector3(1, 1, 1);
		m_TimeEffect.transform.localPosition = pos;

		Bezier bz = new GameObject("Bezier").AddComponent<Bezier>();
		
		Vector2 startPos = new Vector2(pos.x, pos.y);
		Vector2 endPos = new Vector2(-904, 497);
		// The control point sits below the start by half the vertical distance to the end.
		Vector2 Pos = new Vector2(pos.x, pos.y - (Math.Abs(startPos.y - endPos.y)/2));
		bz.InitBezier(gameObject, m_TimeEffect, startPos, Pos, endPos, 0.02f, true, true);
	}
	
	public void DoneBezierCurve()
	{
		m_TimeEffect.GetComponentInChildren<UISprite>().spriteName = "time_effect_1";
	}
	
	public void DestroyBezier()
	{
		// Play time grows by m_FeatureValue once the bezier finishes.
		GameManager.GetPtr().AddPlayTime(m_FeatureValue);
	}
	
	void ExitCustomer()
	{
		// 회전 수정.
		if(m_ChairID % 2 != 0)
		{
			gameObject.transform.localRotation = Quaternion.Euler(0,180,0);
		}
		else
		{
			gameObject.transform.localRotation = Quaternion.Euler(0,0,0);
		}
		
		// 퇴장 이동.
		GetOutMove();
		
		// 선택 해제.
		UnSelected();
	}
		
	// 주문을 하나 더 받았는지 체크.
	bool CheckOneMoreOrder()
	{
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.TWO_CHOICE && m_OneMoreOrder == false)
		{
			m_OneMoreOrder = true;
			
			// Reset
			m_OrderList.Clear();
			// The second order restarts from the original copy. Waited time is reset, and focus
			// moves to skeleton 1 for the rest of the visit.
			m_OrderList = new List<GoodsItems>(m_OneMoreOrderList);
			m_WaitTime = 0;
			SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, m_Focus);
			m_Focus = 1;
			
			// 모션이 만들어질 때.
			Order();
			
			// 사운드 출력.
			Sound.Play(SND.GUEST_EVENT_3_SND, false);
			
			// 하나 더 얘기함!
			return true;
		}
		
		return false;
	}
	
	// 충돌시 음식이름을 인자로 받는 함수.
	public bool CollisionToRailDish(string goods_id)
	{
		// 피드백 152. 음식 접시는 대기중인 상태에서만 추가.
		if(m_State != CUSTOMER_STATE.WAIT)
		{
			return false;
		}
		
		// 원했던 음식이 아니라면 넘어가자.
		if(WantedGoods(goods_id) == false)
		{
			return false;
		}
		
		// 주문서 리스트에서 삭제.
		DeleteOrderList(goods_id);
		
		// 아무리 커졌어도 돌아온다.
		gameObject.transform.localScale = new Vector3(1,1,1);
		
		GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods_id);
		
		// 추가 시간 세팅.
		int add_wait_time = Extern.m_JsonParse.GetGoodsTimeBonus(item);
		AddWaitTime(add_wait_time);
		
		// 음식 가격 계산.
		GoodsInfo good_info = GameManager.GetPtr().m_Info.GetInfo(item);
		m_GoodsPrice.INT += good_info.Price;
		
		// 감사 표시.
		if(m_OrderList.Count >= 1)
		{
			SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
		}
		
		return true;
	}
	
	public bool Collision(GameObject obj)
	{
		// 피드백 152. 손님이 대기중인 상태에서만 음식관련 설정한다.
		if(m_State != CUSTOMER_STATE.WAIT)
		{
			return false;
		}
		
		// 섞는 테이블은 빠지고, 대화판 및 그릇.
		if(obj.name.Contains("B_"))
		{
			Bowl bowl = obj.GetComponent<Bowl>();
			
			// "B_ITEM"이 아닌 경우는 완성된 음식을 가지고 있는지 검사.
			if(obj.name.Equals("B_ITEM") == false)
			{
				// 조합 중인 음식은 확인 완료.
				if(bowl.m_CompleteGoods == GoodsItems.None)	
				{
					return false;
				}
				
				// 주문하지 않은 음식인가....????
				if(WantedGoods(bowl.m_CompleteGoods.ToString()) == false)
				{
					// 틀린음식이라고 말풍선 출력.
					GuestMentStruct ment = Extern.m_JsonParse.GetItemInfo(m_Data.ID).AletMent;
					
					EnableOrderBalloon(false);
					Ment(ment);
					
					Sound.Play(SND.MISS_SERVING_SND, false);	// 타이틀 팝업하고 같이 사용.
					
					return false;	// 다시 접시를 내려놓아서 합칠 수 있도록.
				}
				
				// 주문서 리스트에서 삭제.
				DeleteOrderList(bowl.m_CompleteGoods.ToString());
				
				// 정보 초기화.
				bowl.ClearTable();
				
				// 그릇을 미즈상 배열에서도 제거. 
				ThemeManager.GetPtr().m_ObjShop.SendMessage("DeleteBowl", bowl);
				
				// 아무리 커졌어도 돌아온다.
				gameObject.transform.localScale = new Vector3(1,1,1);
				
				// 추가 시간 세팅.
				int add_wait_time = Extern.m_JsonParse.GetGoodsTimeBonus(bowl.m_CompleteGoods);
				AddWaitTime(add_wait_time);
				
				// 음식 가격 한번에 누적.
				m_GoodsPrice.INT += bowl.m_MakeRecipe.CompleteGoods.Price;
				
				// 감사 표시.
				if(m_OrderList.Count >= 1)
				{
					SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
				}
				
				// 사운드 출력.
				Sound.Play(SND.FOOD_SERVING_SND, false);
			}
			else
			{
				// A B_ITEM plate takes the identity of the first order cell.
				bowl.m_CompleteGoods = (GoodsItems)Enum.Parse(typeof(GoodsItems), m_OrderCellList[0].m_Obj.name);
				
				// 주문서 리스트에서 삭제.
				DeleteOrderList(bowl.m_CompleteGoods.ToString());
				
				// 그릇을 미즈상 배열에서도 제거. 
				ThemeManager.GetPtr().m_ObjShop.SendMessage("DeleteBowl", bowl);
				
				// 아무리 커졌어도 돌아온다.
				gameObject.transform.localScale = new Vector3(1,1,1);
				
				// 추가 시간 세팅.
				int add_wait_time = Extern.m_JsonParse.GetGoodsTimeBonus(bowl.m_CompleteGoods);
				AddWaitTime(add_wait_time);
				
				// 음식 가격 한번에 누적.
				GoodsInfo good_info = GameManager.GetPtr().m_Info.GetInfo(bowl.m_CompleteGoods);
				m_GoodsPrice.INT += good_info.Price;
				
				// 감사 표시.
				if(m_OrderList.Count >= 1)
				{
					SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
				}
				
				// 사운드 출력.
				Sound.Play(SND.FOOD_SERVING_SND, false);
				
				// 퀘스트 발동.
				ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1017, 1);
			}
		}
		else
		{
			return false;
		}
		
		return true;
	}
	
	public bool CollisionFromSushiShop(GameObject obj)
	{
		// 피드백 152. 손님이 대기중인 상태에서만 음식관련 설정한다.
		if(m_State != CUSTOMER_STATE.WAIT)
		{
			return false;
		}
		
		// 대화판 및 그릇.
		if(obj.name.Contains("B_"))
		{
			// 아무리 커졌어도 돌아온다.
			gameObject.transform.localScale = new Vector3(1,1,1);
			
			// 그릇 정보를 가져온다.
			Bowl bowl = obj.GetComponent<Bowl>();
			
			// 완전일식 접시면.
			if(obj.name.Equals("B_ITEM"))
			{
				// 초밥집 클리어.
				ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1017, 1);
				
				bowl.m_CompleteGoods = (GoodsItems)Enum.Parse(typeof(GoodsItems), m_OrderCellList[0].m_Obj.name);
				
				// 주문서 리스트에서 삭제.
				DeleteOrderList(bowl.m_CompleteGoods.ToString());
				
				// 그릇을 미즈상 배열에서도 제거. 
				ThemeManager.GetPtr().m_ObjShop.SendMessage("DeleteBowl", bowl);
				
				// 추가 시간 세팅.
				int add_wait_time = Extern.m_JsonParse.GetGoodsTimeBonus(bowl.m_CompleteGoods);
				AddWaitTime(add_wait_time);
				
				// 음식 가격 한번에 누적.
				GoodsInfo good_info = GameManager.GetPtr().m_Info.GetInfo(bowl.m_CompleteGoods);
				m_GoodsPrice.INT += good_info.Price;
				
				// 감사 표시.
				if(m_OrderList.Count >= 1)
				{
					SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
				}
				
				// 사운드 출력.
				Sound.Play(SND.FOOD_SERVING_SND, false);
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		
		return true;
	}
	
	MONEY_EFFECT SetTip()
	{
		MONEY_EFFECT type = MONEY_EFFECT.NOT_TIP;
		AreaStruct info = Extern.m_JsonParse.GetItemInfo(GameExtern.GetPtr().AreaItem);
		
		// Half of TipAble is the threshold for any tip. Example: with TipAble 0.8, a bar of 0.4
		// gives TIP_50 and 0.8 gives TIP_100.
		float half = info.TipAble / 2f; 
		if(m_WaitBar.value >= half)
		{
			float value = 0;
			
			// 대기시간이 100% 다 찼다면, 보너스.
			if(m_WaitBar.value >= info.TipAble)
			{
				type = MONEY_EFFECT.TIP_100;
				value = info.TipBonus + (GameManager.GetPtr().GetInteirorValue(UpgradeAttribute.Bonus)/100f);
				
				//튜토리얼 진행.
				if(m_Data.ID == GuestItems.C_1001)
				{
					ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_1001, 1);
				}
				
				//튜토리얼 진행.
				if(m_Data.ID == GuestItems.C_1004)
				{
					ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_2005, 1);
				}
				
				// 해물집 퀘스트.
				if(m_Data.ID == GuestItems.C_2002)
				{
					ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1007, 1);
				}
				
				// 이자카야.
				if(m_Data.ID == GuestItems.C_2003)
				{
					ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1008, 1);
				}
				
				// 국수집.
				if(m_Data.ID == GuestItems.C_0008)
				{
					ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1014, 1);
				}
			}
			else
			{
				type = MONEY_EFFECT.TIP_50;
				value = (info.TipBonus/2f) + (GameManager.GetPtr().GetInteirorValue(UpgradeAttribute.Bonus)/100f);
			}
			
			// * 생각보다 팁 퍼센트의 정밀도가 높게 나옴. 반올림 처리.
			m_GoodsTip.INT = (int)System.Math.Ceiling(m_GoodsPrice.INT * value);
		}
		
		return type;
	}
	
	void OnTriggerEnter2D(Collider2D col)	// 2D Y TRIGGER
    {		
		// 피드백 152. 손님이 대기중일 때만 음식관련 설정한다.
		if(m_State != CUSTOMER_STATE.WAIT)
		{
			return;
		}
		
		if(GameManager.GetPtr().m_SelectObj == gameObject)
		{
			return;
		}
		
		// Only B_ bowls trigger. Bowls other than B_ITEM must already hold finished goods.
		if(col.gameObject.name.Contains("S_"))
		{
			return;
		}
		
		if(col.gameObject.name.Contains("B_"))
		{
			if(col.gameObject.name.Equals("B_ITEM") == false)
			{
				Bowl bowl = col.gameObject.GetComponent<Bowl>();
				if(bowl.m_CompleteGoods == GoodsItems.None)
				{
					return;
				}
			}
		}
		else
		{
			return;
		}
		
		GameManager.GetPtr().TriggerEnter(col.gameObject, gameObject);
    }
	
	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.GetPtr().TriggerExit(gameObject);
	}
	
	void OnTriggerStay2D(Collider2D col)
	{
		// Stay re-sends the enter until GameManager records this customer as the collision object.
		if(GameManager.GetPtr().m_CollisionObj == gameObject)
		{
			return;
		}
		
		OnTriggerEnter2D(col);
	}
	
	void Selected()
	{
		gameObject.transform.localScale = new Vector3(1.05f, 1.05f, 1);
	}
	
	void UnSelected()
	{
		gameObject.transform.localScale = new Vector3(1, 1, 1);
	}
	
	bool WantedGoods(string goods)
	{
		// 1튜플은 어떠한 음식을 넣어도 in.
		bool goods_in = false;
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.ORDER_ALL)
		{
			goods_in = true;
		}
		
		// 첫번째 음식만 받는 손님은 0번 째 인덱스만 확인.
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.ORDER_FIRST)
		{
			if(m_OrderList[0].ToString().Equals(goods))
			{
				goods_in = true;
			}
		}
		else
		{
			for(int i=0; i<m_OrderList.Count; i++)
			{
				if(m_OrderList[i].ToString().Equals(goods))
				{
					goods_in = true;
					// Stops at the first match.
					break;	// 일식 손님 2명이랑 게임중에, 일식 음식 하나를 올렸을 때 크래쉬 발생.
				}
			}
		}
		
		if(goods_in)
		{
			GoodsItems items = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods);
			switch(items)
			{
				case GoodsItems.G_4011: 	// 빙수?
					ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1009, 1);
					break;
				case GoodsItems.G_2028: 	// 애피타이져
				case GoodsItems.G_2029:
				case GoodsItems.G_3038:
					ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1018, 1);
					break;
			}
		}
		
		return goods_in;
	}
	
	// 손님 주변에 감정 효과 표시.
	public void CreateFeelEffect(FEEL_EFFECT_TYPE type)
	{
		if(type == m_CurFeelEffect)
		{
			return;
		}
		
		// 상태를 초기화 하기 이전에는 손님에게 이펙 창조허락 하지 않는다.
		if(m_State == CUSTOMER_STATE.GET_OUT || m_State == CUSTOMER_STATE.NONE)
		{
			return;
		}
		
		DeleteFeelEffect();
		
		m_CurFeelEffect = type;
		m_FeelEffect = (GameObject)Instantiate(CustomerManager.GetPtr().m_FeelEffectPrefab);
		SkeletonAnimation ani = m_FeelEffect.GetComponent<SkeletonAnimation>();
		ani.skeleton.SetToSetupPose();
		
		Vector3 pos = gameObject.transform.position;
		if(type == FEEL_EFFECT_TYPE.SONG)
		{
			pos.y += 400;
			ani.state.SetAnimation(0, "guitar", true);
		}
		else
		{
			pos.y += 500;
			ani.state.SetAnimation(0, "scare", true);
		}
		pos.z -= 1;
		
		m_FeelEffect.transform.localPosition = pos;
		m_FeelEffect.GetComponent<MeshRenderer>().sortingOrder = 10;
	}
	
	void DeleteFeelEffect()
	{
		if(m_CurFeelEffect == FEEL_EFFECT_TYPE.NONE)
		{
			return;
		}
		
		m_CurFeelEffect = FEEL_EFFECT_TYPE.NONE;
		Destroy(m_FeelEffect);
	}
	
	public void HideOrderBalloonFromPause()
	{
		if(m_OrderBalloon)
		{
			// The current scale is saved, so a balloon hidden by a Wrong ment stays hidden on
			// resume. A customer in WAIT is always restored to full scale.
			m_OldScale = m_OrderBalloon.transform.localScale;
			m_OrderBalloon.transform.localScale = new Vector3(0, 0, 0);
		}
	}
	
	public void ShowOrderBalloonFromPause()
	{
		if(m_OrderBalloon)
		{
			if(m_State == CUSTOMER_STATE.WAIT)
				m_OrderBalloon.transform.localScale = new Vector3(1, 1, 1);
			else
				m_OrderBalloon.transform.localScale = m_OldScale;
		}
	}
}
