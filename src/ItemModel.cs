/*
 * Owns one ItemData per area and sends level lookups to the selected area. The constructor and
 * Clear both create every area's ItemData first, then Init each item of every kind in the area the
 * parser assigns it. Clear builds without saved data and then saves the fresh defaults. The
 * getters use m_selected, set by SetArea, SetDefault or Update; before any of those it holds
 * default(AreaItems).
 */
#define Debug

using SimpleJSON;
using System;
using System.Collections.Generic;

public class ItemModel {
	AreaItems m_selected;
	JsonParse m_Parser = JsonParse.GetInstance ();
	Dictionary<AreaItems, ItemData> m_itemdata = new Dictionary<AreaItems, ItemData> ();
	
	public ItemModel() {      
        foreach (AreaItems area in Enum.GetValues(typeof(AreaItems))) {
            if (area == AreaItems.None)
                continue;
		    // Areas must exist before the item loops, which index m_itemdata by the parser's area.
		    // An item mapped to None throws, since None gets no ItemData.
		    m_itemdata[area] = new ItemData(area);		
		}
		
		foreach (MachineItems item in Enum.GetValues(typeof(MachineItems))) {
			if (item == MachineItems.None)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}		
		
		foreach (TableItems item in Enum.GetValues(typeof(TableItems))) {
			// T_0000 is skipped too, so it gets no slot entry and GetSlotLv for it throws.
			if (item == TableItems.None || item == TableItems.T_0000)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
		
		foreach (BowlItems item in Enum.GetValues(typeof(BowlItems))) {
			if (item == BowlItems.None)
					continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
		
		foreach (StuffItems item in Enum.GetValues(typeof(StuffItems))) {
			if (item == StuffItems.None)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
		
		foreach (InteriorItems item in Enum.GetValues(typeof(InteriorItems))) {
			if (item == InteriorItems.None)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
	}

	public void Clear()
	{
		m_itemdata.Clear();
		foreach (AreaItems area in Enum.GetValues(typeof(AreaItems))) {
			if (area == AreaItems.None)
				continue;
			// reload false discards the saved levels instead of replaying them.
			m_itemdata[area] = new ItemData(area, false);		
		}
		
		foreach (MachineItems item in Enum.GetValues(typeof(MachineItems))) {
			if (item == MachineItems.None)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}		
		
		foreach (TableItems item in Enum.GetValues(typeof(TableItems))) {
			if (item == TableItems.None || item == TableItems.T_0000)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
		
		foreach (BowlItems item in Enum.GetValues(typeof(BowlItems))) {
			if (item == BowlItems.None)
					continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
		
		foreach (StuffItems item in Enum.GetValues(typeof(StuffItems))) {
			if (item == StuffItems.None)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}
		
		foreach (InteriorItems item in Enum.GetValues(typeof(InteriorItems))) {
			if (item == InteriorItems.None)
				continue;
			AreaItems area = m_Parser.GetItemInfo (item).Area;
			m_itemdata [area].Init (item);
		}

		foreach (AreaItems area in Enum.GetValues(typeof(AreaItems))) {
			if (area == AreaItems.None)
				continue;
			// Defaults are all below 2, so each area's saved tables come out empty.
			m_itemdata[area].UpdateHash();		
		}
	}
	
	#region Get
	public int GetOperationLv (string item) {
		return m_itemdata [m_selected].GetOperationLv (item);
	}
	
	public int GetSlotLv (string item) {
		return m_itemdata [m_selected].GetSlotLv (item);
	}
	
	public int GetPriceLv (string item) {
		// "None" returns level 1 without a lookup.
		if (item == "None")
		    return 1;
		return m_itemdata [m_selected].GetPriceLv (item);
	}
	
	public int GetPlaytimeLv (string item) {
		return m_itemdata [m_selected].GetPlaytimeLv (item);
	}
	
	public int GetWaittimeLv (string item) {
		return m_itemdata [m_selected].GetWaittimeLv (item);
	}
	
	public int GetBonusLv (string item) {
		return m_itemdata [m_selected].GetBonusLv (item);
	}
	
	public string GetHash (AreaItems area) {
		return m_itemdata [area].GetHash ();
	}
	#endregion

	#region Update
	public void SetArea (AreaItems area) {
		m_selected = area;
	}
	
	public void SetDefault (AreaItems area, int stage) {
		m_selected = area;
		
		#region sandbox      
		int stage_count = m_Parser.GetStageCount (area);
		// The settings read are for the next stage when one exists. With 5 stages, stage 3 reads
		// stage 4's settings, and stage 5 stays 5.
		if (stage_count > stage) {
			stage++;
		}		
		StageStruct info = m_Parser.GetStageSetting (area, stage);		
		foreach (MachineItems item in info.OpenedMachine) {
			m_itemdata [area].Open (item);
		}
		foreach (TableItems item in info.OpenedWorktable) {
			m_itemdata [area].Open (item);
		}
		foreach (BowlItems item in info.OpenedBowl) {
			m_itemdata [area].Open (item);
		}
		foreach (StuffItems item in info.OpenedStuff) {
			m_itemdata [area].Open (item);
		}
		#endregion
	}
	
	/// <summary>
	/// Also selects the area. items maps table ids "0"–"5" to objects of item name to level. Each
	/// pair goes through ItemData.Update, then the area's hash is saved.
	/// </summary>
	public void Update (string area, JSONNode items) {
		m_selected = (AreaItems)Enum.Parse (typeof(AreaItems), area);
		foreach (string item in items["0"].Keys) {
			m_itemdata [m_selected].Update ("0", item, items ["0"] [item].AsInt);
		}
		foreach (string item in items["1"].Keys) {
			m_itemdata [m_selected].Update ("1", item, items ["1"] [item].AsInt);
		}
		foreach (string item in items["2"].Keys) {
			m_itemdata [m_selected].Update ("2", item, items ["2"] [item].AsInt);
		}
		foreach (string item in items["3"].Keys) {
			m_itemdata [m_selected].Update ("3", item, items ["3"] [item].AsInt);
		}
		foreach (string item in items["4"].Keys) {
			m_itemdata [m_selected].Update ("4", item, items ["4"] [item].AsInt);
		}
		foreach (string item in items["5"].Keys) {
			m_itemdata [m_selected].Update ("5", item, items ["5"] [item].AsInt);
		}
		
		m_itemdata [m_selected].UpdateHash ();
	}
	#endregion
}
