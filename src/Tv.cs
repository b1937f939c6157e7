/*
 * Places a Spine TV at a fixed world position and repeats its wait animation through the Complete
 * event. A tap outside the tutorial plays a touch animation, and the TV returns to wait when it
 * finishes. Taps are ignored while clicks are disabled or a popup is shown.
 */
using UnityEngine;
using Spine;

public class Tv : MonoBehaviour
{
	private enum TV_MOTION{
		NONE,
		WAIT,
		TOUCH
	}
	private SkeletonAnimation m_Ani;
	private TV_MOTION m_CurMotion;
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
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		
		if(Input.GetMouseButtonUp(0)){
			Vector3 endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A zero-length ray only finds colliders at the release point, so this checks that the
			// tap landed on the TV itself.
			RaycastHit2D hit = Physics2D.Raycast( endPos, Vector2.zero);
			if(hit.collider != null){
				if(gameObject == hit.collider.gameObject){
					float dist = Vector3.Distance( m_ClickPos, endPos );
					if(dist <= 10.0f){
						ClickTv();
					}
				}
			}
		}
	}

	public void InitTv(){
		gameObject.transform.position = new Vector3(2646.0f, -213.0f, -10.0f);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndTvMotion);
		SetTvMotion(TV_MOTION.WAIT);
	}
	
	private void SetTvMotion(TV_MOTION motion){
		m_CurMotion = motion;
		// Resetting to the setup pose before each switch keeps pose values from the touch
		// animation out of the following wait.
		m_Ani.skeleton.SetToSetupPose();
		switch(m_CurMotion){
		case  TV_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "tv_wait", false );
			break;
		case TV_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "tv_touch", false );
			break;
		}
	}
	
	void EndTvMotion (Spine.AnimationState state, int trackIndex, int loopcnt) {
		switch(m_CurMotion){
		case TV_MOTION.WAIT:
			SetTvMotion(TV_MOTION.WAIT);
			break;
		case TV_MOTION.TOUCH:
			SetTvMotion(TV_MOTION.WAIT);
			break;
		}
	}
	
	void ClickTv(){
		if(UITutorialManager.GetPtr().m_IsTutorial){
			return;
		}
		SetTvMotion(TV_MOTION.TOUCH);
	}
}
