/*
 * Drives a Spine-animated neon sign that plays a wait animation and a touch animation when tapped.
 * The sign with ID 0 also offers a rewarded ad. For that sign, InitNeonSign spawns a countdown
 * label, and Update refreshes it about once a second from the configured ad watch time. While time
 * remains the sign shows the off animation, and it switches back to wait when the time reaches
 * zero. Tapping that sign when no time remains asks for confirmation, and ShowAds starts the ad
 * and turns the sign off.
 */
using UnityEngine;
using Spine;

public class NeonSign : MonoBehaviour
{
	private enum NEONSIGN_MOTION{
		NONE,
		WAIT,
		TOUCH,
		OFF,
	}
	private SkeletonAnimation m_Ani;
	private NEONSIGN_MOTION m_CurMotion;
	private int m_ID;
	private float m_Time = 0.0f;
	private UILabel m_labelTime;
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
			RaycastHit2D hit = Physics2D.Raycast( endPos, Vector2.zero);
			if(hit.collider != null){
				if(gameObject == hit.collider.gameObject){
					float dist = Vector3.Distance( m_ClickPos, endPos );
					if(dist <= 10.0f){
						ClickNeonSign();
					}
				}
			}
		}
		// Frame time accumulates so the label and state refresh about once per second instead of
		// every frame. Any time past 1 s is dropped on reset.
		if(m_ID == 0){
			m_Time += Time.deltaTime;
			if(m_Time >= 1.0f){
				m_Time = 0.0f;
				UpdateAdsTime();
			}		
		}
	}

	public void InitNeonSign(int id){
		m_ID = id;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndNeonSignMotion);

		if(m_ID == 0){
			// The timer label must exist before UpdateAdsTime writes to it, so it is created
			// first.
			CreateTimer();
			if(Extern.GetRemainderTimeFromSecond(Config.GetPtr().m_AdsWatchTime) <= 0){
				SetNeonSignMotion(NEONSIGN_MOTION.WAIT);
			}else{
				SetNeonSignMotion(NEONSIGN_MOTION.OFF);
			}
			// Fills the label right away instead of waiting up to a second for the first Update
			// tick.
			UpdateAdsTime();
		}else{
			SetNeonSignMotion(NEONSIGN_MOTION.WAIT);
		}
	}

	private void SetNeonSignMotion(NEONSIGN_MOTION motion){
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch(m_CurMotion){
		case  NEONSIGN_MOTION.WAIT:
			// Animation names are built from the ID; for example, ID 2 plays "neon_2_wait".
			m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_wait", false );
			break;
		case NEONSIGN_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_touch", false );
			break;
		case NEONSIGN_MOTION.OFF:
			m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_off", true );
			break;
		}
	}

	void EndNeonSignMotion (Spine.AnimationState state, int trackIndex, int loopcnt) {
		switch(m_CurMotion){
		case NEONSIGN_MOTION.WAIT:
			SetNeonSignMotion(NEONSIGN_MOTION.WAIT);
			break;
		// No new animation is queued after a touch. For ID 0, the per-second UpdateAdsTime puts
		// the sign back to wait once no time remains.
		case NEONSIGN_MOTION.TOUCH:
			break;
		}
	}

	void ShowAds(){
		UnityAdsManager.Instance.ShowRewardedAd(UnityAdsManager.ADS_KIND.NEON_SIGN);
		SetNeonSignMotion(NEONSIGN_MOTION.OFF);
	}

	void ClickNeonSign(){
		if(UITutorialManager.GetPtr().m_IsTutorial){
			return;
		}

		// A sign showing the off loop keeps it when tapped; only a waiting sign plays the touch
		// animation.
		if(m_CurMotion == NEONSIGN_MOTION.WAIT){
			SetNeonSignMotion(NEONSIGN_MOTION.TOUCH);
		}

		if(m_ID == 0){
			if(Extern.GetRemainderTimeFromSecond(Config.GetPtr().m_AdsWatchTime) <= 0){
				// ShowAds runs only if the player confirms; no callback is passed for declining.
				GameExtern.ConfirmBox(Extern.GetMsg("AD_WATCH"), ShowAds, null);
			}
		}
	}

	private bool UpdateAdsTime(){
		int remainTime = Extern.GetRemainderTimeFromSecond(Config.GetPtr().m_AdsWatchTime);
		if(remainTime > 0){
			m_labelTime.text = Extern.GetRemainderTimeFromString(Config.GetPtr().m_AdsWatchTime, false);
		}else{
			m_labelTime.text = string.Empty;
			// The sign switches back only when it isn't already waiting, so the wait animation
			// isn't restarted every second.
			if(remainTime <= 0 && m_CurMotion != NEONSIGN_MOTION.WAIT){
				SetNeonSignMotion(NEONSIGN_MOTION.WAIT);
			}
		}
		return false;
	}

	private void CreateTimer(){
		GameObject obj = Instantiate(Resources.Load("Prefabs/WorldObject/NeonSignTimer") ) as GameObject;
		obj.transform.position = new Vector3(485.0f, 381.0f, -20.0f);
		m_labelTime = obj.GetComponentInChildren<UILabel>();
		m_labelTime.text = string.Empty;
	}
}
