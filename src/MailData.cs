/*
 * Holds one mailbox message with its read state. PostData holds mail built from a MailStruct or
 * from a server JSON node, and MailData holds local system mail built from a LocalMailStruct. Both
 * keep the state as a LocalMailChecker, where Read moves only NEW to READ and Remove sets REMOVE
 * from any state. Both export a short JSON array that MailManager stores and reads back to restore
 * that state, and both return dates converted to local time.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class PostData
{
	private MailTypes m_MailType;
	
	private string    m_ID;
	private string    m_Icon;
	private string    m_Name;
	private string    m_Title;
	private string    m_Content;
	private string    m_Link;
	
	private System.DateTime   m_SendDate;
	private System.DateTime   m_ExpireDate;
	
	/// <summary>
	/// NEW, READ or REMOVE; IsChecked is true for any state but NEW.
	/// </summary>
	private LocalMailChecker m_IsChecked;

    private string m_RewardCode                                 = string.Empty;
    private Dictionary<MoneyTypes, int> m_RewardCount   = new Dictionary<MoneyTypes, int>();
	
	public PostData(MailStruct body, LocalMailChecker checker) {
		m_MailType = MailTypes.CDN;
		
		m_ID       = body.ID;
		m_Icon     = "C_0000";
		m_Name     = "GM";
		m_Title    = body.Title;
		m_Content  = body.Content;
		m_Link     = body.Link;
		
		// Time
		m_SendDate   = body.CreatDate;
		m_ExpireDate = body.ExpireDate;

        m_RewardCode                = body.RewardCode;
        m_RewardCount               = body.RewardCount;

		m_IsChecked = checker;
	}
	
	public PostData(JSONNode body, LocalMailChecker checker) {
		m_MailType = MailTypes.SERVER;
		
		m_ID       = body["post_id"].Value;
		m_Icon     = "C_0000";
		m_Name     = "GM";
		m_Title    = body["title"].Value;
		m_Content  = body["content"].Value;
		// A link given as the text null becomes an empty string.
		if(body["link"].Value.Equals("null") == false) {
			m_Link     = body["link"].Value;
		}
		else m_Link = string.Empty;
		
		// Time
		m_SendDate   = System.DateTime.Parse(body["ctime"].Value);
		// DateTime.Parse uses the current culture and throws FormatException on text it can't
		// read; a time without an offset gets Kind Unspecified, which the ToLocalTime getters
		// treat as UTC.
		m_ExpireDate = System.DateTime.Parse(body["expire_date"].Value);

        // Amounts are read only together with a reward code; otherwise the map stays empty and
        // RewardCount throws KeyNotFoundException. AsInt gives 0 for a missing or non-numeric
        // field.
        if(body["reward_code"].Value.Equals("null") == false) {
            m_RewardCode                = body["reward_code"].Value;
            m_RewardCount[MoneyTypes.Gem]   = body["reward_gem"].AsInt;
            m_RewardCount[MoneyTypes.Coin]  = body["reward_coin"].AsInt;
            m_RewardCount[MoneyTypes.Ticket]= body["reward_ticket"].AsInt;
        }

		m_IsChecked = checker;
	}
	
	public MailTypes Type { get { return m_MailType; } }
	
	public string ID       { get { return m_ID;      } }
	public string Icon     { get { return m_Icon;    } }
	public string Name     { get { return m_Name;    } }
	public string Title    { get { return m_Title;   } }
	public string Content  { get { return m_Content; } }
	
	public string Link     { get { return m_Link;    } } 
	
	public System.DateTime SendDate   { get { return m_SendDate.ToLocalTime();   } }
	public System.DateTime ExpireDate { get { return m_ExpireDate.ToLocalTime(); } }


	public string RewardCode	      { get { return m_RewardCode; } }
    public int RewardCount(MoneyTypes item) {
        // None is refused here; any other currency absent from the map throws from the indexer.
        if(item == MoneyTypes.None) { throw new System.Exception("Invalid MoneyTypes"); }
        return m_RewardCount[item];
    }

	public bool IsChecked { 
		get { 
			if(m_IsChecked == LocalMailChecker.NEW) { return false; }
			return true;
		} 
	}
	public bool IsRemoved { 
		get { 
			if(m_IsChecked == LocalMailChecker.REMOVE) { return true; }
			return false;
		}
	}

	/// <summary>
	/// Only NEW moves to READ, so reading never revives a removed mail.
	/// </summary>
	public void Read() {
		if(m_IsChecked != LocalMailChecker.NEW) { return; }
		m_IsChecked = LocalMailChecker.READ;
	}
	
	public void Remove() { m_IsChecked = LocalMailChecker.REMOVE; }

	/// <summary>
	/// Writes [id, state number], the pair MailManager reads back into its post checker.
	/// </summary>
	public JSONArray Export() {
		JSONArray array = new JSONArray();
		array.Add(ID.ToString());
		array.Add(((int)m_IsChecked).ToString());

		return array;
	}

	/// <summary>
	/// Uses the local send time and the state name, so this text differs from the Export form.
	/// </summary>
	public override string ToString() {
		JSONArray array = new JSONArray();
		array.Add(ID.ToString());
		array.Add(SendDate.ToString());
		array.Add(m_IsChecked.ToString());
		
		return array.ToString();
	}
}

public class MailData
{
	private MailTypes m_MailType;
	
	private LocalMailID m_ID;
	private string       m_Icon;
	private string       m_Name;
	private string       m_Title;
	private string       m_Content;
	
	private System.DateTime   m_SendDate;
	
	private LocalMailChecker m_IsChecked;


    /// <summary>
    /// A fresh local mail, sent now in UTC with state NEW.
    /// </summary>
    public MailData(LocalMailStruct body) {
        m_MailType = MailTypes.LOCAL;
    
        m_ID       = body.ID;
        m_Icon     = body.Icon;
        m_Name     = body.Name;
        m_Title    = body.Title;
        m_Content  = body.Content;
        
        m_SendDate = System.DateTime.UtcNow;
        
        m_IsChecked = LocalMailChecker.NEW;
    }
    
    /// <summary>
    /// Restores a mail from the fields Export wrote: the date text is parsed and brought back to
    /// UTC, and the number is cast straight to LocalMailChecker.
    /// </summary>
    public MailData(LocalMailStruct body, string sendDate, int ischecked) {
        m_MailType = MailTypes.LOCAL;
    
        m_ID       = body.ID;
        m_Icon     = body.Icon;
        m_Name     = body.Name;
        m_Title    = body.Title;
        m_Content  = body.Content;

        m_SendDate  = System.DateTime.Parse(sendDate).ToUniversalTime();
        m_IsChecked = (LocalMailChecker)ischecked;
    }
    
    public MailTypes Type { get { return m_MailType; } }
    
    public LocalMailID ID { get { return m_ID; } }
    
    public string  Icon     { get { return m_Icon;    } }
    public string  Name     { get { return m_Name;    } }
    public string  Title    { get { return m_Title;   } }
    public string  Content  { get { return m_Content; } }
    
    public System.DateTime SendDate     { get { return m_SendDate.ToLocalTime();   } }

    public bool IsChecked { 
        get { 
            if(m_IsChecked == LocalMailChecker.NEW) { return false; }
            return true;
        }
    }
    public bool IsRemoved { 
        get { 
            if(m_IsChecked == LocalMailChecker.REMOVE) { return true; }
            return false;
        }
    }
    
    public void Read() {
        if(m_IsChecked != LocalMailChecker.NEW) { return; }
        m_IsChecked = LocalMailChecker.READ;
    }
    
    public void Remove() { m_IsChecked = LocalMailChecker.REMOVE; }
    
    public JSONArray Export() {
        JSONArray array = new JSONArray();
        array.Add(ID.ToString());
        // The custom format copies T and Z literally, so the UTC time ends in a literal Z; parsing
        // it later yields local time, which the restoring constructor turns back into UTC.
        array.Add(m_SendDate.ToString("yyyy-MM-ddTHH:mm:ssZ"));
        array.Add(((int)m_IsChecked).ToString());
        
        return array;
    }
    
    public override string ToString() {
        JSONArray array = new JSONArray();
        array.Add(ID.ToString());
        array.Add(SendDate.ToString());
        array.Add(m_IsChecked.ToString());
        
        return array.ToString();
    }
}
