/*
 * Holds one player's profile plus per-area stage scores and map progress, with tables seeded by
 * Init for every nonzero area value. The four-argument constructor fetches a friend's scores from
 * the server. SendFriendInfoPacket builds a request whose reply lands in RecvFriendInfoPacket.
 * That handler refills the tables and only then adds the friend to the shared friend list. Other
 * callers fill the tables through SetScore and SetMap, then push the object with AddFriend or
 * UpdateStages.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class FacebookFriend  {
	
	bool _Me = false;
	string _UserID = string.Empty;
	string _UserName = string.Empty;
	string _PictureUrl = string.Empty;

	Dictionary<AreaItems,Dictionary<int,int>> m_Scores = new Dictionary<AreaItems, Dictionary<int, int>>();
	Dictionary<AreaItems,int> m_Maps = new Dictionary<AreaItems, int>();

	int _Gift = 0;

	// me
	public FacebookFriend(string ID,string Name,string Picture,bool me)
	{
		// _Me is assigned before Init because Init reads it to choose a starting map value of 1
		// for the local player and 0 for others.
		_Me = me;
		Init();
		UserID = ID;
		UserName = Name;
		PictureUrl = Picture;

		if(!me)
			SendFriendInfoPacket();
	}

	// others
	public FacebookFriend(string ID,string Name,string Picture)
	{
		Init();
		UserID = ID;
		UserName = Name;
		PictureUrl = Picture;
	}

	public bool ME{get{return _Me;}}
	public string UserID{ get{return _UserID;} set{_UserID = value;}}
	public string UserName{get{return _UserName;} set{_UserName = value;}}
	public string PictureUrl{get{return _PictureUrl;} set{_PictureUrl = value;}}

	public Dictionary<AreaItems,Dictionary<int,int>> Score{get{return m_Scores;}}
	public Dictionary<AreaItems,int> Map{get{return m_Maps;}}
	public int Gift{get{return _Gift;} set{_Gift = value;}}
	

	public int GetScore(AreaItems area, int stage)
	{
		// Throws KeyNotFoundException when the area is the skipped zero value or the stage has no
		// stored score.
		return m_Scores[area][stage];
	}
	#region Private methods
	void Init()
	{
		foreach (AreaItems item in Enum.GetValues(typeof(AreaItems))) {
			// The enum member with value 0 is skipped, so it gets neither a score table nor a map
			// entry.
			if((int)item == 0)
				continue;
			m_Scores[item] = new Dictionary<int, int>();
			if(_Me)
				m_Maps[item] = 1;
			else
				m_Maps[item] = 0;
		}

		Gift = 0;
	}

	private void SendFriendInfoPacket()
	{
		var model = ModelManager.GetInstance();
		
		Request request = new GameObject ("Request").AddComponent<Request> ();
		request.JsonInsertString(model.GetSessionKey(),"session_key");

		request.JsonInsertString(UserID,"fb_id");

		request.DoneFun = new DoneFunc(RecvFriendInfoPacket);
		request.JsonAskFriend(Cmds.FRIEND_SCORE);
	}
	
	private void RecvFriendInfoPacket(JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:
			foreach(var key in response["scores"].Keys)
			{
				// Each key under "scores" must parse as an AreaItems name, or Enum.Parse throws.
				// The area's table is replaced, not merged.
				AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems),key);
				m_Scores[area] = new Dictionary<int, int>();
				// complete_stage sets the map value and also bounds the loop. For example, 3 reads
				// stage_1, stage_2 and stage_3.
				int complete_stage = response["scores"][key]["complete_stage"].AsInt;
				m_Maps[area] = complete_stage;
				for(int i=1;i<=complete_stage;i++)
				{
					m_Scores[area].Add(i,response["scores"][key]["stage_"+i]["score"].AsInt);
				}
			}

			GameExtern.GetPtr().m_FaceBookFriend.AddFriend(this);
			break;
		default:
			break;
		}
	}

	public void SetScore(AreaItems item,JSONNode tmp)
	{
		for(int i=0;i<tmp.Count;i++)
		{
			// Each array entry is read as a pair [stage, score]. Add throws if that stage is
			// already stored for the area.
			m_Scores[item].Add(tmp[i][0].AsInt,tmp[i][1].AsInt);
		}
	}

	public void SetScore(AreaItems item,int stage,int score)
	{
		if(!m_Scores.ContainsKey(item))
		{
			m_Scores[item] = new Dictionary<int, int>();
		}

		if(!m_Scores[item].ContainsKey(stage))
		{
			m_Scores[item].Add(stage,0);
		}

		// Keeps only the best score. With 500 stored, a new 300 is ignored and a new 700 replaces
		// it.
		if(m_Scores[item][stage] < score)
		{
			m_Scores[item][stage] = score;
		}
	}

	public void SetMap(AreaItems item,int clear_stage)
	{
		// For the local player the map is one past the cleared stage, matching the starting value
		// 1 in Init. Clearing stage 4 stores 5.
		if(_Me)
			m_Maps[item] = clear_stage + 1;
		else
			m_Maps[item] = clear_stage;
	}

	public void UpdateStages(AreaItems area)
	{
		GameExtern.GetPtr().m_FaceBookFriend.UpdateFriend(area,this);
	}

	public void AddFriend()
	{
		GameExtern.GetPtr().m_FaceBookFriend.AddFriend(this);
	}
	#endregion

}
