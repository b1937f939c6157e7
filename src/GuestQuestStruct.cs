/*
 * Represents one guest quest. Its fixed definition (id, target count, gem, coin and ticket
 * rewards, and text) comes from BSON and the text table, and its progress (count and status)
 * starts at None. AddCount advances progress only while the status is NotEnought, which within
 * this class is set only through ForceSetCount. LocalData gives the id, count and status array
 * that ForceSetCount takes back when the data is loaded.
 */
using UnityEngine;
using Kernys.Bson;
using System.Collections.Generic;

public class GuestQuestStruct
{
    private GuestQuestItems m_id;
    private int m_MaxCount;


    private int m_Count;
    private GuestQuestStatus m_Status;

    private int m_Gem;      // ダイヤ
    private int m_Coin;     // コイン
    private int m_Ticket;   // チケット

    private string m_Name;
    private string m_Description;
    private string m_Ment;


    public GuestQuestStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
    {
        m_id = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), node["id"].stringValue);
        m_Count = 0;
        m_MaxCount = node["count"].int32Value;
        m_Status = GuestQuestStatus.None;

        m_Gem = node["gem"].int32Value;
        m_Coin = node["coin"].int32Value;
        m_Ticket = node["ticket"].int32Value;

        // There is no ContainsKey check here, so an id missing from the text table throws
        // KeyNotFoundException.
        m_Name = text[node["id"].stringValue]["name"];
        m_Description = text[node["id"].stringValue]["description1"];
        m_Ment = text[node["id"].stringValue]["description2"];
    }

    public void Clear()
    {
        m_Count = 0;
        m_Status = GuestQuestStatus.None;
    }

    public GuestQuestItems ID { get { return m_id; } }

    public int Count { get { return m_Count; } }
    public int MaxCount { get { return m_MaxCount; } }

    public GuestQuestStatus Status { get { return m_Status; } }

    // ダイヤ
    public int RewardGem { get { return m_Gem; } }
    // コイン
    public int RewardCoin { get { return m_Coin; } }
    // チケット
    public int RewardTicket { get { return m_Ticket; } }

    public string Name { get { return m_Name; } }
    public string Description { get { return m_Description; } }
    public string Ment { get { return m_Ment; } }

    public GuestQuestStatus AddCount(int count)
    {
        if (m_Status != GuestQuestStatus.NotEnought)
        {
            // 受注中でなければ何もしない
            return m_Status;
        }

        m_Count += count;

        // The count is clamped at the target: MaxCount 5, count 3, adding 4 gives 7, which becomes
        // 5 with status Complete. A MaxCount of 0 or less completes on the first call.
        if (m_Count >= m_MaxCount)
        {
            m_Count = m_MaxCount;
            m_Status = GuestQuestStatus.Complete;
        }

        return m_Status;
    }

    // ロードしたローカルデータを使用する
    public void ForceSetCount(int count, int status)
    {
        // Neither value is checked or clamped; the int is cast straight to GuestQuestStatus.
        m_Count = count;
        m_Status = (GuestQuestStatus)status;
    }

    public SimpleJSON.JSONNode LocalData
    {
        get
        {
            SimpleJSON.JSONArray json = new SimpleJSON.JSONArray();
            // The id is stored as its enum name and the status as its integer, in the form
            // ForceSetCount expects.
            json[0] = ID.ToString();
            json[1] = Count.ToString();
            json[2] = ((int)Status).ToString();

            return json;
        }
    }

    public override string ToString() { return ID + "|" + Status; }

}
