/*
 * Pairs a money type with a count, both set once by the constructor.
 */
using UnityEngine;

public class QUEST_REWARD
{
    public MoneyTypes m_Type;
    public int m_Cnt;

    public QUEST_REWARD(MoneyTypes type, int cnt)
    {
        m_Type = type;
        m_Cnt = cnt;
    }
}
