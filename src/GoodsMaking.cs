/*
 * Tracks one attempt at making a goods as ingredients are added. It copies the GoodsStruct's five
 * ingredient groups into lists of its own, and the current step decides which group may take the
 * next ingredient. AddStuff checks IsAdding, removes one matching entry from the current group,
 * records the ingredient and calls Update to advance the step. After SetFail the step is FAIL,
 * which no case in IsAdding matches, so every later ingredient is refused.
 */
using UnityEngine;
using System.Collections.Generic;

class GoodsMaking 
{
    private GoodsStruct m_Goods;
    private GoodsMakingStep m_Step;

    private List<StuffItems> m_Group1;
    private List<StuffItems> m_Group2;
    private List<StuffItems> m_Group3;
    private List<StuffItems> m_Group4;
    private List<StuffItems> m_Group5;

    private List<StuffInfo> m_AddedStuff;

    public GoodsMaking(GoodsStruct goods)
    {
        // IsFail is kept apart from the FAIL step; SetFail changes only m_Step.
        IsFail = false;
        m_Goods = goods;
        m_Step = GoodsMakingStep.STEP1;
        m_AddedStuff = new List<StuffInfo>();
        // Copies are needed because AddStuff removes entries, and the GoodsStruct's own lists must
        // stay whole for the next attempt.
        m_Group1 = new List<StuffItems>(goods.Group1);
        m_Group2 = new List<StuffItems>(goods.Group2);
        m_Group3 = new List<StuffItems>(goods.Group3);
        m_Group4 = new List<StuffItems>(goods.Group4);
        m_Group5 = new List<StuffItems>(goods.Group5);
    }

    public override string ToString()
    {
        return m_Goods.ID.ToString();
    }

    public bool IsFail { get; set; }

    public GoodsStruct Goods { get { return m_Goods; } }

    public bool IsComplate { get { return (m_Step == GoodsMakingStep.COMPLATE ? true : false); } }

    public List<StuffInfo> AddedStuff { get { return m_AddedStuff; } }
    
    public void SetFail()
    {
        m_Step = GoodsMakingStep.FAIL;
    }

    /// <summary>
    /// Only the current step's group is consulted, so an ingredient from a later group is refused
    /// until the earlier groups are emptied. A goods whose Group1 is empty at construction refuses
    /// everything, since it stays at STEP1.
    /// </summary>
    public bool IsAdding(StuffInfo stuff)
    {
        switch (m_Step)
        {
            case GoodsMakingStep.STEP1:
                return m_Group1.Contains(stuff.ID) ? true : false;

            case GoodsMakingStep.STEP2:
                return m_Group2.Contains(stuff.ID) ? true : false;

            case GoodsMakingStep.STEP3:
                return m_Group3.Contains(stuff.ID) ? true : false;

            case GoodsMakingStep.STEP4:
                return m_Group4.Contains(stuff.ID) ? true : false;

            case GoodsMakingStep.STEP5:
                return m_Group5.Contains(stuff.ID) ? true : false;

            case GoodsMakingStep.COMPLATE:
                return false;
        }

        return false;
    }

    public bool AddStuff(StuffInfo stuff)
    {
        if (IsAdding(stuff) == false)
        {
            return false;
        }

        switch (m_Step)
        {
            case GoodsMakingStep.STEP1:
                // List.Remove takes out only the first occurrence, so an ingredient listed twice
                // in a group has to be added twice.
                m_Group1.Remove(stuff.ID);
                break;

            case GoodsMakingStep.STEP2:
                m_Group2.Remove(stuff.ID);
                break;

            case GoodsMakingStep.STEP3:
                m_Group3.Remove(stuff.ID);
                break;

            case GoodsMakingStep.STEP4:
                m_Group4.Remove(stuff.ID);
                break;

            case GoodsMakingStep.STEP5:
                m_Group5.Remove(stuff.ID);
                break;
        }

        m_AddedStuff.Add(stuff);

        Update();

        return true;
    }

    /// <summary>
    /// Looks only one group ahead. If Group1 empties while Group2 is also empty, the attempt
    /// becomes COMPLATE whatever Groups 3 to 5 hold; if Group2 still has entries, it moves to
    /// STEP2.
    /// </summary>
    private void Update()
    {
        switch (m_Step)
        {
            case GoodsMakingStep.STEP1:
                if (m_Group1.Count == 0 && m_Group2.Count == 0)
                {
                    m_Step = GoodsMakingStep.COMPLATE;
                }
                else if (m_Group1.Count == 0)
                {
                    m_Step = GoodsMakingStep.STEP2;
                }
                break;

            case GoodsMakingStep.STEP2:
                if (m_Group2.Count == 0 && m_Group3.Count == 0)
                {
                    m_Step = GoodsMakingStep.COMPLATE;
                }
                else if (m_Group2.Count == 0)
                {
                    m_Step = GoodsMakingStep.STEP3;
                }
                break;

            case GoodsMakingStep.STEP3:
                if (m_Group3.Count == 0 && m_Group4.Count == 0)
                {
                    m_Step = GoodsMakingStep.COMPLATE;
                }
                else if (m_Group3.Count == 0)
                {
                    m_Step = GoodsMakingStep.STEP4;
                }
                break;

            case GoodsMakingStep.STEP4:
                if (m_Group4.Count == 0 && m_Group5.Count == 0)
                {
                    m_Step = GoodsMakingStep.COMPLATE;
                }
                else if(m_Group4.Count == 0)
                {
                    m_Step = GoodsMakingStep.STEP5;
                }
                break;

            case GoodsMakingStep.STEP5:
                if (m_Group5.Count == 0)
                {
                    m_Step = GoodsMakingStep.COMPLATE;
                }
                break;
        }
    }
}
