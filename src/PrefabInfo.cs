/*
 * Layout data for drawing a finished product or a bowl being filled: a uniform scale and a top Y
 * position. The scale is exposed as a Vector3 with z fixed at 1, so 1.5 gives (1.5, 1.5, 1).
 * PrefabBowlInfo adds named layers of ingredients and can be cloned so each user gets its own
 * layer lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabInfo {

    GoodsInfo m_Info;
    float m_Scale;
    float m_Top;

    public PrefabInfo(GoodsInfo info, float scale, float top){
        m_Info = info;
        m_Scale = scale;
        m_Top = top;
    }

    public GoodsInfo Info{
        get{
            return m_Info;
        }
    }

    public Vector3 Scale{
        get{
            return new Vector3 (m_Scale, m_Scale, 1f);
        }
    }

    public float Ypos{
        get{
            return m_Top;
        }
    }
}

public class PrefabBowlInfo : ICloneable{

    BowlInfo m_Info;
	float m_Scale;
	float m_Top;

	Dictionary<string, List<StuffItems>> m_Layers;
    Dictionary<StuffItems, StuffInfo> m_RefStuff;

    public PrefabBowlInfo(BowlInfo info, float scale, float top, Dictionary<StuffItems, StuffInfo> refStuff)
    {
        m_Info = info;
		m_Scale = scale;
		m_Top = top;
        m_RefStuff = refStuff;

		m_Layers = new Dictionary<string, List<StuffItems>> ();
	}

	public void AddLayer(string name, List<StuffItems> layer){
		m_Layers [name] = layer;
	}

    public BowlInfo Info{
        get{
            return m_Info;
        }
    }

    public Vector3 Scale{
        get{
            return new Vector3 (m_Scale, m_Scale, 1f);
        }
    }

    public float Ypos{
        get{
            return m_Top;
        }
    }

	public List<StuffItems> GetLayer(string name){
		if (m_Layers.ContainsKey (name)) {
			return m_Layers [name];
		}
	
		// A missing layer yields a new empty list, so items added to that list are not stored.
		return new List<StuffItems>();
	}
    
    public void RemoveLayer(string name, StuffItems item){
        if (m_Layers.ContainsKey (name)) {
			// Removes only the first occurrence of the item.
			m_Layers [name].Remove(item);
		}
    }

    public object Clone(){
        PrefabBowlInfo info = new PrefabBowlInfo (m_Info, m_Scale, m_Top, m_RefStuff);

		foreach (KeyValuePair<string, List<StuffItems>> kvp in m_Layers) {
			// Layer lists are copied, so RemoveLayer on the clone leaves this instance intact; the
			// bowl info and ingredient table are shared.
			info.AddLayer(kvp.Key, new List<StuffItems>(kvp.Value));
		}

        return info;
    }

}
