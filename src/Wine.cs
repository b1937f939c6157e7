/*
 * Runs a wine station that pours a dragged bottle into a glass. When a valid "S_" item enters it
 * in WAIT, GameManager is told. Selected enlarges the station and enters READY. Collision then
 * hides the dragged object, adds its stuff, calls Making and plays PLAY. When PLAY's animation
 * completes, the object is shown again, a glass is created from Output[0], and COMPLETE plays. The
 * glass's CallBack returns the station to WAIT on "success".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;

public class Wine : MonoBehaviour
{
	enum WINE_MOTION
	{
		NONE = 0,

		WAIT,
		READY,
		PLAY,
		COMPLETE
	}

	private WINE_MOTION		m_CurMotion;
	private SkeletonAnimation			m_Ani;

	/// <summary>
	/// Captured in InitWine. Selected, UnSelected and PLAY use it to undo the 1.2 enlargement.
	/// </summary>
	private Vector3			m_OrgScale = Vector3.zero;
	private MachineInfo		m_MachineInfo;
	/// <summary>
	/// Parsed from the dragged object's name. It picks the red or white skin in PLAY.
	/// </summary>
	private StuffItems		m_SelectItem;
	public GameObject		m_ProductObj;		
	/// <summary>
	/// Kept from Collision so its renderer can be turned back on once pouring ends.
	/// </summary>
	private GameObject		m_CollisionStuff;
	
	/// <summary>
	/// Pause saves the current speed here for Resume to restore.
	/// </summary>
	private float			m_OldTimeScale;

	Sound			m_Sound;

	private Dictionary<string, GameObject>	m_GoodsPrefabsDic = new Dictionary<string, GameObject>();

	void Start()
	{
		
	}

	void Update()
	{

	}

	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0;
	}
	
	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	public void InitWine(int idx, MachineInfo info, Vector3 pos)
	{
		m_MachineInfo = info;
		
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Must be set up before SetWineMotion, so that the completion of the PLAY and COMPLETE
		// animations is handled.
		m_Ani.state.Complete += EndWineMotion;
		
		this.gameObject.transform.position = pos;

		this.gameObject.name = info.ID + "_" + idx;
		m_OrgScale = this.gameObject.transform.localScale;

		SetWineMotion(WINE_MOTION.WAIT);

		// Must run once per instance, because Dictionary.Add throws on a repeated key.
		LoadGoodsPrefabs();

		MyAssetBundle.ChangeShader(gameObject);
	}

	void LoadGoodsPrefabs()
	{
		string[] goodsList = {
			"S_2018",
			"S_2019",
		} ;

		for(int i = 0; i < goodsList.Length; ++i)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), goodsList[i]);
			m_GoodsPrefabsDic.Add(goodsList[i], prefab);
		}
	}
	
	void SetWineMotion(WINE_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		
		switch(m_CurMotion)
		{
			case WINE_MOTION.WAIT:
			{
				m_MachineInfo.Clear();
				m_Ani.state.SetAnimation(0, "1_wait", false);
			}
			break;

			case WINE_MOTION.READY:
			{
				m_Ani.state.SetAnimation(0, "1_wait", false);
			}
			break;

			case WINE_MOTION.PLAY:
			{
				m_Sound = Sound.Play(SND.PASTA_WINE_SND, false);
				this.gameObject.transform.localScale = m_OrgScale;

				StuffInfo std = GameExtern.InputSutff(m_SelectItem);

				// Only S_2009 uses the red skin; any other selected item uses white, with the
				// item's image suffix added.
				if(m_SelectItem == StuffItems.S_2009)
				{
					m_Ani.skeleton.SetSkin("red" + std.Image);
				}
				else
				{
					m_Ani.skeleton.SetSkin("white" + std.Image);
				}

				m_Ani.state.SetAnimation(0, "2_play", false);
			}
			break;

			case WINE_MOTION.COMPLETE:
			{
				StopSound();
				m_Ani.state.SetAnimation(0, "3_end", false);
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
			if(m_CurMotion == WINE_MOTION.PLAY)
			{
				m_Sound = Sound.Play(SND.PASTA_WINE_SND, false);
			}
		}
	}

	void EndWineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
			case WINE_MOTION.PLAY:
			{
				// The dragged bottle was hidden during pouring and is shown again here.
				m_CollisionStuff.GetComponent<MeshRenderer>().enabled = true;
				CreateGoods(m_MachineInfo.Output[0]);
				SetWineMotion(WINE_MOTION.COMPLETE);
			}
			break;

			case WINE_MOTION.COMPLETE:
			{
				// After the end animation, the station shows no animation until DeleteGoods
				// returns it to WAIT.
				m_Ani.state.ClearTracks();
			}
			break;
		}
	}

	public bool Collision(GameObject obj)
	{
		if(m_CurMotion == WINE_MOTION.READY)
		{
			m_CollisionStuff = obj;
			// Hides the dragged object while the pour animation plays.
			m_CollisionStuff.GetComponent<MeshRenderer>().enabled = false;
			// The object name must be a StuffItems member name, or Enum.Parse throws.
			m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), obj.name);
			StuffInfo info = GameExtern.InputSutff(m_SelectItem) ;
			m_MachineInfo.AddStuff(info);
			
			int maketime;
			// If Making fails, the station stays in READY.
			if(!m_MachineInfo.Making(out maketime))
			{
				return false;
			}
			SetWineMotion(WINE_MOTION.PLAY);
			
		}
		return false;
	}

	void CreateGoods(StuffInfo stuff)
	{
		// The output ID must match a key loaded by LoadGoodsPrefabs, or the lookup throws.
		m_ProductObj = Instantiate(m_GoodsPrefabsDic[stuff.ID.ToString()]) as GameObject;
		MyAssetBundle.ChangeShader(m_ProductObj);
		m_ProductObj.transform.parent = gameObject.transform;
		m_ProductObj.transform.localPosition = new Vector3(0.0f, 54.42725f, -1.0f);
		
		Bowl bowl = m_ProductObj.AddComponent<Bowl>();
		// The glass is tied to no table (NONE, index 0) and keeps its current world position at
		// unit scale.
		bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, m_ProductObj.transform.position, new Vector3(1,1,1), string.Empty);

		ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", bowl);

		CallBack callback = m_ProductObj.AddComponent<CallBack>();
		callback.SetCallBack(DeleteGoods);
	}
	
	void DeleteGoods(string str)
	{
		if(str.Equals("success"))
		{
			SetWineMotion(WINE_MOTION.WAIT);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{	
		if(!col.name.Contains("S_"))
		{
			return ;
		}

		if(m_CurMotion == WINE_MOTION.WAIT)
		{
			// The item is parsed here only to check whether it can be added; Collision parses it
			// again.
			m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
			if(m_MachineInfo.IsAddStuff(m_SelectItem))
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
		// While this station is already the collision target, the stay callback does nothing;
		// otherwise it retries the enter logic every frame.
		if(GameManager.GetPtr().m_CollisionObj == this.gameObject)
		{
			return ;
		}
		
		OnTriggerEnter2D(col);
	}
	
	void Selected()
	{
		if(m_CurMotion == WINE_MOTION.WAIT)
		{
			float scale = transform.localScale.x;
			
			scale *= 1.2f;
			
			// Scales from the current x only and fixes z at 1; for example, a scale of 1 becomes
			// 1.2.
			transform.localScale = new Vector3(scale, scale, 1);
			
			SetWineMotion(WINE_MOTION.READY);
		}
	}
	
	void UnSelected()
	{
		if(m_CurMotion == WINE_MOTION.READY)
		{
			transform.localScale = m_OrgScale;
			
			SetWineMotion(WINE_MOTION.WAIT);
		}
	}
}
