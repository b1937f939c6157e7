/*
 * Runs a pizza oven that the player starts by clicking. ClickPizzaOven, if the tutorial allows it,
 * loads the fixed ingredient, calls Making and enters COOK. Update then counts to OperationTime,
 * stops the sound, places finished pizzas on free second-type tables and returns to WAIT, which
 * clears the machine.
 */
using UnityEngine;
using Spine;

public class PizzaOven : MonoBehaviour
{
	enum PIZZAOVEN_MOTION
	{
		NONE = 0,

		WAIT,
		COOK
	}

	private SkeletonAnimation		m_Ani;

	private PIZZAOVEN_MOTION	m_CurMotion;

	private float m_Time;
	private int		m_MakeTime;
	private MachineInfo	m_MachineInfo;
	private StuffInfo	m_InputStuff;

	GameObject			m_GoodsPrefab;

	Sound				m_Sound;

	void Start()
	{

	}

	void Update()
	{
		if(GameManager.GetPtr().m_bPause || GameManager.GetPtr().m_bGameOver == true)
		{
			return ;
		}

		CheckPizzaOvenTimer();
	}
 
	public void InitPizzaOven( MachineInfo info )
	{
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		// The oven is placed at a fixed world position, regardless of where it was spawned.
		gameObject.transform.position = new Vector3(-395, -452, -100);
		m_Time = 0f;
		m_MakeTime = info.OperationTime;
		
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

		// The skin follows the machine level; for example, level 3 selects "hwaduk_3".
		m_Ani.skeleton.SetSkin("hwaduk_" + info.OperationLv );

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_2020);

		SetPizzaOvenMotion(PIZZAOVEN_MOTION.WAIT);
		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "S_2021");
	}
	
	void SetPizzaOvenMotion(PIZZAOVEN_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;

		switch(m_CurMotion)
		{
			case PIZZAOVEN_MOTION.WAIT:
				m_MachineInfo.Clear();
				m_Ani.state.SetAnimation(0, "1_wait", true);
				break;
			case PIZZAOVEN_MOTION.COOK:
				m_Sound = Sound.Play(SND.PIZZA_SND, false);
				// The cook animation name adds the input stuff's image suffix.
				m_Ani.state.SetAnimation(0, "2_cook" + m_InputStuff.Image, true);
				break;
		}
	}
	
	void CheckPizzaOvenTimer()
	{
		if(m_CurMotion == PIZZAOVEN_MOTION.COOK)
		{
			m_Time += Time.deltaTime;
			if(m_Time >= m_MakeTime)
			{
				StopSound();
				CreateGoods();
				
				m_Time = 0f;
				// WAIT clears MachineInfo, so Output must be read by CreateGoods before this.
				SetPizzaOvenMotion(PIZZAOVEN_MOTION.WAIT);
			}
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
			if(m_CurMotion == PIZZAOVEN_MOTION.COOK)
			{
				m_Sound = Sound.Play(SND.PIZZA_SND, false);
			}
		}
	}
	
	public void ClickPizzaOven()
	{
		// The tutorial decides whether this oven's name may be pressed now.
		if(!TutorialManager.GetPtr().IsButtonDown(gameObject.name))
		{
			return ;
		}
	
		if(m_CurMotion == PIZZAOVEN_MOTION.WAIT)
		{
			int makeTime = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			// The reported make time is ignored, because the timer uses OperationTime.
			m_MachineInfo.Making(out makeTime);
			SetPizzaOvenMotion(PIZZAOVEN_MOTION.COOK);
		}
	}

	void CreateGoods()
	{	
		// One pizza is made per machine slot. Whenever no free table is returned (-1), that pizza
		// is skipped.
		for(int i = 0; i < m_MachineInfo.SlotCount; ++i)
		{
			int tableempty = -1;

			tableempty = ThemeManager.GetPtr().m_PastaShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);

			if(tableempty == -1)
			{
				continue;
			}
		
			GameObject obj = Instantiate(m_GoodsPrefab) as GameObject;
			MyAssetBundle.ChangeShader(obj);

			Vector3 pos = ThemeManager.GetPtr().m_PastaShop.GetTablePos(TABLE_TYPE.SECOND, tableempty);

			Bowl bowl = obj.AddComponent<Bowl>();

			bowl.InitBowl(m_MachineInfo.Output[0],
			              TABLE_TYPE.SECOND,
			              tableempty,
			              pos,
			              ThemeManager.GetPtr().m_PastaShop.GetTableScale(TABLE_TYPE.SECOND, tableempty),
				          string.Empty);

			// The shop object receives the bowl by message so it can track it.
			ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", bowl);
		}
	}
}
