/*
 * Describes one product for the current stage: its type, the bowl it uses, the distinct
 * ingredients drawn from five groups, and a total price. The constructor stores references to the
 * stage's bowl and ingredient tables. It then runs Init, which reads the product's recipe from the
 * parser and fills m_BowlInfo, m_StuffLevel and m_Price. The ingredient entries are the same
 * objects held in those shared tables.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 商品情報
/// </summary>
public class GoodsInfo {

    /// <summary>
    /// 商品アイテム名
    /// </summary>
    GoodsItems m_ID;

    GoodsType m_Type;

    JsonParse m_Parser;
    
    Dictionary<BowlItems, BowlInfo> m_RefBowlInfo;

    Dictionary<StuffItems, StuffInfo> m_RefStuffInfo;

    /// <summary>
    /// 使用するボウルの情報
    /// </summary>
    BowlInfo m_BowlInfo;

    /// <summary>
    /// 使用する具材、下地の情報
    /// </summary>
    Dictionary<StuffItems, StuffInfo> m_StuffLevel;
    
    /// <summary>
    /// 商品の値段
    /// </summary>
    int m_Price;


    public GoodsInfo(GoodsItems id,
                     Dictionary<BowlItems, BowlInfo> bowl_info, 
                     Dictionary<StuffItems, StuffInfo> stuff_info)
    {
        m_ID            = id;
        m_RefBowlInfo   = bowl_info;
        m_RefStuffInfo  = stuff_info;
        m_Type = GameExtern.GetGoodsType (m_ID);

        m_Parser = JsonParse.GetInstance ();
        m_StuffLevel = new Dictionary<StuffItems, StuffInfo>();

        Init ();
    }

    void Init(){
        // The recipe's bowl and every ingredient it names must already be keys in the shared
        // tables, otherwise the indexers below throw.
        GoodsStruct obj = m_Parser.GetItemInfo (m_ID);

        if (obj.Bowl != BowlItems.None) {
            m_BowlInfo = m_RefBowlInfo [obj.Bowl];
            m_Price += m_RefBowlInfo [obj.Bowl].Price;
        } else {
            // Products without a bowl get a default BowlInfo (level 1, price 0), so BowlInfo is
            // never null.
            m_BowlInfo = new BowlInfo ();
        }
        
        List<StuffItems>[] arr = {obj.Group1, obj.Group2, obj.Group3, obj.Group4, obj.Group5};
        
        foreach (List<StuffItems> group in arr) {
            
            foreach (StuffItems item in group) {
                // An ingredient that appears in several groups is added and priced only once.
                if (!m_StuffLevel.ContainsKey (item)) {
                    m_StuffLevel.Add (item, m_RefStuffInfo[item]);

                    // Combined items have level -1 and are built with price 0, so their cost comes
                    // from the items in their sub-levels. For example, a combined item with
                    // sub-levels {A, B} adds A's price plus B's price.
                    if (m_RefStuffInfo [item].Lv < 0) {
                        foreach (StuffItems item2 in m_RefStuffInfo[item].SubLevel.Keys) {
                            m_Price += m_RefStuffInfo [item2].Price;
                        }
                    } else {
                        m_Price += m_RefStuffInfo [item].Price;
                    }
                }
            }
        }
    }

    /// <summary>
    /// アイテムIDを取得
    /// </summary>
    /// <value>The ID.</value>
    public GoodsItems ID{
        get{
            return m_ID;
        }
    }

    /// <summary>
    /// アイテム種別を取得
    /// </summary>
    /// <value>The type.</value>
    public GoodsType GoodsType{
        get{
            return m_Type;
        }
    }

    /// <summary>
    /// 値段を取得
    /// </summary>
    /// <value>The price.</value>
    public int Price{
        get{
            return m_Price;
        }
    }

    /// <summary>
    /// ボウル情報を取得
    /// </summary>
    /// <value>The bowl info.</value>
    public BowlInfo BowlInfo{
        get{
            return m_BowlInfo;
        }
    }

    /// <summary>
    /// 具材
    /// </summary>
    /// <value>The stuff info dict.</value>
    public Dictionary<StuffItems, StuffInfo> StuffInfoDict{
        get{
            return m_StuffLevel;
        }
    }

    /// <summary>
    /// Builds a new list from the dictionary values on each read.
    /// </summary>
    public List<StuffInfo> StuffInfoList{
        get{
            return m_StuffLevel.Values.ToList();
        }
    }
}
