/*
 * Owns a fixed set of four chairs and hands out, frees and pays into seats by index.
 * InitChairManager must run before the other methods, since they index the list it fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChairManager : MonoBehaviour
{
    private static ChairManager m_Ptr = null;
    /// <summary>
    /// Lazily resolves the instance: first by searching the scene, then by creating a new object
    /// that carries this component.
    /// </summary>
    public static ChairManager GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = FindObjectOfType(typeof(ChairManager)) as ChairManager;
            if (m_Ptr == null)
            {
                GameObject go = new GameObject("ChairManager");
                m_Ptr = go.AddComponent(typeof(ChairManager)) as ChairManager;
            }
        }
        return m_Ptr;
    }

    private const int MAX_CHAIR = 4;
    private List<Chair> m_ChairList = new List<Chair>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitChairManager()
    {
        for (int i = 0; i < MAX_CHAIR; i++)
        {
            GameObject go = new GameObject("Chair");
            Chair chair = go.AddComponent<Chair>();
            chair.InitChair(i);
            m_ChairList.Add(chair);
        }
    }

    public int GetEmptyChairIndex()
    {
        for (int i = 0; i < m_ChairList.Count; i++)
        {
            if (m_ChairList[i].IsEmptyChair()) //Chair의 상태가 비어있는 경우 리턴.
            {
                // Marks the seat as taken before returning it, so a later call won't get the same
                // index until SetEmptyChair frees it; -1 means every seat is held or holds money.
                m_ChairList[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    public void SetEmptyChair(int id)
    {
        m_ChairList[id].Empty = true;
    }

    public void SetMoneyToChair(MONEY_EFFECT type, int id, int value, int tip, Vector3 pos)
    {
        if (value == 0)
            return;


        // Adds 50 for this area before Cash adds its own 250, so a pos.y of 0 ends at 300.
        if (GameExtern.GetPtr().AreaItem == AreaItems.A_0004)
            pos.y += 50.0f;

        m_ChairList[id].SetMoney(type, value, tip, pos);
    }

    public void AutoTipClick()
    {
        foreach (Chair chair in m_ChairList)
        {
            chair.AutoClick();
        }

    }
}
