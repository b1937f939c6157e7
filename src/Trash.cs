/*
 * A trash can that accepts dragged items only while armed. Selected switches it to the ready
 * animation, and UnSelected or a completed drop switches it back. Triggers report candidates to
 * GameManager after filtering sauces by whether they count as garbage, and Collision performs the
 * disposal.
 */
using UnityEngine;
using EnumTypes;

public class Trash : MonoBehaviour {

	enum TRASH_MOTION
	{
		NONE = 0,
		OPERATION_READY,
		WAIT,
	};
	
	SkeletonAnimation	m_Ani;
	TRASH_MOTION		m_CurMotion;
	void Start () 
	{
		gameObject.name = "Trash";
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		SetTrashMotion( TRASH_MOTION.WAIT );
		// Only the four listed areas get a position; any other area keeps the prefab position.
		switch( GameExtern.GetPtr().AreaItem )
		{
		case AreaItems.A_0001:
			gameObject.transform.position = new Vector3( -459, -540, -110 );
			break;
		case AreaItems.A_0002:
			gameObject.transform.position = new Vector3( -635, -534, -110 );
			break;
		case AreaItems.A_0003:
			gameObject.transform.position = new Vector3( -570, -552, -100 );
			break;
		case AreaItems.A_0004:
			gameObject.transform.position = new Vector3( -473, -542, -100 );
			break;
		}
		MyAssetBundle.ChangeShader(gameObject);
	}
	void Update () 
	{
	
	}
	private void SetTrashMotion( TRASH_MOTION motion )
	{
		// Repeat requests for the current motion are ignored. m_CurMotion starts as NONE, so the
		// WAIT set in Start takes effect.
		if( m_CurMotion == motion )
			return;
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		if(m_CurMotion == TRASH_MOTION.WAIT)
			m_Ani.state.SetAnimation( 0 , "wait", false );
		else if(m_CurMotion == TRASH_MOTION.OPERATION_READY)
			m_Ani.state.SetAnimation( 0 , "1_operation_ready", false );
	}
	
	public bool Collision( GameObject obj )
	{
		if( m_CurMotion == TRASH_MOTION.OPERATION_READY )
		{
			// Sauce items ("S_") are refused unless they count as garbage; bowls are cleared and
			// deleted, and other objects are accepted with no extra work.
			if( obj.name.Contains( "S_" ) && !IsGabageSauce( obj.name ))
				return false;
			if( obj.name.Contains( "B_" ) )
			{
				Bowl delete_bowl = obj.GetComponent<Bowl>();
				delete_bowl.ClearTable();
				ThemeManager.GetPtr().m_ObjShop.SendMessage( "DeleteBowl", delete_bowl );
			}
			// After a drop the can disarms, customer garbage checks run and trash use is recorded.
			SetTrashMotion( TRASH_MOTION.WAIT );
			CustomerManager.GetPtr().CheckGarbageFeature();
			GameManager.GetPtr().m_UseTrashCan = true;
			
			Sound.Play(SND.WASTE_SND, false);
			return true;
		}
		return false;
	}
	
	void OnTriggerEnter2D( Collider2D col )
	{
		if( TutorialManager.GetPtr().m_IsTutorial )
		{
			// During the tutorial only item S_3005 may target the can.
			if( !col.gameObject.name.Equals( "S_3005" ))
				return;
		}
		else
		{
			if( col.gameObject.name.Contains( "S_" ) && !IsGabageSauce( col.name ) )
				return;
		}
		GameManager.GetPtr().TriggerEnter( col.gameObject , gameObject );
	}
	
	private bool IsGabageSauce( string name)
	{
		// Grilled variants are checked as their base item. Enum.Parse throws if the remaining name
		// is not a StuffItems member.
		name = name.Replace( "_Grill" , string.Empty );
		StuffItems use_item = (StuffItems)System.Enum.Parse( typeof(StuffItems) , name );
		// Exempt names are never garbage; any other item counts as garbage when its max price
		// level is 0.
		if( NotGabage( name ))
			return false;
		
		if( Extern.m_JsonParse.GetItemInfo( use_item ).MaxPriceLevel == 0 )
			return true;
		return false;
	}
	
	private bool NotGabage( string name )
	{
		// Matching is by substring, so any name containing S_4002 is exempt.
		string[] not_gabage_list = {
			"S_4002",
		};
		
		for (int i = 0; i<not_gabage_list.Length; ++i)
			if( name.Contains( not_gabage_list[i]) )
			return true;
		return false;
	}

	void OnTriggerExit2D( Collider2D col )
	{
		GameManager.GetPtr().TriggerExit( gameObject );
	}
	
	void Selected()
	{
		if( m_CurMotion == TRASH_MOTION.WAIT )
			SetTrashMotion( TRASH_MOTION.OPERATION_READY );
	}
	
	void UnSelected()
	{	
		if( m_CurMotion == TRASH_MOTION.OPERATION_READY )
			SetTrashMotion( TRASH_MOTION.WAIT );
	}
}
