/*
 * Tracks ten daily-bonus slots built from parser data when the object is created, marks them from
 * a server reply, and returns today's slot. ReciveBonus must run before GetTodayBonus or
 * DoCommitBonus matter, since until then today's index is 0.
 */
#define DEBUG

using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class DailyDataManager {
	DateTime m_utc;
	int m_todaybonus;
	Dictionary<int, DailyBonus> m_bonus;
	JsonParse m_parser;
	
	public DailyDataManager () {
		m_utc = DateTime.UtcNow;
		m_bonus = new Dictionary<int, DailyBonus> ();
		
		m_parser = JsonParse.GetInstance ();
		m_todaybonus = 0;
		for (int i = 0; i < 10; i++) {
			DailyBonusStruct tmp = m_parser.GetBonus (i);
			m_bonus [i] = new DailyBonus (tmp);
		}
	}
	
	#region DataCommunicate
	/// <summary>
	/// For id 3 with "new" = 1: slots 0–2 get SetNew(2), slot 3 gets SetNew(1), slots 4–9 are
	/// untouched. An id outside 0–9 changes no slot, but the later lookups by that index throw
	/// KeyNotFoundException.
	/// </summary>
	public void ReciveBonus (JSONNode node) {
		int today_get = node["id"].AsInt;
		m_todaybonus = today_get;
		for (int i = 0; i < 10; i++) {
			if (today_get == i) {
				if (node["new"].AsInt == 1) {
				    m_bonus[today_get].SetNew (1);
				} else {
					m_bonus[i].SetNew (2);
				}
			}
			if (today_get > i) {
				m_bonus[i].SetNew (2);
			}
		}
	}
	
	#endregion
	
	#region Get
	public DailyBonus GetTodayBonus () {
		return m_bonus[m_todaybonus];
	}
	
	public List<DailyBonus> GetBonusList () {
		return m_bonus.Values.ToList ();
	}
	#endregion
	
	#region Commit
	public void DoCommitBonus () {
		m_bonus[m_todaybonus].SetNew (2);
	}
	#endregion
}
