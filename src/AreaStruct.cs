/*
 * Builds a read-only description of one area from a BSON record and a localized text table keyed
 * by the record's id string. The record supplies four opening costs (required stars, gems, coins),
 * a tip rate and tip bonus, a time bonus and five auto-sales tiers, and the text table supplies a
 * name and two descriptions. GetSalesGroup picks a sales tier from a star count,
 * GetSalesGroupFromGarde picks one from a grade number, and ToString gives a JSON summary.
 */
using UnityEngine;
using System.Collections.Generic;
using Kernys;
using Kernys.Bson;

public class AreaStruct
{
    private AreaItems m_id;
    private int m_stage;
    private AreaBuyPrice m_Open1;
    private AreaBuyPrice m_Open2;
    private AreaBuyPrice m_Open3;
    private AreaBuyPrice m_Open4;

    private string m_image;
    private float m_tip_able;
    private float m_tip_bonus;
    private int m_time_bonus;

    private AreaAutoSales m_autosales_1;
    private AreaAutoSales m_autosales_2;
    private AreaAutoSales m_autosales_3;
    private AreaAutoSales m_autosales_4;
    private AreaAutoSales m_autosales_5;

    private string m_name;
    private string m_description1;
    private string m_description2;

    public AreaStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
    {
        // Enum.Parse throws if the id string is not an AreaItems member name; the same raw string
        // is the key for the text lookup below.
        m_id = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["id"].stringValue);

        // Fixed at 2 for every area; it is not read from the record.
        m_stage = 2;
        // Each opening tier reads costN_require_star, costN_gem and costN_coin, passed in that
        // order.
        m_Open1 = new AreaBuyPrice(node["cost1_require_star"].int32Value, node["cost1_gem"].int32Value, node["cost1_coin"].int32Value);
        m_Open2 = new AreaBuyPrice(node["cost2_require_star"].int32Value, node["cost2_gem"].int32Value, node["cost2_coin"].int32Value);
        m_Open3 = new AreaBuyPrice(node["cost3_require_star"].int32Value, node["cost3_gem"].int32Value, node["cost3_coin"].int32Value);
        m_Open4 = new AreaBuyPrice(node["cost4_require_star"].int32Value, node["cost4_gem"].int32Value, node["cost4_coin"].int32Value);

        // Stored as whole percentages and divided by 100f, so the division is done in floating
        // point: 25 becomes 0.25 and 5 becomes 0.05 rather than 0.
        m_tip_able = node["tip_able"].int32Value / 100f;
        m_tip_bonus = node["tip_bonus"].int32Value / 100f;
        m_time_bonus = node["time_bonus"].int32Value;

        // The first argument is the tier's grade, the same number GetSalesGroupFromGarde switches
        // on.
        m_autosales_1 = new AreaAutoSales(1, node["sale_require_1"].int32Value, node["auto_sales_1"].int32Value);
        m_autosales_2 = new AreaAutoSales(2, node["sale_require_2"].int32Value, node["auto_sales_2"].int32Value);
        m_autosales_3 = new AreaAutoSales(3, node["sale_require_3"].int32Value, node["auto_sales_3"].int32Value);
        m_autosales_4 = new AreaAutoSales(4, node["sale_require_4"].int32Value, node["auto_sales_4"].int32Value);
        m_autosales_5 = new AreaAutoSales(5, node["sale_require_5"].int32Value, node["auto_sales_5"].int32Value);

        // When the id is present, its inner dictionary must hold name, description1 and
        // description2, or the indexer throws KeyNotFoundException.
        if (text.ContainsKey(node["id"].stringValue) == true)
        {
            m_name = text[node["id"].stringValue]["name"];
            m_description1 = text[node["id"].stringValue]["description1"];
            m_description2 = text[node["id"].stringValue]["description2"];
        }
        else
        {
            // Empty strings rather than null keep the Name and Description calls in ToString from
            // throwing.
            m_name = string.Empty;
            m_description1 = string.Empty;
            m_description2 = string.Empty;
        }
    }

    public AreaItems ID { get { return m_id; } }
    public int StageCount { get { return m_stage; } }
    public AreaBuyPrice Open1 { get { return m_Open1; } }
    public AreaBuyPrice Open2 { get { return m_Open2; } }
    public AreaBuyPrice Open3 { get { return m_Open3; } }
    public AreaBuyPrice Open4 { get { return m_Open4; } }
    public float TipAble { get { return m_tip_able; } }
    public float TipBonus { get { return m_tip_bonus; } }
    public int TimeBonus { get { return m_time_bonus; } }
    public AreaAutoSales AutoSales1 { get { return m_autosales_1; } }
    public AreaAutoSales AutoSales2 { get { return m_autosales_2; } }
    public AreaAutoSales AutoSales3 { get { return m_autosales_3; } }
    public AreaAutoSales AutoSales4 { get { return m_autosales_4; } }
    public AreaAutoSales AutoSales5 { get { return m_autosales_5; } }

    /// <summary>
    /// Tests the tiers from 5 down to 1 and returns the first whose RequireStar is at most star.
    /// With requirements 0, 10, 20, 30, 40 and star 25, tiers 5 and 4 fail and tier 3 is returned.
    /// Null comes back only when every tier's requirement is above star, so callers must handle it.
    /// </summary>
    public AreaAutoSales GetSalesGroup(int star)
    {
        if (star >= AutoSales5.RequireStar) return AutoSales5;
        if (star >= AutoSales4.RequireStar) return AutoSales4;
        if (star >= AutoSales3.RequireStar) return AutoSales3;
        if (star >= AutoSales2.RequireStar) return AutoSales2;
        if (star >= AutoSales1.RequireStar) return AutoSales1;
        return null;
    }

    /// <summary>
    /// Any grade outside 1 to 5, including 0 and negatives, gives null.
    /// </summary>
    public AreaAutoSales GetSalesGroupFromGarde(int grade)
    {
        switch (grade)
        {
            case 1:
                return AutoSales1;

            case 2:
                return AutoSales2;

            case 3:
                return AutoSales3;

            case 4:
                return AutoSales4;

            case 5:
                return AutoSales5;
        }
        return null;
    }
    
    public string Name { get { return m_name; } }
    public string Description1 { get { return m_description1; } }
    public string Description2 { get { return m_description2; } }

    public override string ToString()
    {
        // Only each opening tier's gem cost is written. Stars, coins, tips, the time bonus and the
        // sales tiers are left out.
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json.Add("ID", ID.ToString());
        json.Add("Stage", StageCount.ToString());
        json.Add("Open1", Open1.RequireGem.ToString());
        json.Add("Open2", Open2.RequireGem.ToString());
        json.Add("Open3", Open3.RequireGem.ToString());
        json.Add("Open4", Open4.RequireGem.ToString());

        json.Add("Name", Name.ToString());
        json.Add("Description1", Description1.ToString());
        json.Add("Description2", Description2.ToString());

        return json.ToString();
    }
}
