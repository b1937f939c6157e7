/*
 * Runs the pasta shop level. InitPastaShop builds the hall, interior, machines, sauces, tables and
 * item bowls for the current area and stage, then starts the looping BGM. While a game is playing,
 * Update handles a press, drag and release cycle. A press selects a draggable object, spawns one
 * from a UI button, or clicks a machine; holding moves the inherited m_SelectObj; release tests it
 * against customers, bowls, wine, gas stove pans and the trash before letting it go. Table slots
 * carry Empty flags that GetEmptyTableIndex claims and SetEmptyTable releases through the bowl's
 * table type and index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PastaShop : GameManager {
	private Trash m_Trash;

	private Noodle m_NoodleMachine;
	public  GasStove m_GasStove;
	private PizzaOven m_PizzaOven;

	/// <summary>
	/// Bowls in play, both the table bowls from CreateBowl and the item bowls from CreateItemGoods;
	/// searched on release and handed to FindNearObject on clicks that hit nothing.
	/// </summary>
	private List<Bowl> m_BowlList = new List<Bowl>();

	/// <summary>
	/// Main counter slots from CreateMainTable; a bowl's m_TableID is an index into this list or
	/// into m_SubTable, chosen by its m_TableType.
	/// </summary>
	private List<Tables> m_MainTable = new List<Tables>();
	/// <summary>
	/// Pizza table slots from CreatePizzaTable, one per pizza oven slot.
	/// </summary>
	private List<Tables> m_SubTable = new List<Tables>();
	private List<Wine> m_Wine = new List<Wine>();

	private Sound m_PastaBgm;

	/// <summary>
	/// Only prepares the scene; the level content is built later by InitPastaShop.
	/// </summary>
	private void Start() {
		System.GC.Collect();
		Extern.UIRootChange_WebGl();
		PopupUIManager.Instance.Clear();
	}

	private void Update() {
		if (m_bGameOver || m_bTimeOver || !m_bPlayGame) {
			return;
		}

		if (Input.GetMouseButtonDown(0) && m_SelectObj == null) {
			Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A raycast with a zero direction acts as a point test at the cursor's world position.
			RaycastHit2D hit = Physics2D.Raycast(vec, Vector2.zero);
			if (hit.collider != null) {
				// Machines are clicked only when CollisionObject neither selected nor spawned
				// anything; the noodle machine and pizza oven tests are independent.
				if (!CollisionObject(hit.collider.gameObject)) {
					if (m_NoodleMachine != null && hit.collider.gameObject == m_NoodleMachine.gameObject) {
						m_NoodleMachine.ClickNoodleMachine();
					}
					if (m_PizzaOven != null && hit.collider.gameObject == m_PizzaOven.gameObject) {
						m_PizzaOven.ClickPizzaOven();
					}
				}
			} else {
				FindNearObject(m_BowlList);
			}
		}

		if (Input.GetMouseButton(0) && m_SelectObj != null) {
			Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// The held object is drawn 50 units above the pointer and keeps its own z, so its
			// depth ordering does not change while dragging.
			position.y += 50f;
			position.z = m_SelectObj.transform.position.z;
			m_SelectObj.transform.position = position;
		}

		if (Input.GetMouseButtonUp(0) && m_SelectObj) {
			// When the tutorial refuses a release on the object underneath, the selection is
			// dropped without any collision checks.
			if (m_CollisionObj && !TutorialManager.GetPtr().IsButtonUp(m_CollisionObj.name)) {
				RemoveSelectObj();
				return;
			}

			// Every target check runs in turn on release, and RemoveSelectObj comes last so each
			// check still sees the selected and collided objects.
			CustomerManager.GetPtr().CheckCollisionCustomer();
			StuffItems stuff_item = CheckCollisionBowl(m_BowlList);
			if (stuff_item != StuffItems.None) {
				CollisonBowSound(stuff_item);
			}
			CheckCollisionWine();
			CheckCollisionGasStove();
			CheckCollisionTrash();
			RemoveSelectObj();
		}

		CheckBgEffect();
	}

	#region collision
	/// <summary>
	/// S_2005 to S_2008 play the dish plus sound; every other stuff item, including ones that are
	/// not sauces, plays the dish in sound.
	/// </summary>
	private void CollisonBowSound(StuffItems stuff_item) {
		switch(stuff_item) {
		case StuffItems.S_2005:
		case StuffItems.S_2006:
		case StuffItems.S_2007:
		case StuffItems.S_2008:
			Sound.Play(SND.PASTA_DISH_PLUS_SND);
			break;
		default:
			Sound.Play(SND.PASTA_DISH_IN_SND);
			break;
		}
	}
	#endregion

	#region pause
	/// <summary>
	/// Pauses the noodle machine and every wine; the gas stove and pizza oven are only touched by
	/// the sound methods.
	/// </summary>
	public void PauseGame() {
		if (m_NoodleMachine) {
			m_NoodleMachine.Pause();
		}
		for (int i = 0; i < m_Wine.Count; ++i) {
			m_Wine[i].Pause();
		}
	}

	public void ResumeGame() {
		if (m_NoodleMachine) {
			m_NoodleMachine.Resume();
		}
		for (int i = 0; i < m_Wine.Count; ++i) {
			m_Wine[i].Resume();
		}
	}

	/// <summary>
	/// BGM pauses only the pasta music; any other type pauses the effect sounds of each machine
	/// that exists and of every wine.
	/// </summary>
	public void PauseSound(SOUND_TYPE type) {
		if (type == SOUND_TYPE.BGM) {
			if (m_PastaBgm) {
				m_PastaBgm.Pause();
			}
		} else {
			if (m_NoodleMachine) {
				m_NoodleMachine.PauseSound();
			}
			if (m_GasStove) {
				m_GasStove.PauseSound();
			}
			if (m_PizzaOven) {
				m_PizzaOven.PauseSound();
			}
			for (int i = 0; i < m_Wine.Count; ++i) {
				m_Wine[i].PauseSound();
			}
		}
	}
	public void ResumeSound(SOUND_TYPE type) {
		if (type == SOUND_TYPE.BGM) {
			if (m_PastaBgm) {
				m_PastaBgm.Resume();
			}else {
				// With no BGM handle, resuming starts a fresh looping BGM and keeps its handle.
				m_PastaBgm = Sound.Play(SND.PASTA_BGM_SND, true);
			}
		} else {
			if (m_NoodleMachine) {
				m_NoodleMachine.ResumeSound();
			}
			if (m_GasStove) {
				m_GasStove.ResumeSound();
			}
			if (m_PizzaOven) {
				m_PizzaOven.ResumeSound();
			}
			for (int i = 0; i < m_Wine.Count; ++i) {
				m_Wine[i].ResumeSound();
			}
		}
	}
	#endregion

	#region create
	/// <summary>
	/// CreateMainTable must run before any CreateBowl, because GetEmptyTableIndex reads
	/// m_MainTable; LoadMachine fills m_SubTable through CreatePizzaTable. OpenAnimation is invoked
	/// by name after one second, so that method name must not change.
	/// </summary>
	public void InitPastaShop() {
		LoadOpen();
		InitGame();

		AreaItems area = GameExtern.GetPtr().AreaItem;
		LoadHallBg(area);
		LoadInterior(area);
		LoadMachine(area);
		LoadSauce(area);
		CreateMainTable();
		CreateItemGoods();

		m_PastaBgm = Sound.Play(SND.PASTA_BGM_SND, true);
		Invoke("OpenAnimation", 1.0f);
	}

	private void CreateItemGoods() {
		// Either item id grants two extra bowls at fixed positions; they go through AddBowlList
		// and take no table slot.
		if (GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0011) || GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0011)) {
			Vector3[] pos = {
				new Vector3(-14, -474, -105),
				new Vector3(84, -474, -150)
			};
			GameObject original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "B_ITEM");
			for (int i = 0; i < 2; ++i) {
				GameObject bowl = Instantiate(original) as GameObject;
				Bowl script = bowl.AddComponent<Bowl>();
				script.InitBowl(pos[i], new Vector3(1, 1, 1));
				AddBowlList(script);
			}
		}
	}

	/// <summary>
	/// Returns true only when an object became the selection, decided by name substrings. A scene
	/// object whose name contains "B_", "S_" or "M_2002" anywhere is selected directly. A name
	/// containing "UI_" is a button: "UI_S_2003" becomes id "S_2003", is parsed into StuffItems,
	/// and a sauce spawns at the cursor and is selected. A "B_" button creates a bowl on a free
	/// main table but returns false.
	/// </summary>
	private bool CollisionObject(GameObject obj) {
		if (!obj.name.Contains("UI_")) {
			if (obj.name.Contains("B_") || obj.name.Contains("S_")) {
				SelectObject(obj);
				return true;
			}
			if (obj.name.Contains("M_2002")) {
				SelectObject(obj);
				return true;
			}
		} else {
			string id = obj.name.Replace("UI_", string.Empty);
			if (!TutorialManager.GetPtr().IsButtonDown(obj.name)) {
				return false;
			}
			if (id.Contains("B_")) {
				CreateBowl(id, TABLE_TYPE.FIRST);
			}
			if (id.Contains("S_")) {
				// Enum.Parse throws when the id is not a StuffItems member name.
				StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), id);
				GameObject sauce = CreateSauce(GameExtern.InputSutff(item));
				sauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				SelectObject(sauce);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// GetEmptyTableIndex already marks the returned slot occupied; with no free slot (-1) nothing
	/// is created.
	/// </summary>
	public void CreateBowl(string id, TABLE_TYPE type) {
		int index = -1;
		index = GetEmptyTableIndex(type);
		if (index == -1) {
			return;
		}

		GameObject original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), id);
		GameObject bowl = Instantiate(original) as GameObject;
		MyAssetBundle.ChangeShader(bowl);
		Bowl script = bowl.AddComponent<Bowl>();
		bowl.AddComponent<ShakeBowl>();
		script.InitBowl(id, type, index, GetTablePos(type, index), GetTableScale(type, index), GoodsType.Combine);
		m_BowlList.Add(script);
		
		// Children whose name contains the id get a level-specific sprite, for example id "B_2001"
		// with m_Lv 2 gives "B_2001_2". m_Lv is read after InitBowl.
		tk2dSprite[] sprite_list = bowl.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite spr in sprite_list) {
			if (spr.name.Contains(id)) {
				string sprite_name = id + "_" + script.m_Lv;
				spr.SetSprite(sprite_name);
			}
		}

		Sound.Play(SND.DISH_SET_SND);
	}

	public void AddBowlList(Bowl bowl) {
		m_BowlList.Add(bowl);
	}
	#endregion

	#region delete
	/// <summary>
	/// Destroy takes effect at the end of the frame, while list removal is immediate. The bowl's
	/// table slot is freed only through SetEmptyTable.
	/// </summary>
	public void DeleteBowl(Bowl bowl) {
		Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
	}
	#endregion

	#region collision object
	/// <summary>
	/// Only the first wine whose object equals m_CollisionObj receives the selection.
	/// </summary>
	private void CheckCollisionWine() {
		for (int i = 0; i < m_Wine.Count; ++i) {
			if (m_Wine[i].gameObject == m_CollisionObj) {
				m_Wine[i].Collision(m_SelectObj);
				break;
			}
		}
	}
	#endregion

	#region method
	/// <summary>
	/// The stage number is passed with the area to LoadSauceUI, once for the B_2001 bowl button and
	/// once each for S_2002 to S_2008.
	/// </summary>
	private void LoadHallBg(AreaItems area) {
		int floor = GameExtern.GetPtr().Stage;

		//bg
		GameObject original = MyAssetBundle.LoadPrefab(area.ToString(), "PastaShopHall");
		GameObject hall = Instantiate(original) as GameObject;
		SetBgEffectObj(hall);
		//trash
		original = MyAssetBundle.LoadPrefab(area.ToString(), "Trash");
		GameObject trash = Instantiate(original) as GameObject;
		m_Trash = trash.AddComponent<Trash>();

		//sauce UI
		LoadSauceUI(area, floor, BowlItems.B_2001);
		LoadSauceUI(area, floor, StuffItems.S_2002);
		LoadSauceUI(area, floor, StuffItems.S_2003);
		LoadSauceUI(area, floor, StuffItems.S_2004);
		LoadSauceUI(area, floor, StuffItems.S_2005);
		LoadSauceUI(area, floor, StuffItems.S_2006);
		LoadSauceUI(area, floor, StuffItems.S_2007);
		LoadSauceUI(area, floor, StuffItems.S_2008);
	}

	/// <summary>
	/// Interior child sprites are matched by exact name to an item level. For example, "Light" with
	/// play time level 3 shows "I_2001_3". Each item's level comes from the play time, wait time or
	/// bonus getter listed for it.
	/// </summary>
	private void LoadInterior(AreaItems area) {
		GameObject original = MyAssetBundle.LoadPrefab(area.ToString(), "PastaShopInterior");
		GameObject interior = Instantiate(original) as GameObject;
		MyAssetBundle.ChangeShader(interior);
		tk2dSprite[] sprite_list = interior.GetComponentsInChildren<tk2dSprite>();
		Dictionary<string, int> item_lv = new Dictionary<string, int>();
		item_lv.Add("I_2001", m_Model.GetItemData().GetPlaytimeLv("I_2001"));
		item_lv.Add("I_2002", m_Model.GetItemData().GetWaittimeLv("I_2002"));
		item_lv.Add("I_2003", m_Model.GetItemData().GetBonusLv("I_2003"));
		item_lv.Add("I_2004", m_Model.GetItemData().GetPlaytimeLv("I_2004"));
		item_lv.Add("I_2005", m_Model.GetItemData().GetWaittimeLv("I_2005"));
		item_lv.Add("I_2006", m_Model.GetItemData().GetBonusLv("I_2006"));

		foreach (tk2dSprite i in sprite_list) {
			if (i.name.Equals("Light")) {
				i.SetSprite("I_2001_" + item_lv["I_2001"]);
			}
			if (i.name.Equals("Table")) {
				i.SetSprite("I_2002_" + item_lv["I_2002"]);
			}
			if (i.name.Equals("Flowerpot")) {
				i.SetSprite("I_2003_" + item_lv["I_2003"]);
			}
			if (i.name.Equals("Welcome")) {
				i.SetSprite("I_2004_" + item_lv["I_2004"]);
			}
			if (i.name.Equals("Speaker")) {
				i.SetSprite("I_2005_" + item_lv["I_2005"]);
			}
			if (i.name.Equals("Frige")) {
				i.SetSprite("I_2006_" + item_lv["I_2006"]);
			}
		}
	}

	/// <summary>
	/// Each machine is created only when enabled for this area and stage; the electric stove is
	/// always created.
	/// </summary>
	private void LoadMachine(AreaItems area) {
		int floor = GameExtern.GetPtr().Stage;

		//noodle machine
		if (Extern.m_JsonParse.IsEnableItem(area, floor, MachineItems.M_2001)) {
			CreateNoodleMachine();
		}
		//gas stove
		if (Extern.m_JsonParse.IsEnableItem(area, floor, MachineItems.M_2002)) {
			CreateGasStove();
		}
		//pizza oven
		if (Extern.m_JsonParse.IsEnableItem(area, floor, MachineItems.M_2003)) {
			CreatePizzaOven();
		}
		//wine
		if (Extern.m_JsonParse.IsEnableItem(area, floor, MachineItems.M_2004)) {
			CreateWine();
		}

		CreateElectricStove();
	}

	/// <summary>
	/// S_2009 and S_2010 sauces are spawned at load when enabled; the returned objects are not
	/// kept.
	/// </summary>
	private void LoadSauce(AreaItems area) {
		int floor = GameExtern.GetPtr().Stage;


		if (Extern.m_JsonParse.IsEnableItem(area, floor, StuffItems.S_2009)) {
			CreateSauce(GameExtern.InputSutff(StuffItems.S_2009));
		}
		if (Extern.m_JsonParse.IsEnableItem(area, floor, StuffItems.S_2010)) {
			CreateSauce(GameExtern.InputSutff(StuffItems.S_2010));
		}
	}

	/// <summary>
	/// The operation and slot levels pick the MachineStruct passed to the machine.
	/// </summary>
	private void CreateNoodleMachine() {
		//info
		int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_2001.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_2001.ToString());
		MachineStruct item = Extern.m_JsonParse.GetItemInfo(MachineItems.M_2001, operation, slot);

		//machine
		GameObject original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Noodle_Back");
		GameObject machine = Instantiate(original) as GameObject;
		m_NoodleMachine = machine.AddComponent<Noodle>();
		m_NoodleMachine.InitNoodle(m_Model, item);
	}
	private void CreateGasStove() {
		//info
		int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_2002.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_2002.ToString());
		MachineStruct item = Extern.m_JsonParse.GetItemInfo(MachineItems.M_2002, operation, slot);

		//machine
		GameObject original = new GameObject("GasStove");
		m_GasStove = original.AddComponent<GasStove>();
		m_GasStove.InitGasStove(item);
	}
	private void CreatePizzaOven() {
		//info
		int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_2003.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_2003.ToString());
		MachineStruct item = Extern.m_JsonParse.GetItemInfo(MachineItems.M_2003, operation, slot);
		// The pizza oven gets a MachineInfo wrapper, and its SlotCount sets how many pizza tables
		// are created.
		MachineInfo info = new MachineInfo(item);

		//machine
		GameObject original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "PizzaOven");
		GameObject pizza_oven = Instantiate(original) as GameObject;
		m_PizzaOven = pizza_oven.AddComponent<PizzaOven>();
		m_PizzaOven.InitPizzaOven(info);

		//table
		CreatePizzaTable(item.SlotCount);
	}
	private void CreateWine() {
		List<Vector3> pos = new List<Vector3>();

		//info
		int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_2004.ToString());
		int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_2004.ToString());
		MachineStruct model = Extern.m_JsonParse.GetItemInfo(MachineItems.M_2004, operation, slot);

		//machine pos
		switch(model.SlotCount) {
		case 1:
			pos.Add(new Vector3(-630, -288, -150));
			break;
		case 2:
			pos.Add(new Vector3(-680, -288, -150));
			pos.Add(new Vector3(-580, -288, -155));
			break;
		case 3:
			pos.Add(new Vector3(-730, -288, -150));
			pos.Add(new Vector3(-630, -288, -155));
			pos.Add(new Vector3(-530, -288, -160));
			break;
		}

		for (int i = 0; i < model.SlotCount; ++i) {
			// Each wine gets its own MachineInfo built from the same model.
			MachineInfo info = new MachineInfo(model);
			GameObject original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Wine");
			GameObject wine = Instantiate(original) as GameObject;
			Wine script = wine.AddComponent<Wine>();
			script.InitWine(i, info, pos[i]);
			m_Wine.Add(script);
		}
	}

	private void CreatePizzaTable(int slot) {
		List<Vector3> pos = new List<Vector3>();
		pos.Add(new Vector3(-393, -248, -160));
		pos.Add(new Vector3(-360, -168, -155));
		pos.Add(new Vector3(-334, -96, -150));
		for (int i = 0; i < slot; ++i) {
			//table
			GameObject original = new GameObject();
			Tables script = original.AddComponent<Tables>();
			// Scale shrinks by 0.1 per slot: slot 0 is 0.9, slot 1 is 0.8, slot 2 is 0.7.
			float zoom = 0.9f - (i * 0.1f);
			script.InitTables(TableItems.T_0000, pos[i], new Vector3(zoom, zoom, 1));
			m_SubTable.Add(script);
		}
	}

	private void CreateElectricStove() {
		GameObject original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "ElectricStove");
		GameObject elstove = Instantiate(original) as GameObject;
		ElectricStove script = elstove.AddComponent<ElectricStove>();
		script.InitElectricStove();
	}

	private void CheckCollisionGasStove() {
		if (!m_GasStove) {
			return;
		}
		// The first pan matching m_CollisionObj gets the selection; on success the held object is
		// deleted, and the loop stops either way.
		for (int i = 0; i < m_GasStove.m_PanList.Count; ++i) {
			if (m_GasStove.m_PanList[i].gameObject == m_CollisionObj) {
				if (m_GasStove.m_PanList[i].Collision(m_SelectObj)) {
					DeleteSelectObj("success");
				}
				break;
			}
		}
	}

	private void CheckCollisionTrash() {
		// m_Trash is assigned in LoadHallBg, which InitPastaShop runs before play starts.
		if (m_Trash.gameObject == m_CollisionObj) {
			if (m_Trash.Collision(m_SelectObj)) {
				DeleteSelectObj("success");
			}
		}
	}
	#endregion

	#region table
	public void CreateMainTable() {
		// Three rows of left and right slot pairs, moving up the screen as z rises.
		Vector3[] pos = {
			new Vector3(-91.861519f, -244.3137f, -160), new Vector3(92.975959f, -244.3137f, -160),
			new Vector3(-81.877922f, -140.18913f, -155), new Vector3(82.446625f, -140.18913f, -155),
			new Vector3(-72.363274f, -48.477039f, -150), new Vector3(72.8393784f, -48.477039f, -150)
		};

		int slot = m_Model.GetItemData().GetSlotLv(TableItems.T_2001.ToString());
		TableStruct item = Extern.m_JsonParse.GetItemInfo(TableItems.T_2001, slot);

		// Even indices use the left prefab and odd ones the right. Scale is 1.0 for slots 0 and 1,
		// 0.88 for slots 2 and 3, and 0.78 after that.
		for (int i = 0; i < item.Slot; ++i) {
			GameObject original = null;
			if (i % 2 == 0) {
				original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "T_2001_left");
			}else {
				original = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "T_2001_right");
			}
			GameObject table = Instantiate(original) as GameObject;
			MyAssetBundle.ChangeShader(table);
			Tables script = table.AddComponent<Tables>();
			if (i < 2) {
				script.InitTables(TableItems.T_2001, pos[i], new Vector3(1.0f, 1.0f, 1));
			}else if (i >= 2 && i < 4) {
				script.InitTables(TableItems.T_2001, pos[i], new Vector3(0.88f, 0.88f, 1));
			}else {
				script.InitTables(TableItems.T_2001, pos[i], new Vector3(0.78f, 0.78f, 1));
			}
			m_MainTable.Add(script);
		}
	}

	/// <summary>
	/// Frees the bowl's slot: a FIRST type indexes m_MainTable, and any other type indexes
	/// m_SubTable.
	/// </summary>
	public void SetEmptyTable(Bowl bowl) {
		if (bowl.m_TableType == TABLE_TYPE.FIRST) {
			m_MainTable[bowl.m_TableID].Empty = true;
		}else {
			m_SubTable[bowl.m_TableID].Empty = true;
		}
	}

	/// <summary>
	/// First fit: returns the lowest empty index and marks it taken in the same call, so every call
	/// reserves a slot. Returns -1 when none is free or the list is empty.
	/// </summary>
	public int GetEmptyTableIndex(TABLE_TYPE type) {
		List<Tables> list = null;
		if (type == TABLE_TYPE.FIRST) {
			list = m_MainTable;
		}else {
			list = m_SubTable;
		}

		for (int i = 0; i < list.Count; ++i) {
			if (list[i].Empty) {
				list[i].Empty = false;
				return i;
			}
		}
		return -1;
	}

	public Vector3 GetTablePos(TABLE_TYPE type, int idx) {
		Vector3 pos;
		if (type == TABLE_TYPE.FIRST) {
			pos = m_MainTable[idx].GetObjPos();
		}else {
			pos = m_SubTable[idx].GetObjPos();
		}
		// The bowl gets a z one lower than its table's object, which keeps the two apart in depth.
		pos.z -= 1;
		return pos;
	}

	public Vector3 GetTableScale(TABLE_TYPE type, int idx) {
		Vector3 scale;
		if (type == TABLE_TYPE.FIRST) {
			scale = m_MainTable[idx].GetObjScale();
		}else {
			scale = m_SubTable[idx].GetObjScale();
		}
		return scale;
	}
	#endregion
}
