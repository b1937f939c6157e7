/*
 * Builds one guest definition from a BSON node and a localized text table keyed by the node's id
 * string. A second BSON node passed to AppendMent then fills the four speech sets: order, goodbye,
 * angry and miss. The constructor creates all four GuestMentStruct objects empty, so those
 * properties never return null, even when AppendMent is never called or a key is absent. ToString
 * renders the fields as a JSON object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class GuestStruct
{
	private GuestItems		m_id;
	private int				m_gender;
	private int				m_feature;
	private GuestMentStruct	m_order;
	private GuestMentStruct	m_leave;
	private GuestMentStruct	m_angry;
	private GuestMentStruct	m_alert;
	private string			m_name;
	private string			m_description1;
	private string			m_description2;

	public GuestStruct(Kernys.Bson.BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		// Enum.Parse throws ArgumentException if the id string is not a GuestItems member. The
		// same id string is then reused below as the key into the text table.
		m_id			= (GuestItems)Enum.Parse (typeof(GuestItems), node["id"].stringValue);
		m_gender		= node["gender"].int32Value;
		// The value read from the "hurdle" key is stored as the feature, and ToString writes it
		// back under "Hurdle".
		m_feature		= node["hurdle"].int32Value;
		
		m_order			= new GuestMentStruct();
		m_leave			= new GuestMentStruct();
		m_angry			= new GuestMentStruct();
		m_alert			= new GuestMentStruct();
		
		// If the id has no text entry, the strings fall back to empty. If the entry exists but
		// lacks name, description1 or description2, the indexer throws KeyNotFoundException.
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
	
	public void AppendMent(Kernys.Bson.BSONObject node)
	{
		// Each block runs only when its ment key is present, but the paired balloon key is then
		// read without a check. A call that lacks a key leaves that set as it was, so several
		// nodes can be appended in turn.
		if (node.ContainsKey("orderment")) {
			m_order.Set(node["orderment"] as Kernys.Bson.BSONArray, node["orderballoon"].int32Value);
		}
		if (node.ContainsKey("goodbyement")) {
			m_leave.Set(node["goodbyement"] as Kernys.Bson.BSONArray, node["goodbyeballoon"].int32Value);
		}
		if (node.ContainsKey("angryment")) {
			m_angry.Set(node["angryment"] as Kernys.Bson.BSONArray, node["angryballoon"].int32Value);
		}
		if (node.ContainsKey("missment")) {
			m_alert.Set(node["missment"] as Kernys.Bson.BSONArray, node["alertballoon"].int32Value);
		}
	}

	public GuestItems ID { get { return m_id; } }
	public int Gender { get { return m_gender; } }
	public int Feature { get { return m_feature; } }
	public string Name { get { return m_name; } }
	public string Description1 { get { return m_description1; } }
	public string Description2 { get { return m_description2; } }
	public GuestMentStruct OrderMent { get { return m_order; } }
	/// <summary>
	/// Filled from the goodbyement and goodbyeballoon keys.
	/// </summary>
	public GuestMentStruct HappyMent { get { return m_leave; } }
	public GuestMentStruct AngryMent { get { return m_angry; } }
	/// <summary>
	/// Filled from the missment and alertballoon keys.
	/// </summary>
	public GuestMentStruct AletMent { get { return m_alert; } }

	public override string ToString ()
	{
		JSONClass json = new JSONClass();
		json.Add("ID", ID.ToString());
		json.Add("Gender", Gender.ToString());
		json.Add("Hurdle", Feature.ToString());
		json.Add("Name", Name.ToString());
		json.Add("Description1", Description1.ToString());
		json.Add("Description2", Description2.ToString());
		json.Add("Order", OrderMent.ToString());
		json.Add("Leave", HappyMent.ToString());
		// The alert set has no entry in this JSON, so only three of the four speech sets are
		// written.
		json.Add("Angry", AngryMent.ToString());
		
		return json.ToString();
	}
}
