using UnityEngine;
using SimpleJSON;

public class TableInfo
{
    TableItems m_ID;

    int m_Lv;

    int m_slot;

    /// <summary>
    /// Slot is the number of plates that can be held at once.
    /// </summary>
    public TableInfo(TableStruct obj){
        m_ID = obj.ID;
        m_Lv = obj.Lv;
        m_slot = obj.Slot;
    }

    /// <summary>
    /// テーブルIDを取得
    /// </summary>
    /// <value>The ID.</value>
    public TableItems ID{
        get{
            return m_ID;
        }
    }

    /// <summary>
    /// レベルを取得
    /// </summary>
    /// <value>The lv.</value>
    public int Lv{
        get{
            return m_Lv;
        }
    }

    /// <summary>
    /// つかめる皿の数
    /// </summary>
    /// <value>The slot.</value>
    public int Slot{
        get{
            return m_slot;
        }
    }
}
