/*
 * Runs one noodle-boiling slot as a loop driven by animation completions, with no player input
 * until the product is taken. InitNoodleSlot fixes the input ingredient and enters READY. Each
 * Spine completion calls EndNoodleMotion, which moves READY to BOIL and repeats BOIL until
 * Update's timer sets m_bMakeDone. It then goes to COMPLETE, creates the product and plays END.
 * The product's CallBack reports through DeleteProduct, and a "success" message starts READY
 * again.
 */
using UnityEngine;
using System;
using Spine;

public class NoodleSlot : MonoBehaviour
{
	private SkeletonAnimation		m_Ani;						// 애니메이션

	private NOODLE_MOTION	m_CurMotion;
	private int				m_SlotID;

	public	GameObject		m_ProductObj;
	private MachineInfo		m_MachineInfo;
	private StuffInfo		m_InputStuff;
	private int				m_MakeTime;
	private float			m_Time;
	/// <summary>
	/// Set by CheckNoodleSlotTimer once m_MakeTime seconds pass. EndNoodleMotion reads it at the
	/// end of each BOIL loop, and READY clears it.
	/// </summary>
	private bool			m_bMakeDone;
	/// <summary>
	/// Pause saves the current speed here so Resume can restore it, for example 2 during COMPLETE.
	/// </summary>
	private float			m_OldTimeScale;

	Sound					m_Sound;

	GameObject				m_GoodsPrefab;

	void Start()
	{

	}

	void Update()
	{
		if(GameManager.GetPtr().m_bPause || GameManager.GetPtr().m_bGameOver == true)
		{
			return ;
		}

		// In END no timer runs; the slot waits for DeleteProduct to restart it.
		if(m_CurMotion != NOODLE_MOTION.END)
		{
			CheckNoodleSlotTimer();
		}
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

	void CheckNoodleSlotTimer()
	{
		// Time counts through READY and BOIL alike, so the first heat animation is part of the
		// cooking time.
		if(m_CurMotion == NOODLE_MOTION.READY || m_CurMotion == NOODLE_MOTION.BOIL)
		{
			m_Time += Time.deltaTime;
			if(m_Time >= m_MakeTime)
			{
				m_Time = 0f;
				m_bMakeDone = true;
			}
		}
	}
 
	public void InitNoodleSlot(MachineInfo info, int id )
	{
		m_MachineInfo = info;
		m_CurMotion = NOODLE_MOTION.NONE;
		m_SlotID = id;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// This must follow the lookup above and come before SetNoodleMotion, so the first READY
		// animation's completion is already handled.
		m_Ani.state.Complete += EndNoodleMotion;

		m_Time = 0f;
		m_MakeTime = info.OperationTime;

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_2001);

		// READY uses m_MachineInfo and m_InputStuff, so both must be set before this call.
		SetNoodleMotion(NOODLE_MOTION.READY);
		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "S_2011");
	}

	void SetNoodleMotion(NOODLE_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		string nodeName = string.Empty;
		// Even slot IDs use "left_" animations and odd IDs use "right_"; for example, slot 3 plays
		// "right_1_heat".
		if(m_SlotID % 2 == 0)
		{
			nodeName = "left_";
		}
		else
		{
			nodeName = "right_";
		}

		switch(m_CurMotion)
		{
			case NOODLE_MOTION.READY:
				{
					// READY rebuilds the machine: clear it, add the single ingredient, then Making
					// fills Output for CreateProduct. The make time Making reports is discarded,
					// because the timer uses OperationTime.
					m_MachineInfo.Clear();

					int makeTime = 0;

					m_Ani.timeScale = 1;
					m_bMakeDone = false;

					m_MachineInfo.AddStuff(m_InputStuff);
					m_MachineInfo.Making(out makeTime);

					m_Ani.state.SetAnimation(0, nodeName + "1_heat", false);
				}
				break;
			case NOODLE_MOTION.BOIL:
				{
					// BOIL is entered again at every loop end, so the sound starts only once.
					// COMPLETE stops it.
					if(m_Sound == null)
					{
						m_Sound = Sound.Play(SND.BOIL_SND, false);
					}
					m_Ani.state.SetAnimation(0, nodeName + "2_heat", false);
				}
				break;
			case NOODLE_MOTION.COMPLETE:
				{
					StopSound();
					// The wait animation plays at double speed, and READY sets the speed back to
					// 1.
					m_Ani.timeScale = 2;
					m_Ani.state.SetAnimation(0, nodeName + "3_wait", false);
				}
				break;
			case NOODLE_MOTION.END:
				{
					m_Ani.state.SetAnimation(0, nodeName + "4_end", false);
				}
				break;
		}
	}

	void EndNoodleMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
			case NOODLE_MOTION.READY:
				SetNoodleMotion(NOODLE_MOTION.BOIL);
				break;
			case NOODLE_MOTION.BOIL:
				if(m_bMakeDone)
				{
					SetNoodleMotion(NOODLE_MOTION.COMPLETE);
				}
				else
				{
					SetNoodleMotion(NOODLE_MOTION.BOIL);
				}
				break;
			case NOODLE_MOTION.COMPLETE:
				{
					CreateProduct();
					SetNoodleMotion(NOODLE_MOTION.END);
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
			// If no live sound is held while boiling, a new one is started instead of resuming.
			if(m_CurMotion == NOODLE_MOTION.BOIL)
			{
				m_Sound = Sound.Play(SND.BOIL_SND, false);
			}
		}
	}
	
	void CreateProduct()
	{
		// Output[0] was filled by Making when READY began.
		StuffInfo stuff = m_MachineInfo.Output[0];

		string str = stuff.ID.ToString();

		m_ProductObj = Instantiate(m_GoodsPrefab) as GameObject;
		MyAssetBundle.ChangeShader(m_ProductObj);
		m_ProductObj.transform.parent = gameObject.transform;

		Stuff stuffGoods = m_ProductObj.AddComponent<Stuff>();
		CallBack callback = m_ProductObj.AddComponent<CallBack>();
		// The product reports back through DeleteProduct; only "success" restarts the slot.
		callback.SetCallBack(DeleteProduct);


		if(m_SlotID % 2 == 0)
		{
			stuffGoods.InitStuff(stuff, new Vector3(-13.11884f, 71.46887f, -1.0f), "on" , "left_off");
		}
		else
		{
			stuffGoods.InitStuff(stuff, new Vector3(58.78326f, 61.3204f, -1.0f), "on" , "right_off");
		}
	}

	void DeleteProduct(string str)
	{
		if(str.Equals("success"))
		{
			SetNoodleMotion(NOODLE_MOTION.READY);
		}
	}
}
