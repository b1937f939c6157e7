/*
 * Assembles the noodle machine from a MachineStruct. The back skeleton on this object and a
 * separate front prefab both use the operation level as their skin, and one NoodleSlot is created
 * for each slot at fixed local positions. Pause, resume and sound calls are passed on to every
 * slot. A click, once the tutorial allows it, selects the slot product nearest the cursor.
 */
using UnityEngine;
using System.Collections.Generic;

public class Noodle : MonoBehaviour {

    /// <summary>
    /// Local slot offsets indexed by slot number, so SlotCount must be between 0 and 4.
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[] { new Vector3(-50f, 13f, -4f), new Vector3(49f, 13f, -3f), new Vector3(-87f, 84f, -2f), new Vector3(6f, 84f, -1f) };
    List<NoodleSlot> m_SlotList = new List<NoodleSlot>();
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Pause()
    {
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            m_SlotList[i].Pause();
        }
    }
    public void Resume()
    {
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            m_SlotList[i].Resume();
        }
    }
    public void PauseSound()
    {
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            m_SlotList[i].PauseSound();
        }
    }
    public void ResumeSound()
    {
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            m_SlotList[i].ResumeSound();
        }
    }
    public void InitNoodle(ModelManager model, MachineStruct machine)
    {
        CreateBack(machine.OperationLv);
        CreateFront(machine.OperationLv);
        // The object is named M_2001 because ClickNoodleMachine passes this name to the tutorial's
        // IsButtonDown check.
        this.gameObject.name = MachineItems.M_2001.ToString();
        for (int i = 0; i < machine.SlotCount; i++)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Noodle_Slot");            
            GameObject slot = GameObject.Instantiate(obj) as GameObject;
            NoodleSlot comp = slot.AddComponent<NoodleSlot>();
            slot.transform.parent = this.gameObject.transform;
            slot.transform.localPosition = m_SlotPos[i];
            // Each slot gets its own MachineInfo, so its cooking state is kept apart from the
            // other slots.
            MachineInfo info = new MachineInfo(machine);
            comp.InitNoodleSlot(info, i);
            m_SlotList.Add(comp);
        }
        MyAssetBundle.ChangeShader(this.gameObject);
    }
    void CreateBack(int lv)
    {
        this.gameObject.transform.position = new Vector3(630f, -302f, -150f);        
        SkeletonAnimation ani = this.gameObject.GetComponent<SkeletonAnimation>();
        ani.skeleton.SetSkin(lv.ToString());
        ani.state.SetAnimation(0, "1_wait", true);

    }
    void CreateFront(int lv)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Noodle_Front");
        GameObject front = GameObject.Instantiate(obj) as GameObject;
        // Only levels 1 to 3 set the front's position; any other level leaves it where the prefab
        // put it.
        switch (lv)
        {
            case 1:
                front.transform.position = new Vector3(625f, -535f, -160f);
                break;
            case 2:
                front.transform.position = new Vector3(627f, -535f, -160f);
                break;
            case 3:
                front.transform.position = new Vector3(628f, -535f, -160f);
                break;
        }        
        SkeletonAnimation ani = front.GetComponent<SkeletonAnimation>();
        ani.skeleton.SetSkin(lv.ToString());
        ani.state.SetAnimation(0, "animation", true);
        MyAssetBundle.ChangeShader(front);
    }

    
    public void ClickNoodleMachine()
    {
        if (TutorialManager.GetPtr().IsButtonDown(this.gameObject.name) == false)
        {
            return;
        }
        FindNoodle();
    }

    /// <summary>
    /// Selects the slot product closest to the cursor in x and y, ignoring z. Distances are
    /// truncated to whole units and only those under 100 count. Because the test is strictly
    /// less-than, a tie keeps the earlier slot: products 42.7 and 42.2 away both measure 42, and
    /// the first one wins. With no product in range, nothing is selected.
    /// </summary>
    private void FindNoodle()
    {              
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int find = -1;
        int Mindist = 100;
        int dist = 100;
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            if (m_SlotList[i].m_ProductObj)
            {
                dist = (int)Vector2.Distance(mousePos, m_SlotList[i].m_ProductObj.transform.position);
                if (dist >= 100)
                    continue;
                if (dist < Mindist)
                {
                    Mindist = dist;
                    find = i;
                }                
            }
        }
        if (find == -1)
            return;

        GameManager.GetPtr().SelectObject(m_SlotList[find].m_ProductObj);
    }
}
