/*
 * Most of these classes build read-only game data records from BSON nodes: their constructors read
 * named fields, turn string names into enum values with Enum.Parse and copy arrays into lists. Any
 * name that matches no enum member makes Enum.Parse throw, so the whole record fails to build.
 * MachineStruct takes no node; it bundles a machine id with two UpgradeStruct records and an
 * optional NamingRule. NamingRule builds a placeholder format once from its node, then fills it
 * from a list of StuffInfo to produce an image name. The ToString overrides render debug JSON
 * through SimpleJSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kernys.Bson;
using SimpleJSON;

/// <summary>
/// 地図書構造体
/// </summary>
public class PictureBook
{
  /// <summary>
  /// Every field is read at once from the node. If "area" names no AreaItems member, Enum.Parse
  /// throws. If "sauce" is not a BSONArray, the as-cast yields null and the loop throws on
  /// items.Count.
  /// </summary>
  public PictureBook(BSONObject node)
  {
    m_Id      = node["No"].int32Value;
    m_Area    = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"].stringValue);
    m_Name    = node["name"].stringValue;
    m_Description = node["description"].stringValue;
    m_Open    = node["openstage"].int32Value;
    m_Stuff   = new List<StuffItems>();
    
    // 材料数
    BSONArray items = node["sauce"] as BSONArray;
    for(int i = 0; i < items.Count; i++)
    {
      // ※ 材料が設定されていない場合は処理をスキップ
      if(items[i].stringValue.Equals(string.Empty))  continue;
      
      // Entries keep their array order and duplicates are kept, so Stuffs can hold the same item
      // twice.
      StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), items[i].stringValue);
      m_Stuff.Add(item);
    }
  }
  
  /// <summary>
  /// 材料ID
  /// </summary>
  public int     ID      { get { return m_Id;      } }
  public AreaItems Area    { get { return m_Area;    } }
  /// <summary>
  /// 料理名
  /// </summary>
  public string  Name      { get { return m_Name;      } }
  public string  Description { get { return m_Description; } }
  /// <summary>
  /// 解放ステージ
  /// </summary>
  public int     Open      { get { return m_Open;      } }
  /// <summary>
  /// 材料リスト
  /// </summary>
  public List<StuffItems> Stuffs { get { return m_Stuff;   } }
  
  /// <summary>
  /// デバック用情報表示
  /// </summary>
  public override string ToString()
  {
    // Only the count of Stuffs is written, not the items, so the debug output stays one flat
    // object.
    JSONClass json = new JSONClass();
    json.Add("ID",           ID.ToString());
    json.Add("Area",         Area.ToString());
    json.Add("Name",         Name.ToString());
    json.Add("Description",  Description.ToString());
    json.Add("Open",         Open.ToString());
    json.Add("Stuff Count",  Stuffs.Count.ToString());
    return json.ToString();
  }

  int              m_Id;
  AreaItems        m_Area;
  string           m_Name;
  string           m_Description;
  List<StuffItems> m_Stuff;
  int              m_Open;
}

/// <summary>
/// 料理一覧NO構造体
/// </summary>
public class ProductStruct
{
  public ProductStruct(BSONObject node)
  {
    // All five "groupN" arrays must be present as BSONArrays; a missing one leaves a null
    // reference and its loop throws. "effect" is cast straight from an int, and a C# enum cast
    // does not check that the value is a defined member.
    m_id     = (ProductItems)Enum.Parse(typeof(ProductItems), node["id"].stringValue);
    m_bowl   = (BowlItems)Enum.Parse(typeof(BowlItems), node["bowl"].stringValue);
    m_effect = (FX_Effect)node["effect"].int32Value;
    BSONArray group1 = node["group1"] as BSONArray;
    BSONArray group2 = node["group2"] as BSONArray;
    BSONArray group3 = node["group3"] as BSONArray;
    BSONArray group4 = node["group4"] as BSONArray;
    BSONArray group5 = node["group5"] as BSONArray;
    for(int i = 0; i < group1.Count; i++)
    {
      m_group1.Add((StuffItems)Enum.Parse(typeof(StuffItems), group1[i].stringValue));
    }
    for(int i = 0; i < group2.Count; i++)
    {
      m_group2.Add((StuffItems)Enum.Parse(typeof(StuffItems), group2[i].stringValue));
    }
    for(int i = 0; i < group3.Count; i++)
    {
      m_group3.Add((StuffItems)Enum.Parse(typeof(StuffItems), group3[i].stringValue));
    }
    for(int i = 0; i < group4.Count; i++)
    {
      m_group4.Add((StuffItems)Enum.Parse(typeof(StuffItems), group4[i].stringValue));
    }
    for(int i = 0; i < group5.Count; i++)
    {
      m_group5.Add((StuffItems)Enum.Parse(typeof(StuffItems), group5[i].stringValue));
    }
    // Stuff is a fresh list joining the groups in order 1 to 5. For example, group1 [A] and group3
    // [B, C] give [A, B, C]. Later edits to a GroupN list do not reach Stuff.
    m_stuff = m_group1.Concat(m_group2).Concat(m_group3).Concat(m_group4).Concat(m_group5).ToList();
  }
  
  public ProductItems    ID     { get { return m_id;     } }
  public BowlItems       Bowl   { get { return m_bowl;   } }
  public FX_Effect       Effect { get { return m_effect; } }
  /// <summary>
  /// These getters hand out the internal lists themselves, so a caller that adds to Group1 changes
  /// this record.
  /// </summary>
  public List<StuffItems> Group1 { get { return m_group1; } }
  public List<StuffItems> Group2 { get { return m_group2; } }
  public List<StuffItems> Group3 { get { return m_group3; } }
  public List<StuffItems> Group4 { get { return m_group4; } }
  public List<StuffItems> Group5 { get { return m_group5; } }
  public List<StuffItems> Stuff  { get { return m_stuff;  } }
  
  public override string ToString()
  {
    JSONClass json = new JSONClass();
    json["ID"]   = ID.ToString();
    json["Bowl"] = Bowl.ToString();
    // In SimpleJSON, indexing a missing key returns a lazy node that turns into an array on Add,
    // so each group ends up as a JSON array of enum names. An empty group adds no key at all.
    foreach(StuffItems item in Group1)
    {
      json["Group1"].Add(item.ToString());
    }
    foreach(StuffItems item in Group2)
    {
      json["Group2"].Add(item.ToString());
    }
    foreach(StuffItems item in Group3)
    {
      json["Group3"].Add(item.ToString());
    }
    foreach(StuffItems item in Group4)
    {
      json["Group4"].Add(item.ToString());
    }
    foreach(StuffItems item in Group5)
    {
      json["Group5"].Add(item.ToString());
    }
    foreach(StuffItems item in Stuff)
    {
      json["Stuff"].Add(item.ToString());
    }
    return json.ToString();
  }
  
  ProductItems     m_id;
  BowlItems        m_bowl;
  FX_Effect        m_effect;
  List<StuffItems> m_group1 = new List<StuffItems>();
  List<StuffItems> m_group2 = new List<StuffItems>();
  List<StuffItems> m_group3 = new List<StuffItems>();
  List<StuffItems> m_group4 = new List<StuffItems>();
  List<StuffItems> m_group5 = new List<StuffItems>();
  List<StuffItems> m_stuff  = new List<StuffItems>();
}

/// <summary>
/// お客さん情報の構造体
/// </summary>
public class OrderStruct
{
  /// <summary>
  /// The hurdle value is read from the key "hrudle", spelled that way. Both "order" and "add" must
  /// be BSONArrays, and every entry must parse as a GoodsItems name.
  /// </summary>
  public OrderStruct(BSONObject node)
  {
    // お客ID
    m_guest    = (GuestItems)Enum.Parse(typeof(GuestItems), node["guest"].stringValue);
    m_seq      = node["seq"].int32Value;
    m_hurdle   = node["hrudle"].int32Value;
    BSONArray order = node["order"] as BSONArray;
    BSONArray add   = node["add"] as BSONArray;
    for(int i = 0; i < order.Count; i++)
    {
      GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), order[i].stringValue);
      m_order.Add(item);
    }
    for(int i = 0; i < add.Count; i++)
    {
      GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), add[i].stringValue);
      m_add_order.Add(item);
    }
  }
  
  /// <summary>
  /// 詳細ID
  /// </summary>
  public int         Seq        { get { return m_seq;    } }
  public GuestItems  Guest      { get { return m_guest;  } }
  public int         Hurdle     { get { return m_hurdle; } }
  public List<GoodsItems> Order      { get { return m_order;  } }
  public List<GoodsItems> OrderAdd   { get { return m_add_order;  } }
  /// <summary>
  /// The count covers only the base order list; items in OrderAdd are not included.
  /// </summary>
  public int         OrderCount { get { return m_order.Count; } }

  public override string ToString()
  {
    JSONClass json = new JSONClass();
    json.Add("Seq", Seq.ToString());
    json.Add("Guest", Guest.ToString());
    json.Add("Hurdle", Hurdle.ToString());
    foreach(GoodsItems item in Order)
    {
      json["Order"].Add(item.ToString());
    }
    foreach(GoodsItems item in OrderAdd)
    {
      json["OrderAdd"].Add(item.ToString());
    }
    return json.ToString();
  }

  int              m_seq;
  GuestItems       m_guest;
  int              m_hurdle;
  List<GoodsItems> m_order     = new List<GoodsItems>();
  List<GoodsItems> m_add_order = new List<GoodsItems>();
}

/// <summary>
/// 機械構造体
/// </summary>
public class MachineTable
{
  public MachineTable(BSONObject node)
  {
    m_machine = (MachineItems)Enum.Parse(typeof(MachineItems), node["id"].stringValue);
    m_expire  = node["expire"].int32Value;             // 機械使用時間
    // When the node has no "waste" key, StuffItems.None stands in. A present key with an unknown
    // name still throws.
    if(!node.ContainsKey("waste"))
    {
      m_waste = StuffItems.None;
    }
    else
    {
      m_waste = (StuffItems)Enum.Parse(typeof(StuffItems), node["waste"].stringValue);  // 出来る確率の低い材料
    }
    
    m_input1  = new List<StuffItems>();
    m_output  = new List<StuffItems>();
    
    // 入力材料
    BSONArray items = node["input"] as BSONArray;
    // Inputs keep their array order, so any code that matches inputs by position depends on the
    // order in the table.
    for(int i = 0; i < items.Count; i++)
    {
      m_input1.Add((StuffItems)Enum.Parse(typeof(StuffItems), items[i].stringValue));
    }
    
    // 出力
    items = node["output"] as BSONArray;
    for(int i = 0; i < items.Count; i++)
    {
      m_output.Add((StuffItems)Enum.Parse(typeof(StuffItems), items[i].stringValue));
    }
  }

  /// <summary>
  /// 機械名
  /// </summary>
  public MachineItems Machine { get { return m_machine; } }
  /// <summary>
  /// 入力　食材１
  /// </summary>
  public List<StuffItems> Input1  {
    // A new list is built on each read, so callers can change the result without touching
    // m_input1.
    get { return new List<StuffItems>(m_input1);  }
  }
  /// <summary>
  /// 出力
  /// </summary>
  public List<StuffItems> Output {
    // Unlike Input1, Output returns the stored list itself, and edits to it persist in this
    // record.
    get { return m_output; }
  }
  /// <summary>
  /// 機械使用時間
  /// </summary>
  public int Expire { get { return m_expire; } }
  /// <summary>
  /// 出来る確立の低い材料
  /// </summary>
  public StuffItems Waste { get { return m_waste; } }
  

  public override string ToString()
  {
    JSONClass json = new JSONClass();
    foreach(StuffItems item in Input1)
    {
      json["Input"].Add(item.ToString());
    }
    foreach(StuffItems item in Output)
    {
      json["Output"].Add(item.ToString());
    }
    json.Add("Machine", Machine.ToString());
    json.Add("Expire", Expire.ToString());
    json.Add("Waste", Waste.ToString());
    return json.ToString();
  }

  MachineItems     m_machine;
  List<StuffItems> m_input1;
  List<StuffItems> m_output;
  int              m_expire;
  StuffItems       m_waste;
}

/// <summary>
/// ローカルメール用構造体
/// </summary>
public class LocalMailStruct
{
  private LocalMailID m_ID;
  /// <summary>
  /// ID.
  /// </summary>
  public LocalMailID ID
  {
    get { return m_ID; }
  }

  private string m_Icon;
  /// <summary>
  /// 送り元のアイコン.
  /// </summary>
  public string Icon
  {
    get { return m_Icon; }
  }

  private string m_Name;
  /// <summary>
  /// 送り手の名前.
  /// </summary>
  public string Name
  {
    get { return m_Name; }
  }

  private string m_Title;
  /// <summary>
  /// タイトル.
  /// </summary>
  public string Title
  {
    get { return m_Title; }
  }

  private string m_Content;
  /// <summary>
  /// 本文.
  /// </summary>
  public string Content
  {
    get { return m_Content; }
  }

  private LocalMailSendCase m_Case;
  /// <summary>
  /// 送る場所の列挙型.
  /// </summary>
  public LocalMailSendCase Case
  {
    get { return m_Case; }
  }

  private AreaItems m_Area;
  /// <summary>
  /// 対象エリアの列挙型.
  /// </summary>
  public AreaItems Area
  {
    get { return m_Area; }
  }

  private string m_Trigger;
  /// <summary>
  /// JSON内のトリガー情報.
  /// </summary>
  public string Trigger
  {
    get { return m_Trigger; }
  }

  public LocalMailStruct(BSONObject node)
  {
    // The "mailtype" and "area" values are passed to Enum.Parse directly rather than through
    // stringValue, so they rely on the BSON value converting to a string.
    m_ID      = (LocalMailID)System.Enum.Parse(typeof(LocalMailID), node["mailtype"]);
    m_Icon    = node["icon"].stringValue;
    m_Name    = node["name"].stringValue;
    m_Title   = node["title"].stringValue;
    m_Content = node["description"].stringValue;
    // "type" is cast from an int with no check, so a number outside LocalMailSendCase's members
    // still produces a value.
    m_Case    = (LocalMailSendCase)node["type"].int32Value;
    m_Area    = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"]);
    m_Trigger = node["trigger"].stringValue;
  }

  public override string ToString()
  {
    JSONClass json = new JSONClass();
    json["ID"]      = ID.ToString();
    json["Icon"]    = Icon.ToString();
    json["Name"]    = Name.ToString();
    json["Title"]   = Title.ToString();
    json["Content"] = Content.ToString();
    json["Case"]    = Case.ToString();
    json["Area"]    = Area.ToString();
    json["Trigger"] = Trigger.ToString();
    return json.ToString();
  }
}

/// <summary>
/// 屋台機械
/// </summary>
public class MachineStruct 
{
  /// <summary>
  /// The two UpgradeStruct arguments are stored as given. The Operation* and Slot* shortcuts read
  /// through them, so a null argument only fails when one of those shortcuts is read.
  /// </summary>
  public MachineStruct(MachineItems id, UpgradeStruct time_info, UpgradeStruct slot_info, NamingRule rule = null)
  {
    m_id            = id;
    m_operationtime = time_info;
    m_slot          = slot_info;
    m_rule          = rule;
  }

  public MachineItems  ID        { get { return m_id;            } }
  /// <summary>
  /// 製作時間
  /// </summary>
  /// <value>The operation.</value>
  public UpgradeStruct Operation { get { return m_operationtime; } }
  /// <summary>
  /// 料理出来る数
  /// </summary>
  /// <value>The slot.</value>
  public UpgradeStruct Slot      { get { return m_slot;          } }
  public NamingRule Rule { get { return m_rule; } }

  /// <summary>
  /// Each shortcut reads the current UpgradeStruct on every call, so it reflects whatever
  /// m_operationtime holds now.
  /// </summary>
  public int OperationLv { get { return m_operationtime.Lv;    } }
  public int OperationTime { get { return m_operationtime.Value; } }
  public int OperationCoin { get { return m_operationtime.Coin; } }
  public int OperationGem  { get { return m_operationtime.Gem; } }

  public int SlotLv    { get { return m_slot.Lv;    } }
  public int SlotCount { get { return m_slot.Value; } }
  public int SlotCoin  { get { return m_slot.Coin; } }
  public int SlotGem   { get { return m_slot.Gem; } }

  public override string ToString()
  {
    JSONClass json = new JSONClass();
    json.Add("ID", ID.ToString());
    return json.ToString();
  }

  MachineItems  m_id;
  UpgradeStruct m_operationtime;
  UpgradeStruct m_slot;
  NamingRule    m_rule;
}

/// <summary>
/// ネーミングルール
/// </summary>
public class NamingRule : ICloneable
{
  private NamingRule(){}
  /// <summary>
  /// m_fmt gets one "_{name}" placeholder for each rule key whose value is non-zero, in the order
  /// the node yields its keys. For example, keys K1=1, K2=0, K3=2 give "_{K1}_{K3}". m_prefix is
  /// stored but does not go into the format.
  /// </summary>
  public NamingRule(BSONObject node)
  {
    m_id = (MachineItems)Enum.Parse(typeof(MachineItems), node["id"].stringValue);
    m_prefix = node["prefix"].stringValue;
    BSONObject rule = node["rule"] as BSONObject;
    foreach(string key in rule.Keys)
    {
      StuffItems stuff = (StuffItems)System.Enum.Parse(typeof(StuffItems), key);
      // Adding to the dictionary means each key must parse to a distinct StuffItems; two names
      // that parse to the same member would throw on the second Add.
      m_rule.Add(stuff, rule[key].int32Value);
      if(rule[key].int32Value != 0)
      {
        m_fmt += "_{" + key + "}";
      }
    }
  }

  /// <summary>
  /// キー（省く部分）
  /// </summary>
  /// <param name="formatString">Format string.</param>
  /// <param name="ValueDict">Value dict.</param>
  private string FormatFromDictionary(string formatString, Dictionary<StuffItems, int> ValueDict)
  {
    // Placeholders are filled by string replacement. With m_fmt "_{K1}_{K3}", rules K1=1 and K3=2,
    // and input {K1:4, K3:9}, the result is "_4_1": K1 takes its level and K3 is forced to "1".
    StringBuilder m_builder = new StringBuilder(formatString);
    foreach(KeyValuePair<StuffItems, int> keyPair in ValueDict)
    {
      // Every key in ValueDict must exist in m_rule; the indexer throws KeyNotFoundException for a
      // stuff item the rule does not list.
      if(m_rule[keyPair.Key] == 1 )
      {// 1の場合は材料Levと繋ぎ合わせる
        m_builder = m_builder.Replace("{" + keyPair.Key + "}", keyPair.Value.ToString());
      }
      else if(m_rule[keyPair.Key] == 2 )
      {// 2は固定
        m_builder = m_builder.Replace("{" + keyPair.Key + "}", "1");
      }
    }

    // 残りは0
    foreach(var keyPair in m_rule)
    {
      // This pass turns every placeholder still left into "0". That covers rule keys missing from
      // the input and keys whose rule value is neither 1 nor 2. In the example above, input {K1:4}
      // alone gives "_4_0".
      m_builder = m_builder.Replace("{" + keyPair.Key + "}", "0");
    }
    return m_builder.ToString();
  }

  public string GetImageName()
  {
    // Returns the name cached by the last call to the list overload, or by Clone. It stays empty
    // until one of those has run.
    return m_name;
  }

  public string GetImageName(List<StuffInfo> lst)
  {
    // Items with no SubLevel add their own ID and Lv; items with sub-levels add each sub entry
    // instead. Dictionary.Add throws if the same StuffItems key appears twice across the list.
    Dictionary<StuffItems, int> dic = new  Dictionary<StuffItems, int>();
    foreach(StuffInfo info in lst)
    {
      if(info.SubLevel.Count == 0)
      {
        dic.Add(info.ID, info.Lv);
      }
      else
      {
        foreach(KeyValuePair<StuffItems, int> sub in info.SubLevel)
        {
          dic.Add(sub.Key, sub.Value);
        }
      }
    }

    // The result is cached in m_name, so a later call to the parameterless GetImageName returns
    // it.
    m_name = FormatFromDictionary(m_fmt, dic);
    return m_name;
  }

  public object Clone()
  {
    // The copy shares the same m_rule dictionary instance, so changing the rules through one
    // object shows in the other. The strings are immutable, so sharing them is harmless.
    return new NamingRule(){
      m_id = m_id
      ,m_prefix = m_prefix
      ,m_rule = m_rule
      ,m_fmt = m_fmt
      ,m_name = m_name
    };
  }

  MachineItems m_id;
  string m_prefix = string.Empty;
/// <summary>
/// keyがキー
/// valueは/// 1 -> レベルから算出
/// 2 -> 固定数値を返す
/// それ以外は空白
/// </summary>
  Dictionary<StuffItems, int> m_rule           = new Dictionary<StuffItems, int>();
  string m_fmt = string.Empty;
  string m_name = string.Empty;
}


/// <summary>
/// お知らせ
/// </summary>
public class MailStruct
{
  public MailStruct(BSONObject node)
  {
    // The title and body come from the entry under the configured language, lower-cased. When that
    // entry is missing, the "english" entry is used, and it must exist or the lookup fails.
    string curlanguage = Config.GetPtr().LANGUAGE.ToString().ToLower();
    m_ID  = node["notice_id"].stringValue;
    if(node["content"].ContainsKey(curlanguage))
    {
      m_Title   = node["content"][curlanguage]["title"].stringValue;
      m_Content = node["content"][curlanguage]["content"].stringValue;
    }
    else
    {
      m_Title   = node["content"]["english"]["title"].stringValue;
      m_Content = node["content"]["english"]["content"].stringValue;
    }
    // DateTime.Parse applies the machine's local time zone to strings without an offset, and
    // ToUniversalTime then converts the result. The same text can therefore give different UTC
    // values on machines in different zones.
    m_StartDate = DateTime.Parse(node["start_date"].stringValue).ToUniversalTime();
    m_ExpireDate = DateTime.Parse(node["expire_date"].stringValue).ToUniversalTime();
    m_CreatDate = DateTime.Parse(node["ctime"].stringValue).ToUniversalTime();
    m_RewardCode = string.Empty;
    m_RewardCount = new Dictionary<MoneyTypes, int>();
    // Gem and Coin always start at zero, so they can be read even when the node has no reward.
    m_RewardCount.Add(MoneyTypes.Gem, 0);
    m_RewardCount.Add(MoneyTypes.Coin, 0);
    if(node.ContainsKey("reward_code"))
    {
      m_RewardCode = node["reward_code"].stringValue;
      m_RewardCount[MoneyTypes.Gem] = node["reward"]["0"].int32Value;
      m_RewardCount[MoneyTypes.Coin] = node["reward"]["1"].int32Value;
      // The Ticket key is added only inside this branch, through the dictionary indexer. Reading
      // RewardCount[MoneyTypes.Ticket] on a mail without "reward_code" throws
      // KeyNotFoundException.
      m_RewardCount[MoneyTypes.Ticket] = node["reward"]["2"].int32Value;
    }
    m_Link = string.Empty;
    if(node.ContainsKey("link"))
    {
      m_Link = node["link"].stringValue;
    }
  }

  public string ID { get { return m_ID;} }
  public string Title { get { return m_Title;} }
  public string Content { get { return m_Content;} }
  public string Link { get { return m_Link;} }
  public DateTime StartDate { get { return m_StartDate; } }
  public DateTime ExpireDate { get { return m_ExpireDate; } }
  public DateTime CreatDate { get { return m_CreatDate; } }
  public string RewardCode { get { return m_RewardCode;} }
  public Dictionary<MoneyTypes, int> RewardCount{ get { return m_RewardCount;} }

  public override string ToString()
  {
    JSONClass json = new JSONClass();
    json["ID"]         = ID.ToString();
    json["Title"]      = Title.ToString();
    json["Content"] = Content.ToString();
    json["RewardCode"] = RewardCode.ToString();
    // This second assignment to "Content" replaces the body text set two lines above, so the debug
    // output shows the Gem and Coin summary under that key. Ticket is not included.
    json["Content"]    = "Gem:" +m_RewardCount[MoneyTypes.Gem] + ", Coin:" +  m_RewardCount[MoneyTypes.Coin];
    return json.ToString();
  }

  string                      m_ID;
  string                      m_Title;
  string                      m_Content;
  string                      m_Link;
  DateTime                    m_StartDate;
  DateTime                    m_ExpireDate;
  DateTime                    m_CreatDate;
  string                      m_RewardCode;
  Dictionary<MoneyTypes, int> m_RewardCount;
}
