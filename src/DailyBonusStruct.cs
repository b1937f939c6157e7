/*
 * Reads one daily bonus entry from BSON: an integer id, a reward type and a reward count, with a
 * JSON form for display.
 */
using UnityEngine;
using Kernys.Bson;

public class DailyBonusStruct
{
    private int m_id;
    private MoneyTypes m_reward_type;
    private int m_reward_count;

    public DailyBonusStruct(BSONObject node)
    {
        m_id = node["id"].int32Value;
        // The cast does not check the integer, so a value with no MoneyTypes member is stored as
        // is and ToString prints the number.
        m_reward_type = (MoneyTypes)node["reward_type"].int32Value;
        m_reward_count = node["reward_count"].int32Value;
    }

    public int ID { get { return m_id; } }
    public MoneyTypes Reward { get { return m_reward_type; } }
    public int RewardCount { get { return m_reward_count; } }

    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json.Add("ID", ID.ToString());
        json.Add("Reward", Reward.ToString());
        json.Add("RewardCount", RewardCount.ToString());

        return json.ToString();
    }

}
