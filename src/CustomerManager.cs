using UnityEngine;
using System.Collections.Generic;
using LitJson;


#if DUPLICATE_ENUMS // the build keeps the copy in Enum.cs
public enum FEEL_EFFECT_TYPE
{
	NORMAL,		//"!"
	HAPPY,		//"aqr_happy"
	SCARE,		//"aqr_scare"
	LOVE,		//"aqr_love"
	HUNGRY, 	//"aqr_hungry",
	ANGRY,		//"aqr_angry"
	ICECREAM,	//"aqr_Icecream",
	GARBAGE,	//"aqr_Garbage"
	DRUG,		//"aqr_drug"
	DELICIOUS,	//"aqr_delicious"
	DISAPPOINT,	//"aqr_disappoint"
}
#endif

/// <summary>
/// 손님 매니저
/// </summary>
public class CustomerManager : MonoBehaviour {

	private static CustomerManager m_Ptr = null;
	
	public static CustomerManager GetPtr()
	{	//포인터가 널이면
		if(m_Ptr == null)
		{	//포인터 재검색
			m_Ptr = FindObjectOfType(typeof(CustomerManager)) as CustomerManager;
			
			//그래도 널이면
			if(m_Ptr == null)
			{	//게임 오브젝트를 생성 후 붙이기
				GameObject newObj = new GameObject("CustomerManager");
				m_Ptr = newObj.AddComponent(typeof(CustomerManager)) as CustomerManager;
			}
		}
		return m_Ptr;
	}

	public int m_CustomerCnt;
	public int m_ServiceCnt;
	public int m_NotServiceCnt;

	public List<Customer> m_CustomerList = new List<Customer>();		//현재 존재하는 모든 손님	

	private Vector3[] m_CustomerPos = new Vector3[]
	{
		new Vector3(-300f, -180f, 0), 
		new Vector3(300f, -180f, 0f),
		new Vector3(-670f, -230f, -1f), 
		new Vector3(670f, -230f, -1f),
	};

	private List<OrderStruct> m_OrderList = null;
	private Dictionary<string, GameObject> m_BalloonPrefabs = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> m_CustomerPrefabs = new Dictionary<string, GameObject>();

	public List<string> m_CustomerIconList = null;

	public GameObject m_FeelEffectPrefab = null;
	public GameObject m_CombineOrder = null;
	public GameObject m_CompletionOrder = null;

	void Start ()
	{		
		// Frees memory left by the previous scene before the round loads its prefabs.
		System.GC.Collect();		//GC. 가비지 콜렉션. 메모리 정리
	}
	
	void Update () 
	{
	}

	/// <summary>
	/// 주문 버블 숨기기
	/// </summary>
	public void HideOrderBalloon()
	{
		foreach( var customer in m_CustomerList)
		{
			customer.HideOrderBalloonFromPause();
		}
	}

	/// <summary>
	/// 주문 버블 보이기
	/// </summary>
	public void ShowOrderBalloon()
	{
		foreach( var customer in m_CustomerList)
		{
			customer.ShowOrderBalloonFromPause();
		}
	}

	/// <summary>
	/// 멈춤 기능
	/// </summary>
	public void Pause()
	{
		for(int i = 0; i < m_CustomerList.Count; i++)
		{
			m_CustomerList[i].Pause();
		}
	}

	/// <summary>
	/// 다시 시작
	/// </summary>
	public void Resume()
	{
		for(int i = 0; i < m_CustomerList.Count; i++)
		{
			m_CustomerList[i].Resume();
		}
	}

	/// <summary>
	/// 접시와 손님과의 충돌 검사 한 곳(일반맵에서 사용)
	/// </summary>
	public void CheckCollisionCustomer()
	{
		for(int i = 0; i < m_CustomerList.Count; i++)
		{
			Customer customer = m_CustomerList[i];

			if( customer.gameObject == GameManager.GetPtr().m_CollisionObj )
			{
				// Only the guest whose object matches the collision object receives the selected
				// dish. A successful collision removes the dish.
				bool sucess = customer.Collision(
					GameManager.GetPtr().m_SelectObj.gameObject );

				if( sucess == true )
				{
					GameManager.GetPtr().DeleteSelectObj( "success" );
				}
			}
		}
	}

	public void CheckCollisionCustomerFromSushiShop()
	{
		for(int i = 0; i < m_CustomerList.Count; i++ )
		{
			Customer customer = m_CustomerList[i];

			if( customer.gameObject == GameManager.GetPtr().
				m_CollisionObj )
			{
				bool sucess = customer.CollisionFromSushiShop(
					GameManager.GetPtr().m_SelectObj.gameObject );

				if( sucess == true )
				{
					GameManager.GetPtr().DeleteSelectObj( "success" );
				}
			}
		}
	}

	/// <summary>
	/// 모든 영역에 손님 추가 됨
	/// </summary>
	/// <param name="area"></param>
	/// <returns></returns>
	public bool IsAddCustomer(AreaItems area)
	{
		bool add=false;
		
		InGameItems order = InGameItems.None;
		// Each area maps to its own item id. Any other area leaves None, which is only added when
		// the item list contains None.
		switch(area)
		{
		case AreaItems.A_0001:
			order = InGameItems.IT_0009;
			break;
		case AreaItems.A_0002:
			order = InGameItems.IT_0012;
			break;
		case AreaItems.A_0003:
			order = InGameItems.IT_0003;
			break;
		case AreaItems.A_0004:
			order = InGameItems.IT_0006;
			break;
		}
		
		if( GameExtern.GetPtr().m_UseItemList.Contains( order ) )
		{
			add = true;
		}
		
		InGameItems follow = InGameItems.None;
		switch(area)
		{
		case AreaItems.A_0001:
			follow = InGameItems.ITI_0009;
			break;
		case AreaItems.A_0002:
			follow = InGameItems.ITI_0012;
			break;
		case AreaItems.A_0003:
			follow = InGameItems.ITI_0003;
			break;
		case AreaItems.A_0004:
			follow = InGameItems.ITI_0006;
			break;
		}
		
		if( GameExtern.GetPtr().m_UseItemList.Contains( follow ) )
		{
			add = true;
		}
		
		return add;
	}
	
	/// <summary>
	/// 손님 매니저 초기화
	/// </summary>
	public void InitCustomerManager()
	{
		m_CustomerIconList = new List<string>();

		m_OrderList = new List<OrderStruct>(
			Extern.m_JsonParse.GetStageOrder(
				GameExtern.GetPtr().AreaItem,
				GameExtern.GetPtr().Stage ) );	
		
		//addCustomer가 false 일 경우
		//마지막 주문 손님을 지운다.
		if( IsAddCustomer( GameExtern.GetPtr().AreaItem ) == false )
		{
			// The last order holds the extra guest unlocked by the area's order or follow-up item,
			// so without either item it is dropped. An empty order list makes Count-1 equal -1 and
			// RemoveAt throws.
			m_OrderList.RemoveAt( m_OrderList.Count-1 );		//마지막 오더를 삭제		
		}
		
		for(int i = 0; i < m_OrderList.Count; i++)
		{
			//손님 아이디
			string id = m_OrderList[i].Guest.ToString();
			m_CustomerIconList.Add( id );		//손님 아이디 추가
			
			// Several orders can share one guest id. The icon list keeps every entry, but the
			// prefab is loaded only once per id.
			if(m_CustomerPrefabs.ContainsKey(id))
			{
				continue;
			}	//손님 프리펩스 로드
			GameObject customPrefab = Resources.Load("Prefabs/Char/" + 
				id.ToString() )
					as GameObject;
			
			m_CustomerPrefabs.Add(id, customPrefab);
		}
		
		LoadBalloonPrefabs();		//주문 버븝프리펩스 불러오기
		LoadGoodsPrefabs();			//결합, 완료 프리펩스 불러오기
		
		//FeelEffect 프리펩스 불러오기
		m_FeelEffectPrefab = Resources.Load("Prefabs/Effect/Feel_Effect")
			as GameObject;
	}

	private void LoadBalloonPrefabs()
	{
		string[] balloonName = new string[]
		{
			"Ment_UI",			//주문 멘트 말풍선
			"Order_UI",			//주문 이미지 말풍선
			"OrderHide",		//주문 이미지 숨김
			"OrderAll",			//주문 이미지 전체 보여줌
		};
		
		for(int i = 0; i < balloonName.Length; i++)
		{
			GameObject balloon = Resources.Load("Prefabs/UI/" 
				+ balloonName[i]) as GameObject;
			
			// Dictionary.Add throws on a duplicate key, so calling this a second time on the same
			// manager fails.
			m_BalloonPrefabs.Add( balloonName[i], balloon );
		}
	}

	/// <summary>
	/// 말풍선 프리팹 GET
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public GameObject GetBalloonPrefab(string key)
	{
		if( m_BalloonPrefabs.ContainsKey(key) == true )
		{
			return m_BalloonPrefabs[key];
		}
		return null;
	}

	/// <summary>
	/// 결합 완료 프리펩스 로드
	/// </summary>
	private void LoadGoodsPrefabs()
	{
		//결합 프리펩스 불러오기
		m_CombineOrder = Resources.Load(
			"Prefabs/UI/"+GameExtern.GetPtr().GetAreaString()+"_CombineOrder") 
				as GameObject;
		
		//완료 프리펩스 불러오기
		m_CompletionOrder = Resources.Load(
			"Prefabs/UI/"+GameExtern.GetPtr().GetAreaString()+"_CompletionOrder") 
				as GameObject;
	}

	/// <summary>
	/// 손님 인내심 확인
	/// </summary>
	/// <returns>The wait time control.</returns>
	/// <param name="target">Target.</param>
	/// <param name="id">Guest id.</param>
	/// <param name="gender">Gender.</param>
	public float GetWaitTimeControl(Customer target, GuestItems id, int gender)
	{
		int decSum = 0;
		int incSum = 0;

		foreach(Customer customer in m_CustomerList )
		{	//손님 특성 1 : 혼자 있을 때 인내심 증가
			if(customer.m_Data.Feature ==
				(int)CUSTOMER_FEATURE.ALONE_WAITTIME_BUFF)
			{
				if( id == customer.m_Data.ID )
				{
					incSum += customer.m_FeatureValue;
				}	
			}
			
			if(customer.m_Data.Feature ==
				(int)CUSTOMER_FEATURE.ALONE_WAITTIME_DEBUFF)
			{
				if( id == customer.m_Data.ID )
				{
					decSum += customer.m_FeatureValue;
				}	
			}

			//손님 특성 2 : 최초에 등장하는 손님이 보류 중 다른 손님으로 인해
			//당황하여 인내심 감소
			if(customer.m_Data.Feature ==
				(int)CUSTOMER_FEATURE.ALL_WAITTIME_DEBUFF)
			{
				// Only unserved guests of a different ID count, so a guest with this feature never
				// lowers its own patience.
				if( id != customer.m_Data.ID && customer.m_bService ==false )
				{
					decSum += customer.m_FeatureValue;
					// The scare effect plays on the target once for every unserved guest with this
					// feature, so two such guests trigger it twice.
					target.CreateFeelEffect(FEEL_EFFECT_TYPE.SCARE);
				}	
			}
		}

		// Worked example: one matching ALONE_WAITTIME_BUFF guest with value 20 plus one unserved
		// ALL_WAITTIME_DEBUFF guest with value 10 gives sum 30 and a factor of 0.3. Debuffs are
		// added, not subtracted, so only the size of the sum changes the result.
		int sum = decSum + incSum;
		// A zero sum means no feature applied, so the factor falls back to 1. Without this the
		// method would return 0.
		if(sum == 0){
			return 1;
		}
		return sum / 100f;
	}

	/// <summary>
	/// 현재 손님 수
	/// </summary>
	/// <returns></returns>
	public string GetCurrentCustomerCount()
	{
		return string.Format("{0}/{1}",m_CustomerCnt,m_OrderList.Count);
	}

	/// <summary>
	/// 손님 생성
	/// </summary>
	/// <param name="chair_id"></param>
	public void CreateCustomer(int chair_id)
	{
		// Once every order in the list has a guest, further seat requests do nothing.
		if(m_CustomerCnt >= m_OrderList.Count)
			return;
		
		// m_CustomerCnt is both the number of guests created so far and the index of the next
		// order, so guests arrive in order-list order.
		GuestItems id = m_OrderList[m_CustomerCnt].Guest;
		// The prefab lookup depends on InitCustomerManager having loaded every guest id in the
		// order list.
		GameObject customer = GameObject.Instantiate(m_CustomerPrefabs[id.ToString()] ) as GameObject;
		
		Customer customerScr= customer.AddComponent<Customer>();
		
		//손님 생성, 행위 
		customerScr.CreateCustomer(id, chair_id, 
		                           GetMovePos(chair_id), 
		                           m_OrderList[m_CustomerCnt].Order,
		                           m_OrderList[m_CustomerCnt].Hurdle);
		
		//손님 추가
		m_CustomerList.Add(customerScr);
		
		//손님 카운터 증가
		m_CustomerCnt++;
	}
	
	/// <summary>
	/// 손님 삭제
	/// </summary>
	/// <param name="customer"></param>
	public void DeleteCustomer(Customer customer)
	{
		m_CustomerList.Remove(customer);
	}
	
	/// <summary>
	/// 이동 위치 셋팅
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	private List<Vector3> GetMovePos(int id)
	{
		List<Vector3> locList = new List<Vector3>();
		if(id == 0)
		{
			locList.Add(m_CustomerPos[2]);
		}
		if(id == 1)
		{
			locList.Add(m_CustomerPos[3]);
		}
		// Chairs 0 and 1 first walk to an outer point (index 2 or 3) and then to their seat. Other
		// chair ids go straight to their seat. The chair id must be 0 to 3 or the array index
		// throws.
		locList.Add(m_CustomerPos[id]);
		
		return locList;
	}

	public void SetService(bool service)
	{
		// Every guest leaving counts here, served or not. m_NotServiceCnt records only the
		// failures.
		m_ServiceCnt++;
		if(!service)
		{
			m_NotServiceCnt++;
		}
		
		//서비스 끝났는지 체크
		CheckDoneService();
	}

	/// <summary>
	/// 서비스는 끝났고 다 맞았는지를 확인한다.
	/// </summary>
	/// <returns></returns>
	public bool IsNotService()
	{
		// True while any guest was not served or some orders are still pending. False only for a
		// full, perfect round.
		if(m_NotServiceCnt > 0 || m_ServiceCnt < m_OrderList.Count)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 다 끝났는지 체크
	/// </summary>
	public void CheckDoneService()
	{
		// Exact equality fires once, when the last guest is done. Any later call that pushes the
		// count past the list size does not fire again.
		if(m_ServiceCnt == m_OrderList.Count)
		{
			// The 2.5 s delay lets the last guest's result play out before the tip is
			// auto-collected and the game ends.
			Invoke("AutoTipClick", 2.5f);
		}
	}

	/// <summary>
	/// Tip 자동클릭
	/// </summary>
	private void AutoTipClick()
	{
		// If time ran out first, the time-over path ends the game, so this skips a second
		// GameOver.
		if(GameManager.GetPtr().m_bTimeOver)
		{
			return;
		}
		ChairManager.GetPtr().AutoTipClick();
		GameManager.GetPtr().GameOver();
	}

	/// <summary>
	/// 특성에 buff(퍼센트만큼 다른 손님의 대기 시간이 늘어난다.)
	/// </summary>
	/// <param name="percent"></param>
	/// <param name="id"></param>
	public void WaitTimeBuff(int percent, GuestItems id)
	{
		foreach(Customer customer in m_CustomerList)
		{
			if(customer.m_Data.ID != id)
			{
				customer.AddWaitTimeFromBuff(percent);
			}	
		}
	}

	/// <summary>
	/// 쓰레기통 특성을 가진 손님이 있으면 쓰레기통을 사용한다.
	/// </summary>
	public void CheckGarbageFeature()
	{
		foreach(Customer customer in m_CustomerList)
		{
			if(customer.m_Data.Feature == 
				(int)CUSTOMER_FEATURE.ALL_CLEAN_WAITTIME_BUFF)
			{
				customer.UseTrashCan();
				// Only the first guest with the trash-can feature uses it.
				break;
			}
		}
	}

	/// <summary>
	/// 모든 손님 곧장 나가기 요청
	/// </summary>
	public void GetOutAllCustomer()
	{
		if(m_CustomerList.Count > 0)
		{
			foreach(Customer c in m_CustomerList)
			{
				c.ZeroWaitTime();
			}
		}
	}

	/// <summary>
	/// 결합한 음식이 앞 회전 진행 로봇손 앞에 도착하면 체크한다.
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public bool CollisionRailDish(string id, int idx)
	{
		bool ret = false;
		for(int i=0; i < m_CustomerList.Count; i++)
		{
			if(m_CustomerList[i].m_ChairID == idx)
			{
				// Only the guest at that chair is checked. An empty chair returns false.
				ret = m_CustomerList[i].CollisionToRailDish(id);
				break;
			}
		}
		return ret;
	}
}
