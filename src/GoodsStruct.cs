/*
 * Defines one goods recipe read from BSON: id, optional bowl, effect, wait time, time bonus and
 * five ordered ingredient groups parsed from string arrays, plus localized text looked up by the
 * id string. Price starts at 0 and is set from outside through SetPrice. The group lists are
 * handed out directly, so callers that change them change the recipe; GoodsMaking copies them
 * before removing entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Kernys.Bson;

public class GoodsStruct
{
    private GoodsItems m_id;
    private BowlItems m_bowl;
    private FX_Effect m_effect;
    private int m_wait_time;
    private int m_time_bonus;
    
    private string m_name;
    private string m_description1;
    private string m_description2;

    private int m_Price;

    private List<StuffItems> m_group1 = new List<StuffItems>();
    private List<StuffItems> m_group2 = new List<StuffItems>();
    private List<StuffItems> m_group3 = new List<StuffItems>();
    private List<StuffItems> m_group4 = new List<StuffItems>();
    private List<StuffItems> m_group5 = new List<StuffItems>();

    public GoodsStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
    {
        m_id = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), node["id"].stringValue);
        // The integer is cast without a check, so values with no FX_Effect member are kept as
        // numbers.
        m_effect = (FX_Effect)node["effect"].int32Value;

        // Without a "bowl" key, m_bowl keeps the enum default, the BowlItems member whose value is
        // 0.
        if (node.ContainsKey("bowl") == true)
        {
            m_bowl = (BowlItems)System.Enum.Parse(typeof(BowlItems), node["bowl"].stringValue);
        }

        m_wait_time = node["wait_time"].int32Value;
        m_time_bonus = node["time_bonus"].int32Value;

        // If a group value is not a BSONArray, the as cast gives null, and the Count in the
        // matching loop throws NullReferenceException.
        BSONArray group1 = node["group1"] as BSONArray;
        BSONArray group2 = node["group2"] as BSONArray;
        BSONArray group3 = node["group3"] as BSONArray;
        BSONArray group4 = node["group4"] as BSONArray;
        BSONArray group5 = node["group5"] as BSONArray;

        for (int i = 0; i < group1.Count; i++)
        {
            // Each entry must be a StuffItems member name or Enum.Parse throws. Order and
            // duplicates are kept, which GoodsMaking relies on when it removes one entry per added
            // ingredient.
            m_group1.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group1[i].stringValue));
        }

        for (int i = 0; i < group2.Count; i++)
        {
            m_group2.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group2[i].stringValue));
        }

        for (int i = 0; i < group3.Count; i++)
        {
            m_group3.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group3[i].stringValue));
        }

        for (int i = 0; i < group4.Count; i++)
        {
            m_group4.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group4[i].stringValue));
        }

        for (int i = 0; i < group5.Count; i++)
        {
            m_group5.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group5[i].stringValue));
        }

        // A missing id gives empty text; a present id whose inner dictionary lacks any of the
        // three keys throws KeyNotFoundException.
        if (text.ContainsKey(node["id"].stringValue) == true)
        {
            m_name = text[node["id"].stringValue]["name"];
            m_description1 = text[node["id"].stringValue]["description1"];
            m_description2 = text[node["id"].stringValue]["description2"];
        }
        else
        {
            m_name = string.Empty;
            m_description1 = string.Empty;
            m_description2 = string.Empty;
        }

        // Zero until SetPrice is called, for example by GoodsRecipe.CompleteGoods.
        m_Price = 0;
    }

    public GoodsItems ID { get { return m_id; } }
    public BowlItems Bowl { get { return m_bowl; } }
    public FX_Effect Effect { get { return m_effect; } }
    public int WaitTime { get { return m_wait_time; } }
    public int TimeBonus { get { return m_time_bonus; } }
    public string Name { get { return m_name; } }
    public string Description1 { get { return m_description1; } }
    public string Description2 { get { return m_description2; } }

    /// <summary>
    /// These return the live lists, not copies.
    /// </summary>
    public List<StuffItems> Group1 { get { return m_group1; } }
    public List<StuffItems> Group2 { get { return m_group2; } }
    public List<StuffItems> Group3 { get { return m_group3; } }
    public List<StuffItems> Group4 { get { return m_group4; } }
    public List<StuffItems> Group5 { get { return m_group5; } }

    public int Price { get { return m_Price; } }
    public void SetPrice(int price) { m_Price = price; }

    public override string ToString() 
    {
    	SimpleJSON.JSONClass json = new SimpleJSON.JSONClass(); 
        json.Add("ID", m_id.ToString());
        json.Add("Bowl", Bowl.ToString());
        json.Add("WaitTime", WaitTime.ToString());
        json.Add("TimeBonus", TimeBonus.ToString());
        json.Add("Name", Name.ToString());
        json.Add("Description1", Description1.ToString());
        json.Add("Description2", Description2.ToString());

        foreach (StuffItems item in Group1)
        {
            json["Group1"].Add(item.ToString());
        }

        foreach (StuffItems item in Group2)
        {
            json["Group2"].Add(item.ToString());
        }

        foreach (StuffItems item in Group3)
        {
            json["Group3"].Add(item.ToString());
        }

        foreach (StuffItems item in Group4)
        {
            json["Group4"].Add(item.ToString());
        }

        foreach (StuffItems item in Group5)
        {
            json["Group5"].Add(item.ToString());
        }

        // Price is written last, so it shows whatever value was last set through SetPrice.
        json.Add("Price", Price.ToString());
        return json.ToString();
    }
}
