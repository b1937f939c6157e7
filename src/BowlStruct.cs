/*
 * Holds a bowl's id, level, price and two costs. The default constructor gives None, level 1 and
 * zeros, and the other constructor copies them from an UpgradeStruct. ToString writes the coin and
 * gem costs under the keys Cost1 and Cost2.
 */
using UnityEngine;

public class BowlStruct
{
    private BowlItems m_id;
    private int m_lv;
    private int m_price;
    private int m_cost1;
    private int m_cost2;
    
    public BowlStruct()
    {
        m_id = BowlItems.None;
        m_lv = 1;
        m_price = 0;
        m_cost1 = 0;
        m_cost2 = 0;
    }

    /// <summary>
    /// The values are copied as ints at construction, so later changes to info do not reach this
    /// object. Value becomes Price, Coin becomes cost1 and Gem becomes cost2.
    /// </summary>
    public BowlStruct(BowlItems id, UpgradeStruct info)
    {
        m_id = id;
        m_lv = info.Lv;
        m_price = info.Value;
        m_cost1 = info.Coin;
        m_cost2 = info.Gem;
    }

    public BowlItems ID { get { return m_id; } }
    public int Lv { get { return m_lv; } }
    public int Price { get { return m_price; } }
    public int Coin { get { return m_cost1; } }
    public int Gem { get { return m_cost2; } }

    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json.Add("ID", ID.ToString());
        json.Add("Lv", Lv.ToString());
        json.Add("Price", Price.ToString());
        json.Add("Cost1", Coin.ToString());
        json.Add("Cost2", Gem.ToString());

        return json.ToString();
    }
}
