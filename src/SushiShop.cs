/*
 * Runs the sushi shop scene on top of GameManager. InitSushiShop builds the hall, interior
 * sprites, the machines enabled for the current area and stage, item bowls, the main table and a
 * first bowl, then starts the music. While the game is running, each Update turns a press into
 * picking up an ingredient, bowl or sauce, or into a machine click. It drags the held object above
 * the pointer and, on release, tests it against the rail, customers, bowls, trash and rail dishes
 * before dropping it. Finished goods queued through CompleteGoods go to the rail one at a time.
 * Four table lists record which slots hold a bowl: GetEmptyTableIndex claims a slot and
 * SetEmptyTable frees it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SushiShop : GameManager
{
    Rail m_Rail = null;
    Trash m_Trash = null;
    Cooker m_Cooker = null;
    FriedShrimp m_FriedShrimp = null;
    SteamEgg m_SteamEgg = null;
    GreenTea m_GreenTea = null;

    List<Bowl> m_BowlList = new List<Bowl>();
	List<Tables> m_SushiTable = new List<Tables>();
	List<Tables> m_ShrimpTable = new List<Tables>();
	List<Tables> m_EggTable = new List<Tables>();
	List<Tables> m_GreenTeaTable = new List<Tables>();

    Sound m_SushiBgm = null;

    List<GameObject> m_CompleteGoods = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        GC.Collect();
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // The game-state flags are inherited from GameManager; nothing below, including refilling
        // the main bowl, runs before play or after game or time over.
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // A press only picks something up when nothing is already held.
            if (m_SelectObj == null)
            {
                Vector3 vWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // A raycast with zero direction acts as a point test, returning the collider under
                // the pointer's world position.
                RaycastHit2D hit = Physics2D.Raycast(vWorldPos, Vector2.zero);

                if (hit.collider != null)
                {
                    // A machine is clicked only when CollisionObject did not turn the hit object
                    // into the held object.
                    if ( CollisionObject(hit.collider.gameObject) == false)
                    {
						if(m_Cooker != null && m_Cooker.gameObject == hit.collider.gameObject)
						{
							m_Cooker.ClickCookerMachine();
						}

						if(m_SteamEgg != null && m_SteamEgg.gameObject == hit.collider.gameObject)
						{
							m_SteamEgg.ClickSteamEgg();
						}

						if(m_FriedShrimp != null && m_FriedShrimp.gameObject == hit.collider.gameObject)
						{
							m_FriedShrimp.ClickFriedShrimp();
						}
					}
                }
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (m_SelectObj != null)
            {
                Vector3 vFingerPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // The held object is drawn 50 units above the pointer and keeps its own z, so its
                // depth order does not change while dragging.
                vFingerPos.y += 50f;
                vFingerPos.z = m_SelectObj.transform.position.z;
                m_SelectObj.transform.position = vFingerPos;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (m_SelectObj)
            {
                // The rail check runs first; when the rail accepts the object it clears
                // m_SelectObj, which the later checks read.
                CheckCollisionStartRail();

                // If the tutorial refuses a release over the hovered object, the held object is
                // removed and none of the drop checks run.
                if (m_CollisionObj && false == TutorialManager.GetPtr().IsButtonUp(m_CollisionObj.name))
                {
                    RemoveSelectObj();

                    return;
                }

                CustomerManager.GetPtr().CheckCollisionCustomerFromSushiShop();
                // A result other than None means an ingredient landed in a bowl, and its matching
                // sound is played.
                StuffItems item = CheckCollisionBowl(m_BowlList);
                if (item != StuffItems.None)
                {
                    CollisonBowSound(item);
                }

                CheckCollisionTrash();
				if (m_Rail != null)
					m_Rail.CheckCollisionRailDish();

				RemoveSelectObj();
            }
        }

        // These run every frame during play even when nothing is held, so queued goods reach the
        // rail and the main bowl is replaced as soon as its table frees up.
        CheckBgEffect();
        SetStartRail();

		// Index 0 is the single table from CreateMainTable. Once SetEmptyTable frees it, a new
		// B_4001 bowl is created there, and GetEmptyTableIndex marks it taken again so only one
		// bowl is made.
		if(m_SushiTable[0].Empty == true)
		{
		 	CreateBowl(BowlItems.B_4001.ToString(),TABLE_TYPE.FIRST);
		}
	}

    void CollisonBowSound(StuffItems stuff_item)
    {
        // Both fish roe items share one sound; any stuff item not listed falls back to the fish
        // sound.
        switch (stuff_item)
        {
            case StuffItems.S_4010:
            case StuffItems.S_4011:
                Sound.Play(SND.FISH_EGG_SND, false);
                break;
            case StuffItems.S_4002:
                Sound.Play(SND.RICE_SND, false);
                break;
            case StuffItems.S_4003:
                Sound.Play(SND.WASABI_SND, false);
                break;
            case StuffItems.S_4004:
                Sound.Play(SND.LAVER_SND, false);
                break;
            default:
                Sound.Play(SND.FISH_SND, false);
                break;
        }
    }
	
	/// <summary>
	/// Each machine is touched only if LoadMachine created it for this stage.
	/// </summary>
	public void PauseGame()
	{
		if( m_Rail != null)
		{
			m_Rail.Pause();
		}

		if(m_GreenTea)
		{
			m_GreenTea.Pause();
		}

		if(m_SteamEgg)
		{
			m_SteamEgg.Pause();
		}
	}
	
	public void ResumeGame()
	{
		if( m_Rail != null)
		{
			m_Rail.Resume();
		}

		if(m_GreenTea)
		{
			m_GreenTea.Resume();
		}
		
		if(m_SteamEgg)
		{
			m_SteamEgg.Resume();
		}
	}

    /// <summary>
    /// BGM pauses the shop music; every other sound type reaches only the fried shrimp machine.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if(m_SushiBgm)
            {
                m_SushiBgm.Pause();
            }
        }
        else
        {
            if(m_FriedShrimp)
            {
                m_FriedShrimp.PauseSound();
            }
        }
    }

    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_SushiBgm)
            {
                m_SushiBgm.Resume();
            }
            else
            {
                // When no music has started yet, resuming starts the looping shop BGM instead.
                m_SushiBgm = Sound.Play(SND.SUSHI_BGM_SND, true);
            }
        }
        else
        {
            if (m_FriedShrimp)
            {
                m_FriedShrimp.ResumeSound();
            }
        }
    }

    /// <summary>
    /// The order matters. The base class's LoadOpen and InitGame run before anything is built.
    /// CreateMainTable must precede CreateBowl, because the bowl claims index 0 of m_SushiTable.
    /// The opening animation is invoked by name one second later.
    /// </summary>
    public void InitSushiShop()
    {
        LoadOpen();
        InitGame();

		AreaItems ai = GameExtern.GetPtr().AreaItem;
		LoadHallBg(ai);
		LoadInterior(ai);
		LoadMachine(ai);

        CreateItemGoods();

		CreateMainTable();

		CreateBowl(BowlItems.B_4001.ToString(),TABLE_TYPE.FIRST);

        m_SushiBgm = Sound.Play(SND.SUSHI_BGM_SND,true);

        Invoke("OpenAnimation", 1.0f);
    }

    void CreateItemGoods()
    {
        // Either item ID adds two extra bowls at fixed positions; these join m_BowlList but are
        // not bound to any table slot.
        if (GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0005) == true
            || GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0005) == true)
        {
            Vector3[] vPos = {
                new Vector3(217,-438,-104),
                new Vector3(278,-448,-105),
            };

            // Both extra bowls share the B_ITEM prefab from the current area's bundle.
            GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "B_ITEM");
            for (int i = 0; i < 2; i++)
            {
                GameObject obj = (GameObject)Instantiate(preObj);
                Bowl bowl = obj.AddComponent<Bowl>();

                bowl.InitBowl(vPos[i], new Vector3(1, 1, 1));

                AddBowlList(bowl);
            }
        }
    }

    void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.GetPtr().Stage;

        //bg
        GameObject preObj = MyAssetBundle.LoadPrefab(area.ToString(), "SushiShopHall");
        GameObject obj = (GameObject)Instantiate(preObj);
        // The hall is handed to the base class as the background-effect object that CheckBgEffect
        // handles each frame.
        SetBgEffectObj(obj);

        preObj = MyAssetBundle.LoadPrefab(area.ToString(), "Trash");
        obj = (GameObject)Instantiate(preObj);
        m_Trash = obj.AddComponent<Trash>();

        //LoadSauce
        LoadSauceUI(area, stage, StuffItems.S_4003);
        LoadSauceUI(area, stage, StuffItems.S_4004);
        LoadSauceUI(area, stage, StuffItems.S_4005);
        LoadSauceUI(area, stage, StuffItems.S_4006);
        LoadSauceUI(area, stage, StuffItems.S_4007);
        LoadSauceUI(area, stage, StuffItems.S_4008);
        LoadSauceUI(area, stage, StuffItems.S_4009);
        LoadSauceUI(area, stage, StuffItems.S_4010);
        LoadSauceUI(area, stage, StuffItems.S_4011);
    }

    /// <summary>
    /// Each interior sprite named Tree, Table, Sake, Picture, Doll or Light is switched to
    /// "&lt;item id&gt;_&lt;level&gt;"; for example, a Tree at level 2 of I_4001 becomes I_4001_2.
    /// I_4001 and I_4004 use the play-time level, I_4002 and I_4005 the wait-time level, and I_4003
    /// and I_4006 the bonus level.
    /// </summary>
    void LoadInterior(AreaItems area)
    {
        GameObject preObj = MyAssetBundle.LoadPrefab(area.ToString(), "SushiShopInterior");
        GameObject obj = (GameObject)Instantiate(preObj);
        MyAssetBundle.ChangeShader(obj);

        tk2dSprite[] tk2dSprites = obj.GetComponentsInChildren<tk2dSprite>();
        Dictionary<string, int> itemLvDic = new Dictionary<string, int>();
        itemLvDic.Add(InteriorItems.I_4001.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_4001.ToString()));
        itemLvDic.Add(InteriorItems.I_4002.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_4002.ToString()));
        itemLvDic.Add(InteriorItems.I_4003.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_4003.ToString()));
        itemLvDic.Add(InteriorItems.I_4004.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_4004.ToString()));
        itemLvDic.Add(InteriorItems.I_4005.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_4005.ToString()));
        itemLvDic.Add(InteriorItems.I_4006.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_4006.ToString()));

        foreach (tk2dSprite tk2dSprtie in tk2dSprites)
        {
            if (tk2dSprtie.name.Equals("Tree"))
            {
                tk2dSprtie.SetSprite(InteriorItems.I_4001.ToString() + "_" + itemLvDic[InteriorItems.I_4001.ToString()].ToString());
            }

            if (tk2dSprtie.name.Equals("Table"))
            {
                tk2dSprtie.SetSprite(InteriorItems.I_4002.ToString() + "_" + itemLvDic[InteriorItems.I_4002.ToString()].ToString());
            }

            if (tk2dSprtie.name.Equals("Sake"))
            {
                tk2dSprtie.SetSprite(InteriorItems.I_4003.ToString() + "_" + itemLvDic[InteriorItems.I_4003.ToString()].ToString());
            }

            if (tk2dSprtie.name.Equals("Picture"))
            {
                tk2dSprtie.SetSprite(InteriorItems.I_4004.ToString() + "_" + itemLvDic[InteriorItems.I_4004.ToString()].ToString());
            }

            if (tk2dSprtie.name.Equals("Doll"))
            {
                tk2dSprtie.SetSprite(InteriorItems.I_4005.ToString() + "_" + itemLvDic[InteriorItems.I_4005.ToString()].ToString());
            }

            if (tk2dSprtie.name.Equals("Light"))
            {
                tk2dSprtie.SetSprite(InteriorItems.I_4006.ToString() + "_" + itemLvDic[InteriorItems.I_4006.ToString()].ToString());
            }
        }
    }

    /// <summary>
    /// Each machine is created only when the area's JSON data enables it for the current stage.
    /// </summary>
    void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.GetPtr().Stage;

        if(Extern.m_JsonParse.IsEnableItem(area, stage, MachineItems.M_4001))
        {
            CreateCooker();
        }

        if (Extern.m_JsonParse.IsEnableItem(area, stage, MachineItems.M_4003))
        {
            CreateRail();
        }

        if (Extern.m_JsonParse.IsEnableItem(area, stage, MachineItems.M_4004))
        {
            CreateSteamEgg();

		}

		if (Extern.m_JsonParse.IsEnableItem(area, stage, MachineItems.M_4005))
		{
			CreateFriedShrimp();
		}

		if (Extern.m_JsonParse.IsEnableItem(area, stage, MachineItems.M_4006))
		{
			CreateGreenTea();
		}
	}

    /// <summary>
    /// The player's operation and slot levels for the machine select its stats from the JSON data,
    /// which are then wrapped in a MachineInfo for the component.
    /// </summary>
    void CreateCooker()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_4001.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_4001.ToString());
        MachineStruct machineStruct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4001, operationLv, slotLv);

        MachineInfo machineInfo = new MachineInfo(machineStruct);

        GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Cooker");
        GameObject objCooker = (GameObject)Instantiate(preObj);

        m_Cooker = objCooker.AddComponent<Cooker>();
        m_Cooker.InitCooker(machineInfo);
    }

    void CreateRail()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_4003.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_4003.ToString());
        MachineStruct machineStruct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4003, operationLv, slotLv);

        GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "RotationRail");
        GameObject objRail = (GameObject)Instantiate(preObj);

        m_Rail = objRail.AddComponent<Rail>();
        // The rail receives the MachineStruct itself rather than a MachineInfo.
        m_Rail.InitRail(machineStruct);
    }

    void CreateSteamEgg()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_4004.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_4004.ToString());
        MachineStruct machineStruct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4004, operationLv, slotLv);

        MachineInfo machineInfo = new MachineInfo(machineStruct);

        GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "EggSteam");
        GameObject objSteamEgg = (GameObject)Instantiate(preObj);

        m_SteamEgg = objSteamEgg.AddComponent<SteamEgg>();
        m_SteamEgg.InitSteamEgg(machineInfo);

        // The machine's slot count decides how many egg tables are created.
        CreateEggTable(machineStruct.SlotCount);
	}

    /// <summary>
    /// Creates one table of type THIRD per slot, placed at vPos by slot index. Scale is 1 - 0.05 ×
    /// index, so index 0 gets full size.
    /// </summary>
    void CreateEggTable(int slot)
    {
        List<Vector3> vPos = new List<Vector3>();
        vPos.Add(new Vector3(-443, -212, -160));

        for (int i = 0; i < slot; i++)
        {
            GameObject obj = new GameObject();
            Tables table = obj.AddComponent<Tables>();

            float scale = 1f - (i * 0.05f);
            table.InitTables(TableItems.T_0000, vPos[i], new Vector3(scale, scale, 1f));
            m_EggTable.Add(table);
        }
    }

    void CreateFriedShrimp()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_4005.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_4005.ToString());
        MachineStruct machineStruct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4005, operationLv, slotLv);

        MachineInfo machineInfo = new MachineInfo(machineStruct);

        GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "FriedShrimp");
        GameObject objCooker = (GameObject)Instantiate(preObj);

        m_FriedShrimp = objCooker.AddComponent<FriedShrimp>();
        m_FriedShrimp.InitFriedShrimp(machineInfo);

        CreateShrimpTable(machineStruct.SlotCount);
    }

    /// <summary>
    /// Shrimp tables back bowls of type SECOND; scale is 1 - 0.1 × index, so index 0 gets full
    /// size.
    /// </summary>
    void CreateShrimpTable(int slot)
    {
        List<Vector3> vPos = new List<Vector3>();
        vPos.Add(new Vector3(423, -297, -160));

        for (int i = 0; i < slot; i++)
        {
            GameObject obj = new GameObject();
            Tables table = obj.AddComponent<Tables>();

            float scale = 1f - (i * 0.1f);
            table.InitTables(TableItems.T_0000, vPos[i], new Vector3(scale, scale, 1f));
            m_ShrimpTable.Add(table);
        }
    }

	void CreateGreenTea()
	{
		int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_4006.ToString());
		int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_4006.ToString());
		MachineStruct machineStruct = Extern.m_JsonParse.GetItemInfo(MachineItems.M_4006, operationLv, slotLv);
		
		MachineInfo machineInfo = new MachineInfo(machineStruct);
		
		GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "GreenTea");
		GameObject objGreenTea = (GameObject)Instantiate(preObj);
		
		m_GreenTea = objGreenTea.AddComponent<GreenTea>();
		m_GreenTea.InitGreenTea(machineInfo);
		
		CreateGreenTeaTable(machineStruct.SlotCount);
	}


	/// <summary>
	/// Green tea tables back bowls of type FOURTH, with the same 0.1 scale step per index as the
	/// shrimp tables.
	/// </summary>
	void CreateGreenTeaTable(int slot)
	{
		List<Vector3> vPos = new List<Vector3>();
		vPos.Add(new Vector3(674, -310, -160));
		
		for (int i = 0; i < slot; i++)
		{
			GameObject obj = new GameObject();
			Tables table = obj.AddComponent<Tables>();
			
			float scale = 1f - (i * 0.1f);
			table.InitTables(TableItems.T_0000, vPos[i], new Vector3(scale, scale, 1f));
			m_GreenTeaTable.Add(table);
		}
	}

    /// <summary>
    /// Queues a finished dish; SetStartRail moves queued dishes onto the rail in the order they
    /// were added.
    /// </summary>
    public void CompleteGoods(GameObject obj)
    {
        m_CompleteGoods.Add(obj);
    }

    /// <summary>
    /// Only the oldest queued dish is tried each frame. It stays queued until InputStartRail
    /// accepts it, so later dishes wait behind it.
    /// </summary>
    public void SetStartRail()
    {
        if (0 >= m_CompleteGoods.Count)
            return;

        if (m_Rail.InputStartRail(m_CompleteGoods[0]) == true)
        {
            Sound.Play(SND.SUSHI_MOVE_SND, false);
            m_CompleteGoods.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns true when the clicked object became the held object. Names without UI_ are picked up
    /// directly if they contain B_, S_ or G_. A UI_ button the tutorial allows to be pressed spawns
    /// a sauce for the ID after the prefix; for example, UI_S_4003 parses to StuffItems.S_4003. The
    /// sauce is placed at the pointer and held. Every other case returns false so Update can test
    /// the machines.
    /// </summary>
    bool CollisionObject(GameObject obj)
    {
        if (obj.name.Contains("UI_") == false)
        {
            if (obj.name.Contains("B_") || obj.name.Contains("S_") || obj.name.Contains("G_"))
            {
                SelectObject(obj);
                return true;
            }
        }
        else
        {
            string strObjectID = obj.name.Replace("UI_", string.Empty);

            if (TutorialManager.GetPtr().IsButtonDown(obj.name) == false)
                return false;

            if (strObjectID.Contains("S_"))
            {
                // Enum.Parse throws when the stripped name is not a StuffItems member.
                StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), strObjectID);
                GameObject sauceObj = CreateSauce(GameExtern.InputSutff(item));
                sauceObj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(sauceObj);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The held object is deleted with the "success" result only when the pointer is over the trash
    /// and the trash accepts it.
    /// </summary>
    void CheckCollisionTrash()
    {
        if (m_Trash.gameObject == m_CollisionObj)
        {
            if (m_Trash.Collision(m_SelectObj) == true)
                DeleteSelectObj("success");
        }
    }

    /// <summary>
    /// When the rail accepts the held object, its CallBack component, if present, is told "success"
    /// and m_SelectObj is cleared so the object is no longer held.
    /// </summary>
    void CheckCollisionStartRail()
    {
        if (m_Rail != null && m_Rail.gameObject == m_CollisionObj)
        {
            if (m_Rail.Collision(m_SelectObj) == true)
            {
                CallBack callBack = m_SelectObj.GetComponent<CallBack>();
                if (callBack)
                    callBack.ActionCallBack("success");
                m_SelectObj = null;
            }
        }
    }

    /// <summary>
    /// Builds a bowl from the prefab named by id on the first free table of the given type; if none
    /// is free, nothing is created. The bowl records its type and index so SetEmptyTable can later
    /// free the same slot.
    /// </summary>
    public void CreateBowl(string id, TABLE_TYPE type)
    {

		int emptyTableIndex = -1;
		emptyTableIndex = GetEmptyTableIndex(type);

		if(emptyTableIndex == -1) 
		{
			return;
		}

        GameObject preObj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), id);
        
		GameObject obj = (GameObject)Instantiate(preObj);

        MyAssetBundle.ChangeShader(obj);

		Bowl bowl = obj.AddComponent<Bowl>();

		bowl.InitBowl(
			id,
			type,
			emptyTableIndex,
			GetTablePos(type,emptyTableIndex),
			GetTableScale(type,emptyTableIndex)
		);

        m_BowlList.Add(bowl);
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    public void DeleteBowl(Bowl bowl)
    {
        // Destroy takes effect at the end of the frame, so removing the bowl from the list
        // afterwards still works on a valid reference.
        Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
    }

	/// <summary>
	/// Creates the single sushi table; Update and InitSushiShop rely on it being index 0.
	/// </summary>
	public void CreateMainTable()
	{
		GameObject obj = new GameObject();
		Tables table = obj.AddComponent<Tables>();

		table.InitTables(TableItems.T_0000,new Vector3( 0, -240, -160),new Vector3(1f,1f,1f));
		m_SushiTable.Add(table);
	}

	/// <summary>
	/// Frees the slot recorded on the bowl; for FIRST, the next Update creates a replacement bowl
	/// there.
	/// </summary>
	public void SetEmptyTable(Bowl bowl)
	{
		switch(bowl.m_TableType)
		{
		case TABLE_TYPE.FIRST:
			m_SushiTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.SECOND:
			m_ShrimpTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.THIRD:
			m_EggTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.FOURTH:
			m_GreenTeaTable[bowl.m_TableID].Empty = true;
			break;
		}
	}

	/// <summary>
	/// Claims and returns the lowest free index, marking it taken. Returns -1 when every table of
	/// that type is occupied or none exist. Calling it only to test for space still claims a slot.
	/// </summary>
	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
        List<Tables> tables = null;

		switch (type)
		{
        case TABLE_TYPE.FIRST: tables = m_SushiTable; break;
        case TABLE_TYPE.SECOND: tables = m_ShrimpTable; break;
        case TABLE_TYPE.THIRD: tables = m_EggTable; break;
        case TABLE_TYPE.FOURTH: tables = m_GreenTeaTable; break;
		}

        for (int i = 0; i < tables.Count; i++)
		{
            if (tables[i].Empty)
			{
                tables[i].Empty = false;
				return i;
			}
		}

		return -1;
	}

	public Vector3 GetTablePos(TABLE_TYPE type, int idx)
	{
		Vector3 vec3 = Vector3.zero;
		switch (type)
		{
		case TABLE_TYPE.FIRST: vec3 = m_SushiTable[idx].GetObjPos (); break;
		case TABLE_TYPE.SECOND: vec3 = m_ShrimpTable[idx].GetObjPos (); break;
		case TABLE_TYPE.THIRD: vec3 = m_EggTable[idx].GetObjPos (); break;
		case TABLE_TYPE.FOURTH: vec3 = m_GreenTeaTable[idx].GetObjPos (); break;
		}
		// The bowl sits one unit nearer in z than its table; for example, the main table at z -160
		// gives a bowl at z -161.
		vec3.z -= 1f;

		return vec3;
	}

	/// <summary>
	/// Bowls copy their table's scale, so bowls on shrunken slots match their table.
	/// </summary>
	public Vector3 GetTableScale(TABLE_TYPE type, int idx)
	{
		Vector3 vec3 = Vector3.zero;
		switch (type)
		{
		case TABLE_TYPE.FIRST: vec3 = m_SushiTable[idx].GetObjScale ();	break;
		case TABLE_TYPE.SECOND: vec3 = m_ShrimpTable[idx].GetObjScale (); break;
		case TABLE_TYPE.THIRD: vec3 = m_EggTable[idx].GetObjScale (); break;
		case TABLE_TYPE.FOURTH: vec3 = m_GreenTeaTable[idx].GetObjScale (); break;
		}

		return vec3;
	}
}
