/*
 * Drives a steamer whose Spine animation doubles as its state. It waits in WAIT until clicked,
 * then plays PLAY for the operation time, then END, then COMPLETE, which places finished goods on
 * free third-type tables. Spine's Complete event calls EndSteamEggMotion, so each timed state
 * lasts exactly one play of its animation. A bowl's "success" callback returns the machine to
 * WAIT; InitSteamEgg must run first.
 */
using UnityEngine;
using Spine;

public class SteamEgg : MonoBehaviour {

	/// <summary>
	/// EndSteamEggMotion moves START to PLAY, PLAY to END, and END to COMPLETE. WAIT and COMPLETE
	/// stay put until a click or callback.
	/// </summary>
	enum	STEAM_EGG_MOTION
	{
		NONE	= 0,
		WAIT	,
		START	,
		PLAY	,
		END		,
		COMPLETE,
	};
	SkeletonAnimation 	m_Ani;
	STEAM_EGG_MOTION	m_CurMotion;

	private int m_MakeTime;
	private MachineInfo m_MachineInfo;
	private StuffInfo m_InputStuff;
	private GameObject m_CompleteGoods;
	/// <summary>
	/// True when the last CreateGoods placed at least one bowl; a click in COMPLETE retries when it
	/// is false.
	/// </summary>
	private bool m_GoodsMade;

	/// <summary>
	/// Operation time divided by the length of the play animation; its inverse is the play speed.
	/// </summary>
	private float m_TimeScale;
	private float m_OldTimeScale;
	
	GameObject m_GoodsPrefab;
	GameObject m_FxEffect;
	void Start () {
	}
	
	void Update () {
	}
	
	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0f;
	}
	
	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	public void InitSteamEgg( MachineInfo info )
	{
		StuffInfo useStuffinfo = GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_4012);
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3( -432, -310, -150f);
		m_MakeTime = info.OperationTime;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.skeleton.SetSkin(useStuffinfo.Lv.ToString());
		// Subscribing here makes each finished animation advance the state machine.
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate( EndSteamEggMotion );
		Spine.Animation motion_ani = m_Ani.Skeleton.Data.FindAnimation("3_play_lv"+m_MachineInfo.OperationLv);
		// For example, a 2 s play animation with OperationTime 6 gives 3, so PLAY runs at speed
		// 1/3 and lasts 6 s.
		m_TimeScale = (float)info.OperationTime / motion_ani.duration;
		m_InputStuff = GameExtern.InputSutff( StuffItems.S_4012 );
		SetSteamEggMotion( STEAM_EGG_MOTION.WAIT );
		MyAssetBundle.ChangeShader(gameObject);
		m_GoodsPrefab = MyAssetBundle.LoadPrefab ( GameExtern.GetPtr().GetAreaString() , "S_4013" );
	}
	
	private void SetSteamEggMotion(STEAM_EGG_MOTION motion)
	{
		// Resetting to the setup pose clears bones left by the previous motion.
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		if(m_CurMotion == STEAM_EGG_MOTION.WAIT)
		{
			DeleteFxEffect();
			m_Ani.timeScale = 1f;
			m_Ani.state.SetAnimation( 0 , "1_wait_lv"+m_MachineInfo.OperationLv, false );
		}
		else if(m_CurMotion == STEAM_EGG_MOTION.START)
		{
			m_Ani.state.SetAnimation( 0 , "2_start_lv"+m_MachineInfo.OperationLv, false );
		}
		else if(m_CurMotion == STEAM_EGG_MOTION.PLAY)
		{
			CreateFxEffect();
			m_Ani.timeScale = 1f / m_TimeScale;
			m_Ani.state.SetAnimation( 0 , "3_play_lv"+m_MachineInfo.OperationLv, false );
		}
		else if(m_CurMotion == STEAM_EGG_MOTION.END)
		{
			m_Ani.timeScale = 1f;
			m_Ani.state.SetAnimation( 0 , "4_end_lv"+m_MachineInfo.OperationLv, false );
		}
		else if(m_CurMotion == STEAM_EGG_MOTION.COMPLETE)
		{
			// COMPLETE shows the wait animation but keeps the COMPLETE state, so clicks start no
			// new batch until DeleteGoods sets WAIT.
			m_Ani.state.SetAnimation( 0 , "1_wait_lv"+m_MachineInfo.OperationLv, false );
		}
	}

	private void EndSteamEggMotion( Spine.AnimationState state, int trackIndex, int loopcnt )
	{
		if(m_CurMotion == STEAM_EGG_MOTION.START)
		{
			SetSteamEggMotion(STEAM_EGG_MOTION.PLAY);
		}
		else if(m_CurMotion == STEAM_EGG_MOTION.PLAY)
		{
			SetSteamEggMotion(STEAM_EGG_MOTION.END);
		}
		else if(m_CurMotion == STEAM_EGG_MOTION.END)
		{
			SetSteamEggMotion(STEAM_EGG_MOTION.COMPLETE);
			CreateGoods();
		}
	}
	
	public void ClickSteamEgg()
	{
		// Clicks are ignored unless the tutorial manager allows this machine's name.
		if( !TutorialManager.GetPtr().IsButtonDown( gameObject.name ))
			return;

		if(m_CurMotion == STEAM_EGG_MOTION.COMPLETE && !m_GoodsMade)
			CreateGoods();

		// A batch reloads one S_4012 stuff and goes straight to PLAY, skipping the START
		// animation.
		if(m_CurMotion == STEAM_EGG_MOTION.WAIT)
		{
			int time = 0;
			m_MachineInfo.Clear();
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making( out time );

			SetSteamEggMotion(STEAM_EGG_MOTION.PLAY);
			
		}

	}
	private void CreateGoods()
	{
		// Makes one bowl per machine slot on a table from GetEmptyTableIndex, skipping slots when
		// no table is free. m_CompleteGoods keeps only the last bowl made.
		m_GoodsMade = false;
		for( int i = 0; i < m_MachineInfo.SlotCount; ++i )
		{
			
			int new_table_index = -1;
			new_table_index = ThemeManager.GetPtr().m_SushiShop.GetEmptyTableIndex( TABLE_TYPE.THIRD );
			if( new_table_index == -1 )
				continue;
			
			m_CompleteGoods = (GameObject)Instantiate( m_GoodsPrefab );
			m_GoodsMade = true;
			MyAssetBundle.ChangeShader(m_CompleteGoods);
			Vector3 new_pos = ThemeManager.GetPtr().m_SushiShop.GetTablePos( TABLE_TYPE.THIRD, new_table_index );

			Bowl newBowl = m_CompleteGoods.AddComponent<Bowl>();
			newBowl.InitBowl( m_MachineInfo.Output[0] , TABLE_TYPE.THIRD, new_table_index , new_pos,ThemeManager.GetPtr().m_SushiShop.GetTableScale( TABLE_TYPE.THIRD, new_table_index ),"");
			// The bowl is registered with the shop by message, and its CallBack reports back to
			// DeleteGoods.
			ThemeManager.GetPtr().m_ObjShop.SendMessage( "AddBowlList", newBowl );
			
			CallBack callback  = m_CompleteGoods.AddComponent<CallBack>();
			callback.SetCallBack( DeleteGoods );
		}
	}
	
	private void DeleteGoods( string str )
	{
		// Only a "success" outcome, such as a bowl taken onto the feeder rail, resets the machine
		// to WAIT.
		if( str.Equals( "success" ))
		{
			SetSteamEggMotion( STEAM_EGG_MOTION.WAIT );
		}
	}
	
	private void CreateFxEffect()
	{
		// Any earlier effect is destroyed first, so at most one steam effect is kept per machine.
		if( m_FxEffect )
			Destroy( m_FxEffect );
		m_FxEffect = Instantiate( Resources.Load( "Prefabs/Effect/EggSteam" ) ) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		m_FxEffect.transform.localPosition = new Vector3( -10 , 70 , gameObject.transform.localPosition.z -1);
	}
	
	private void DeleteFxEffect()
	{
		if( m_FxEffect )
			Destroy( m_FxEffect );
	}
}
