/*
 * Holds one daily bonus entry copied from a DailyBonusStruct: its id, reward money type and reward
 * count, plus an IsNew flag that starts at 0 and changes only through SetNew.
 */
using UnityEngine;

public class DailyBonus {

	private int m_id;
	private MoneyTypes m_reward;
	private int m_rewardcount;
	private int m_isnew;
	
	public DailyBonus(DailyBonusStruct bonus)
	{
		m_id = bonus.ID;
		m_isnew = 0;
		m_reward = bonus.Reward;
		m_rewardcount = bonus.RewardCount;
	}

	public int ID { get { return m_id; } }
	public MoneyTypes Reward { get { return m_reward; } }
	public int RewardCount { get { return m_rewardcount; } }
	public int IsNew { get { return m_isnew; } }
	public void SetNew(int isnew) { m_isnew = isnew; }
}
