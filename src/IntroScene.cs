/*
 * Holds one step of the intro sequence from a BSON node: its number from the "no" key, a type, an
 * effect, and optional text.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class IntroScene
{
	private	int		m_ID;
	private	int		m_Type;
	private	string	m_Text;
	private	int		m_Effect;
	
	public IntroScene(Kernys.Bson.BSONObject node)
	{
		m_ID			= node["no"].int32Value;
		m_Type			= node["type"].int32Value;
		m_Effect		= node["effect"].int32Value;
		// An absent text key gives an empty string instead of a failed lookup.
		if (node.ContainsKey("text")) {
			m_Text		= node["text"].stringValue;
		} else {
			m_Text		= string.Empty;
		}
	}

	public int ID			{ get { return m_ID; } }
	public int Type			{ get { return m_Type; } }
	public string Text		{ get { return m_Text; } }
	public	int Effect		{ get { return m_Effect; } }
}
