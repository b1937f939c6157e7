using UnityEngine;
using SimpleJSON;

/// <summary>
/// ボウルの情報
/// </summary>
public class BowlInfo {

    BowlItems m_ID;

    int m_Lv;

    int m_Price;

    /// <summary>
    /// Placeholder used when a dish has no bowl: level 1 and price 0, so it adds nothing to a dish
    /// price.
    /// </summary>
    public BowlInfo(){
        m_ID = BowlItems.None;
        m_Lv = 1;
        m_Price = 0;
    }

    public BowlInfo(BowlStruct obj){
        m_ID    = obj.ID;
        m_Lv    = obj.Lv;
        m_Price = obj.Price;
    }

    /// <summary>
    /// ボウルアイテムIDを取得
    /// </summary>
    /// <value>The ID.</value>
    public BowlItems ID{
        get{
            return m_ID;
        }
    }


    /// <summary>
    /// 具材勲章を取得
    /// </summary>
    /// <value>The lv.</value>
    public int Lv{
        get{
            return m_Lv;
        }
    }
    
    /// <summary>
    /// 具材の値段を取得
    /// </summary>
    /// <value>The price.</value>
    public int Price{
        get{
            return m_Price;
        }
    }

}
