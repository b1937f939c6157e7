/*
 * Keeps local system mail keyed by LocalMailID and post mail keyed by string id, and persists
 * their read states through LocalData. Construction restores saved post states from POSTBOX,
 * rebuilds local mail from MAILBOX, then builds post entries from the parser's notice mail. Adding
 * or removing mail rebuilds the affected sorted list, which leaves out removed mail and puts the
 * newest first. Every public change except PushPostMail then writes the mailbox back. Local and
 * post mail share one new-mail flag, so the flag reflects whichever list was checked last.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class MailManager
{
	private LocalData m_LocalData        = LocalData.GetInstance();
	private JsonParse m_Parser           = JsonParse.GetInstance();
	
	// Local Mail for Message Box
	private Dictionary<LocalMailID, MailData> m_LocalMail  = new Dictionary<LocalMailID, MailData>();
	/// <summary>
	/// SortLocalMail replaces this list, so a reference taken from GetLocalMailList stops following
	/// later changes.
	/// </summary>
	private List<MailData>                    m_SortedLocalMail = new List<MailData>();
	
	
	// Post Mail Checker
	private Dictionary<string, LocalMailChecker> m_PostMailChecker = new Dictionary<string, LocalMailChecker>();
	
	// Post Mail for Message Box
	private Dictionary<string, PostData>      m_PostMail      = new Dictionary<string, PostData>();
	private List<PostData>                    m_SortedPostMail = new List<PostData>();
	
	// New Message
	private bool m_IsNewMail;
	
	public MailManager() {
		// Each entry is [post id, state number] as written by PostData.Export; a repeated id makes
		// Add throw ArgumentException.
		JSONArray checker = m_LocalData.Load(HashItems.POSTBOX) as JSONArray;
		if(checker != null) {
			for(int ii = 0; ii < checker.Count; ii++) {
				m_PostMailChecker.Add(checker[ii][0].Value, (LocalMailChecker)checker[ii][1].AsInt);
			}
		}
		
		
		// One [id, date, state] array per local mail, as MailData.Export writes.
		JSONArray msgList =  m_LocalData.Load(HashItems.MAILBOX) as JSONArray;
		for(int ii = 0; ii < msgList.Count; ii++) {
			LoadLocalMail(msgList[ii] as JSONArray);
		}
		
		SortLocalMail();
		
		// FindNewPostMail in LoadPostMail runs later and overwrites m_IsNewMail, so after
		// construction the flag reflects post mail only.
		FindNewLocalMail();
		
		LoadPostMail();
	}
	
	private void LoadPostMail() {
	    var parsedData = m_Parser.GetNoticeMail();
	    foreach(MailStruct mail in parsedData) {
	        LocalMailChecker checker = LocalMailChecker.NEW;
            // A saved state wins over NEW, so a post read or removed earlier keeps that state.
            if(m_PostMailChecker.ContainsKey(mail.ID)) { checker = m_PostMailChecker[mail.ID]; }
            
            PostData postData = new PostData(mail, checker);
            m_PostMail.Add(postData.ID, postData);
	    }

		SortPostMail();
		
		FindNewPostMail();
	}
	
	public void PushPostMail(JSONArray post) {			
		for(int ii = 0; ii < post.Count; ii++) {
			// Posts already held are skipped, so pushing the same batch twice adds nothing.
			if(m_PostMail.ContainsKey(post[ii]["post_id"].Value)) { continue; }
			
			LocalMailChecker checker = LocalMailChecker.NEW;
			if(m_PostMailChecker.ContainsKey(post[ii]["post_id"].Value)) { checker = m_PostMailChecker[post[ii]["post_id"].Value]; }
			
			PostData postData = new PostData(post[ii], checker);
			m_PostMail.Add(postData.ID, postData);
		}
		
		SortPostMail();
			
		FindNewPostMail();
	}
	
	/// <summary>
	/// Enum.Parse throws for an id that isn't a LocalMailID name; a repeated id keeps the first
	/// entry.
	/// </summary>
	private void LoadLocalMail(JSONArray msg) {
		LocalMailID id = (LocalMailID)System.Enum.Parse(typeof(LocalMailID), msg[0].Value);
		if(m_LocalMail.ContainsKey(id)) { return; }
		
		// Read Data
        var date       = msg[1].Value;
        int ischecked  = msg[2].AsInt;
        
        // Local System Mail 
        var msgBody    = m_Parser.GetLocalMail(id);
        
        MailData mailData = new MailData(msgBody, date, ischecked);
        
        m_LocalMail.Add (id, mailData);
	}
	
	/// <summary>
	/// An id already held, even a removed one, is ignored; the added mail is NEW, so the flag is
	/// set without a search.
	/// </summary>
	public void NewLocalMail(LocalMailID id) {
        if(m_LocalMail.ContainsKey(id)) { return; }

		// Local System Mail 
		var msgBody    = m_Parser.GetLocalMail(id);

        MailData mailData = new MailData(msgBody);

        m_LocalMail.Add (id, mailData);
		
		SortLocalMail();
		
        // New Message
        m_IsNewMail = true;

		ExportAllLocalMail();
	}
	
	/// <summary>
	/// Removed mail stays in m_LocalMail but leaves the sorted list, so the export below drops it
	/// from MAILBOX.
	/// </summary>
	public void DeleteLocalMail (LocalMailID id) {
		if(m_LocalMail.ContainsKey(id)) {			
			m_LocalMail[id].Remove();
		
			SortLocalMail();
			FindNewLocalMail();
			ExportAllLocalMail();
		}
	}
	 
	/// <summary>
	/// Reading changes neither date nor removal, so the sorted order needs no rebuild.
	/// </summary>
	public void ReadLocalMail (LocalMailID id) {
		if(m_LocalMail.ContainsKey(id)) {		
			m_LocalMail[id].Read();
	
			FindNewLocalMail();
				
			ExportAllLocalMail();
		}
	}
	
	public bool IsNew { get { return m_IsNewMail; } }
	
	public List<MailData> GetLocalMailList() {
		return m_SortedLocalMail;
	}
	
	public MailData  GetLocalMailContent(LocalMailID id) {
		if(m_LocalMail.ContainsKey(id)) {			
			return m_LocalMail[id];
		}
		return null;
	}
	
	
	
	public void DeletePostMail (string id) {
		if(m_PostMail.ContainsKey(id)) {			
			m_PostMail[id].Remove();
			// Recording REMOVE under the id lets LoadPostMail and PushPostMail restore that state
			// if the post is created again.
			m_PostMailChecker[id] = LocalMailChecker.REMOVE;
						
			SortPostMail();
					
			FindNewPostMail();
						
			ExportAllPostMail();
		}
	}
	 
	public void ReadPostMail (string id) {
		if(m_PostMail.ContainsKey(id)) {	
			m_PostMail[id].Read();
			m_PostMailChecker[id] = LocalMailChecker.READ;
			
			FindNewPostMail();
														
			ExportAllPostMail();
		}
	}
	
	public List<PostData> GetPostMailList() {
		return m_SortedPostMail;
	}
	
	public PostData  GetPostMailContent(string id) {
		if(m_PostMail.ContainsKey(id)) {	
			return m_PostMail[id];
		}
		return null;
	}

	
	private void FindNewLocalMail () {
		// The sorted list already excludes removed mail, so only unread visible mail sets the
		// flag.
		MailData mailData = m_SortedLocalMail.Find (m => { return m.IsChecked == false; });
		if(mailData != null) { m_IsNewMail = true; }
		else                 { m_IsNewMail = false;}
	}
	
	private void SortLocalMail () {
		m_SortedLocalMail = m_LocalMail.Values.ToList().FindAll (m => { return m.IsRemoved == false; });
		// Negating CompareTo sorts by send time descending; List.Sort is unstable, so mails with
		// equal times may come in any order.
		m_SortedLocalMail.Sort (delegate(MailData p1, MailData p2) { return  -(p1.SendDate.CompareTo(p2.SendDate)); });
	}
	
	private void ExportAllLocalMail() {
		JSONArray array = new JSONArray();
		
		foreach(MailData mail in m_SortedLocalMail) {
			array.Add(mail.Export());
		}

		m_LocalData.Save(HashItems.MAILBOX, array.ToString());
	}
	
	private void FindNewPostMail () {
		PostData popupData = m_SortedPostMail.Find (m => { return m.IsChecked == false; });
		if(popupData != null) { m_IsNewMail = true; }
		else                 { m_IsNewMail = false;}
	}
	
	private void SortPostMail () {
		m_SortedPostMail = m_PostMail.Values.ToList().FindAll (m => { return m.IsRemoved == false; });
		m_SortedPostMail.Sort (delegate(PostData p1, PostData p2) { return -(p1.SendDate.CompareTo(p2.SendDate)); });
	}
	
	private void ExportAllPostMail() {
		JSONArray array = new JSONArray();
		
		// Unlike the local export, this walks every held post, removed ones included, so their
		// REMOVE state is saved.
		foreach(PostData mail in m_PostMail.Values) {
			array.Add(mail.Export());
		}
		
		// Saved states of posts not held now are kept as they were loaded.
		foreach(KeyValuePair<string, LocalMailChecker> saved in m_PostMailChecker) {
			if(m_PostMail.ContainsKey(saved.Key)) { continue; }
			JSONArray entry = new JSONArray();
			entry.Add(saved.Key);
			entry.Add(((int)saved.Value).ToString());
			array.Add(entry);
		}
		
		m_LocalData.Save(HashItems.POSTBOX, array.ToString());
	}
}
