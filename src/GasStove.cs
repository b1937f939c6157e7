/*
 * Builds the gas stove's slots from a MachineStruct: each working slot gets a fire and a pan, and
 * each of the six positions at or beyond the slot count gets a cover. Position and scale come from
 * per-slot arrays indexed by slot number, so SlotCount must stay within 0 to 6. Pans are kept in
 * m_PanList, which the sound pause and resume calls walk. A deleted pan is replaced in the same
 * slot by a pan built from the current M_2002 levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class GasStove : MonoBehaviour {

    private const int MAX_COVER = 6;
    /// <summary>
    /// Entry 0 is only used when SlotCount is 0, since covers go only on slots at or above the slot
    /// count.
    /// </summary>
    Vector3[] m_CoverPos = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(404.5f, -223.5f, -150f), new Vector3(252.4f, -135.2f, -150f),  new Vector3(368.7f, -135.9f, -150f), new Vector3(229.8f, -58.1f, -150f), new Vector3(336.7f, -59.6f, -150f)};

    Vector3[] m_FirePos = new Vector3[] { new Vector3(272.2f, -210.6f, -150f) , new Vector3(403.6f, -213.5f, -150f) , new Vector3(248.5f, -128.8f, -150f) , new Vector3(369f, -128.7f, -150f), new Vector3(227.3f, -52.3f, -150f) , new Vector3(335.4f, -53.5f, -150f)};

    Vector3[] m_PanPos = new Vector3[] { new Vector3(268f, -220f, -160f) , new Vector3(402.4f, -219.2f, -160f) , new Vector3(246.5f, -132.1f, -158f) , new Vector3(365.4f, -131.2f, -158f) , new Vector3(224.5f, -54.6f, -156f) , new Vector3(336.4f, -55.5f, -156f)};

    /// <summary>
    /// Shared by fires and pans: 1.2 for slots 0 and 1, 1 for slots 2 and 3, 0.9 for slots 4 and 5.
    /// </summary>
    Vector3[] m_Scale = new Vector3[]
    { new Vector3(1.2f, 1.2f, 1f),
      new Vector3(1.2f, 1.2f, 1f), 
      new Vector3(1f,1f,1f) ,
      new Vector3(1f, 1f, 1f), 
      new Vector3(0.9f, 0.9f, 1f),
      new Vector3(0.9f, 0.9f, 1f)
    };
    
    public List<PastaPan> m_PanList = new List<PastaPan>();
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PauseSound()
    {
        for (int i = 0; i < m_PanList.Count; i++)
        {
            m_PanList[i].PauseSound();
        }
    }
    public void ResumeSound()
    {
        for (int i = 0; i < m_PanList.Count; i++)
        {
            m_PanList[i].ResumeSound();
        }
    }
    public void InitGasStove(MachineStruct machine)
    {
        for (int i = 0; i < machine.SlotCount; i++)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "StoveFire");            
            GameObject fire = GameObject.Instantiate(obj) as GameObject;
            fire.transform.position = m_FirePos[i];
            fire.transform.localScale = m_Scale[i];
            MyAssetBundle.ChangeShader(fire);
        }
        // Example: with SlotCount 4, fires and pans go on slots 0 to 3, and StoveCover_4 and
        // StoveCover_5 fill the rest.
        for (int i = 0; i < MAX_COVER; i++)
        {
            if (i < machine.SlotCount)
            {
                continue;
            }
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "StoveCover_"+i);            
            GameObject cover = GameObject.Instantiate(obj) as GameObject;
            cover.transform.position = m_CoverPos[i];
        }
        for (int i = 0; i < machine.SlotCount; i++)
        {
            CreatePan(i, machine);
        }
    }
    /// <summary>
    /// Unlike fires and covers, pans are parented to the stove and placed by local position. Each
    /// pan gets its own MachineInfo built from the struct, so slots cook separately.
    /// </summary>
    public void CreatePan(int idx, MachineStruct machine)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "PastaPan");
        GameObject pan = GameObject.Instantiate(prefab) as GameObject;
        pan.transform.parent = this.gameObject.transform;
        pan.transform.localPosition = m_PanPos[idx];
        pan.transform.localScale = m_Scale[idx];
        PastaPan component = pan.AddComponent<PastaPan>();
        MachineInfo info = new MachineInfo(machine);
        component.InitPastaPan(info, idx);
        m_PanList.Add(component);
    }
    /// <summary>
    /// The old component leaves the list first. NewPan then reads the current M_2002 operation and
    /// slot levels, so any upgrade made since the stove was built applies to the new pan.
    /// </summary>
    public void DeletePan(PastaPan pan)
    {
        int slot = pan.m_SlotID;
        m_PanList.Remove(pan);
        NewPan(slot);
    }
    private void NewPan(int new_id)
    {
        ModelManager model = ModelManager.GetInstance();
        int lv = model.GetItemData().GetOperationLv(MachineItems.M_2002.ToString());
        int slot = model.GetItemData().GetSlotLv(MachineItems.M_2002.ToString());
        MachineStruct info = Extern.m_JsonParse.GetItemInfo(MachineItems.M_2002, lv, slot);
        CreatePan(new_id, info);
    }
}
