/*
 * Places free tickets in the world. Init loads candidate positions from an encrypted resource and
 * then spawns one to three tickets at distinct random positions. Nothing is saved, so each Init
 * makes a new random set. Each ticket handles its own tap, ad and destruction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class FreeTicketManager : MonoBehaviour {
	
	/// <summary>
	/// Lazy singleton that reuses a scene instance or creates one on a new GameObject.
	/// </summary>
	public static FreeTicketManager GetPtr()
	{
		if(m_Ptr == null)
		{
			m_Ptr = FindObjectOfType(typeof(FreeTicketManager)) as FreeTicketManager;
			if(m_Ptr == null)
			{
				GameObject mgr = new GameObject("FreeTicketManager");
				m_Ptr = mgr.AddComponent(typeof(FreeTicketManager)) as FreeTicketManager;
			}
		}
		return m_Ptr;
	}

	private static FreeTicketManager m_Ptr = null;
	
	/// <summary>
	/// The key is the index in the FreeTicketPos list and also the ticket id.
	/// </summary>
	Dictionary<int, Vector3>	m_FreeTicketPosDic = new Dictionary<int, Vector3>();
	Dictionary<int, FreeTicket>	m_FreeTicketDic = new Dictionary<int, FreeTicket>();
	
	void Start () {
	}

	public void Init()
	{
		InitFreeTicketPos();
		CreateFreeTicket();
	}
	
	void Update () {
	}
	
	void InitFreeTicketPos()
	{
		TextAsset textData = (TextAsset)Resources.Load("Data/FreeTicketPos");
		// Decrypted with the same key and IV as the save files. Entry i becomes position key i.
		string out_string = Crypt.DecryptRJ256FromKey(textData.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV);
		JSONNode json = JSONNode.Parse(out_string);
		
		for(int i = 0; i < json.Count; i++)
		{
			Vector3 pos = new Vector3(json[i]["pos"]["x"].AsFloat, json[i]["pos"]["y"].AsFloat, json[i]["pos"]["z"].AsFloat);
			m_FreeTicketPosDic.Add(i, pos);
		}
	}
	
	void CreateFreeTicket()
	{
		GameObject preFreeTicket = Resources.Load("Prefabs/WorldObject/FreeTicket") as GameObject;
		List<int> keyList = m_FreeTicketPosDic.Keys.ToList<int>();
		// The int Range excludes 4, so 1, 2 or 3 tickets are made. The position table needs at
		// least that many entries.
		int createCnt = UnityEngine.Random.Range(1, 4);
		for(int i = 0; i < createCnt; i++)
		{
			int randIdx = UnityEngine.Random.Range(0, keyList.Count);
			int id = keyList[randIdx];
			// Removing the picked key keeps tickets on distinct positions.
			keyList.Remove(id);
			
			GameObject objFreeTicket = Instantiate(preFreeTicket);
			FreeTicket freeTicket = objFreeTicket.AddComponent<FreeTicket>();
			freeTicket.InitFreeTicket(id, m_FreeTicketPosDic[id]);
			
			m_FreeTicketDic.Add(id, freeTicket);
		}
	}
}
