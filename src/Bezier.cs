using UnityEngine;

/// <summary>
/// Moves an object along a quadratic Bezier curve, one step per frame, then notifies a callback
/// object.
/// </summary>
public class Bezier : MonoBehaviour {
	
	private const float ACCELERATION = 0.0f;	// 베지어 곡선 타고넘어가는 가속도. 
	
	private Vector2 m_Start;
	private Vector2 m_Control;	// 코트롤 타점.	
	private Vector2 m_End;		// 끝점.
	private float m_Time;											// 실제 베지어 곡선 돌아가는 시간.
	private float m_Gap;											// 베지어 곡선 이동속도.
	private GameObject m_Obj;										// 오브젝트.
	private bool m_EndBezier;										// 베지어 곡선 끝났는지 확인.
	
	private float m_Acceleration;									// 가속도.
	
	private bool m_Scale;											// 스케일 커짐 효과 사용할지 안할지 여부.
	
	private GameObject m_CallBackObj;								// 콜백 오브젝트.

	private bool m_AutoDestroy;										// 자동으로 오브젝트를 죽일지 아니면 별도로 죽일지.
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// 베지어 곡선 효과 끝나면 아래 루틴 타지 않도록 한다.
		if ( m_EndBezier == true )
			return;

		// The step is added per frame, not per second, so the speed depends on frame rate; gap
		// 0.02 ends in 50 frames. With ACCELERATION 0 the extra term stays 0.
		m_Time += m_Gap + m_Acceleration;
		m_Acceleration = m_Acceleration + ACCELERATION;
		if ( 1.0f <= m_Time )
		{
			// The final point is never drawn; the object stays at its last position before t
			// reached 1.
			m_Time = 1.0f;

			DoneBezierCurve();
			return;
		}
		
		Vector2 tTarget = BezierCurve(m_Time);
		
		if ( m_Obj != null )
		{
			m_Obj.transform.localPosition = new Vector3(tTarget.x, tTarget.y, 0f);
			
			if ( m_Scale == false )
				return;
			
			// Shrinks from scale 1 at t=0 toward 0.6 at t=1; z scale is set to 0.
			float tWeightScale = m_Time / 1.0f;
			float tScale = 1f - tWeightScale / 2.5f;
			
			m_Obj.transform.localScale = new Vector3(tScale, tScale, 0f);
		}
	}
	
	/**
	 * Bezier 커브에 해당되는 모든 설정값 설정.
	 * @param callback									: BezierCurve가 끝나면 콜백해줄 오브젝트.
	 * @param obj										: 해당되는 오브젝트.(베지어 곡선을 타고 이동할 오브젝트.)
	 * @param start										: 시작점.(로컬 좌표계로 그냥 Vector2값으로 넣어주면 된다.)
	 * @param control									: 컨트롤 점.(마찬가지로 로컬 좌표계로 Vector2값으로 넣어주면 된다.)
	 * @param end										: 끝점.(마찬가지로 로컬 좌표계로 Vector2값으로 넣어주면 된다.)
	 * @param gap										: 베지어 커브 속도.
	 * @param scale										: 오브젝트가 커지도록 할것인지. ( 기본값 : true.)
	 * @param auto_destroy								: Bezier가 종료되고 해당 오브젝트들을 자동으로 죽일지 기본은 바로 죽임.
	 * */
	public void InitBezier(GameObject callback, GameObject obj, Vector2 start, Vector2 control, Vector2 end, float gap, bool scale = true, bool auto_destroy = true)
	{		
		m_CallBackObj = callback;
		m_EndBezier = false;
		m_Start = start;
		m_Control = control;
		m_End = end;
		m_Gap = gap;
		m_Obj = obj;
		m_Acceleration = 0.0f;
		m_Scale = scale;

		m_AutoDestroy = auto_destroy;
	}
	
	// 베지어 곡선 돌아가는 수식.
	// http://www.shodor.org/interactivate/activities/Bezier/.
	private Vector2 BezierCurve(float t)
	{
		// For t=0.5 this gives 0.25 start + 0.5 control + 0.25 end.
		return (1.0f - t) * (1.0f - t) * m_Start + 2 * t * (1.0f - t) * m_Control + t * t * m_End;
	}
	
	/**
	 * Bezier Curve 끝났을경우 끝났다는 표시와 함께 콜백 오브젝트에 알리고 잠시 후 DestroyBezier를 실행한다.
	 * */
	private void DoneBezierCurve()
	{
		// Guards against a second callback if reached twice.
		if ( m_EndBezier == true )
			return;

		m_EndBezier = true;

		// 여기에 Call Back을 해줘서 호출한 객체에게 끝났다는 것을 알려줄것.
		m_CallBackObj.SendMessage("DoneBezierCurve", m_Obj);
		// The 0.1 s delay lets the callback run before the objects are destroyed.
		Invoke("DestroyBezier", 0.1f);
	}

	// 베지어 커브 관련된 오브젝트를 죽인다.
	private void DestroyBezier()
	{
		m_CallBackObj.SendMessage("DestroyBezier");

		// With auto_destroy false, both the moving object and this one stay alive and the caller
		// must remove them.
		if ( m_AutoDestroy == true )
		{
			Destroy(m_Obj);
			Destroy(gameObject);
		}
	}
}
