/*
 * Drives the post box on the world map. After InitWorldPost places it and hooks the Spine
 * completion callback, each finished animation picks the next one, so the wait loops repeat and
 * the touch animation falls back to waiting. A tap is a press and release on the post's collider
 * that moved no more than 10 world units, and it opens the mail popup unless a tutorial is
 * running. ChangePostMotion lets outside code switch between the new-mail and plain wait
 * animations.
 */
using UnityEngine;

public class WorldPost : MonoBehaviour {

	private enum POST_MOTION
	{
		NONE = 0, 
		WAIT, 
		NEW, 
		TOUCH, 
	}

	private SkeletonAnimation m_Ani = null;
	private POST_MOTION m_CurMotion = POST_MOTION.NONE;
	/// <summary>
	/// Direction word inserted into every animation name; with "left" the wait animation is
	/// "post_left_wait".
	/// </summary>
	private string m_Dir = null;

	private Vector3 m_ClickPos = Vector3.zero;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		// Input is ignored while world clicks are disabled or while a popup is open.
		if (!WorldManager.GetPtr().m_bEnableClick) 
		{
			return;
		}

		if (PopupUIManager.Instance.IsShowPopup()) 
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0)) 
		{
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		
		// On release, a zero-length 2D raycast at the pointer finds the collider under it; only
		// hits on this object count.
		if (Input.GetMouseButtonUp(0)) 
		{
			Vector3 ScreenToWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(ScreenToWorld, Vector2.zero);
			if (hit.collider != null && gameObject == hit.collider.gameObject)
			{
				float fDist = Vector3.Distance (m_ClickPos, ScreenToWorld);
				// Releases more than 10 units from the press point count as drags and do not open
				// the mail.
				if (fDist <= 10.0f)
				{
					ClickPost ();
				}
			}
		}
	}

	/// <summary>
	/// Subscribes to animation completion before starting the first animation, so that
	/// EndWorldPostMotion can chain every animation that follows.
	/// </summary>
	public void InitWorldPost()
	{
		m_Dir = "left";
		this.gameObject.transform.position = new Vector3 (-619.0f, -443.0f, -100.0f);
		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndWorldPostMotion;
		ChangePostMotion ();
	}

	public void ChangePostMotion ()
	{
		if (ModelManager.GetInstance().GetMailManager().IsNew) 
		{
			SetWorldPostMotion (POST_MOTION.NEW);
		} 
		else 
		{
			SetWorldPostMotion (POST_MOTION.WAIT);
		}
	}

	/// <summary>
	/// Each animation plays once without looping. EndWorldPostMotion restarts it when it finishes,
	/// and resetting to the setup pose first clears bones left over from the previous animation.
	/// </summary>
	void SetWorldPostMotion(POST_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		
		switch(m_CurMotion)
		{
		case POST_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "post_" + m_Dir + "_wait", false);
			break;
			
		case POST_MOTION.NEW:
			m_Ani.state.SetAnimation(0, "post_" + m_Dir + "_wait_new", false);
			break;

		case POST_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "post_" + m_Dir + "_touch", false);
			break;
		}
	}
	
	/// <summary>
	/// WAIT and NEW replay themselves, TOUCH returns to WAIT, and NONE does nothing. So after a
	/// touch the post shows the plain wait even when new mail exists, until ChangePostMotion runs
	/// again.
	/// </summary>
	void EndWorldPostMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case POST_MOTION.WAIT:
			SetWorldPostMotion (POST_MOTION.WAIT);
			break;
			
		case POST_MOTION.NEW:
			SetWorldPostMotion (POST_MOTION.NEW);
			break;

		case POST_MOTION.TOUCH:
			SetWorldPostMotion (POST_MOTION.WAIT);
			break;
		
		default:
			break;
		}
	}

	/// <summary>
	/// During a tutorial the tap does nothing, so neither the popup nor the touch animation runs.
	/// </summary>
	void ClickPost ()
	{
		if (UITutorialManager.GetPtr().m_IsTutorial) 
		{
			return;
		}

		MailPopup.Instance.Init (this);
		SetWorldPostMotion (POST_MOTION.TOUCH);
	}
}
