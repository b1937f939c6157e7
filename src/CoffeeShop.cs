/*
 * Runs the coffee-shop stage on top of GameManager. InitCoffeeShop builds the scene from the
 * current area and stage: hall, interior sprites, the enabled machines, sauces, tables and
 * optional bonus bowls, then starts the music. Update turns mouse input into a drag cycle. A press
 * picks up or spawns an object into the inherited m_SelectObj, or clicks a machine. Holding moves
 * that object, and release resolves it against the inherited m_CollisionObj before clearing the
 * selection. Table slots use a claim/release pair: GetEmptyTableIndex marks a slot taken and
 * SetEmptyTable frees it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CoffeeShop : GameManager
{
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
        // While the game is over, time is up or play has not started, the whole frame is skipped,
        // including CheckBgEffect at the bottom.
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame) return;

        if (Input.GetMouseButtonDown(0))
        {
            // A new press is handled only when nothing is already being dragged.
            if (m_SelectObj == null)
            {
                Vector3 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // A zero direction makes the 2D raycast a point test, so it hits only colliders
                // under the cursor.
                RaycastHit2D rayhit = Physics2D.Raycast(rayPos, Vector2.zero);
                if (rayhit.collider != null)
                {
                    // CollisionObject returns true only when the press started a drag; in every
                    // other case the hit object is also tested as a machine.
                    if (CollisionObject(rayhit.collider.gameObject) == false)
                    {
                        // Both machines may be null because LoadMachine creates each one only when
                        // it is enabled for the stage.
                        if (m_EspressoMachine != null && rayhit.collider.gameObject == m_EspressoMachine.gameObject)
                        {
                            m_EspressoMachine.ClickEspressoMachine();
                        }

                        if(m_MixerMachine != null)
                        {
                            if (rayhit.collider.gameObject == m_MixerMachine.gameObject)
                            {
                                m_MixerMachine.ClickMixerMachine();
                            }
                        }
                    }
                }
                else
                {
                    // A press that hits no collider hands the bowl list to FindNearObject.
                    FindNearObject(m_BowlList);
                }
            }
        }

        if (Input.GetMouseButton(0) && m_SelectObj != null)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The dragged object sits 50 units above the cursor and keeps its own z, so its draw
            // order is unchanged; a cursor at world (100, 200) puts it at (100, 250).
            pos.y = pos.y + 50.0f;
            pos.z = m_SelectObj.transform.position.z;
            m_SelectObj.transform.position = pos;
        }

        // m_CollisionObj is the target the dragged object currently overlaps, reported through
        // TriggerEnter, for example by RailDishCollider.
        if (Input.GetMouseButtonUp(0) && m_SelectObj)
        {
            if (m_CollisionObj)
            {
                // When the tutorial refuses a drop on this target, the drag is discarded and the
                // method returns, so no drop check and no CheckBgEffect runs this frame.
                if (TutorialManager.GetPtr().IsButtonUp(m_CollisionObj.name) == false)
                {
                    RemoveSelectObj();
                    return;
                }
            }

            CustomerManager.GetPtr().CheckCollisionCustomer();

            // CheckCollisionBowl reports which stuff item landed in a bowl, and None means no bowl
            // took it; only a real hit plays a sound.
            StuffItems iCollisionRes = CheckCollisionBowl(m_BowlList);
            if (iCollisionRes != StuffItems.None)
            {
                CollisonBowSound(iCollisionRes);
            }

            // Each remaining check compares its own object with m_CollisionObj, so at most the
            // matching one reacts.
            CheckCollisionSteam();
            CheckCollisionToastOven();
            CheckCollisionTrash();

            // Every release that gets this far ends the drag here, whether or not any target
            // accepted the object.
            RemoveSelectObj();
        }

        // Runs every playing frame, with or without input.
        CheckBgEffect();
    }

    /// <summary>
    /// Maps the item poured into a bowl to a sound: S_1008 is silent, and every other item not
    /// listed, including ones added later, gets the liquid-drop sound.
    /// </summary>
    private void CollisonBowSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            // ICE
            case StuffItems.S_1006:
                Sound.Play(SND.ICE_DROP_SND);
                break;
            // WHIP
            case StuffItems.S_1007:
                Sound.Play(SND.WHIPPING_SND);
                break;
            case StuffItems.S_1008:
                break;
            // 이외 LIQUID DROP
            default:
                Sound.Play(SND.LIQUID_DROP_SND);
                break;
        }
    }

    /// <summary>
    /// Pauses only the espresso machine and the steam units; ResumeGame resumes the same set.
    /// </summary>
    public void PauseGame()
    {
        if (m_EspressoMachine)
        {
            m_EspressoMachine.Pause();
        }

        for (int i=0; i< m_SteamList.Count;++i)
        {
            m_SteamList[i].Pause();
        }
    }

    public void ResumeGame()
    {
        if (m_EspressoMachine)
        {
            m_EspressoMachine.Resume();
        }

        for (int i = 0; i < m_SteamList.Count; ++i)
        {
            m_SteamList[i].Resume();
        }
    }

    public void PauseSound(SOUND_TYPE type)
    {
        // BGM pauses just the music handle; any other type pauses the loop sounds of the espresso
        // machine, the mixer and the steam units.
        switch (type)
        {
            case SOUND_TYPE.BGM:
                {
                    if (m_CoffeeBgm)
                    {
                        m_CoffeeBgm.Pause();
                    }
                }
                break;
            default:
                {
                    if (m_EspressoMachine)
                    {
                        m_EspressoMachine.PauseSound();
                    }

                    if (m_MixerMachine)
                    {
                        m_MixerMachine.PauseSound();
                    }

                    for (int i = 0; i < m_SteamList.Count; ++i)
                    {
                        m_SteamList[i].PauseSound();
                    }
                }
                break;
        }
    }

    public void ResumeSound(SOUND_TYPE type)
    {
        switch (type)
        {
            case SOUND_TYPE.BGM:
                {
                    // If no music handle exists yet, resuming starts the looping BGM and keeps the
                    // handle, so a resume can also be the first play.
                    if (m_CoffeeBgm)
                    {
                        m_CoffeeBgm.Resume();
                    }
                    else
                    {
                        m_CoffeeBgm = Sound.Play(SND.COFFEE_BGM_SND, true);
                    }
                }
                break;
            default:
                {
                    if (m_EspressoMachine)
                    {
                        m_EspressoMachine.ResumeSound();
                    }

                    if (m_MixerMachine)
                    {
                        m_MixerMachine.ResumeSound();
                    }

                    for (int i = 0; i < m_SteamList.Count; ++i)
                    {
                        m_SteamList[i].ResumeSound();
                    }
                }
                break;
        }
    }

    public void InitCoffeeShop()
    {
        // LoadOpen and InitGame run before any scene object is loaded for the area.
        LoadOpen();

        InitGame();

        AreaItems area = GameExtern.GetPtr().AreaItem;

        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);

        CreateMainTable();
        CreateItemGoods();

        m_CoffeeBgm = Sound.Play(SND.COFFEE_BGM_SND, true);

        // Invoke looks the method up by its string name, so OpenAnimation must keep that exact
        // name; it runs one second after setup.
        Invoke("OpenAnimation", 1.0f);
    }

    /// <summary>
    /// When either bonus item id is in use, two extra bowls are placed at fixed positions. They go
    /// into m_BowlList without claiming a table slot, because this InitBowl overload takes a
    /// position instead of a table index.
    /// </summary>
    private void CreateItemGoods()
    {
        if(GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0008) ||
            GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0008))
        {
            Vector3[] bowlPos = new Vector3[2] { new Vector3(250, -335, -105), new Vector3(262, -382, -150) };

            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "B_ITEM");
            for (int i = 0; i < 2; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;

                Bowl bowl = go.AddComponent<Bowl>();
                bowl.InitBowl(bowlPos[i], new Vector3(1, 1, 1));
                AddBowlList(bowl);
            }
        }
    }

    /// <summary>
    /// The hall object is registered for CheckBgEffect, and m_Trash is set here, which
    /// CheckCollisionTrash depends on. Six sauce buttons are then set up for the current stage.
    /// </summary>
    private void LoadHallBg(AreaItems area)
    {
        int iStage = GameExtern.GetPtr().Stage;

        // 홀 배경
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "CoffeeShopHall");
        var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        SetBgEffectObj(go);

        prefab = MyAssetBundle.LoadPrefab(area.ToString(), "Trash");
        go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        m_Trash = go.AddComponent<Trash>();

        LoadSauceUI(area, iStage, BowlItems.B_1001);
        LoadSauceUI(area, iStage, BowlItems.B_1002);
        LoadSauceUI(area, iStage, BowlItems.B_1003);
        LoadSauceUI(area, iStage, StuffItems.S_1006);
        LoadSauceUI(area, iStage, StuffItems.S_1009);
        LoadSauceUI(area, iStage, StuffItems.S_1012);
    }

    /// <summary>
    /// Each interior child sprite with one of the six known names gets the sprite "&lt;item
    /// id&gt;_&lt;level&gt;"; for example, a level of 2 for I_1001 gives the Light sprite
    /// "I_1001_2". Children with other names keep their sprites.
    /// </summary>
    private void LoadInterior(AreaItems area)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "CoffeeShopInterior");
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        MyAssetBundle.ChangeShader(go);
        tk2dSprite[] comps = go.GetComponentsInChildren<tk2dSprite>();

        Dictionary<string, int> dicItemLv = new Dictionary<string, int>();
        // The six levels come from three different getters (play time, wait time, bonus), each
        // paired with its own item ids.
        dicItemLv.Add("I_1001", m_Model.GetItemData().GetPlaytimeLv("I_1001"));
        dicItemLv.Add("I_1002", m_Model.GetItemData().GetWaittimeLv("I_1002"));
        dicItemLv.Add("I_1003", m_Model.GetItemData().GetBonusLv("I_1003"));
        dicItemLv.Add("I_1004", m_Model.GetItemData().GetPlaytimeLv("I_1004"));
        dicItemLv.Add("I_1005", m_Model.GetItemData().GetWaittimeLv("I_1005"));
        dicItemLv.Add("I_1006", m_Model.GetItemData().GetBonusLv("I_1006"));

        foreach (var comp in comps)
        {
            if(comp.name.Equals("Light"))
            {
                comp.SetSprite("I_1001_" + dicItemLv["I_1001"]);
            }
            if (comp.name.Equals("Table"))
            {
                comp.SetSprite("I_1002_" + dicItemLv["I_1002"]);
            }
            if (comp.name.Equals("CoffeeBox"))
            {
                comp.SetSprite("I_1003_" + dicItemLv["I_1003"]);
            }
            if (comp.name.Equals("Clock"))
            {
                comp.SetSprite("I_1004_" + dicItemLv["I_1004"]);
            }
            if (comp.name.Equals("Speaker"))
            {
                comp.SetSprite("I_1005_" + dicItemLv["I_1005"]);
            }
            if (comp.name.Equals("SideBar"))
            {
                comp.SetSprite("I_1006_" + dicItemLv["I_1006"]);
            }
        }
    }

    /// <summary>
    /// Each machine is built only when the JSON data enables it for this area and stage. A machine
    /// left out keeps its field null or its list empty, which the input and pause code check for.
    /// </summary>
    private void LoadMachine(AreaItems area)
    {
        int iStage = GameExtern.GetPtr().Stage;

        // 에스프레소
        if (Extern.m_JsonParse.IsEnableItem(area, iStage, MachineItems.M_1001) == true)
        {
            CreateEspressoMerchine();
        }

        // 스팀
        if (Extern.m_JsonParse.IsEnableItem(area, iStage, MachineItems.M_1002) == true)
        {
            CreateSteam();
        }

        // 오븐
        if (Extern.m_JsonParse.IsEnableItem(area, iStage, MachineItems.M_1003) == true)
        {
            CreateToastOven();
        }

        // 믹서
        if (Extern.m_JsonParse.IsEnableItem(area, iStage, MachineItems.M_1004) == true)
        {
            CreateMixer();
        }
    }

    /// <summary>
    /// Four sauces are created at scene start when the stage enables them; sauces dragged from UI
    /// buttons are created later in CollisionObject.
    /// </summary>
    private void LoadSauce(AreaItems area)
    {
        int iStage = GameExtern.GetPtr().Stage;

        if (Extern.m_JsonParse.IsEnableItem(area, iStage, StuffItems.S_1003) == true)
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1003));
        }

        if (Extern.m_JsonParse.IsEnableItem(area, iStage, StuffItems.S_1004) == true)
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1004));
        }

        if (Extern.m_JsonParse.IsEnableItem(area, iStage, StuffItems.S_1007) == true)
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1007));
        }

        if (Extern.m_JsonParse.IsEnableItem(area, iStage, StuffItems.S_1008) == true)
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1008));
        }
    }

    private void CreateEspressoMerchine()
    {
        // The saved operation and slot levels select the MachineStruct; its OperationLv picks the
        // prefab, so a level of 2 loads "CoffeeMerchine_2".
        int opLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1001.ToString());
        int slLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1001.ToString());
        MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_1001, opLv, slLv);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "CoffeeMerchine_" + machine.OperationLv);
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;

        m_EspressoMachine = go.AddComponent<Espresso>();
        m_EspressoMachine.InitEspresso(m_Model);
    }

    private void CreateToastOven()
    {
        int opLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1003.ToString());
        int slLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1003.ToString());
        MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_1003, opLv, slLv);

        // One oven per slot. Every oven uses the same prefab but gets its own MachineInfo and its
        // slot index.
        for (int i = 0; i < machine.SlotCount; ++i)
        {
            MachineInfo mnInfo = new MachineInfo(machine);

            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "ToastOven_" + machine.OperationLv);
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;

            ToastOven oven = go.AddComponent<ToastOven>();
            oven.InitToastOven(mnInfo, i);

            m_ToastOvenList.Add(oven);
        }
    }

    private void CreateMixer()
    {
        int opLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1004.ToString());
        int slLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1004.ToString());
        MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_1004, opLv, slLv);

        // Only one mixer is created; its SlotCount sets how many mixer tables CreateMixerTable
        // builds.
        MachineInfo mnInfo = new MachineInfo(machine);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Mixer_" + machine.OperationLv);
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        m_MixerMachine = go.AddComponent<Mixer>();
        m_MixerMachine.InitMixer(mnInfo);

        CreateMixerTable(machine.SlotCount);
    }

    private void CreateSteam()
    {
        int opLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1002.ToString());
        int slLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1002.ToString());
        MachineStruct machine = Extern.m_JsonParse.GetItemInfo(MachineItems.M_1002, opLv, slLv);

        for (int i = 0; i < machine.SlotCount; ++i)
        {
            // Unlike the oven, the prefab name follows the slot index ("Steam_0", "Steam_1", …),
            // so each slot loads its own prefab.
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Steam_" + i);
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;

            Steam steam = go.AddComponent<Steam>();
            MachineInfo mnInfo = new MachineInfo(machine);
            steam.InitSteam(mnInfo, i);

            m_SteamList.Add(steam);
        }
    }

    /// <summary>
    /// Returns true only when a drag started. A plain object whose name contains "B_" or "S_" is
    /// picked up as it is.
    /// </summary>
    private bool CollisionObject(GameObject obj)
    {
        if (obj.name.Contains("UI_") == false)
        {
            if (obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                SelectObject(obj);

                return true;
            }
        }
        else
        {
            // A "UI_" name is a button: the prefix is stripped, so "UI_S_1006" becomes "S_1006".
            string splitName = obj.name.Replace("UI_", string.Empty);

            if (TutorialManager.GetPtr().IsButtonDown(obj.name) == false)
            {
                return false;
            }

            // A bowl button puts a new bowl on a free main table and returns false, so no drag
            // starts.
            if (splitName.Contains("B_"))
            {
                CreateBowl(splitName, TABLE_TYPE.FIRST);
            }

            if (splitName.Contains("S_"))
            {
                // Enum.Parse throws when the stripped name is not a StuffItems member.
                StuffItems stuff = (StuffItems)Enum.Parse(typeof(StuffItems), splitName);

                GameObject go = CreateSauce(GameExtern.InputSutff(stuff));
                // The new sauce starts at the cursor and is dragged right away.
                go.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                SelectObject(go);

                return true;
            }
        }

        return false;
    }

    private void CheckCollisionToastOven()
    {
        for (int i = 0; i < m_ToastOvenList.Count; i++)
        {
            if (m_ToastOvenList[i].gameObject == m_CollisionObj)
            {
                // Only an oven that accepts the item removes the dragged object; the loop stops at
                // the first matching oven either way.
                if (m_ToastOvenList[i].Collision(m_SelectObj.name))
                {
                    DeleteSelectObj("success");
                }

                break;
            }
        }
    }

    private void CheckCollisionSteam()
    {
        for (int i = 0; i < m_SteamList.Count; i++)
        {
            if (m_SteamList[i].gameObject == m_CollisionObj)
            {
                // The steam unit receives only the item name; the dragged object is not deleted
                // here and is cleared later by RemoveSelectObj.
                m_SteamList[i].Collision(m_SelectObj.name);
                break;
            }
        }
    }

    private void CheckCollisionTrash()
    {
        // m_Trash is assigned in LoadHallBg, so this needs InitCoffeeShop to have run.
        GameObject temp = m_Trash.gameObject;

        if (temp == m_CollisionObj)
        {
            if (m_Trash.Collision(m_SelectObj))
            {
                DeleteSelectObj("success");
            }
        }
    }

    /// <summary>
    /// Claims the first free table of the given type; when every table is taken it returns with no
    /// bowl and no sound.
    /// </summary>
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        int iTableID = -1;
        iTableID = GetEmptyTableIndex(type);

        if (iTableID == -1) return;

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), id);
        var obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        MyAssetBundle.ChangeShader(obj);
        Bowl bowl = obj.AddComponent<Bowl>();
        obj.AddComponent<ShakeBowl>();
        // The bowl stores its table type and index, which SetEmptyTable later uses to free the
        // slot.
        bowl.InitBowl(id, type, iTableID, GetTablePos(type, iTableID), GetTableScale(type, iTableID));
        m_BowlList.Add(bowl);

        Sound.Play(SND.CUP_SET_SND);
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// Destroys the bowl and drops it from the list; its table slot is released separately through
    /// SetEmptyTable.
    /// </summary>
    public void DeleteBowl(Bowl bowl)
    {
        UnityEngine.Object.Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    public void CreateMainTable()
    {
        // Four fixed spots. The first two use scale 1 at z -160, and the back two use scale 0.9 at
        // z -155.
        Vector3[] tablePos = new Vector3[4] { new Vector3(-60, -230, -160), new Vector3(60, -230, -160), new Vector3(-50, -100, -155), new Vector3(50, -100, -155) };

        int iLv = m_Model.GetItemData().GetSlotLv(TableItems.T_1001.ToString());
        TableStruct table = Extern.m_JsonParse.GetItemInfo(TableItems.T_1001, iLv);

        // The number of tables comes from the slot level of T_1001, and each index i takes
        // position tablePos[i].
        for (int i = 0; i < table.Slot; ++i)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "T_1001");
            var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            MyAssetBundle.ChangeShader(go);
            Tables comp = go.AddComponent<Tables>();

            if (i < 2)
            {
                comp.InitTables(TableItems.T_1001, tablePos[i], new Vector3(1.0f, 1.0f, 1.0f));
            }
            else
            {
                comp.InitTables(TableItems.T_1001, tablePos[i], new Vector3(0.9f, 0.9f, 1.0f));
            }

            m_MainTable.Add(comp);
        }
    }

    /// <summary>
    /// Mixer tables are invisible: each is an empty GameObject with a Tables component of type
    /// T_0000 at a position chosen by slot count (1 to 3).
    /// </summary>
    private void CreateMixerTable(int slot)
    {
        List<Vector3> tablePos = new List<Vector3>();

        switch (slot)
        {
            case 1:
                tablePos.Add(new Vector3(413, -250, -160));
                break;
            case 2:
                tablePos.Add(new Vector3(365, -250, -160));
                tablePos.Add(new Vector3(458, -250, -160));
                break;
            case 3:
                tablePos.Add(new Vector3(372, -265, -160));
                tablePos.Add(new Vector3(454, -265, -160));
                tablePos.Add(new Vector3(410, -226, -155));
                break;
        }

        for (int i = 0; i < slot; ++i)
        {
            GameObject comp = new GameObject();
            Tables table = comp.AddComponent<Tables>();

            table.InitTables(TableItems.T_0000, tablePos[i], new Vector3(1.0f, 1.0f, 1.0f));
            m_SubTable.Add(table);
        }
    }

    public void SetEmptyTable(Bowl bowl)
    {
        // The bowl's recorded type picks the list and its m_TableID the index, so the pair must
        // match the values CreateBowl gave it.
        if (bowl.m_TableType == TABLE_TYPE.FIRST)
        {
            m_MainTable[bowl.m_TableID].Empty = true;
        }
        else
        {
            m_SubTable[bowl.m_TableID].Empty = true;
        }
    }

    /// <summary>
    /// First-fit claim that returns the lowest free index and marks it taken. With Empty flags
    /// [false, true, true], it returns 1 and the flags become [false, false, true]. It returns -1
    /// when none are free.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> tableList = null;

        if (type == TABLE_TYPE.FIRST)
        {
            tableList = m_MainTable;
        }
        else
        {
            tableList = m_SubTable;
        }

        for (int i = 0; i < tableList.Count; ++i)
        {
            if (tableList[i].Empty == true)
            {
                // 테이블 점유중 체크
                tableList[i].Empty = false;

                return i;
            }
        }

        return -1;
    }

    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 pos;

        if (type == TABLE_TYPE.FIRST)
        {
            pos = m_MainTable[idx].GetObjPos();
        }
        else
        {
            pos = m_SubTable[idx].GetObjPos();
        }

        // The bowl gets one unit lower z than its table, which separates the two in depth.
        pos.z -= 1;
        return pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 pos;

        if (type == TABLE_TYPE.FIRST)
        {
            pos = m_MainTable[idx].GetObjScale();
        }
        else
        {
            pos = m_SubTable[idx].GetObjScale();
        }

        return pos;
    }

    /// <summary>
    /// The machine fields stay null when the stage does not enable that machine; m_CoffeeBgm is the
    /// playing music handle used for pause and resume.
    /// </summary>
    private Espresso m_EspressoMachine;
    private Mixer m_MixerMachine;
    private Trash m_Trash;
    private Sound m_CoffeeBgm;

    /// <summary>
    /// Holds both table bowls and bonus bowls; the bowl drop check scans it on release.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Indices into these lists are the m_TableID values stored in bowls.
    /// </summary>
    private List<Tables> m_MainTable = new List<Tables>();
    private List<Tables> m_SubTable = new List<Tables>();
    private List<Steam> m_SteamList = new List<Steam>();
    private List<ToastOven> m_ToastOvenList = new List<ToastOven>();
}
