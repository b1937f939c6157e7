/*
 * Keeps the world's litter cans. It reads fixed candidate positions from an encrypted resource,
 * holds live cans keyed by position index, and persists them with their counters to can.dat. Init
 * must run InitCanPos, LoadCanInfo and CreateNewCan in that order, because the later steps index
 * the position table and the spawn count depends on the cans already loaded. Each tap passes
 * through IsMaxClean, which counts cleans, sends a quest trigger and, every 7 to 10 cleans, asks
 * the server for the street-cleaning reward. The reward reply shows a floating coin at the last
 * tapped can. Each change to the set of live cans is saved.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class CanManager : MonoBehaviour {

	// Singleton class is..
	private static CanManager m_Ptr = null;
	/// <summary>
	/// Lazy singleton. It reuses a CanManager found in the scene or creates a new GameObject to
	/// hold one.
	/// </summary>
	public static CanManager GetPtr()
	{
		if(m_Ptr == null)
		{
			m_Ptr = FindObjectOfType(typeof(CanManager)) as CanManager;
			if(m_Ptr == null)
			{
				GameObject mgr = new GameObject("CanManager");
				m_Ptr = mgr.AddComponent(typeof(CanManager)) as CanManager;
			}
		}
		return m_Ptr;
	}

	/// <summary>
	/// The key is the index in the WorldCanPos list and also serves as the can id, so each position
	/// holds at most one can.
	/// </summary>
	Dictionary<int, Vector3>	m_CanPosDic = new Dictionary<int, Vector3>();
	Dictionary<int, Can>		m_CanDic = new Dictionary<int, Can>();

	/// <summary>
	/// Time from which whole generation intervals are counted for spawning.
	/// </summary>
	DateTime	m_CreateTime;

	/// <summary>
	/// Cleans needed for the next reward, drawn from 7 to 10 because the int Range excludes 11.
	/// </summary>
	int			m_MaxCleanCnt;
	int			m_CleanCnt;

	/// <summary>
	/// Position of the last tapped can, with z forced to -200. It is kept so the coin effect can
	/// appear there after the server replies.
	/// </summary>
	Vector3		m_CoinEffectPos;

	void Start () {
	}
	
	void Update () {
	}

	public void Init()
	{
		InitCanPos();
		LoadCanInfo();
		CreateNewCan();
	}


	void LoadCanInfo()
	{
		string path = Extern.GetFilePath("can.dat");
		// With no save file, counting starts fresh and the generation clock starts now.
		if(!Extern.GetFileExists(path))
		{
			m_CreateTime = Extern.GetCurTime();
			m_CleanCnt = 0;
			m_MaxCleanCnt = UnityEngine.Random.Range(7, 11);
		}
		else
		{
			string out_string = Crypt.DecryptRJ256FromKey(Extern.LoadFile(path), Extern.SAVE_KEY, Extern.SAVE_IV);
			JSONNode js = JSONNode.Parse(out_string);

			// Reads back the "yyyy-MM-dd HH:mm:ss" text written by SaveCanInfo.
			m_CreateTime = DateTime.Parse(js["create_time"].Value);
			m_CleanCnt = js["clean_cnt"].AsInt;
			m_MaxCleanCnt = js["max_clean_cnt"].AsInt;

			JSONArray cans = js["can"].AsArray;
			if(cans.Count > 0)
			{
				GameObject preCan = Resources.Load("Prefabs/WorldObject/Can") as GameObject;
				for(int i = 0; i < cans.Count; i++)
				{
					GameObject objCan = Instantiate(preCan);
					Can can = objCan.AddComponent<Can>();

					int id = cans[i]["id"].AsInt;
					// Duplicate saved ids are skipped so Add cannot throw. Each saved id must
					// exist in the position table, or the lookup throws.
					if(m_CanDic.ContainsKey(id))
						continue;
					int kind = cans[i]["kind"].AsInt;
					can.InitCan(id, m_CanPosDic[id], kind);
					m_CanDic.Add(id, can);
				}
			}
		}
	}
	
	void SaveCanInfo()
	{
		string path = Extern.GetFilePath("can.dat");
		File.Delete(path);

		JSONClass js = new JSONClass();
		js["create_time"] = m_CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
		// Numbers are stored as strings, and AsInt parses them back on load.
		js["clean_cnt"] = m_CleanCnt.ToString();
		js["max_clean_cnt"] = m_MaxCleanCnt.ToString();

		JSONArray cans = new JSONArray();
		foreach(KeyValuePair<int, Can> itr in m_CanDic)
		{
			JSONClass obj = new JSONClass();
			obj["id"] = itr.Value.m_ID.ToString();
			obj["kind"] = itr.Value.m_Kind.ToString();
			cans.Add(obj);
		}
		js["can"] = cans;

		Extern.SaveFile(path, Crypt.EncryptRJ256FromKey(js.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
	}

	void InitCanPos()
	{
		TextAsset textData = (TextAsset)Resources.Load("Data/WorldCanPos");
		// Decrypted with the same key and IV as the save file. Entry i becomes position key i.
		string out_string = Crypt.DecryptRJ256FromKey(textData.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV);
		JSONNode json = JSONNode.Parse(out_string);
		
		for(int i = 0; i < json.Count; i++)
		{
			Vector3 pos = new Vector3(json[i]["pos"]["x"].AsFloat, json[i]["pos"]["y"].AsFloat, json[i]["pos"]["z"].AsFloat);
			m_CanPosDic.Add(i, pos);
		}
	}

	void CreateNewCan()
	{
		// The setting is multiplied by 60 so it compares with elapsed TotalSeconds.
		var trashGenerateTime = JsonParse.GetInstance().GetSettingValue(SettingType.TrashGenerateTime) * 60;
		var trashMaxCount = JsonParse.GetInstance().GetSettingValue(SettingType.TrashMaxCount);

		double diffTime = (DateTime.UtcNow - m_CreateTime).TotalSeconds;
		// Example: a setting of 30 gives 1800 seconds. After 4000 seconds newCnt is 2, and with 5
		// cans and a max of 6, createCnt is min(2, 1) = 1. A negative createCnt creates nothing.
		int newCnt = (int)(diffTime / trashGenerateTime);
		int oldCnt = m_CanDic.Count;
		int createCnt = newCnt < trashMaxCount - oldCnt ? newCnt : trashMaxCount - oldCnt;
		// The clock restarts only after at least one whole interval. Shorter gaps carry across
		// sessions, but the remainder (400 s above) is dropped on restart.
		if(newCnt > 0)
			m_CreateTime = Extern.GetCurTime();


		GameObject preCan = Resources.Load("Prefabs/WorldObject/Can") as GameObject;

		// The free positions are all positions minus the occupied ones.
		List<int> keyList = m_CanPosDic.Keys.ToList<int>();
		foreach(int key in m_CanDic.Keys)
			keyList.Remove(key);

		for(int i = 0; i < createCnt; i++)
		{
			int randIdx = UnityEngine.Random.Range(0, keyList.Count);
			int id = keyList[randIdx];
			if(m_CanDic.ContainsKey(id))
				continue;
			// Removing the picked id stops the same position from being drawn twice.
			keyList.Remove(id);

			GameObject objCan = Instantiate(preCan);
			Can can = objCan.AddComponent<Can>();
			can.InitCan(id, m_CanPosDic[id], -1);

			m_CanDic.Add(id, can);
		}

		// Saves even when nothing was created, so a restarted creation time persists.
		SaveCanInfo();
	}

	public bool IsMaxClean(Vector3 pos)
	{
		pos.z = -200f;
		m_CoinEffectPos = pos;

		// Every qualifying tap counts and sends a trigger, whether or not it reaches the
		// threshold.
		m_CleanCnt++;

		//trigger
		ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_2001, 1);
		SendTriggerPacket();

		// Example: with a threshold of 8, the 8th tap returns true, so the can plays its coin
		// animation. The counter resets and a new threshold is drawn.
		if(m_CleanCnt >= m_MaxCleanCnt)
		{
			m_CleanCnt = 0;
			m_MaxCleanCnt = UnityEngine.Random.Range(7, 11);
			SendCleanCanPacket();
			return true;
		}
		return false;
	}

	public void DeleteCan(Can can)
	{
		// The can leaves the dictionary before it is destroyed, so the save lists only live cans.
		m_CanDic.Remove(can.m_ID);
		can.Release();
		
		SaveCanInfo();
	}

	void SendCleanCanPacket()
	{
		GameObject tmp = new GameObject("Request");
		Request request = tmp.AddComponent<Request>();
		request.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");

		// Only NO_ERROR shows the coin and refreshes money. Other errors are ignored.
		request.DoneFun = RecvCleanCanPacket;
		request.m_nCmd = Cmds.STREET_CLEANING;
		VirtualServer.GetPtr().PushPacket(request);
	}
	void RecvCleanCanPacket(JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:
			CreateAddCoinFromCan(response["user"]["add_coin"].AsInt);

			UserMoneyUI.Instance.UpdateUserMoney();
			break;
		}
	}
	
	public void SendTriggerPacket()
	{
		string trigger = ModelManager.GetInstance().GetGuestQuestManager().GetTriggerString();
		// Nothing is sent when no trigger is pending.
		if(trigger.Length == 0)
			return;
		
		GameObject tmp = new GameObject("Request");
		Request request = tmp.AddComponent<Request>();
		request.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		request.JsonInsertString(trigger, "trigger");
		
		request.DoneFun = RecvTriggerPacket;
		request.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.GetPtr().PushPacket(request);
	}
	
	void RecvTriggerPacket(JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:
			if(response["quest"].Count > 0)
			{
				List<GuestQuestItems> itemList = new List<GuestQuestItems>();
				for(int i = 0; i < response["quest"].Count; i++)
					itemList.Add( (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value) );
				
				QuestPopupManager.Instance.InitQuestManager(itemList, GuestQuestStatus.NotEnought, true);
			}
			break;
		}
	}
	
	void CreateAddCoinFromCan(int coin)
	{	
		Vector3 pos = this.m_CoinEffectPos;
		// The label starts 50 units left of the can. It rises 100 units while fading to
		// transparent over 1 second, and the object is destroyed when the tween ends.
		pos.x -= 50f;
		GameObject image = Instantiate(Resources.Load("Prefabs/Effect/GetCoinEffect")) as GameObject;
		image.transform.position = pos;
		
		UILabel numLabel = image.GetComponentInChildren<UILabel>();
		numLabel.text = "+" + coin;
		
		TweenPosition pos_effect = image.AddComponent<TweenPosition>();
		pos_effect.from = pos;
		pos.y += 100f;
		pos_effect.to = pos;
		pos_effect.duration = 1.0f;
		pos_effect.method = UITweener.Method.Linear;
		
		TweenAlpha alpha_effect = image.AddComponent<TweenAlpha>();
		alpha_effect.from = 1.0f;
		alpha_effect.to = 0f;
		alpha_effect.duration = 1.0f;
		alpha_effect.method = UITweener.Method.Linear;
		
		Destroy(image, pos_effect.duration);
	}
}
