/*
 * Tracks one seat: whether a customer holds it and which money pickups are left on it. SetMoney
 * spawns a Cash pickup and sets the money flag. Each frame, a left-click raycast hands the hit
 * object to the pickups; pickups that collect are dropped from the list, and the flag clears once
 * the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chair : MonoBehaviour
{
    private int m_ID;

    private bool m_Money = false; //돈이 놓여 있는지
    public bool Money { get { return m_Money; } set { m_Money = value; } }

    private bool m_Empty; //Customer가 앉을 수 있는지 여부
    public bool Empty { get { return m_Empty; } set { m_Empty = value; } }

    private List<Cash> m_CashList = new List<Cash>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.GetPtr().m_bGameOver)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (m_CashList.Count > 0)
            {
                Vector3 mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(mPos, Vector2.zero);
                if (hit.collider != null)
                {
                    for (int i = 0; i < m_CashList.Count; i++)
                    {
                        if (m_CashList[i].CheckCollisionCash(hit.collider.gameObject))
                        {
                            m_CashList.Remove(m_CashList[i]);
                        }
                    }

                    if (m_CashList.Count <= 0)
                        m_Money = false;
                }
            }// end if
        }
    }

    public void InitChair(int id)
    {
        this.m_ID = id;
        this.m_Empty = true;
        this.m_Money = false;
    }

    /// <summary>
    /// Collects every pickup without a click, then empties the list; pickups already in their touch
    /// clip add nothing again.
    /// </summary>
    public void AutoClick()
    {
        for (int i = 0; i < m_CashList.Count; i++)
        {
            m_CashList[i].CollisionCash();
        }

        for (int i = m_CashList.Count - 1; i >= 0; i--)
        {
            m_CashList.Remove(m_CashList[i]);
        }

        m_Money = false;
    }

    public bool IsEmptyChair()
    {
        // A seat is free only when no customer holds it and no money waits on it, so uncollected
        // money keeps it blocked.
        if (m_Empty && m_Money == false)
            return true;
        else
            return false;
    }

    public void SetMoney(MONEY_EFFECT type, int value, int tip, Vector3 pos)
    {
        GameObject cash = Instantiate(Resources.Load("Prefabs/Effect/Money")) as GameObject;
        // Cash is added at runtime and given this chair's ID, which names the pickup "Cash_" plus
        // the ID.
        Cash data = cash.AddComponent<Cash>();
        data.InitCash(m_ID, type, value, tip, pos);
        m_CashList.Add(data);
        m_Money = true;
    }
}
