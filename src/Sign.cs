/*
 * Plays a Spine wait animation on a sign chosen by ID and restarts it each time it completes.
 * Tapping the sign outside the tutorial plays a touch animation once, and when that finishes the
 * sign returns to waiting.
 */
using UnityEngine;
using Spine;

public class Sign : MonoBehaviour
{
	private enum SIGN_MOTION{
		NONE,
		WAIT,
		TOUCH
	}
	private SkeletonAnimation m_Ani;
	private SIGN_MOTION m_CurMotion;
	private int m_ID;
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
		
		// A tap is a release over this object's collider within 10 world units of where the press
		// began.
		if(Input.GetMouseButtonUp(0)){
			Vector3 endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast( endPos, Vector2.zero);
			if(hit.collider != null){
				if(gameObject == hit.collider.gameObject){
					float dist = Vector3.Distance( m_ClickPos, endPos );
					if(dist <= 10.0f){
						ClickSign();
					}
				}
			}
		}
	}

	public void InitSign(int id){
		m_ID = id;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndSignMotion);
		SetSignMotion(SIGN_MOTION.WAIT);
	}

	/// <summary>
	/// The skeleton isn't reset to its setup pose here, so the new animation starts from the pose
	/// the last one left.
	/// </summary>
	private void SetSignMotion(SIGN_MOTION motion){
		m_CurMotion = motion;
		switch(m_CurMotion){
		case  SIGN_MOTION.WAIT:
			// Names follow the ID; for example, ID 1 plays "sign_1_wait" and "sign_1_touch".
			m_Ani.state.SetAnimation(0, "sign_" + m_ID + "_wait", false );
			break;
		case SIGN_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "sign_" + m_ID + "_touch", false );
			break;
		}
	}

	void EndSignMotion (Spine.AnimationState state, int trackIndex, int loopcnt) {
		switch(m_CurMotion){
		case SIGN_MOTION.WAIT:
			SetSignMotion(SIGN_MOTION.WAIT);
			break;
		case SIGN_MOTION.TOUCH:
			SetSignMotion(SIGN_MOTION.WAIT);
			break;
		}
	}

	void ClickSign(){
		if(UITutorialManager.GetPtr().m_IsTutorial){
			return;
		}
		SetSignMotion(SIGN_MOTION.TOUCH);
	}
}
