/*
 * Runs one tappable free ticket. InitFreeTicket sets its id and position, hooks the Spine
 * completion event and loops ticket_wait. A tap, meaning a press and release within 10 world units
 * on this collider, plays ticket_touch. Another tap during that animation restarts it. When the
 * touch animation ends, a FREE_TICKET rewarded ad is shown and the ticket destroys itself.
 */
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;

public class FreeTicket : MonoBehaviour {

	public int m_ID;
	
	SkeletonAnimation m_Ani;
	FREE_TICKET_MOTION m_CurMotion;
	Vector3 m_ClickPos;
	
	void Start () {
	}
	
	void Update () {
		if(PopupUIManager.Instance.CanNotClickButton())
			return;
		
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
			// The point raycast limits taps to this ticket's own collider.
			if(hit.collider != null && gameObject == hit.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, releasePos);
				if(distance <= 10f)
					SetFreeTicketMotion(FREE_TICKET_MOTION.TOUCH);
			}
		}
	}
	
	public void Release()
	{
		Destroy(this.gameObject);
	}
	
	public void InitFreeTicket(int id, Vector3 pos)
	{
		m_ID = id;
		gameObject.transform.position = pos;
		
		m_Ani = gameObject.GetComponent<SkeletonAnimation>();
		// The loop's completion events are ignored, because EndFreeTicketMotion acts only on
		// TOUCH.
		m_Ani.state.Complete += EndFreeTicketMotion;
		
		SetFreeTicketMotion(FREE_TICKET_MOTION.WAIT);
	}
	
	void SetFreeTicketMotion(FREE_TICKET_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch(m_CurMotion)
		{
		case FREE_TICKET_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "ticket_wait", true);
			break;
		case FREE_TICKET_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "ticket_touch", false);
			break;
		}
	}

	void EndFreeTicketMotion(AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case FREE_TICKET_MOTION.TOUCH:
			UnityAdsManager.Instance.ShowRewardedAd(UnityAdsManager.ADS_KIND.FREE_TICKET);
			Release();
			break;
		}
	}
}
