/*
 * Keeps per-guest trigger counters and per-quest state. They are built from parser data, restored
 * from the local QUEST save, overwritten by server replies, and saved back. AddTrigger and
 * AddQuest never change confirmed counts. They add pending amounts to the buff dictionaries, which
 * GetTriggerString and GetQuestString format for sending. SetTriggerCount and SetQuestCount then
 * store the server's values and zero those buffs. UpdateQuestHash writes the confirmed state in
 * the same layout LoadFile reads.
 */
#define DEBUG

using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class GuestQuestManager {
	JsonParse m_Parser = JsonParse.GetInstance ();
	LocalData m_LocalData = LocalData.GetInstance ();
	
	/// <summary>
	/// Init gives the three trigger dictionaries the same keys: each guest whose parser max count
	/// is nonzero.
	/// </summary>
	Dictionary<GuestItems, int> m_TriggerMaxCount = new Dictionary<GuestItems, int>();
	/// <summary>
	/// Pending trigger amounts not yet confirmed by the server; zeroed per guest in
	/// SetTriggerCount.
	/// </summary>
	Dictionary<GuestItems, int> m_TriggerBuff = new Dictionary<GuestItems, int>();
	Dictionary<GuestItems, int> m_TriggerCount = new Dictionary<GuestItems, int>();
	/// <summary>
	/// Pending quest amounts, zeroed per quest in SetQuestCount.
	/// </summary>
	Dictionary<GuestQuestItems, int> m_QuestBuff = new Dictionary<GuestQuestItems, int>();
	Dictionary<GuestQuestItems, GuestQuestStruct> m_Quests = new Dictionary<GuestQuestItems, GuestQuestStruct>();
	
	// CONSTRUCTOR
	public GuestQuestManager () {
		// Init must come first: InitQuestCount reads m_Quests entries through the indexer and
		// throws for a quest Init did not add.
		Init ();
		LoadFile ();
	}
	
	public void Init () {
		m_TriggerMaxCount.Clear ();
		m_TriggerCount.Clear ();
		m_TriggerBuff.Clear ();
		m_Quests.Clear ();
		m_QuestBuff.Clear ();
		
		foreach (GuestItems guest in Enum.GetValues(typeof(GuestItems)))
		{
			if (guest == GuestItems.None)
			        continue;
			
			int count = m_Parser.GuestQuestTriggerMaxCount(guest);
			if (count == 0) {
				continue;
			}
			m_TriggerMaxCount.Add (guest, count);
			m_TriggerCount.Add (guest, 0);
			m_TriggerBuff.Add (guest, 0);
		}
		
		foreach (GuestQuestItems quest in Enum.GetValues(typeof(GuestQuestItems))) {
			if (quest == GuestQuestItems.None)
			        continue;
			
			GuestQuestStruct data = m_Parser.GetGuestQuest (quest);
			data.Clear ();
			m_Quests.Add (quest, data);
			m_QuestBuff.Add (quest, 0);
		}
	}
	
	#region Communicate   
	private void LoadFile () {
		// The save is [triggers, quests]. Triggers are [name, count] pairs and quests are [name,
		// count, status] arrays, read positionally below. An empty save leaves Init's defaults.
		JSONArray json_node = m_LocalData.Load (HashItems.QUEST) as JSONArray;
		if (json_node.Count <= 0) {
			return;
		}
		
		JSONArray triggers = json_node [0] as JSONArray;
		InitTriggerCount (triggers);
		JSONArray quests = json_node [1] as JSONArray;
		InitQuestCount (quests);
	}
	
	/// <summary>
	/// from_server picks the format: server objects with "id"/"count" keys or local positional
	/// arrays. Enum.Parse throws on an unknown name. The indexer set adds a guest missing from
	/// m_TriggerMaxCount, and GetCompleteTriggers never reports such a guest.
	/// </summary>
	public void InitTriggerCount (JSONArray node, bool from_server = false) {
		for (int i = 0; i < node.Count; i++) {
			if (from_server) {
				GuestItems guest = (GuestItems)Enum.Parse (typeof(GuestItems), node [i] ["id"].Value);
				m_TriggerCount [guest] = node [i] ["count"].AsInt;
			}
			else {
				GuestItems guest = (GuestItems)Enum.Parse (typeof(GuestItems), node [i] [0].Value);
				m_TriggerCount [guest] = node [i] [1].AsInt;
			}
		}
	}
	
	public void InitQuestCount (JSONArray node, bool from_server = false) {
		for (int i = 0; i < node.Count; i++) {
			if (from_server) {
				GuestQuestItems quest = (GuestQuestItems)Enum.Parse (typeof(GuestQuestItems), node [i] ["id"].Value);
				m_Quests [quest].ForceSetCount (node [i] ["count"].AsInt, node [i] ["status"].AsInt);
			}
			else {
				GuestQuestItems quest = (GuestQuestItems)Enum.Parse (typeof(GuestQuestItems), node [i] [0].Value);
				m_Quests [quest].ForceSetCount (node [i] [1].AsInt, node [i] [2].AsInt);
			}
		}
	}
	
	/// <summary>
	/// The server count already includes the pending amount, so the buff is reset alongside it.
	/// </summary>
	public void SetTriggerCount (JSONArray node) {
		for (int i = 0; i < node.Count; i++) {
			GuestItems guest = (GuestItems)Enum.Parse (typeof(GuestItems), node [i] ["id"].Value);
			m_TriggerCount [guest] = node [i] ["count"].AsInt;
			m_TriggerBuff [guest] = 0;
			
		}
	}
	
	public void SetQuestCount (JSONArray node) {
		for (int i = 0; i < node.Count; i++) {
			GuestQuestItems quest = (GuestQuestItems)Enum.Parse (typeof(GuestQuestItems), node [i] ["id"].Value);
			// A reported status of None resets the quest with ForceSetCount(0, 0), whatever count
			// was sent.
			if (node [i] ["status"].AsInt != (int)GuestQuestStatus.None) {
				m_Quests [quest].ForceSetCount (node [i] ["count"].AsInt, node [i] ["status"].AsInt);
			}
			else {
				m_Quests [quest].ForceSetCount (0, 0);
			}
			m_QuestBuff [quest] = 0;
		}
	}
	
	#endregion
	
	#region Get
	public List<GuestItems> GetCompleteTriggers () {
		List<GuestItems> result = new List<GuestItems> ();
		foreach (GuestItems item in Enum.GetValues(typeof(GuestItems))) {
			if (!m_TriggerMaxCount.ContainsKey (item))
				continue;
			
			// With a max of 5, a count of 5 or more makes the guest complete.
			if (m_TriggerCount [item] >= m_TriggerMaxCount [item])
				result.Add (item);
		}
		return result;
	}
	
	public List<GuestQuestStruct> GetQuests (GuestQuestStatus state) {
		List<GuestQuestStruct> result = new List<GuestQuestStruct> ();
		foreach (KeyValuePair<GuestQuestItems, GuestQuestStruct> pair in m_Quests)
		{
			if (pair.Value.Status == state)
				result.Add (pair.Value);
		}
		return result;
	}
	#endregion
	
	#region Update
	/// <summary>
	/// Returns NoQuest for a guest without a trigger entry. It returns OtherQuest if any quest this
	/// guest can trigger already has a status other than None. Otherwise it buffers the count and
	/// returns NotEnought, the only value result ever holds.
	/// </summary>
	public QuestTriggerResult AddTrigger (GuestItems guest, int count) {
		QuestTriggerResult result = QuestTriggerResult.NotEnought;
		if (m_TriggerCount.ContainsKey (guest) == false) {
			return QuestTriggerResult.NoQuest;
		}
		
		///////////  이미 퀘스트 받음 여부 체크
		List<GuestQuestItems> quests = m_Parser.GetTriggerQuest (guest);
		foreach (GuestQuestItems item in quests) {
			if (m_Quests [item].Status != GuestQuestStatus.None) {
				return QuestTriggerResult.OtherQuest;
			}
		}
		///////////  
		
		m_TriggerBuff [guest] += count;
		return result;
	}
	
	public void AddQuest (GuestQuestItems quest, int count = 1) {
		// Only quests in progress below their maximum take buffered progress. The check uses the
		// confirmed Count, not Count plus the buffer.
		if (m_Quests [quest].Status != GuestQuestStatus.NotEnought)
			return;
		
		if (m_Quests [quest].Count >= m_Quests [quest].MaxCount)
			return;
		
		m_QuestBuff [quest] += count;
	}
	#endregion
	
	#region Json
	public GuestQuestStruct GetQuest (GuestQuestItems quest) {
		GuestQuestStruct info = m_Quests [quest];
		return info;
	}
	
	
	
	/// <summary>
	/// Returns the first of the guest's quests, in parser list order, whose status is neither None
	/// nor NoQuest, or null if there is none.
	/// </summary>
	public GuestQuestStruct GetQuestStruct (GuestItems guest) {
		List<GuestQuestItems> quests = m_Parser.GetTriggerQuest (guest);
		foreach (GuestQuestItems item in quests) {
			if (m_Quests [item].Status != GuestQuestStatus.None && m_Quests [item].Status != GuestQuestStatus.NoQuest) {
				return m_Quests [item];
			}
		}
		return null;
	}
	#endregion
	
	#region Hash
	public void UpdateQuestHash () {
		JSONArray true_hash = new JSONArray ();
		JSONArray trigger = new JSONArray ();
		JSONArray data = new JSONArray ();
		
		#region JSON Serialization
		foreach (GuestItems item in Enum.GetValues(typeof(GuestItems))) {
			if (item == GuestItems.None)
			        continue;
			//-------------------------------- 점수가 없으면 넘김...
			if (!m_TriggerCount.ContainsKey (item)) {
				//-------------------------------- 값이 유효하지 않으면 넘김...
				continue;
			}
			// Zero counts are left out; on load such guests keep the 0 that Init set.
			if (m_TriggerCount [item] == 0) {
				continue;
			}
			JSONArray tmp = new JSONArray ();
			tmp.Add (item.ToString ());
			tmp.Add (m_TriggerCount [item].ToString ());
			trigger.Add (tmp);
		}
		
		foreach (GuestQuestItems item in Enum.GetValues(typeof(GuestQuestItems))) {
			if (!m_Quests.ContainsKey (item))
				continue;

			GuestQuestStruct quest = m_Quests [item];
			// Only NotEnought and Complete quests are saved; after a reload the others keep their
			// Init state.
			if (quest.Status != GuestQuestStatus.NotEnought && quest.Status != GuestQuestStatus.Complete)
				continue;
			data.Add (quest.LocalData);
			
		}
		#endregion
		true_hash.Add (trigger);
		true_hash.Add (data);
		
		// Every space in the JSON text is removed, including any inside values, before saving.
		string str = true_hash.ToString ().Replace (" ", string.Empty);
		
		m_LocalData.Save (HashItems.QUEST, str);
	}
	#endregion
	
	#region Buffs
	public string GetTriggerString () {
		string result = string.Empty;
		// Positive buffs become "Name:amount" joined by "|". For buffs 2 and 1 on two guests the
		// result is "GuestA:2|GuestB:1". With nothing pending the result is an empty string.
		foreach (KeyValuePair<GuestItems, int> pair in m_TriggerBuff) {
			if (pair.Value > 0) {
				result += pair.Key + ":" + pair.Value.ToString () + "|";
			}
		}
		
		if (result.Length == 0)
			return result;
		
		// Drops the trailing "|" left by the loop.
		return result.Substring (0, result.Length - 1);
	}
	
	public string GetQuestString () {
		string result = string.Empty;
		foreach (KeyValuePair<GuestQuestItems, int> pair in m_QuestBuff) {
			if (pair.Value > 0) {
				result += pair.Key + ":" + pair.Value.ToString () + "|";
			}
		}
		
		if (result.Length == 0)
			return result;
		
		return result.Substring (0, result.Length - 1);
	}
	#endregion
}
