/*
 * Runs a conveyor of 30 dishes that move clockwise around an ellipse. It also runs a two-slot
 * feeder rail on the left that loads finished bowls onto the conveyor. Each frame Update advances
 * every dish's time, turns it into an angle and a screen position, and scales the dish by its
 * height; customers at four x windows can take goods from dishes in the upper part of the loop.
 * Update then tries to push feeder objects forward with iTween moves, whose completion callbacks,
 * called by name on this object, hand a bowl to a dish or from slot 1 to slot 0. InitRail must run
 * before Update, Pause or any feeder method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using EnumTypes;

public class Rail : MonoBehaviour {

	/// <summary>
	/// Filled by InitRail in index order; EmptyRotationSlot returns indices into this list.
	/// </summary>
	private List<RAIL_DISH> m_RailDish = new List<RAIL_DISH>();
	/// <summary>
	/// Feeder slots, where slot 0 is next to the conveyor. A slot is full while it holds an idle
	/// object, and m_Moving marks a slot whose object is being tweened.
	/// </summary>
	private GameObject[] m_StartRailObj = new GameObject[ MAX_START_RAIL_SLOT ];
	private bool[] m_FullSlot = new bool[ MAX_START_RAIL_SLOT ];
	private bool[] m_Moving = new bool[ MAX_START_RAIL_SLOT ];

	/// <summary>
	/// Ellipse centre y and radii used by GetPos: the loop spans x -1140..1140 and y -687..33.
	/// </summary>
	private const int FOCUS_Y = -327;
	private const int RADIUS_X = 1140;
	private const int RADIUS_Y = 360;
	private const int MAX_DISH = 30;
	private const int MAX_START_RAIL_SLOT = 2;

	private float m_MaxLen;
	private SkeletonAnimation m_RotationRail;
	private SkeletonAnimation m_StartRail;
	private float m_RotationRailTimeScale;
	/// <summary>
	/// m_OldStartRailTimeScale is the feeder speed used only while a bowl moves;
	/// m_PausedStartRailTimeScale is whatever speed was live when Pause ran.
	/// </summary>
	private float m_OldStartRailTimeScale;
	private float m_PausedStartRailTimeScale;
	private Vector2 m_Focus;
	/// <summary>
	/// Seconds for one full lap of a dish.
	/// </summary>
	private float m_MaxTime;
	private MachineStruct m_Machine;

	void Start ()
	{
	}

	void Update()
	{
		// Dish times only accumulate here, so they freeze while the game is paused.
		if( GameManager.GetPtr().m_bPause )
			return;
		RotationDish (); 
		CheckMoveNextSlot();
	}
	public void Pause()
	{
		// Current speeds are saved so Resume restores them exactly, including a feeder speed of 0
		// when no move is running.
		m_RotationRailTimeScale = m_RotationRail.timeScale;
		m_PausedStartRailTimeScale = m_StartRail.timeScale;
		
		m_RotationRail.timeScale 	= 0f;
		m_StartRail.timeScale		= 0f;

		for( int i = 0; i < MAX_START_RAIL_SLOT; ++i )
		{
			if( m_StartRailObj[ i ] != null )
			{
				iTween.Pause( m_StartRailObj[ i ] );
			}
		}
	}

	public void Resume()
	{
		m_RotationRail.timeScale 	= m_RotationRailTimeScale;
		m_StartRail.timeScale		= m_PausedStartRailTimeScale;
		for( int i = 0; i < MAX_START_RAIL_SLOT; ++i )
		{
			if( m_StartRailObj[ i ] != null )
			{
				iTween.Resume( m_StartRailObj[ i ] );
			}
		}
	}

	public void InitRail( MachineStruct machine )
	{
		m_Machine = machine;
		int operation_time = machine.OperationTime;
		// Lap length follows operation time; for example, OperationTime 7 gives a lap of about 9
		// seconds.
		m_MaxTime = operation_time / 0.7777778f;
		//로테이션 레일
		m_RotationRail = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_RotationRail.skeleton.SetToSetupPose();
		m_RotationRail.name = MachineItems.M_4003.ToString();
		m_RotationRail.state.SetAnimation( 0 , "rail_"+machine.OperationLv, true );
		gameObject.transform.position = new Vector3( 0f, -542f, -100f );
		MyAssetBundle.ChangeShader(gameObject);
		// Higher operation levels play the rail faster: level 2 gives timeScale 2.
		m_RotationRail.timeScale = 1f + machine.OperationLv * 0.5f;
		GameObject start_rail_prefab = MyAssetBundle.LoadPrefab( GameExtern.GetPtr().GetAreaString() , "StartRail");
		GameObject rail_obj = (GameObject)Instantiate( start_rail_prefab );
		m_StartRail = rail_obj.GetComponentInChildren<SkeletonAnimation>();
		m_StartRail.skeleton.SetToSetupPose();
		m_StartRail.state.SetAnimation( 0 , "rail_"+machine.OperationLv, true );
		m_StartRail.transform.position = new Vector3( -812, -294f, -100f );
		m_StartRail.name = MachineItems.M_4003.ToString()+"_S";
		// The feeder starts stopped; CheckMoveNextSlot runs it only while a bowl is being moved.
		m_OldStartRailTimeScale = 1f + machine.OperationLv * 0.5f;
		m_StartRail.timeScale = 0f;
		MyAssetBundle.ChangeShader(rail_obj);

		m_MaxLen = 720f;
		// The focus is the bottom of the ellipse, (0, -687), which GetScale measures from.
		m_Focus = new Vector2( 0f, FOCUS_Y-360 );

		//레일 그림자 
		start_rail_prefab = MyAssetBundle.LoadPrefab( GameExtern.GetPtr().GetAreaString() , "RailSpot_Hide");
		// The shadow prefab is scaled here once, before every dish receives it.
		start_rail_prefab.transform.localScale = new Vector3( 0.8f, 0.8f, 1f);
		// Spacing is 360/30*0.7777778, about 9.33 degrees, so 30 dishes starting at -220 cover 280
		// degrees: the loop minus the 80-degree gap that RotationDish skips.
		float rot_delta = 360f / MAX_DISH * 0.7777778f;
		for( int i = 0; i < MAX_DISH; ++i )	
		{
			RAIL_DISH dish = new RAIL_DISH();
			dish.InitRailDish( i, -220-(rot_delta*i), start_rail_prefab, gameObject, m_MaxTime );
			dish.SetStartPos( GetPos( dish ) );
			m_RailDish.Add( dish );
		}
	}

	public void CheckCollisionRailDish()
	{
		// Only the dish that GameManager reports as the collided object may take the selected
		// bowl. If it accepts, the bowl leaves its table and the selection is removed with
		// "success".
		for( int i = 0; i < m_RailDish.Count; ++i )
		{
			RAIL_DISH dish = m_RailDish[ i ];
			if( dish.m_Dish == GameManager.GetPtr().m_CollisionObj )
			{
				if( dish.Collision( GameManager.GetPtr().m_SelectObj.gameObject ) )
				{
					GameManager.GetPtr().m_SelectObj.GetComponent<Bowl>().ClearTable();
					GameManager.GetPtr().DeleteSelectObj( "success" );
				}
			}
		}
	}
	
	private void RotationDish()
	{
		for (int i =0; i < m_RailDish.Count; ++i) 
		{
			m_RailDish[i].m_Time += Time.deltaTime;
			// The wrap subtracts one lap; an overshoot left by the gap jump below is wrapped on
			// the next frame.
			if (m_RailDish[i].m_Time >= m_MaxTime)
				m_RailDish [i].m_Time -= m_MaxTime;
			// The angle runs from 0 to -360 over a lap.
			m_RailDish[ i ].m_Angle = -(360f * m_RailDish[i].m_Time / m_MaxTime);
			// Angles in (-220, -140] lie around the bottom of the ellipse. Adding a 4.5th of a lap
			// moves a dish 80 degrees, so a dish that reaches -140 lands near -220. The position
			// set this frame still uses the angle from before the jump.
			if( m_RailDish[ i ].m_Angle <= -140f && m_RailDish[ i ].m_Angle > -220f )
			{
				m_RailDish[ i ].m_Time += m_MaxTime / 4.5f;
			}
			m_RailDish[i].m_Dish.transform.position = GetPos( m_RailDish[ i ] );
			m_RailDish[ i ].SetGoodsScale( GetScale( m_RailDish[ i ].m_Dish.transform.position.y ) );
			if( m_RailDish[ i ].m_Goods != null )
			{
				// Customers are served only from the upper part of the loop (y >= -200) and not
				// from dishes marked m_bCatch. After a successful serve the goods are destroyed
				// and the dish is emptied.
				if( m_RailDish[ i ].m_Dish.transform.position.y >= -200f &&
				    m_RailDish[ i ].m_bCatch == false )
				{

					int cust_idx = GetCustomerIndex( m_RailDish[ i ].m_Dish.transform.position.x );
					if( cust_idx != -1 )
					{
						if( CustomerManager.GetPtr().CollisionRailDish( m_RailDish[ i ].m_Goods.name, cust_idx ) )
						{
							Destroy( m_RailDish[ i ].m_Goods );
							m_RailDish[ i ].m_Goods = null;
						}
					}
				}
			}
		}
	}

	private Vector3 GetPos( RAIL_DISH dish )
	{
		Vector3 temp = dish.m_Dish.transform.position;
		
		// Angle 0 maps to the top point (0, 33), -90 to the right end (1140, -327), -180 to the
		// bottom (0, -687) and -270 to the left end (-1140, -327).
		double d_angle = ((dish.m_Angle+90f)*Mathf.PI) / 180f ; // 중앙에서 90인 각임으로 거기서 시작
		temp.x = (float)(RADIUS_X * System.Math.Cos(d_angle));
		temp.y = (float)(RADIUS_Y * System.Math.Sin(d_angle));
		temp.y += FOCUS_Y;
		return temp;
	}
	
	private Vector3 GetScale( float y )
	{
		// Scale shrinks with vertical distance from the bottom focus: y -687 gives 1, and the top
		// y of 33 is 720 away and gives 0.8.
		float curLen = Vector2.Distance( m_Focus, new Vector2( 0, y));
		float rate =	curLen / m_MaxLen;
		float scale =	1f - ( 0.2f * rate );
		if ( scale >= 1f)
			scale = 1f;
		return new Vector3( scale, scale, 1f );
	}

	private int GetCustomerIndex( float x )
	{
		// Four 30-unit x windows, numbered 2, 0, 1, 3 from left to right; any other x returns -1.
		// The windows do not overlap, so at most one of them matches.
		int result = -1;
		if( x > -650 && x < -620)
			result =  2 ; 
		if( x > -310 && x < -280)
			result =  0 ;
		if( x > 280  && x < 310)
			result =  1 ;
		if( x > 620  && x < 650)
			result =  3 ;

		return result;
	}

	public int EmptyRotationSlot()
	{
		// Returns the lowest-index dish that sits in the load window of -275..-285 degrees, near
		// the left end beside the feeder, and carries no goods; otherwise -1.
		int index = -1;
		for( int i = 0; i < m_RailDish.Count; ++i )
		{
			RAIL_DISH dish = m_RailDish[ i ];
			if( dish.m_Angle <= -275f
			   && dish.m_Angle >= -285f )
			{
				if( dish.m_Goods == null )
				{
					index = i;
					break;
				}
			}
		}
		return index;
	}

	public bool InputStartRail( GameObject obj )
	{
		// Only a slot that is neither full nor moving is offered, slot 0 first.
		int idx = EmptyStartRailSlot();

		if( idx == -1 )
			return false;

		if( m_StartRailObj[ idx ] == null )
		{
			m_FullSlot[ idx ] = true;
			m_StartRailObj[ idx ] = obj;
			// Slot 0 sits at x -930 and slot 1 at -750.
			m_StartRailObj[ idx ].transform.position = new Vector3( -930 + (180*idx), -285f, -150f);
			// The bowl leaves its table and its owner is told "success". Its collider is disabled,
			// so it no longer fires trigger events while it is on the feeder.
			Bowl bowl = obj.GetComponent<Bowl>();
			bowl.ClearTable();
			CallBack call_back = obj.GetComponent<CallBack>();
			if( call_back )
				call_back.ActionCallBack( "success" );
			BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();
			collider.enabled = false;
			return true;
		}
		return false;
	}
		

	private int EmptyStartRailSlot()
	{
		int index = -1;
		for( int i = 0; i < MAX_START_RAIL_SLOT; ++i )
		{
			if( !m_FullSlot[ i ] && !m_Moving[ i ] )
			{
				index = i;
				break;
			}
		}
		return index;
	}
	public void CheckMoveNextSlot()
	{
		// Slot 0 slides to x -1110 at the conveyor, and slot 1 slides to -930, the position of
		// slot 0. Move time drops with level: level 0 takes 1.5 s and level 2 takes 1 s.
		int[] target_px = { -1110 , -930 };
		float time = 1.5f - m_Machine.OperationLv * 0.25f;
		for( int i = 0; i < MAX_START_RAIL_SLOT; ++i )
		{
			if( i == 0 )
			{
				// Slot 0 leaves only when an empty dish is at the load window; that dish's index
				// is passed to the completion callback.
				int rail_idx = EmptyRotationSlot();
				if( rail_idx != -1 )
				{
					if( m_FullSlot[ i ] && !m_Moving[ i ] )
					{
						Hashtable param = new Hashtable();
						param.Add( "x" , target_px[ i ] );
						param.Add( "time", time );
						param.Add( "easetype", iTween.EaseType.linear );
						param.Add( "oncomplete", "SetGoodsToRotationRail" );
						param.Add( "oncompleteparams", rail_idx );
						param.Add( "oncompletetarget", gameObject );
						iTween.MoveTo( m_StartRailObj[ i ], param );				
						m_StartRail.timeScale = m_OldStartRailTimeScale;
						// Clearing full and setting moving when the move starts keeps the slot
						// from being refilled until the callback releases it.
						m_FullSlot[ i ] = false;
						m_Moving[ i ] = true;
					}
				}
			}
			else
			{
				// Slot 1 advances only when slot 0 is empty and idle.
				if( !m_FullSlot[ i - 1] && !m_Moving[ i - 1 ] && m_FullSlot[ i ] && !m_Moving[ i ] )
				{
					Hashtable param = new Hashtable();
					param.Add( "x" , target_px[ i ] );
					param.Add( "time", time );
					param.Add( "easetype", iTween.EaseType.linear );
					param.Add( "oncomplete", "DoneMoveNextSlot" );
					param.Add( "oncompleteparams", i );
					param.Add( "oncompletetarget", gameObject );
					iTween.MoveTo( m_StartRailObj[ i ], param );
					m_StartRail.timeScale = m_OldStartRailTimeScale;
					m_FullSlot[ i ] = false;
					m_Moving[ i ] = true;
				}
			}
		}
	}

	private void SetGoodsToRotationRail( int rail_idx )
	{
		// Called by iTween when slot 0 finishes. It stops the feeder animation, frees slot 0 and
		// gives the object to the dish chosen when the move began.
		m_StartRail.timeScale = 0f;
		m_Moving[ 0 ] = false;
		m_RailDish[ rail_idx ].Collision( m_StartRailObj[ 0 ] );
		m_StartRailObj[ 0 ] = null;
	}
	
	private void DoneMoveNextSlot( int idx )
	{
		m_StartRail.timeScale = 0f;
		// Called when slot 1 finishes. The object now belongs to slot 0, which becomes full and
		// idle, so the next CheckMoveNextSlot can push it onto the conveyor.
		m_FullSlot[ idx - 1 ] = true;
		m_StartRailObj[ idx - 1 ] = m_StartRailObj[ idx ];
		m_Moving[ idx ] = false;
		m_StartRailObj[ idx ] = null;
	}

	public bool Collision( GameObject obj )
	{	
		// Accepts only bowls whose names contain "B_" and whose goods are complete, and only while
		// slot 1 is free and idle.
		if( obj.name.Contains( "B_" ) )
		{
			Bowl bowl = obj.GetComponent<Bowl>();
			if( bowl.m_CompleteGoods == GoodsItems.None )
				return false;

			int idx = 1;
			if( !m_FullSlot[ idx ] && !m_Moving[ idx ] )
			{
				ThemeManager.GetPtr().m_SushiShop.CompleteGoods( obj );
				return true;
			}

		}
		return false;
	}

	void OnTriggerEnter2D( Collider2D col )
	{
		// Nothing is reported while the rail itself is selected, and only bowls are reported to
		// GameManager.
		if( GameManager.GetPtr().m_SelectObj == gameObject )
		   return;
		if( col.gameObject.name.Contains( "B_" ))
		{
			GameManager.GetPtr().TriggerEnter( col.gameObject , gameObject );
		}
	}
	void OnTriggerExit2D( Collider2D col )
	{
		GameManager.GetPtr().TriggerExit( gameObject );
	}
	void OnTriggerStay2D( Collider2D col )
	{
		// Stay repeats the enter report until GameManager records this rail as the collision
		// object.
		if( GameManager.GetPtr().m_CollisionObj == gameObject )
			return;
		OnTriggerEnter2D( col );
	}
	
	void Selected()
	{
	}
	void UnSelected()
	{	
	}
}

public class RailDish : MonoBehaviour {

	public GameObject m_Dish;

	void Start () {
	
	}
	
	void Update () {
	
	}
	public void InitRailDish( GameObject obj )
	{
		m_Dish = obj;
	}
}
