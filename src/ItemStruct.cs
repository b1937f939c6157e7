/*
 * Holds one item's definition from a BSON node. It stores a string id and type, an optional area,
 * the maximum levels of six upgradeable stats, and localized name and descriptions looked up by
 * id. Missing text for the id gives empty strings, so the item still loads without localization.
 * ToString writes the id, type, area and text but not the level caps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ItemStruct
{
	private	string			m_id;
	private	string			m_type;
	private	AreaItems		m_area;
	
	private	string			m_name;
	private	string			m_description1;
	private	string			m_description2;
	
	private	int				m_operation_lv;
	private	int				m_slot_lv;
	private	int				m_price_lv;
	private	int				m_playtime_lv;
	private	int				m_waittime_lv;
	private	int				m_bonus_lv;
	
	public ItemStruct(Kernys.Bson.BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		m_id			= node["id"].stringValue;
		m_type			= node["type"].stringValue;
		// Without an area key, the field keeps the enum's zero value. An area string that is not
		// an AreaItems member throws ArgumentException.
		if (node.ContainsKey("area")) {
			m_area			= (AreaItems)Enum.Parse (typeof(AreaItems), node["area"].stringValue);
		}
		// Each cap is read as an int and exposed through a Max... property of the same stat.
		m_operation_lv	= node["operation_lv"].int32Value;
		m_slot_lv		= node["slot_lv"].int32Value;
		m_price_lv		= node["price_lv"].int32Value;
		m_playtime_lv	= node["play_time_lv"].int32Value;
		m_waittime_lv	= node["wait_time_lv"].int32Value;
		m_bonus_lv		= node["bonus_lv"].int32Value;
		
		// A found entry that lacks one of the three text keys still throws KeyNotFoundException.
		if (text.ContainsKey (node["id"].stringValue)) {
			m_name			= text[node["id"].stringValue]["name"];
			m_description1	= text[node["id"].stringValue]["description1"];
			m_description2	= text[node["id"].stringValue]["description2"];
		} else {
			m_name			= string.Empty;
			m_description1	= string.Empty;
			m_description2	= string.Empty;
		}
	}
	
	public string ID { get { return m_id; } }
	public string Type { get { return m_type; } }
	public AreaItems Area { get { return m_area; } }
	public int MaxOperationLevel { get { return m_operation_lv; } }
	public int MaxSlotLevel { get { return m_slot_lv; } }
	public int MaxPriceLevel { get { return m_price_lv; } }
	public int MaxPlaytimeLevel { get { return m_playtime_lv; } }
	public int MaxWaittimeLevel { get { return m_waittime_lv; } }
	public int MaxBonusLevel { get { return m_bonus_lv; } }
	public string Name { get { return m_name; } }
	public string Description1 { get { return m_description1; } }
	public string Description2 { get { return m_description2; } }

	public override string ToString ()
	{
		JSONClass json = new JSONClass();
		json.Add("ID", m_id.ToString());
		json.Add("Type", Type.ToString());
		// Area is written as its enum text, which is the zero value's name or the number 0 when
		// the node had no area key.
		json.Add("Area", Area.ToString());
		json.Add("Name", Name.ToString());
		json.Add("Description1", Description1.ToString());
		json.Add("Description2", Description2.ToString());
		
		return json.ToString();
	}
}
