/*
 * Describes one thing that can go into a bowl. It is either a base ingredient with a level and
 * price from item data, or a combined item with level -1 that records the levels of the
 * ingredients it was made from. Combined items carry a naming rule that produces their image name,
 * and base items use their level instead.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// ボウルに入れる物の情報
/// </summary>
public class StuffInfo {

    StuffItems m_ID;

    /// <summary>
    /// 勲章
    /// </summary>
    int m_Lv;

    /// <summary>
    /// 値段（固定値)
    /// </summary>
    int m_Price;

    /// <summary>
    /// 追加具材の勲章情報をもつ
    /// </summary>
    NamingRule m_rule;

    Dictionary<StuffItems, int> m_SubStuff;

    public StuffInfo(StuffItems item, int price, Dictionary<StuffItems, int> sub, NamingRule rule = null){
        m_ID = item;
        m_Lv = -1;
        m_Price = price;
        m_SubStuff = sub;

        // Each combined item works on its own clone of the rule.
        m_rule = (NamingRule)rule.Clone();

        List<StuffInfo> lv = new List<StuffInfo>();
        StuffInfo info = null;
        foreach (KeyValuePair<StuffItems, int> kvp in sub) {
            // Each sub-level is resolved to the base item's data at that level, and the list is
            // handed to the rule before Image reads it.
            info = new StuffInfo(JsonParse.GetInstance().GetItemInfo(kvp.Key, kvp.Value));
            lv.Add(info);
        }
        m_rule.GetImageName (lv);
    }

    public StuffInfo(StuffStruct obj){
        m_ID        = obj.ID;
        m_Lv        = obj.Lv;
        m_Price     = obj.Price;
        m_SubStuff = new Dictionary<StuffItems, int>();
        m_rule = null;
    }

    public StuffItems ID{
        get{
            return m_ID;
        }
    }

    public int Lv{
        get{
            return m_Lv;
        }
    }


    public int Price{
        get{
            return m_Price;
        }
    }

    public Dictionary<StuffItems, int> SubLevel{
        get{
            return m_SubStuff;
        }
    }

    public string Image{
        get{
            if (m_Lv == -1) {
                return m_rule.GetImageName();
            }

            // Base items name their image by level, so level 3 gives _3.
            return string.Format ("_{0}", m_Lv);
        }
    }

    public override string ToString(){
        JSONClass obj = new JSONClass();

        obj.Add ("ID", m_ID.ToString());
        obj.Add ("m_Lv", m_Lv.ToString());
        obj.Add ("m_Price", m_Price.ToString());

        if (m_SubStuff != null) {
            JSONClass obj2 = new JSONClass();
            foreach(KeyValuePair<StuffItems, int> kvp in m_SubStuff){
                obj2.Add(kvp.Key.ToString(), kvp.Value.ToString()); 
            }
            obj.Add ("SubLv", obj2);
        }
        return obj.ToString ();
    }
}
