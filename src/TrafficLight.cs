/*
 * Places a Spine traffic light at a fixed world position and replays its wait animation on every
 * Complete event. A tap plays the touch animation once, and the Complete handler then returns it
 * to waiting. A tap is a short press and release over its own collider while clicks are enabled,
 * no popup is open and no tutorial is running.
 */
using UnityEngine;
using Spine;

public class TrafficLight : MonoBehaviour
{
	private enum TRAFFIC_LIGHT_MOTION{
		NONE,
		WAIT,
		TOUCH
	}
	private SkeletonAnimation m_Ani;
	private TRAFFIC_LIGHT_MOTION m_CurMotion;
	private Vector3 m_ClickPos;
		
	void Start ()
	{

	}
	
	void Update ()
	{
		if(WorldManager.GetPtr().m_bEnableClick == false){
			return;
		}
		if(PopupUIManager.Instance.IsShowPopup()){
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			// The press is recorded in world space, so the drag distance below is measured in
			// world units to match the 10-unit tap threshold.
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		
		if(Input.GetMouseButtonUp(0)){
			Vector3 endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast( endPos, Vector2.zero);
			if(hit.collider != null){
				if(gameObject == hit.collider.gameObject){
					float dist = Vector3.Distance( m_ClickPos, endPos );
					if(dist <= 10.0f){
						ClickTrafficLight();
					}
				}
			}
		}
	}

	public void InitTrafficLight(){
		gameObject.transform.position = new Vector3(2503.0f, -428.0f, -100.0f);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// InitTrafficLight must run before Update sees a tap, because m_Ani is only assigned here
		// and the click path uses it.
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndTrafficLightMotion);
		SetTrafficLightMotion(TRAFFIC_LIGHT_MOTION.WAIT);
	}
	
	private void SetTrafficLightMotion(TRAFFIC_LIGHT_MOTION motion){
		m_CurMotion = motion;
		switch(m_CurMotion){
		case  TRAFFIC_LIGHT_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "traffic_wait", false );
			break;
		case TRAFFIC_LIGHT_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "traffic_touch", false );
			break;
		}
	}
	
	/// <summary>
	/// The wait animation plays without looping, so this handler is what repeats it.
	/// </summary>
	void EndTrafficLightMotion (Spine.AnimationState state, int trackIndex, int loopcnt) {
		switch(m_CurMotion){
		case TRAFFIC_LIGHT_MOTION.WAIT:
			SetTrafficLightMotion(TRAFFIC_LIGHT_MOTION.WAIT);
			break;
		case TRAFFIC_LIGHT_MOTION.TOUCH:
			SetTrafficLightMotion(TRAFFIC_LIGHT_MOTION.WAIT);
			break;
		}
	}
	
	void ClickTrafficLight(){
		if(UITutorialManager.GetPtr().m_IsTutorial){
			return;
		}
		SetTrafficLightMotion(TRAFFIC_LIGHT_MOTION.TOUCH);
	}
}
