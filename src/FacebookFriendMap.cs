/*
 * Keeps, per area and per stage, which friends have a score on that stage and which stage each
 * friend has reached, so stage screens can list friends. The constructor builds an empty bucket
 * for every stage from 1 to the area's stage count. AddFriend fills the buckets for a friend not
 * yet in the map, UpdateFriend refreshes one area for a known friend, and GetFriendScore returns a
 * stage's friends ranked by score. Clear drops every bucket, so after it each lookup by area fails
 * and a new map has to be built.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookFriendMap
{
  private Dictionary<AreaItems, Dictionary<int, List<FacebookFriend>>> m_Scores = new Dictionary<AreaItems, Dictionary<int, List<FacebookFriend>>>();//<스테이지레벨, 친구리스트>
  private Dictionary<AreaItems, Dictionary<int, List<FacebookFriend>>> m_Map = new Dictionary<AreaItems, Dictionary<int, List<FacebookFriend>>>();//<스테이지번호, 친구리스트>
  //------------------------------------------------------------------------
  public FacebookFriendMap()
  {
    Init();
  }
  //------------------------------------------------------------------------
  private void Init()
  {
    JsonParse cJP = JsonParse.GetInstance();
    foreach (AreaItems area in System.Enum.GetValues(typeof(AreaItems)))
    {
      // None is not a real area, so it gets no buckets.
      if (area == AreaItems.None)
        continue;

      m_Scores[area] = new Dictionary<int, List<FacebookFriend>>();
      m_Map[area] = new Dictionary<int, List<FacebookFriend>>();
      // Stage keys start at 1, so a stage number must lie between 1 and the area's stage count to
      // find a bucket.
      for (int i = 1; i <= cJP.GetStageCount(area); i++)
      {
        m_Scores[area][i] = new List<FacebookFriend>();//<스테이지레벨, 친구2 친구1>
        m_Map[area][i] = new List<FacebookFriend>();//<스테이지번호, 친구2 친구1>
      }
    }
  }
  //------------------------------------------------------------------------
  public void Clear()
  {
    m_Scores.Clear();
    m_Map.Clear();
  }
  //------------------------------------------------------------------------
  public void UpdateFriend(AreaItems area, FacebookFriend friend)
  {
    //score update 
    {
      Dictionary<int,int> friendScore = friend.Score[area];
      foreach (KeyValuePair<int, int> pair in friendScore)
      {
        // The Contains check keeps a friend in each score bucket only once, however often the
        // friend is updated.
        if (m_Scores[area][pair.Key].Contains(friend) == false)
        {
          m_Scores[area][pair.Key].Add(friend);
        }
      }
    }
    //map update
    {
      int updateMap = friend.Map[area];
      
      //just setting.
      int count = JsonParse.GetInstance().GetStageCount(area);
      // Progress past the last stage is clamped: with 40 stages and a reached stage of 45, the
      // friend goes into bucket 40.
      if (updateMap >= count)
      {
        updateMap = count;
      }
      // The friend is taken out of every bucket up to the new stage before being added there, so a
      // friend whose progress moved forward ends up in one bucket only.
      for (int i = 0; i <= updateMap; ++i)
      {
        if (m_Map[area].ContainsKey(i))
        {
          if (m_Map[area][i].Contains(friend))
          {
            m_Map[area][i].Remove(friend);
          }
        }
      }     

      //set
      m_Map[area][updateMap].Add(friend);
    }
  }
  //------------------------------------------------------------------------
  public void AddFriend(FacebookFriend friend)
  {
    //score
    foreach (KeyValuePair<AreaItems, Dictionary<int, int>> pair in friend.Score)
    {
      foreach (KeyValuePair<int, int> pPair in pair.Value)
      {
        m_Scores[pair.Key][pPair.Key].Add(friend);
      }
    }
    //map
    foreach (KeyValuePair<AreaItems, int> pair in friend.Map)
    {
      int count = JsonParse.GetInstance().GetStageCount(pair.Key);
      int updateMap = pair.Value;
      
      // Areas where the reached stage is below 1 get no map entry. Nothing is removed first, so a
      // friend added twice would appear twice.
      if (updateMap < 1)
      {
        continue;
      }
      if (updateMap >= count)
      {
        updateMap = count;
      }
      m_Map[pair.Key][updateMap].Add(friend);
    }
  }
  //------------------------------------------------------------------------
  public Dictionary<int, List<FacebookFriend>> GetFriendMap(AreaItems area)
  {
    return m_Map[area];
  }
  //-----------------------------------------------------------------------
  public List<FacebookFriend> GetFriendScore(AreaItems area,int stage)
  {
    List<FacebookFriend> friendScoreList = m_Scores[area][stage];
    // Sorts the stored list in place, highest score first, and returns that same list. For
    // example, scores 300, 500 and 100 come back as 500, 300, 100.
    friendScoreList.Sort(delegate(FacebookFriend p1, FacebookFriend p2)
    {
      return  -(p1.GetScore(area,stage).CompareTo(p2.GetScore(area,stage)));
    });
    return friendScoreList;
  }

}
