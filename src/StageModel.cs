/*
 * Holds each area's stage results (score and stars) and each area's star total. Both come from
 * local storage at construction and are written back as compact JSON arrays after every change.
 * Most stage operations work on m_Selected, the table of the area last passed to SelectArea, so
 * SelectArea must come first. Area totals are kept in m_AreaInfo and rewritten by ReCountStar
 * whenever the selected area's stages change.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

public class StageData {
  private AreaItems m_area;
  private int m_stage;
  private int m_score;
  private int m_stars;
  private List<StageFriend> m_friend = new List<StageFriend>();

  public StageData(AreaItems area, int stage, int score, int star) {
    m_area = area;
    m_stage = stage;
    m_score = score;
    m_stars = star;
  }

  public void Update(int score, int star) {
    m_score = score;
    m_stars = star;
  }

  public void SetFriend(JSONNode json) {
  }

  public int SCORE {
    get { return m_score; }
  }

  public int STAR {
    get { return m_stars; }
  }

  /// <summary>
  /// Writes area, stage, score and star as strings into a small JSON object; used as text output,
  /// not in the saved hashes.
  /// </summary>
  public override string ToString() {
    var json = new JSONClass();
    json["area"] = m_area.ToString();
    json["stage"] = m_stage.ToString();
    json["SCORE"] = SCORE.ToString();
    json["STAR"] = STAR.ToString();
    return json.ToString();
  }
}

public class StageFriend {
  private string m_Fbid;
  private string m_Picture;
  private int score;
}

public class StageModel {
  private AreaItems m_AreaId;
  /// <summary>
  /// Area to total stars; -1 is reported by GetAreaStars for an area with no entry.
  /// </summary>
  private Dictionary<AreaItems, int> m_AreaInfo = new Dictionary<AreaItems, int>();
  /// <summary>
  /// Points at one of the per-area tables in m_Stages, not a copy, so edits through it change
  /// m_Stages as well.
  /// </summary>
  private Dictionary<int, StageData> m_Selected;
  private Dictionary<AreaItems, Dictionary<int, StageData>> m_Stages = new Dictionary<AreaItems, Dictionary<int, StageData>>();

  private LocalData m_LocalData = LocalData.GetInstance();
  private JsonParse m_Parser = JsonParse.GetInstance();

  public StageModel() {
    // Area 받아옴
    var areasJson = m_LocalData.Load(HashItems.AREAS);
    JSONArray areaJsons = new JSONArray();
    for (int i = 0; i < areasJson.Count; ++i) {
      var json = new JSONClass();
      json.Add("area", areasJson[i][0].Value);
      json.Add("stars", areasJson[i][1].Value);
      areaJsons.Add(json);
    }
    SetAreaInfo(areaJsons);

    foreach (AreaItems area in Enum.GetValues(typeof(AreaItems))) {
      if (area == AreaItems.None) {
        continue;
      }

      m_Stages[area] = new Dictionary<int, StageData>();
      // Stage 데이터 추가.
      for (int i = 1; i <= m_Parser.GetStageCount(area); ++i) {
        m_Stages[area].Add(i, new StageData(area, i, 0, 0));
      }

      var stages = m_LocalData.Load(area, HashItems.STAGES);
      for (int i = 0; i < stages.Count; i++) {
        int no = stages[i][0].AsInt;// stage no
        int score = stages[i][1].AsInt;
        int stars = stages[i][2].AsInt;
        // Saved rows are [stage, score, stars]. A stage number outside 1 through the count throws
        // here, because the indexer read needs an existing key.
        m_Stages[area][no].Update(score, stars);
      }
    }
  }

  public void Clear() {
    foreach (AreaItems area in Enum.GetValues(typeof(AreaItems))) {
      if (area == AreaItems.None) {
        continue;
      }
      // The dictionary is emptied in place rather than replaced, so m_Selected still refers to the
      // refilled table. Only the selected area's hash is saved afterwards.
      m_Stages[area].Clear();
      for (int i = 1; i <= m_Parser.GetStageCount(area); ++i) {
        m_Stages[area].Add(i, new StageData(area, i, 0, 0));
      }
    }
    UpdateStageHash();
  }

  public void SelectArea(AreaItems area_id) {
    m_AreaId = area_id;
    m_Selected = m_Stages[area_id];
  }

  public void AreaClear() {
    m_AreaInfo.Clear();
    UpdateAreaHash();
  }

  /// <summary>
  /// 새로 받아옴
  /// </summary>
  /// <param name="json"></param>
  public void SetAreaInfo(JSONArray json) {
    // Replaces all totals with the list. An area listed twice throws in Add, and a name that is
    // not an AreaItems value throws in Enum.Parse.
    m_AreaInfo.Clear();
    for (int i = 0; i < json.Count; ++i) {
      AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), json[i]["area"].Value);
      var stars = json[i]["stars"].AsInt;
      m_AreaInfo.Add(area, stars);
    }
    UpdateAreaHash();
  }

  /// <summary>
  /// Inserts or overwrites the total for the single area in the node, leaving the other areas as
  /// they were.
  /// </summary>
  public void SetAreaInfo(JSONNode json) {
    AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), json["area"].Value);
    var star = json["stars"].AsInt;
    if (m_AreaInfo.ContainsKey(area)) {
      m_AreaInfo[area] = star;
    } else {
      m_AreaInfo.Add(area, star);
    }
    UpdateAreaHash();
  }

  /// <summary>
  /// For example, stages with 3, 2 and 0 stars make the selected area's total 5.
  /// </summary>
  public void ReCountStar() {
    int star = 0;
    foreach (var item in m_Selected) {
      star += item.Value.STAR;
    }
    m_AreaInfo[m_AreaId] = star;
    UpdateAreaHash();
  }

  public int GetAreaStars(AreaItems area) {
    if (m_AreaInfo.ContainsKey(area)) {
      return m_AreaInfo[area];
    }
    return -1;
  }

  /// <summary>
  /// 새로 받아옴 
  /// stars[stageNo][stage, score, star]
  /// </summary>
  /// <param name="json"></param>
  public Errors Update(JSONNode json) {
    if (m_AreaId == AreaItems.None) {
      return Errors.NOT_SELECTED_AREA;
    }

    // An empty list resets every stage of the selected area to zero. Otherwise each entry replaces
    // its stage, and a stage number not yet present is added.
    if (json.Count == 0) {
      m_Selected.Clear();
      for (int i = 1; i <= m_Parser.GetStageCount(m_AreaId); ++i) {
        m_Selected.Add(i, new StageData(m_AreaId, i, 0, 0));
      }
    } else {
      for (int i = 0; i < json.Count; ++i) {
        int stage = json[i]["stage"].AsInt;
        int score = json[i]["score"].AsInt;
        int star = json[i]["star"].AsInt;
        m_Selected[stage] = new StageData(m_AreaId, stage, score, star);
      }
    }
    UpdateStageHash();
    ReCountStar();
    return Errors.NO_ERROR;
  }

  public void Update(int stage, int score, int star) {
    m_Selected[stage].Update(score, star);
    UpdateStageHash();
    ReCountStar();
  }

  public StageData GetStage(int stage) {
    if (m_Selected.ContainsKey(stage)) {
      return m_Selected[stage];
    }
    throw new DataNotFoundException("Stage No." + stage + " is not in Area No." + m_AreaId);
  }

  public StageData GetStage(int stage, AreaItems item) {
    if (m_Stages[item].ContainsKey(stage)) {
      return m_Stages[item][stage];
    }
    throw new DataNotFoundException("Stage No." + stage + " is not in Area No." + item);
  }

  /// <summary>
  /// 플레이할 스테이지를 확인
  /// </summary>
  public int GetTryStage() {
    // If the last stage has stars, it is returned. Otherwise the result is the first zero-star
    // stage met while enumerating. For example, with 10 stages and only stages 1 to 3 starred,
    // this returns 4.
    int MAX = m_Parser.GetStageCount(m_AreaId);
    if (m_Selected[MAX].STAR != 0) {
      return MAX;
    }

    foreach (var stage in m_Selected) {
      if (stage.Value.STAR == 0) {
        return stage.Key;
      }
    }
    return 1;
  }

  public int GetPassStage(AreaItems item) {
    int MAX = m_Parser.GetStageCount(item);
    if (m_Stages[item][MAX].STAR != 0) {
      return MAX;
    }

    foreach (var stage in m_Stages[item]) {
      if (stage.Value.STAR == 0) {
        return stage.Key;
      }
    }
    return 1;
  }

  /// <summary>
  /// Stops at the first zero-star stage. For example, if stages 1 and 2 and 4 are starred, it
  /// returns 2; if stage 1 has no stars, it returns 0.
  /// </summary>
  public int GetClearStage() {
    int no = 0;
    foreach (var stage in m_Selected) {
      if (stage.Value.STAR == 0) {
        break;
      }
      no = stage.Key;
    }

    return no;
  }

  private void UpdateAreaHash() {
    // Rows are sorted by enum value and written as [area, stars] strings, the shape the
    // constructor reads back.
    List<AreaItems> keyList = m_AreaInfo.Keys.ToList();
    keyList.Sort();

    JSONArray areaSendJson = new JSONArray();
    for (int i = 0; i < keyList.Count; i++) {
      JSONArray subAreaSendJson = new JSONArray();
      subAreaSendJson.Add(keyList[i].ToString());
      subAreaSendJson.Add(m_AreaInfo[keyList[i]].ToString());
      areaSendJson.Add(subAreaSendJson);
    }
    string json = areaSendJson.ToString().Replace(" ", string.Empty);
    m_LocalData.Save(HashItems.AREAS, json);
  }

  public string GetAreaHash() {
    return m_LocalData.GetHash(HashItems.AREAS);
  }

  private void UpdateStageHash() {
    List<int> keyList = m_Selected.Keys.ToList();
    keyList.Sort();

    JSONArray sendJson = new JSONArray();
    for (int i = 0; i < keyList.Count; i++) {
      // Stages with zero score are left out of the saved rows; the constructor restores them as
      // zeros from the stage count.
      if (m_Selected[keyList[i]].SCORE == 0) {
        continue;
      }
      JSONArray stageSendJson = new JSONArray();
      stageSendJson.Add(keyList[i].ToString());
      stageSendJson.Add(m_Selected[keyList[i]].SCORE.ToString());
      stageSendJson.Add(m_Selected[keyList[i]].STAR.ToString());
      sendJson.Add(stageSendJson);
    }

    string json = sendJson.ToString().Replace(" ", string.Empty);
    // Saved under the area last selected, which is why callers select an area before clearing or
    // updating it.
    m_LocalData.Save(m_AreaId, HashItems.STAGES, json);
  }

  public string GetStageHash(AreaItems area) {
    return m_LocalData.GetHash(area, HashItems.STAGES);
  }
}
