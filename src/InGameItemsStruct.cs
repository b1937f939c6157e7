/*
 * Holds one purchasable in-game item entry read from a BSON node. The text dictionary passed in is
 * already this entry's own name and description table, not a table keyed by id. The area, item and
 * special-item fields are parsed by enum name, so an unknown string throws ArgumentException.
 * BuyID joins the item's enum name and version with a colon, and ToString renders all fields as
 * JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class InGameItemsStruct
{
	private	AreaItems	m_area;
	private int			m_id;
	private	InGameItems	m_itemid;
	private	InGameItems	m_spcialitemid;
	private	string	    m_version;
	private	int			m_price;
	private	int			m_stage;
	
	private	string		m_name;
	private	string		m_description1;
	private	string		m_description2;

	public InGameItemsStruct(Kernys.Bson.BSONObject node, Dictionary<string, string> text)
	{
		m_area				= (AreaItems)Enum.Parse (typeof(AreaItems), node["area_id"].stringValue);
		// This numeric id is separate from the enum item_id parsed on the next line.
		m_id				= node["id"].int32Value;
		m_itemid			= (InGameItems)Enum.Parse (typeof(InGameItems), node["item_id"].stringValue);
		m_version			= node["version"].stringValue;
		m_spcialitemid		= (InGameItems)Enum.Parse (typeof(InGameItems), node["spcial_item"].stringValue);
		m_price				= node["price"].int32Value;
		m_stage				= node["stage"].int32Value;
		
		// The dictionary must hold all three keys, or the indexer throws KeyNotFoundException.
		m_name				= text["name"];
		m_description1		= text["description1"];
		m_description2		= text["description2"];
	}

	public int ID { get { return m_id; } }
	public InGameItems ItemID { get { return m_itemid; } }
	/// <summary>
	/// Concatenating the enum yields its member name: an item named A with version "3" gives "A:3".
	/// </summary>
	public string BuyID { get { return m_itemid + ":" + m_version; } }
	public InGameItems SpcialItemId { get { return m_spcialitemid; } }
	public int Price { get { return m_price; } }
	public int Stage { get { return m_stage; } }
	public string Name { get { return m_name; } }
	public string Description1 { get { return m_description1; } }
	public string Description2 { get { return m_description2; } }

	public override string ToString ()
	{
		JSONClass json = new JSONClass();
		json.Add("ID", ID.ToString());
		json.Add("ItemID", ItemID.ToString());
		json.Add("Version", m_version.ToString());
		json.Add("SpcialItemId", SpcialItemId.ToString());
		json.Add("Price", Price.ToString());
		json.Add("Stage", Stage.ToString());
		json.Add("Name", Name.ToString());
		json.Add("Description1", Description1.ToString());
		json.Add("Description2", Description2.ToString());
		
		return json.ToString();
	}
}
