/*
 * Holds one achievement definition: the target count and the reward currency type and amount, read
 * from a BSON node, plus a display name and two descriptions taken from a text dictionary. All
 * values are fixed at construction and only exposed through getters, and ToString renders them as
 * a JSON object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Achivement struct.
/// </summary>
public class AchivementStruct {

    AchivementItems m_id;

    int m_count;

    MoneyTypes m_reward_type;

    int m_reward_count;

    string m_name;

    string m_description1;

    string m_description2;

    public AchivementStruct (Kernys.Bson.BSONObject node, Dictionary<string, string> text)
	{
        // Enum.Parse throws if the id string is not an AchivementItems name, and reward_type is
        // cast from its integer with no range check.
        m_id 			= (AchivementItems)System.Enum.Parse (typeof(AchivementItems), node ["id"].stringValue);
        m_count 		= node ["count"].int32Value;
		m_reward_type 	= (MoneyTypes)node ["reward_type"].int32Value;
		m_reward_count  = node ["reward_count"].int32Value;

        // The text dictionary must hold the keys name, description1 and description2, or the
        // indexer throws.
        m_name 			= text["name"];
		m_description1 	= text["description1"];
		m_description2	= text["description2"];
	} 

    public AchivementItems ID{
        get{
            return m_id;
        }
    }

    public int Count{
        get{
            return m_count;
        }
    }

    public MoneyTypes Reward{
        get{
            return m_reward_type;
        }
    }

    public int RewardCount{
        get{
            return m_reward_count;
        }
    }
    
    public string Name{
        get{
            return m_name;
        }
    }

    public string Description1{
        get{
            return m_description1;
        }
    }

    public string Description2{
        get{
            return m_description2;
        }
    }

	public override string ToString ()
	{
		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
        
		obj.Add("ID", ID.ToString());
		obj.Add("Count", Count.ToString());
		obj.Add("Reward", Reward.ToString());
		obj.Add("RewardCount", RewardCount.ToString());
		obj.Add("Name", Name.ToString());
		obj.Add("Description1", Description1.ToString());
		obj.Add("Description2", Description2.ToString());
		
		return obj.ToString();
	}
}
