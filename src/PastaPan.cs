/*
 * Runs a pan that the player fills by dragging ingredients onto it, and that burns if left too
 * long after cooking. While the pan is in WAIT, the trigger callbacks offer a dragged "S_" item to
 * GameManager. Selected enlarges the pan and enters READY, and Collision then adds the ingredient.
 * The pan returns to WAIT until MachineInfo reports a complete recipe, then moves to COOKING.
 * Update's timer moves COOKING to COMPLETE after OperationTime, and COMPLETE to FAIL after the
 * burn time from Making. The Moving callback tracks whether the pan is held and removes it on
 * "success".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;

public class PastaPan : MonoBehaviour
{
	private SkeletonAnimation		m_Ani;

	private PASTAPAN_MOTION	m_CurMotion;
	public int				m_SlotID;
	private GameObject		m_InputObj;

	private float			m_Time;
	private int				m_MakeTime;
	/// <summary>
	/// Filled from Making's out value when cooking starts. It is read only in COMPLETE, so it is
	/// always set before use.
	/// </summary>
	private int				m_BurnTime;
	private MachineInfo		m_MachineInfo;
	private Vector3			m_OrgScale;
	private Dictionary<string, GameObject>	m_EffectPrefabsDic = new Dictionary<string, GameObject>();
	private GameObject		m_FxEffect;

	private Sound			m_Sound;
	/// <summary>
	/// Set while the pan is being held ("catch"). It pauses the burn timer and is cleared in WAIT.
	/// </summary>
	private bool			m_bCatch;

	GameObject				m_PastaPanStuffPrefab;

	void Start()
	{
		
	}

	void Update()
	{
		if(GameManager.GetPtr().m_bPause || GameManager.GetPtr().m_bGameOver == true)
		{
			return ;
		}

		CheckPastaPanTimer();
	}
	
	void CheckPastaPanTimer()
	{
		if(m_CurMotion == PASTAPAN_MOTION.COOKING)
		{
			m_Time += Time.deltaTime;
			if(m_Time >= m_MakeTime)
			{
				m_Time = 0f;
				// m_Time returns to 0 here, so the burn countdown in COMPLETE starts fresh.
				SetPastaPanMotion(PASTAPAN_MOTION.COMPLETE);
			}
		}
		else if(m_CurMotion == PASTAPAN_MOTION.COMPLETE)
		{
			// Burning is suspended while either listed item is in use, while the pan is held, or
			// during the tutorial; m_Time keeps its value until then.
			if(!GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0010) &&
				!GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0010) && !m_bCatch && !TutorialManager.GetPtr().m_IsTutorial)
			{
				m_Time += Time.deltaTime;
				if(m_Time >= m_BurnTime)
				{
					m_Time = 0f;
					SetPastaPanMotion(PASTAPAN_MOTION.FAIL);
				}
			}
		}
	}

	public void InitPastaPan(MachineInfo info, int id)
	{
		m_MachineInfo = info;
		m_SlotID = id;

		m_Time = 0f;
		m_MakeTime = info.OperationTime;
		
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndPastaPanMotion;

		// The skin follows the machine level; for example, level 2 selects "pan_2".
		m_Ani.skeleton.SetSkin("pan_" + info.OperationLv );

		this.gameObject.name = info.ID + "_" + m_SlotID;
		m_OrgScale = this.gameObject.transform.localScale;

		m_CurMotion = PASTAPAN_MOTION.WAIT;
		// The pan starts empty in WAIT without calling SetPastaPanMotion, so no animation is set
		// here.
		m_MachineInfo.Clear();

		MyAssetBundle.ChangeShader(gameObject);

		CallBack callback = gameObject.AddComponent<CallBack>();
		callback.SetCallBack(Moving);

		m_PastaPanStuffPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "PastaPanStuff");

		// Must run once per instance, because Dictionary.Add throws on a repeated key.
		LoadEffectPrefabs();
	}

	void LoadEffectPrefabs()
	{
		string[] effectList = { "WhiteSteam" , "NewBlackSteam" } ;
		
		for (int i = 0; i < effectList.Length; i++)
		{
			GameObject prefab = Resources.Load("Prefabs/Effect/" + effectList[i]) as GameObject;
			m_EffectPrefabsDic.Add(effectList[i], prefab);
		}
	}
	
	void SetPastaPanMotion(PASTAPAN_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;

		switch(m_CurMotion)
		{
			case PASTAPAN_MOTION.WAIT:
				m_bCatch = false;
				m_Ani.state.SetAnimation(0, "pan_wait", false);
				break;
			case PASTAPAN_MOTION.READY:
				m_Ani.state.SetAnimation(0, "pan_wait", false);
				break;
			case PASTAPAN_MOTION.COOKING:
				m_Sound = Sound.Play(SND.PASTA_MAKE_SND, false);
				CreateFxEffect("WhiteSteam");
				// The ingredient sprite shown on the pan is removed once cooking begins.
				Destroy(m_InputObj);
				m_InputObj = null ;
				m_Ani.state.SetAnimation(0, "pan_cook" + m_MachineInfo.GetImage(), true);
				break;
			case PASTAPAN_MOTION.COMPLETE:
				StopSound();
				m_Ani.state.SetAnimation(0, "pan_complete" + m_MachineInfo.GetImage(), true);
				break;
			case PASTAPAN_MOTION.FAIL:
				CreateFxEffect("NewBlackSteam");
				// All three checks share track 0, so if several sauces are present the last match
				// sets the animation.
				if(m_MachineInfo.FindStuffItem(StuffItems.S_2002))
				{
					m_Ani.state.SetAnimation(0, "pan_fail_oil", true);
				}
				if(m_MachineInfo.FindStuffItem(StuffItems.S_2003))
				{
					m_Ani.state.SetAnimation(0, "pan_fail_tomato", true);
				}
				if(m_MachineInfo.FindStuffItem(StuffItems.S_2004))
				{
					m_Ani.state.SetAnimation(0, "pan_fail_cream", true);
				}
				break;
		}
	}
	
	void StopSound()
	{
		if(m_Sound)
		{
			m_Sound.Stop();
			m_Sound = null ;
		}
	}

	public void PauseSound()
	{
		if(m_Sound)
		{
			m_Sound.Pause();
		}
	}
	
	public void ResumeSound()
	{
		if(m_Sound)
		{
			m_Sound.Resume();
		}
		else
		{
			if(m_CurMotion == PASTAPAN_MOTION.COOKING)
			{
				m_Sound = Sound.Play(SND.PASTA_MAKE_SND, false);
			}
		}
	}

	void EndPastaPanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{

	}

	public void Moving(string str)
	{
		// Any message other than "catch" releases the hold, including "success".
		if(str.Equals("catch"))
		{	
			m_bCatch = true;
		}
		else
		{
			m_bCatch = false;
		}

		if(str.Equals("success"))
		{
			// The gas stove owns the pan and removes it when it has been delivered.
			ThemeManager.GetPtr().m_PastaShop.m_GasStove.DeletePan(this);
		}
	}

	public bool IsCollision()
	{
		if(m_CurMotion == PASTAPAN_MOTION.COMPLETE)
		{
			return true;
		}
		return false;
	}

	public StuffInfo GetCompleteStuff()
	{
		return m_MachineInfo.Output[0];
	}

	public bool Collision(GameObject obj)
	{
		if(m_CurMotion == PASTAPAN_MOTION.READY)
		{
			Stuff stuff = obj.GetComponent<Stuff>();
			// The sprite is created only for the first ingredient. Later ingredients go into
			// MachineInfo but do not change the sprite.
			if(m_InputObj == null)
			{
				m_InputObj = Instantiate(m_PastaPanStuffPrefab) as GameObject;
				m_InputObj.transform.parent = gameObject.transform;
				m_InputObj.transform.localPosition = new Vector3(1.383947f, 10.33033f, -1.0f);
				m_InputObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

				tk2dSprite sprite = m_InputObj.GetComponent<tk2dSprite>();
				// The sprite name is the stuff ID followed by its image suffix.
				sprite.SetSprite(string.Format("{0}{1}", stuff.m_StuffInfo.ID.ToString(), stuff.m_StuffInfo.Image));
				MyAssetBundle.ChangeShader(m_Ani.gameObject);

			}
			
			// Undoes the 1.2 enlargement applied by Selected.
			this.gameObject.transform.localScale = m_OrgScale;

			m_MachineInfo.AddStuff(stuff.m_StuffInfo);
			
			// A non-null result means the ingredients form a recipe. Otherwise the pan returns to
			// WAIT to accept more.
			if(m_MachineInfo.IsCompleteStuff() != null)
			{
				SetPastaPanMotion(PASTAPAN_MOTION.COOKING);
				if(!m_MachineInfo.Making(out m_BurnTime))
				{
					return false;
				}
			}
			else
			{
				Sound.Play(SND.SOUCE_MOVE_SND, false);
				SetPastaPanMotion(PASTAPAN_MOTION.WAIT);
			}
			
			return true;
		}
		return false;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// The pan does not react while it is the object being dragged.
		if(GameManager.GetPtr().m_SelectObj == this.gameObject)
		{
			return ;
		}
		
		if(col.name.Contains("UI_"))
		{
			return ;
		}

		if(!col.name.Contains("S_"))
		{
			return ;
		}

		if(m_CurMotion == PASTAPAN_MOTION.WAIT)
		{
			// The collider's object name must be a StuffItems member name, or Enum.Parse throws.
			StuffItems selectitem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
			if(m_MachineInfo.IsAddStuff(selectitem))
			{
				GameManager.GetPtr().TriggerEnter(col.gameObject, this.gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.GetPtr().TriggerExit(this.gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		// While this pan is already the collision target, the stay callback does nothing;
		// otherwise it retries the enter logic every frame.
		if(GameManager.GetPtr().m_CollisionObj == this.gameObject)
		{
			return ;
		}
		
		OnTriggerEnter2D(col);
	}
	
	void Selected()
	{
		if(m_CurMotion == PASTAPAN_MOTION.WAIT)
		{
			float scale = transform.localScale.x;
			
			// Scales from the current x only and fixes z at 1; for example, a scale of 1 becomes
			// 1.2.
			scale *= 1.2f;
			
			transform.localScale = new Vector3(scale, scale, 1);
			
			SetPastaPanMotion(PASTAPAN_MOTION.READY);
		}
	}
	
	void UnSelected()
	{
		if(m_CurMotion == PASTAPAN_MOTION.READY)
		{
			transform.localScale = m_OrgScale;
			
			SetPastaPanMotion(PASTAPAN_MOTION.WAIT);
		}
	}

	private void CreateFxEffect(string name)
	{
		// Only one effect exists at a time; steam replaces steam.
		if(m_FxEffect)
		{
			Destroy(m_FxEffect);
		}
	
		m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		m_FxEffect.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z - 1.0f);
	}
}
