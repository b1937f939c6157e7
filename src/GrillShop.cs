/*
 * Runs the grill-shop stage. InitGrillShop builds the hall, trash, machines, sauces, main tables
 * and item bowls from area and stage data, then starts the music and schedules the opening
 * animation. Each frame, Update turns mouse input into drag-and-drop: a press picks up a B_/S_
 * object, uses a UI_ button, or taps the fried onion; holding drags the object; releasing checks
 * trash, tutorial, customers, bowls and grill slots before dropping it. Bowls occupy table slots
 * whose Empty flag is claimed by GetEmptyTableIndex and released by SetEmptyTable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrillShop : GameManager 
{
	// trash
	private Trash m_Trash = null;
	// grill
	private Grill m_GrillMachine = null;
	// fried onion;
	private FriedOnion m_FriedOnion = null;
	// bowl list
	private List<Bowl> m_BowlList = new List<Bowl>();

	// Main Table
	private List<Tables> m_MainTable = new List<Tables>();
	// Sub Table
	private List<Tables> m_SubTable = new List<Tables>();

	// grill bgm
	private Sound m_GrillBgm = null;
	// remodeling wine
	private List<GrillWine> m_GrillWineList = new List<GrillWine>();
	
	// Use this for initialization
	void Start () 
	{
		GC.Collect();
		
		Extern.UIRootChange_WebGl();
		PopupUIManager.Instance.Clear();	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the game is over, time is up or play has not started, this early return skips all
		// input handling and CheckBgEffect.
		if(m_bGameOver || m_bTimeOver || !m_bPlayGame)
		{
			return;
		}
		
		// 마우스 버튼을 눌렀을 때
		if( Input.GetMouseButtonDown(0) && m_SelectObj == null )
		{
			// A raycast with a zero direction tests only the point under the pointer, so it hits
			// whichever 2D collider contains that point.
			Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(vec, Vector2.zero);
			// Collider에 충돌된 오브젝트가 있을 때
			if( hit.collider != null )
			{
				// Object선택
				if( !CollisionObject(hit.collider.gameObject) )
				{
					// The onion is tapped only when CollisionObject returned false, which also
					// covers UI buttons that the tutorial blocked or that only created a bowl.
					if( m_FriedOnion != null && hit.collider.gameObject == m_FriedOnion.gameObject )
						m_FriedOnion.ClickFriedOnion();
				}
			}
			else 
			{
				//reset
				FindNearObject(m_BowlList);
			}
		}
		// 버튼을 누르고 있을 때
		if( Input.GetMouseButton(0) && m_SelectObj != null )
		{
			Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// The held object is drawn 50 units above the pointer, and its own z is kept so its
			// draw depth does not change while dragging.
			vec.y += 50;
			vec.z = m_SelectObj.transform.position.z;
			m_SelectObj.transform.position = vec;
		}
		//마우스 뗄 때
		if( Input.GetMouseButtonUp(0) && m_SelectObj != null )
		{ 
			// Trash is checked before the tutorial gate, so a drop onto the trash is handled even
			// if the tutorial then rejects the release.
			CheckCollisionTrash();
			
			// If the tutorial refuses a release on the object under the drop point, the held
			// object is removed and no customer, bowl or grill check runs.
			if(m_CollisionObj != null && !TutorialManager.GetPtr().IsButtonUp(m_CollisionObj.name) )
			{	
				RemoveSelectObj();
				return;
			}
			
			CustomerManager.GetPtr().CheckCollisionCustomer();
			// None means no plate took the item, so no drop sound plays.
			StuffItems si = CheckCollisionBowl(m_BowlList);
			if( si != StuffItems.None )
			{
				CollisonBowSound(si);
			}
			// Does nothing on stages where the grill machine was not created.
			CheckCollisionGrill();
			// Every release path ends by clearing the held object, whether or not anything
			// accepted it.
			RemoveSelectObj();
		}
		
		CheckBgEffect();
	}
	
	/// <summary>
	/// S_3006 and S_3007 play the sauce sound, S_3008 to S_3010 play the dish-plus sound, and any
	/// other item plays the steak-move sound.
	/// </summary>
	void CollisonBowSound(StuffItems stuff_item)
	{
		switch(stuff_item)
		{
		//souce
		case StuffItems.S_3006:
		case StuffItems.S_3007:
			Sound.Play(SND.SOUCE_OUT_SND,false);
			break;
		case StuffItems.S_3008:
		case StuffItems.S_3009:
		case StuffItems.S_3010:
			Sound.Play(SND.GRILL_DISH_PLUS_SND,false);
			break;
		default:
			Sound.Play(SND.STEAK_MOVE_SND,false);
			break;
		}	
	}
	

	
	//게임을 멈춘ㄷㅏ.
	public void PauseGame()
	{
		// Only the wine machines are paused here; grill and onion sounds are handled by
		// PauseSound.
		for(int i =0; i < m_GrillWineList.Count; i++)
		{
			m_GrillWineList[i].Pause();
		}
	}
	
	//게임을 재개
	public void ResumeGame()
	{
		for(int i =0; i < m_GrillWineList.Count; i++)
		{
			m_GrillWineList[i].Resume();
		}
	}
	
	//사운드를 멈춤
	public void PauseSound(SOUND_TYPE type)
	{
		// BGM pauses only the music. Any other type pauses the effect sounds of the grill, the
		// onion and each wine machine, skipping machines not created for this stage.
		if(type ==  SOUND_TYPE.BGM )
		{
			if( m_GrillBgm != null )
			{
				m_GrillBgm.Pause();
			}
		}
		else
		{
			if(m_GrillMachine != null)
				m_GrillMachine.PauseSound();
			if(m_FriedOnion != null)
				m_FriedOnion.PauseSound();
			
			for(int i =0; i < m_GrillWineList.Count; i++)
			{
				m_GrillWineList[i].PauseSound();
			}
		}
	}
	
	//사운드를 활성화
	public void ResumeSound(SOUND_TYPE type)
	{
		if(type ==  SOUND_TYPE.BGM )
		{
			if( m_GrillBgm != null )
			{
				m_GrillBgm.Resume();
			}
			else
			{
				// If the music was never started, resuming BGM starts the looping track and keeps
				// its handle for later pauses.
				m_GrillBgm = Sound.Play(SND.STEAK_BGM_SND,true);
			}
		}
		else
		{
			if(m_GrillMachine != null)
				m_GrillMachine.ResumeSound();
			if(m_FriedOnion != null)
				m_FriedOnion.ResumeSound();
			
			for(int i =0; i < m_GrillWineList.Count; i++)
			{
				m_GrillWineList[i].ResumeSound();
			}
		}
	}
	
	/// <summary>
	/// Order matters: CreateMainTable must run before any CreateBowl, because GetEmptyTableIndex
	/// searches m_MainTable. OpenAnimation is invoked by name after one second, so the string must
	/// match that method's name.
	/// </summary>
	public void InitGrillShop()
	{
		LoadOpen();
		InitGame();
		
		AreaItems area = GameExtern.GetPtr().AreaItem;
		LoadHallBg(area);
		LoadInterior(area);
		LoadMachine(area);
		LoadSauce(area);
		CreateMainTable();
		CreateItemGoods();
		m_GrillBgm = Sound.Play(SND.STEAK_BGM_SND,true);
		Invoke("OpenAnimation",1.0f);
	}

	
	void CreateItemGoods()
	{
		//balsamico, plum
		if( GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0002) ||
			GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0002) )
		{
			// Two fixed positions, one for each extra bowl created below. These bowls are added to
			// the list directly and claim no table slot.
			Vector3[] arr_vec =
			{
				new Vector3(297,-496,-150.0f),
				new Vector3(391,-502,-150.0f),
			};
			
			GameObject src = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),"B_ITEM");
			for(int i = 0; i < 2; i ++)
			{
				GameObject obj = GameObject.Instantiate(src) as GameObject;
				Bowl bowl = obj.AddComponent<Bowl>();
				bowl.InitBowl(arr_vec[i],new Vector3(1.0f,1.0f,1.0f));
				AddBowlList(bowl);
			}
		}
	}
	
	
	void LoadHallBg(AreaItems area)
	{
		int stage = GameExtern.GetPtr().Stage;
		GameObject bg_prefab = MyAssetBundle.LoadPrefab(area.ToString(),"GrillShopHall");
		GameObject hall_bg= GameObject.Instantiate(bg_prefab) as GameObject;
		SetBgEffectObj(hall_bg);
		
		bg_prefab = MyAssetBundle.LoadPrefab(area.ToString(),"Trash");
		GameObject obj = GameObject.Instantiate(bg_prefab) as GameObject;
		m_Trash = obj.AddComponent<Trash>();
		// Registers the UI buttons for one bowl type and the listed S_ items for this area and
		// stage.
		LoadSauceUI(area,stage,BowlItems.B_3001);
		LoadSauceUI(area,stage,StuffItems.S_3001);
		
		LoadSauceUI(area,stage,StuffItems.S_3008);
		LoadSauceUI(area,stage,StuffItems.S_3009);
		LoadSauceUI(area,stage,StuffItems.S_3010);
	}
	
	void LoadInterior(AreaItems area)
	{
		GameObject src = MyAssetBundle.LoadPrefab(area.ToString(),"GrillShopInterior");
		GameObject bg_prefab = GameObject.Instantiate(src) as GameObject;
		MyAssetBundle.ChangeShader(bg_prefab);
		
		tk2dSprite[] spr = bg_prefab.GetComponentsInChildren<tk2dSprite>();
	
		// I_3001 and I_3004 use the play-time level, I_3002 and I_3005 the wait-time level, and
		// I_3003 and I_3006 the bonus level.
		Dictionary<string,int> dic_item_lv = new Dictionary<string, int>();
		dic_item_lv.Add("I_3001",m_Model.GetItemData().GetPlaytimeLv("I_3001"));
		dic_item_lv.Add("I_3002",m_Model.GetItemData().GetWaittimeLv("I_3002"));
		dic_item_lv.Add("I_3003",m_Model.GetItemData().GetBonusLv("I_3003"));
		dic_item_lv.Add("I_3004",m_Model.GetItemData().GetPlaytimeLv("I_3004"));
		dic_item_lv.Add("I_3005",m_Model.GetItemData().GetWaittimeLv("I_3005"));
		
		dic_item_lv.Add("I_3006",m_Model.GetItemData().GetBonusLv("I_3006"));
		// Child sprites are matched by exact name and switched to id plus level; for example,
		// level 2 of I_3001 gives the Plaque sprite "I_3001_2". Sprites with other names keep
		// their current image.
		foreach( tk2dSprite sprite in spr)
		{
			// 간판
			if(sprite.name.Equals("Plaque"))
			{
				sprite.SetSprite("I_3001_" + dic_item_lv["I_3001"]);
			}
			// Table
			if(sprite.name.Equals("Table"))
			{
				sprite.SetSprite("I_3002_" + dic_item_lv["I_3002"]);
			}
			// WineBottle
			if(sprite.name.Equals("WineBottle"))
			{
				sprite.SetSprite("I_3003_" + dic_item_lv["I_3003"]);
			}
			// Tv
			if(sprite.name.Equals("Tv"))
			{
				sprite.SetSprite("I_3004_" + dic_item_lv["I_3004"]);
			}
			// Horn
			if(sprite.name.Equals("Horn"))
			{
				sprite.SetSprite("I_3005_" + dic_item_lv["I_3005"]);
			}
			// Dart
			if(sprite.name.Equals("Dart"))
			{
				sprite.SetSprite("I_3006_" + dic_item_lv["I_3006"]);
			}

		}
	}
	
	/// <summary>
	/// Each machine is created only if the JSON data enables it for this area and stage; otherwise
	/// its field stays null, which is why later code null-checks it.
	/// </summary>
	void LoadMachine(AreaItems area)
	{
		int stage = GameExtern.GetPtr().Stage;
		
		// 그리들
		if( Extern.m_JsonParse.IsEnableItem(area,stage,MachineItems.M_3001) )
		{
			CreateGrillMachine();
		}
		
		// 와인 바틀
		if( Extern.m_JsonParse.IsEnableItem(area,stage,MachineItems.M_3002))
		{
			CreateWine();
		}
		
		// 양파
		if( Extern.m_JsonParse.IsEnableItem(area,stage,MachineItems.M_3003))
		{
			CreateOnion();
		}
	}
	
	void LoadSauce(AreaItems area)
	{
		int stage = GameExtern.GetPtr().Stage;
		if( Extern.m_JsonParse.IsEnableItem(area, stage, StuffItems.S_3006) )
		{
			CreateSauce(GameExtern.InputSutff(StuffItems.S_3006));
		}
		if( Extern.m_JsonParse.IsEnableItem(area, stage, StuffItems.S_3007) )
		{
			CreateSauce(GameExtern.InputSutff(StuffItems.S_3007));
		}
	}
	
	// Object 터치 시, Object를 가지고 있으면 true
	bool CollisionObject(GameObject obj)
	{
		// Names without UI_ are picked up when they contain B_ or S_. UI_ names are buttons: the
		// prefix is stripped, a B_ button places a new bowl on a free main table and returns
		// false, so nothing is held, and an S_ button creates a sauce at the pointer and holds it.
		if( !obj.name.Contains("UI_"))
		{
			if( obj.name.Contains("B_") || obj.name.Contains("S_"))
			{
				SelectObject(obj);
				return true;
			}
		}
		else 
		{
			string tmp = obj.name.Replace("UI_", string.Empty);
			// The tutorial can block a button press; false is returned, so the only other effect
			// is the onion test in Update.
			if( !TutorialManager.GetPtr().IsButtonDown(obj.name) )
				return false;
			
			if(tmp.Contains("B_"))
			{
				CreateBowl(tmp,TABLE_TYPE.FIRST);
			}
			
			if( tmp.Contains("S_") )
			{
				// Enum.Parse throws if the stripped name is not a StuffItems member; for example,
				// "UI_S_3006" becomes "S_3006".
				StuffItems stuff = (StuffItems)(Enum.Parse(typeof(StuffItems),tmp));
				GameObject sauce = CreateSauce(GameExtern.InputSutff(stuff));
				sauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				SelectObject(sauce);
				return true;
			}
		}
		return false;
	}
	
	//그릴 생성
	void CreateGrillMachine()
	{
		// The operation and slot levels together select the MachineStruct that configures the
		// grill.
		int level = m_Model.GetItemData().GetOperationLv(MachineItems.M_3001.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_3001.ToString());
		MachineStruct m_struct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_3001 , level , slot);
		
		GameObject src = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),"Grill");
		GameObject grill = GameObject.Instantiate(src) as GameObject;
		m_GrillMachine = grill.AddComponent<Grill>();
		m_GrillMachine.InitGrill(m_Model,m_struct);
	}
	
	//와인 생성
	void CreateWine()
	{
		
		int level = m_Model.GetItemData().GetOperationLv(MachineItems.M_3002.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_3002.ToString());
		MachineStruct m_struct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_3002 , level , slot);
		// One GrillWine is created for each slot, and each receives its slot index.
		for(int i = 0; i < m_struct.SlotCount; i++)
		{
			MachineInfo info = new MachineInfo(m_struct);
			
			GameObject src = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),"AutoWine");
			GameObject obj = GameObject.Instantiate(src) as GameObject;
			GrillWine wine = obj.AddComponent<GrillWine>();
			wine.InitGrillWine(info,i);
			m_GrillWineList.Add(wine);
		}
	}
	
	void CreateOnion()
	{
		int level = m_Model.GetItemData().GetOperationLv(MachineItems.M_3003.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_3003.ToString());
		MachineStruct m_struct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_3003 , level , slot);
		MachineInfo info = new MachineInfo(m_struct);
	
		GameObject src = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),"FriedOnion");
		GameObject onion = GameObject.Instantiate(src) as GameObject;
		m_FriedOnion = onion.AddComponent<FriedOnion>();
		m_FriedOnion.InitFriedOnion(info);
		CreateOnionTable(m_struct.SlotCount);
	}
	
	/// <summary>
	/// There are three sub-table positions. Scale drops by 0.1 per slot: slot 0 is 1.0, slot 1 is
	/// 0.9 and slot 2 is 0.8. These tables use an empty GameObject rather than a prefab.
	/// </summary>
	void CreateOnionTable(int slot)
	{
		List<Vector3> vec = new List<Vector3>();
		vec.Add(new Vector3(655f,-295f,-160.0f));
		vec.Add(new Vector3(596f,-196f,-155.0f));
		vec.Add(new Vector3(543f,-107f,-150.0f));
		for(int i =0; i < slot; i++)
		{
			GameObject obj = new GameObject();
			Tables table = obj.AddComponent<Tables>();
			float scale = 1.0f - ((float)i * 0.1f);
			table.InitTables(TableItems.T_0000,vec[i],new Vector3(scale,scale,1.0f));
			m_SubTable.Add(table);
		}
	}
	
	public void CreateBowl(string id, TABLE_TYPE type)
	{
		// The slot is claimed before any asset loads; if no slot is free, nothing is created and
		// no sound plays.
		int idx = -1;
		idx = GetEmptyTableIndex(type);
		if( idx == -1)
			return;
		
		GameObject walnut = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),id);
		GameObject obj = GameObject.Instantiate( walnut ) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		Bowl bowl = obj.AddComponent<Bowl>();
		obj.AddComponent<ShakeBowl>();
		bowl.InitBowl(id,type,idx,GetTablePos(type,idx),GetTableScale(type,idx),GoodsType.Combine);
		m_BowlList.Add(bowl);
		
		tk2dSprite[] spr = obj.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in spr)
		{
			if(sprite.name.Contains(id))
			{
				// Child sprites whose name contains the id switch to the bowl's level variant; for
				// example, B_3001 at level 1 becomes "B_3001_1".
				string tmp_id = (string)id + "_" + bowl.m_Lv;
				sprite.SetSprite(tmp_id);
			}
		}
		Sound.Play(SND.STEAK_DISH_SND,false);
	}
	
	public void AddBowlList(Bowl bowl){m_BowlList.Add(bowl);}
	/// <summary>
	/// The table slot is not released here; SetEmptyTable does that from the bowl's table type and
	/// id.
	/// </summary>
	public void DeleteBowl(Bowl bowl)
	{
		GameObject.Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
	}
	
	void CheckCollisionGrill()
	{
		if(m_GrillMachine == null)
			return;
		// Only the slot that is the drop target is tried, and the loop stops at the first match
		// whether or not the slot accepts the item.
		for(int i=0; i<m_GrillMachine.m_SlotList.Count; i++)
		{
			if(m_GrillMachine.m_SlotList[i].gameObject == m_CollisionObj )
			{
				if(m_GrillMachine.m_SlotList[i].Collision(m_SelectObj.name))
				{
					DeleteSelectObj("success");
				}
				break;
			}
		}
	}
	
	void CheckCollisionTrash()
	{
		// m_Trash is set in LoadHallBg, so InitGrillShop must have run before any release reaches
		// this check.
		if(m_Trash.gameObject == m_CollisionObj )
		{
			if(m_Trash.Collision(m_SelectObj))
			{
				DeleteSelectObj("success");
			}
		}
	}
	
	
	public void CreateMainTable()
	{
		// Six positions form three rows of two. Even indices use the left prefab and odd indices
		// the right one. Rows scale 1.0, 0.88 and 0.78; for example, 4 slots give tables 0 to 3 in
		// the first two rows.
		Vector3[] arr_vec = new Vector3[6]
		{
			new Vector3(94,-222,-160),
			new Vector3(286,-222,-160),
			new Vector3(83,-124,-155),
			new Vector3(253,-124,-155),
			new Vector3(73,-36,-150),
			new Vector3(225,-36,-150),
		};
		
		int lv = m_Model.GetItemData().GetSlotLv(TableItems.T_3001.ToString());
		TableStruct t_struct = Extern.m_JsonParse.GetItemInfo(TableItems.T_3001,lv);
		for(int i = 0; i < t_struct.Slot; i++)
		{
			GameObject src = null;
			if(i % 2 == 0)
				src = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),"T_3001_left");
			else
				src = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(),"T_3001_right");
			
			GameObject obj = GameObject.Instantiate(src) as GameObject;
			MyAssetBundle.ChangeShader(obj);
			Tables table = obj.AddComponent<Tables>();
			if(i<2)
			{
				table.InitTables(TableItems.T_3001,arr_vec[i],new Vector3(1.0f,1.0f,1.0f));
			}
			else if(i >= 2 && i <4)
			{
				table.InitTables(TableItems.T_3001,arr_vec[i],new Vector3(0.88f,0.88f,1.0f));
			}
			else
			{
				table.InitTables(TableItems.T_3001,arr_vec[i],new Vector3(0.78f,0.78f,1.0f));
			}
			m_MainTable.Add(table);
		}
	}
	
	public void SetEmptyTable(Bowl bowl)
	{
		if(bowl.m_TableType == TABLE_TYPE.FIRST)
			m_MainTable[bowl.m_TableID].Empty = true;
		else
			m_SubTable[bowl.m_TableID].Empty = true;
	}
	
	/// <summary>
	/// The slot is claimed by setting Empty to false before returning, so a caller that then
	/// creates nothing leaves it occupied. Returns -1 when every slot is full or the list is empty.
	/// </summary>
	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
		List<Tables> table_ary = null;
		if(type == TABLE_TYPE.FIRST)
			table_ary = m_MainTable;
		else
			table_ary = m_SubTable;
		
		for(int i =0; i < table_ary.Count; i++)
		{
			if(table_ary[i].Empty == true )
			{
				table_ary[i].Empty = false;
				return i;
			}
		}
		return -1;
	}
	
	public Vector3 GetTablePos(TABLE_TYPE type,int idx)
	{
		Vector3 obj;
		if(type == TABLE_TYPE.FIRST)
			obj = m_MainTable[idx].GetObjPos();
		else
			obj = m_SubTable[idx].GetObjPos();
		
		// The bowl is placed one unit nearer in z than its table, so it is drawn in front of it.
		obj.z -= 1;
		return obj;
	}
	
	public Vector3 GetTableScale(TABLE_TYPE type,int idx)
	{
		Vector3 scale;
		if(type == TABLE_TYPE.FIRST)
			scale = m_MainTable[idx].GetObjScale();
		else 
			scale = m_SubTable[idx].GetObjScale();
		return scale;
		
	}
	
	
	public void ShowImageShot()
	{
		// The image tutorial runs only for stage 2 or lower and receives the stage number.
		if( GameExtern.GetPtr().Stage <= 2 )
		{
			ImageTutorialManager.GetPtr().InitImageTutorialManager(GameExtern.GetPtr().Stage);
		}
	}
}
