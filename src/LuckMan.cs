/*
 * Makes a Spine-animated character idle and respond to taps. InitLuckMan places it and subscribes
 * to the animation Complete event. It then picks a looping free animation if the stored power-ball
 * spin time has run out, or a wait animation if time remains. Each finished wait or touch
 * animation starts a new random wait. A tap outside the tutorial initialises the power-ball
 * manager and plays the touch animation.
 */
using UnityEngine;
using Spine;

public class LuckMan : MonoBehaviour
{
	private Vector3 m_ClickPos;
	private SkeletonAnimation m_Ani;
	private LUCKMAN_MOTION m_CurMotion;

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
			// The press point is kept so the release can tell a tap from a drag. Nothing is
			// recorded while clicks are disabled or a popup is open.
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		
		if(Input.GetMouseButtonUp(0)){
			Vector3 endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A zero-direction ray returns the collider under the release point. The tap counts
			// only if that collider is this object and the pointer moved at most 10 world units
			// since the press.
			RaycastHit2D hit = Physics2D.Raycast( endPos, Vector2.zero);
			if(hit.collider != null){
				if(gameObject == hit.collider.gameObject){
					float dist = Vector3.Distance( m_ClickPos, endPos );
					if(dist <= 10.0f){
						ClickLuckMan();
					}
				}
			}
		}
	}

	public void InitLuckMan(){
		gameObject.transform.position = new Vector3(915.0f, -384.0f, -10.0f);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndLuckManMotion);
		if(Extern.GetRemainderTimeFromSecond(ModelManager.GetInstance().GetUserData().PowerBallSpinTime) <= 0){
			SetLuckManMotion(LUCKMAN_MOTION.FREE);
		}else{
			SetLuckManMotion(LUCKMAN_MOTION.WAIT);
		}
	}

	public void SetLuckManMotion(LUCKMAN_MOTION motion){
		m_CurMotion = motion;
		// Resetting to the setup pose keeps bone values keyed by the previous animation out of the
		// next one.
		m_Ani.skeleton.SetToSetupPose();
		switch(m_CurMotion){
		case  LUCKMAN_MOTION.WAIT:
			// Random.Range with ints excludes the maximum, so this plays one of wait_0 to wait_3.
			int motionNum = Random.Range(0, 4);
			m_Ani.state.SetAnimation(0, "wait_" + motionNum, false );
			break;
		case LUCKMAN_MOTION.TOUCH:
			PowerBallManager.GetPtr().Init();
			m_Ani.state.SetAnimation(0, "touch", false );
			break;
		case LUCKMAN_MOTION.FREE:
			m_Ani.state.SetAnimation(0, "free", true );
			break;
		}
	}

	/// <summary>
	/// FREE has no case here, so its looping animation keeps running. A finished TOUCH falls back
	/// to a new random wait.
	/// </summary>
	void EndLuckManMotion (Spine.AnimationState state, int trackIndex, int loopcnt) {
		switch(m_CurMotion){
		case LUCKMAN_MOTION.WAIT:
			SetLuckManMotion(LUCKMAN_MOTION.WAIT);
			break;
		case LUCKMAN_MOTION.TOUCH:
			SetLuckManMotion(LUCKMAN_MOTION.WAIT);
			break;
		}
	}

	void ClickLuckMan(){
		if(UITutorialManager.GetPtr().m_IsTutorial){
			return;
		}
		SetLuckManMotion(LUCKMAN_MOTION.TOUCH);
	}
}
