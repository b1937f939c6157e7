/*
 * Holds the values for one interior item at one level, read from a BSON node: its id, level
 * number, play-time, wait-time and tip-bonus values, and two costs. No text table is used. The
 * cost1 and cost2 fields are exposed as Coin and Gem, and ToString writes them back under their
 * raw names, Cost1 and Cost2.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class InteriorStruct
{
	private InteriorItems	m_id;
	private int				m_lv;
	private int				m_playtime;
	private int				m_waittime;
	private int				m_tipbonus;
	private int				cost1;
	private int				cost2;
	
	public InteriorStruct(Kernys.Bson.BSONObject node)
	{
		// Throws ArgumentException if the id string is not an InteriorItems member.
		m_id				= (InteriorItems)Enum.Parse (typeof(InteriorItems), node["id"].stringValue);
		m_lv				= node["lv"].int32Value;
		m_playtime			= node["play_time"].int32Value;
		m_waittime			= node["wait_time"].int32Value;
		m_tipbonus			= node["tip_bonus"].int32Value;
		cost1				= node["cost1"].int32Value;
		cost2				= node["cost2"].int32Value;
	}
	
	public InteriorItems ID { get { return m_id; } }
	public int Lv { get { return m_lv; } }
	public int PlayTime { get { return m_playtime; } }
	public int WaitTime { get { return m_waittime; } }
	public int TipBonus { get { return m_tipbonus; } }
	/// <summary>
	/// Returns cost1 and Gem returns cost2. Only this naming ties the two costs to currencies.
	/// </summary>
	public int Coin { get { return cost1; } }
	public int Gem { get { return cost2; } }
	
	public override string ToString ()
	{
		JSONClass json = new JSONClass();
		json.Add("ID", ID.ToString());
		json.Add("Lv", Lv.ToString());
		json.Add("PlayTime", PlayTime.ToString());
		json.Add("WaitTime", WaitTime.ToString());
		json.Add("TipBonus", TipBonus.ToString());
		json.Add("Cost1", Coin.ToString());
		json.Add("Cost2", Gem.ToString());
		
		return json.ToString();
	}
}
