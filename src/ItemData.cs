/*
 * Holds one area's item upgrade levels, keyed by item name, in six tables numbered 0–5. Those
 * numbers are shared by Update, the saved hash and server data. The constructor replays the saved
 * ITEMS hash unless reload is false. Init adds defaults without overwriting, and Open raises a
 * level of 0 to 1. UpdateHash saves only levels of 2 or more, so lower levels come back from Init
 * and Open rather than from the save.
 */
#define DEBUG

using System.Linq;
using System.Collections.Generic;
using SimpleJSON;		

public class ItemData {
	AreaItems m_area;
	LocalData m_LocalData = LocalData.GetInstance ();
	
	static Dictionary<string, int> dr;
	Dictionary<string, int> m_Operation = new Dictionary<string, int> ();
	Dictionary<string, int> m_Slot = new Dictionary<string, int> ();
	Dictionary<string, int> m_Price = new Dictionary<string, int> ();
	Dictionary<string, int> m_Playtime = new Dictionary<string, int> ();
	Dictionary<string, int> m_Waittime = new Dictionary<string, int> ();
	Dictionary<string, int> m_Bonus = new Dictionary<string, int> ();
	
	// CONSTRUCTOR   
	public ItemData (AreaItems area, bool reload = true) {
		m_area = area;
		if (reload) {
			// The saved layout is [[tableId, [[item, level], ...]], ...], as UpdateHash writes it.
			JSONNode node = m_LocalData.Load (m_area, HashItems.ITEMS);			
			for (int i = 0; i < node.Count; i++) {               
				JSONNode elements = node [i] [1];
				for (int j = 0; j < elements.Count; j++) {
					Update (node [i] [0].Value, elements [j] [0].Value, elements [j] [1].AsInt);
				}
			}
		}
	}	
	
	#region Init
	public void Init (MachineItems item) {
		if (!m_Operation.ContainsKey (item.ToString ())) {
			m_Operation [item.ToString ()] = 0;
		}
		if (!m_Slot.ContainsKey (item.ToString ())) {
			m_Slot [item.ToString ()] = 0;
		}
	}
	
	/// <summary>
	/// Needs the matching Init first; the indexer read throws KeyNotFoundException for an item
	/// never added.
	/// </summary>
	public void Open (MachineItems item) {
		if (m_Operation [item.ToString ()] == 0) {
			m_Operation [item.ToString ()] = 1;
		}
		if (m_Slot [item.ToString ()] == 0) {
			m_Slot [item.ToString ()] = 1;
		}
	}
	
	public void Init (TableItems item) {
		if (!m_Slot.ContainsKey (item.ToString ())) {
			m_Slot [item.ToString ()] = 0;
		}
	}
	
	public void Open (TableItems item) {
		if (m_Slot [item.ToString ()] == 0) {
			m_Slot [item.ToString ()] = 1;
		}
	}
	
	public void Init (BowlItems item) {
		if (!m_Price.ContainsKey (item.ToString ())) {
			m_Price [item.ToString ()] = 0;
		}
	}
	
	public void Open (BowlItems item) {
		if (m_Price [item.ToString ()] == 0) {
			m_Price [item.ToString ()] = 1;
		}
	}
	
	public void Init (StuffItems item) {
		if (!m_Price.ContainsKey (item.ToString ())) {
			m_Price [item.ToString ()] = 0;
		}
	}
	
	public void Open (StuffItems item) {
		if (m_Price [item.ToString ()] == 0) {
			m_Price [item.ToString ()] = 1;
		}
	}
	
	public void Init(InteriorItems item) {
		JsonParse p = JsonParse.GetInstance();
		// Each of the three levels starts at 1 when the parser's max for it is above 0, and at 0
		// otherwise. The second group of checks fills only keys still missing, and saved values
		// are never overwritten.
		if(p.GetItemInfo(item).MaxPlaytimeLevel > 0)
			if(!m_Playtime.ContainsKey(item.ToString())) { m_Playtime[item.ToString()] = 1; }
		if(p.GetItemInfo(item).MaxWaittimeLevel > 0)
			if(!m_Waittime.ContainsKey(item.ToString())) { m_Waittime[item.ToString()] = 1; }
		if(p.GetItemInfo(item).MaxBonusLevel > 0)
			if (!m_Bonus.ContainsKey(item.ToString())) { m_Bonus[item.ToString()] = 1; }

		if(!m_Playtime.ContainsKey(item.ToString())) { m_Playtime[item.ToString()] = 0; }
		if(!m_Waittime.ContainsKey(item.ToString())) { m_Waittime[item.ToString()] = 0; }
		if(!m_Bonus.ContainsKey(item.ToString())) { m_Bonus[item.ToString()] = 0; }
	}
	#endregion
	
	#region Communicate
	/// <summary>
	/// Unknown table ids are ignored. The indexer set adds an item that has no entry yet.
	/// </summary>
	public void Update (string func_id, string item, int lv) {
		switch (func_id) {
		case "0":
			m_Operation [item] = lv;
			break;
		case "1":
			m_Slot [item] = lv;
			break;
		case "2":
			m_Price [item] = lv;
			break;
		case "3":
			m_Playtime [item] = lv;
			break;		
		case "4":
			m_Waittime [item] = lv;
			break;
		case "5":
			m_Bonus [item] = lv;
			break;
		}
	}
	
	// JSON Serialization
	public void UpdateHash () {
		JSONArray true_hash = new JSONArray ();
		JSONArray tmp;
		tmp = JsonSerialization (0, m_Operation);
		if (tmp.Count > 0) {
			true_hash.Add (tmp);
		}
		tmp = JsonSerialization (1, m_Slot);
		if (tmp.Count > 0) {
			true_hash.Add (tmp);
		}
		tmp = JsonSerialization (2, m_Price);
		if (tmp.Count > 0) {
			true_hash.Add (tmp);
		}
		tmp = JsonSerialization (3, m_Playtime);
		if (tmp.Count > 0) {
			true_hash.Add (tmp);
		}		
		tmp = JsonSerialization (4, m_Waittime);
		if (tmp.Count > 0) {
			true_hash.Add (tmp);
		}
		tmp = JsonSerialization (5, m_Bonus);
		if (tmp.Count > 0) {
			true_hash.Add (tmp);
		}
		
		string str = true_hash.ToString ().Replace (" ", string.Empty);

		m_LocalData.Save (m_area, HashItems.ITEMS, str);
	}
	
	public string GetHash () {
		return m_LocalData.GetHash (m_area, HashItems.ITEMS);
	}
	
	/// <summary>
	/// Produces ["key", [[item, level], ...]] with keys sorted. For example, slots {A:1, B:3} give
	/// ["1", [["B","3"]]]. Reading node[1] before anything is added yields SimpleJSON's
	/// placeholder, whose first Add attaches the inner array. If no level qualifies its Count is 0,
	/// and an empty array is returned so UpdateHash skips the table.
	/// </summary>
	private JSONArray JsonSerialization (int key, Dictionary<string, int> source) {
		JSONArray node = new JSONArray ();
		
		List<string> keys = source.Keys.ToList ();
		keys.Sort ();
		
		node.Add (key.ToString ());
		for (int i = 0; i < keys.Count; i++) {
			// Levels 0 and 1 are the defaults Init and Open restore, so they are not stored.
			if (source [keys [i]] < 2) { continue; }
			JSONArray tmp = new JSONArray ();
			tmp.Add (keys [i].ToString ());
			tmp.Add (source [keys [i]].ToString ());
			node [1].Add (tmp);
		}
		
		if (node [1].Count == 0) {
			return new JSONArray ();
		}
		return node;
	}
	#endregion
	
	#region Get
	/// <summary>
	/// Each getter throws KeyNotFoundException for an item that is absent from its table.
	/// </summary>
	internal int GetOperationLv (string item) {
		return m_Operation [item];
	}
	
	internal int GetSlotLv (string item) {
		return m_Slot [item];
	}
	
	internal int GetPriceLv (string item) {
		return m_Price [item];
	}
	
	internal int GetPlaytimeLv (string item) {
		return m_Playtime [item];
	}
	
	internal int GetWaittimeLv (string item) {
		return m_Waittime [item];
	}
	
	internal int GetBonusLv (string item) {
		return m_Bonus [item];
	}
	#endregion
}
