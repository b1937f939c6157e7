/*
 * Read-only snapshot of one interior item at a given level, copying its ID, level, play time, wait
 * time and tip bonus from an InteriorStruct in the constructor.
 */
using UnityEngine;
using SimpleJSON;

public class InteriorInfo {

    InteriorItems m_ID;

    int m_Lv;

    int m_playtime;

    int m_waittime;

    int m_tipbonus;

    public InteriorInfo(InteriorStruct obj){
        m_ID        = obj.ID;
        m_Lv        = obj.Lv;

        m_playtime  = obj.PlayTime;
        m_waittime  = obj.WaitTime;
        m_tipbonus  = obj.TipBonus;
    }

    public InteriorItems ID{
        get{
            return m_ID;
        }
    }

    public int Lv{
        get{
            return m_Lv;
        }
    }

    public int PlayTime{
        get{
            return m_playtime;
        }
    }

    public int WaitTime{
        get{
            return m_waittime;
        }
    }

    public int TipBonus{
        get{
            return m_tipbonus;
        }
    }
}
