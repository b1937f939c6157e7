/*
 * Plays an idle dog on the world map. InitDog places and scales it at a fixed spot, hooks the
 * Spine completion event and starts st_idle without looping. Each time an idle ends, EndDogMotion
 * picks the next one. After st_idle it replays st_idle 70% of the time and otherwise switches to
 * st_idle2, which then repeats for good. A tap plays a sound and opens the dog popup, except
 * during the tutorial.
 */
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;


public class Dog : MonoBehaviour {

	enum DOG_MOTION
	{
		NONE,
		WAIT_0,
		WAIT_1,
	};

	SkeletonAnimation m_Ani;
	DOG_MOTION m_CurMotion;
	Vector3 m_ClickPos;

	void Start () {
	}
	
	void Update () {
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
			// A point raycast means only a release over this dog's own collider counts. A tap is a
			// press and release within 10 world units.
			if(hit.collider != null && gameObject == hit.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, releasePos);
				if(distance <= 10f)
				{
					ClickDog();
				}
			}
		}
	}
	
	public void InitDog()
	{
		gameObject.transform.position = new Vector3(2688f, -340f, -100f);
		gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		// The Spine component sits on a child object, not on the root.
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		
		m_Ani.state.Complete += EndDogMotion;
		
		SetDogMotion(DOG_MOTION.WAIT_0);
	}
	
	void SetDogMotion(DOG_MOTION motion)
	{
		m_CurMotion = motion;
		switch(m_CurMotion)
		{
		case DOG_MOTION.WAIT_0:
			m_Ani.state.SetAnimation(0, "st_idle", false);
			break;
		case DOG_MOTION.WAIT_1:
			m_Ani.state.SetAnimation(0, "st_idle2", false);
			break;
		}
	}
	
	void EndDogMotion(AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case DOG_MOTION.WAIT_0:
			// Range(0, 100) yields 0 to 99, so values below 70 cover 70% of draws.
			int rand = Random.Range(0, 100);
			if(rand < 70)	SetDogMotion(DOG_MOTION.WAIT_0);
			else			SetDogMotion(DOG_MOTION.WAIT_1);
			break;
		case DOG_MOTION.WAIT_1:
			SetDogMotion(DOG_MOTION.WAIT_1);
			break;
		}
	}
	
	void ClickDog()
	{
		if( UITutorialManager.GetPtr().m_IsTutorial )
			return;
		
		Sound.Play(SND.DOG_SND);
		DogPopup.Instance.Init();
	}
}
