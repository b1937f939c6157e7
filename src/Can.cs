/*
 * Runs one tappable litter can in the world. InitCan sets its id, kind and position, hooks the
 * Spine completion event and starts a looping wait animation. A tap while waiting makes
 * CanManager.IsMaxClean count one clean. The result picks the coin animation or the plain touch
 * animation. When that one-shot animation finishes, EndCanMotion hands the can to
 * CanManager.DeleteCan, which removes it, destroys it and saves.
 */
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;


public class Can : MonoBehaviour {

	public int m_ID;
	public int m_Kind;

	private SkeletonAnimation m_Ani;
	private CAN_MOTION m_CurMotion;
	private Vector3 m_ClickPos;

	void Start () {
	}
	
	void Update () {
		// Each of these three gates ends input handling for the frame, including recording the
		// press position.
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
			// A raycast with a zero direction acts as a point test, so only a release whose hit
			// collider is this object counts.
			if(hit.collider != null && gameObject == hit.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, releasePos);
				// A tap is a press and release no more than 10 world units apart. Requiring WAIT
				// means taps during a touch or coin animation are ignored, so each can is counted
				// once.
				if(distance <= 10f && m_CurMotion == CAN_MOTION.WAIT)
				{
					if(CanManager.GetPtr().IsMaxClean(gameObject.transform.position))
						SetCanMotion(CAN_MOTION.GET);
					else
						SetCanMotion(CAN_MOTION.TOUCH);
				}
			}
		}
	}
	
	public void Release()
	{
		Destroy(gameObject);
	}
	
	public void InitCan(int id, Vector3 pos, int kind)
	{
		m_ID = id;
		// A kind of -1 picks a random kind from 0 to 5, since the int Range excludes 6. Saved cans
		// pass their stored kind, so kind 3 plays "waste_3_wait".
		if(kind == -1)	m_Kind = Random.Range(0, 6);
		else			m_Kind = kind;
		gameObject.transform.position = pos;
		gameObject.name = "Can_" + id;
		
		m_Ani = gameObject.GetComponent<SkeletonAnimation>();
		// Complete also fires at the end of each wait loop, but EndCanMotion ignores WAIT.
		m_Ani.state.Complete += EndCanMotion;
		
		SetCanMotion(CAN_MOTION.WAIT);
	}
	
	void SetCanMotion(CAN_MOTION motion)
	{
		m_CurMotion = motion;
		// Resetting to the setup pose keeps bone changes from the previous animation out of the
		// new one.
		m_Ani.skeleton.SetToSetupPose();
		switch(m_CurMotion)
		{
		case CAN_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "waste_" + m_Kind + "_wait", true);
			break;
		case CAN_MOTION.TOUCH:
			Sound.Play(SND.CAN_SND);
			m_Ani.state.SetAnimation(0, "waste_" + m_Kind + "_touch", false);
			break;
		case CAN_MOTION.GET:
			m_Ani.state.SetAnimation(0, "waste_" + m_Kind + "_coin", false);
			break;
		}
	}

	void EndCanMotion(AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case CAN_MOTION.TOUCH:
		case CAN_MOTION.GET:
			CanManager.GetPtr().DeleteCan(this);
			break;
		}
	}
}
