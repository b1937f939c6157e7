/*
 * Stores game data as JSON text in encrypted files: one common file, one per AreaItems value, and
 * a Packet file read by PacketLoad. Beside each text it keeps a hash, and it also keeps the hash
 * the server reports. Reads are lazy: Load, GetHash and CompareHash call DataLoad on first use,
 * which fills the text and hash maps together. Save and DataReset record the new value's hash as
 * the server hash, and rewrite the file only when the local hash changes. Save, DataReset and
 * SetDefaultHash index maps that only a prior load fills, and DataLoad(area) fills only ITEMS and
 * STAGES for an area.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class LocalData : MonoBehaviour {
    const string m_FilePrefix = "data";
    const string m_FileExt    = ".dat";
    
    /// <summary>
    /// Raw JSON text per common item; m_Hash holds the hash of each entry, recomputed on every load
    /// and save.
    /// </summary>
    Dictionary<HashItems, string>                         m_Data         = null;
    Dictionary<HashItems, string>                         m_Hash         = null;
    /// <summary>
    /// An area appears in these maps only once it has been loaded, so its presence here serves as
    /// the loaded flag.
    /// </summary>
    Dictionary<AreaItems, Dictionary<HashItems, string>>  m_AreaData     = null;
    Dictionary<AreaItems, Dictionary<HashItems, string>>  m_AreaHash     = null;
    
    /// <summary>
    /// Hashes the server expects; Save writes the new value's hash here, so CompareHash matches
    /// afterwards.
    /// </summary>
    Dictionary<HashItems, string>                         m_HashFromServer = null;
    Dictionary<AreaItems, Dictionary<HashItems, string>>  m_AreaHashFromServer = null;
    
    JSONArray m_Packet = null;
    
    public LocalData() { }
    
    private static LocalData instance = null;
    /// <summary>
    /// Uses a LocalData already in the scene, else creates one on a GameObject kept across scene
    /// loads; Init runs only on that creation path.
    /// </summary>
    public static LocalData GetInstance() {
        if (instance == null) {
            instance = FindObjectOfType (typeof(LocalData)) as LocalData;
        }
        if (instance == null) {
            GameObject obj = new GameObject ("LocalData");
            instance = obj.AddComponent (typeof(LocalData)) as LocalData;
            DontDestroyOnLoad (obj);
            instance.Init();
        }
        return instance;
    }
    
    void Init() {
        m_Data = new Dictionary<HashItems, string>();
        m_Hash = new Dictionary<HashItems, string>();
        
        m_AreaData = new Dictionary<AreaItems, Dictionary<HashItems, string>>();
        m_AreaHash = new Dictionary<AreaItems, Dictionary<HashItems, string>>();
        
        // HASH for Server
        m_HashFromServer = new Dictionary<HashItems, string>();
        m_AreaHashFromServer = new Dictionary<AreaItems, Dictionary<HashItems, string>>();
        // Every area gets an inner map up front, so Save and SetServerHashs can index
        // m_AreaHashFromServer[area] directly.
        foreach(AreaItems area in System.Enum.GetValues(typeof(AreaItems))) {
            m_AreaHashFromServer[area] = new Dictionary<HashItems, string> ();
        }

    }

    public void SetDefaultHash(HashItems item) { m_Hash [item] = Crypt.SHA1_HASH ("null"); }
    /// <summary>
    /// The area form indexes m_AreaHash[area], so the area must be loaded first.
    /// </summary>
    public void SetDefaultHash(AreaItems area, HashItems item) {
        m_AreaHash [area] [item] = Crypt.SHA1_HASH ("null");
        m_AreaHash [area] [item] = Crypt.SHA1_HASH ("null");
    }
    
    // Setting Sever Data
    public void SetServerHashs(JSONNode node) {
        // DataLoad() later overwrites these two entries with local hashes, so a first Load(key) or
        // GetHash(key) after this call replaces them; only CompareHash(key) restores them.
        m_HashFromServer[HashItems.AREAS] = node["area"].Value;
        m_HashFromServer[HashItems.QUEST] = node["quest"].Value;

        foreach(string key in node["item"].Keys) {
            // Each key must be an AreaItems name, or Enum.Parse throws ArgumentException and the
            // remaining keys are not read.
            AreaItems areaType = (AreaItems)System.Enum.Parse(typeof(AreaItems), key);
            
            if (m_AreaHashFromServer[areaType].ContainsKey(HashItems.ITEMS)) {
                m_AreaHashFromServer[areaType][HashItems.ITEMS] = node["item"][key].Value;
            }
            else {
                m_AreaHashFromServer[areaType].Add(HashItems.ITEMS, node["item"][key].Value);
            }
            
        }
        
        foreach(string key in node["stage"].Keys) {
            AreaItems areaType = (AreaItems)System.Enum.Parse(typeof(AreaItems), key);
            
            if (m_AreaHashFromServer.ContainsKey(areaType) == false) {
                m_AreaHashFromServer[areaType].Add(HashItems.STAGES, node["stage"][key].Value);
            }
            else {
                m_AreaHashFromServer[areaType][HashItems.STAGES] = node["stage"][key].Value;
            }
        }
    }
    
    // Check by Hash.

    public bool CompareHash(HashItems item) {
        // Without a server hash the data counts as out of date.
        if(m_HashFromServer.ContainsKey(item) == false) { return false; }
        if (m_Hash.ContainsKey (item) == false) {
            // DataLoad replaces the server hashes with local ones, so the current ones are kept.
            Dictionary<HashItems, string> serverHashs = new Dictionary<HashItems, string>(m_HashFromServer);
            DataLoad ();
            foreach (KeyValuePair<HashItems, string> pair in serverHashs) { m_HashFromServer[pair.Key] = pair.Value; }
        }
        if(m_HashFromServer[item].Equals(m_Hash[item])) { return true; }
        return false;
    }

    /// <summary>
    /// Loads the area on first use; if the server sent no hash for the item, the data counts as
    /// current only when the stored text is the empty array [].
    /// </summary>
    public bool CompareHash(AreaItems area, HashItems item) {
        if (m_AreaData.ContainsKey (area) == false) {
            m_AreaData[area] = new Dictionary<HashItems, string>();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            
            DataLoad(area);
        }
        
        if (m_AreaHashFromServer[area].ContainsKey(item) == false) { 
            if( m_AreaData[area][item].Equals("[]") ){ return true; }
            return false;
        }
        else if(m_AreaHashFromServer[area][item].Equals(m_AreaHash[area][item])) { return true; }
        return false;
    }

    /// <summary>
    /// The area must be loaded and key must be ITEMS or STAGES, the only keys DataLoad(area)
    /// creates; the server hash is set before the early return, so CompareHash is true after any
    /// save.
    /// </summary>
    public void Save(AreaItems area, HashItems key, string val){
        string hash     = Crypt.SHA1_HASH(val);

        // Hash for server.
        m_AreaHashFromServer[area][key] = hash;
    
        // An equal hash means the same text, so the file write is skipped.
        if(m_AreaHash[area][key].Equals(hash) == true) { return; }
        
        // Hash for local data.
        m_AreaData[area][key]   = val;
        m_AreaHash[area][key]   = hash;
        
        DataSave(area);
    }

    /// <summary>
    /// m_Hash[key] must exist, which needs an earlier Load, GetHash or CompareHash to have run
    /// DataLoad().
    /// </summary>
    public void Save(HashItems key, string val){
        string hash     = Crypt.SHA1_HASH(val);
        
        // Hash for server.
        m_HashFromServer [key] = hash;
        
        if(m_Hash[key].Equals(hash) == true) { return; }
        
        // Hash for local data.
        m_Data[key]   = val;
        m_Hash[key]   = hash;
        
        DataSave();
    }

    /// <summary>
    /// Only the file is removed; loaded maps keep their text, so reads in this session still return
    /// it.
    /// </summary>
    public void DeleteData(AreaItems area) {
        string filepath = Extern.GetFilePath (SaveFileName(area));
        
        if(Extern.GetFileExists(filepath)) {
            System.IO.File.Delete(filepath);
        }
    }

    /// <summary>
    /// Same path as Save with the value [] and the same precondition on m_Hash[key].
    /// </summary>
    public void DataReset(HashItems key) {
        
        string val      = "[]";
        string hash     = Crypt.SHA1_HASH(val);

        // Hash for server.
        m_HashFromServer[key] = hash;
        
        if(m_Hash[key].Equals(hash) == true) { return; }
        
        // Hash for local data.
        m_Data[key]     = val;
        m_Hash[key]     = hash;
        
        DataSave();
    }


    // Parsing File Data
    public JSONNode Load(AreaItems area, HashItems key) {
        if (m_AreaData.ContainsKey (area) == false) {
            m_AreaData[area] = new Dictionary<HashItems, string>();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            
            DataLoad(area);
        }
        
        // An empty array text [] parses to an empty JSONArray.
        return JSONNode.Parse (m_AreaData[area][key]);
    }

    public JSONNode Load(HashItems key) {
        // One DataLoad() fills all five common keys, so any missing key triggers it.
        if (m_Data.ContainsKey (key) == false) {
            DataLoad ();
        }
        
        return JSONNode.Parse (m_Data[key]);
    }
    
    // Getter of Local Hash withOut Spec Key.
    public string GetHash(AreaItems area, HashItems key) {
        if (m_AreaData.ContainsKey (area) == false) {
            m_AreaData[area] = new Dictionary<HashItems, string>();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            
            DataLoad(area);
        }
        
        // After the lazy load the area is present, so only a key other than ITEMS or STAGES gives
        // the empty string.
        if ( (m_AreaHash.ContainsKey(area) == false) || (m_AreaHash[area].ContainsKey(key) == false) ) {
            return string.Empty;
        }
        
        return m_AreaHash[area][key];
    }
    
    public string GetHash(HashItems key) {
        if (m_Data.ContainsKey (key) == false) {
            DataLoad ();
        }
        
        return m_Hash[key];
    }

    /// <summary>
    /// For example, the name Common gives data-Common.dat.
    /// </summary>
    private string SaveFileName(AreaItems area) { return m_FilePrefix + "-" + area.ToString () + m_FileExt; }
    private string SaveFileName(string name   ) { return m_FilePrefix + "-" + name          + m_FileExt; }

    // Load - File
    void DataLoad(AreaItems area) {
        // A missing file and any decrypt or parse failure both give empty arrays, so the area
        // always ends up with ITEMS and STAGES.
        string filepath = Extern.GetFilePath (SaveFileName(area));
        
        if( Extern.GetFileExists(filepath) == false) {
            m_AreaData[area][HashItems.ITEMS]   = "[]";
            m_AreaData[area][HashItems.STAGES]  = "[]";
        }
        else {
            try {
                string FileString = Crypt.DecryptRJ256FromKey(Extern.LoadFile(filepath), Extern.SAVE_KEY, Extern.SAVE_IV);
                JSONNode root     = JSONNode.Parse(FileString);
                
                m_AreaData[area][HashItems.ITEMS]   = root["ITEM"];
                m_AreaData[area][HashItems.STAGES]  = root["STAGE"];
            }
            catch(System.Exception) {
                m_AreaData[area][HashItems.ITEMS]   = "[]";
                m_AreaData[area][HashItems.STAGES] = "[]";
            }
        }
        
        // HASH for Client.
        m_AreaHash[area][HashItems.ITEMS]     = Crypt.SHA1_HASH(m_AreaData[area][HashItems.ITEMS]);
        // Hashing the stored text lets Save compare a new value's hash directly with these.
        m_AreaHash[area][HashItems.STAGES]    = Crypt.SHA1_HASH(m_AreaData[area][HashItems.STAGES]);
    }

    /// <summary>
    /// Unlike DataLoad, errors here are not caught, and a root that isn't an array leaves m_Packet
    /// null.
    /// </summary>
    void PacketLoad() {
        string filepath = Extern.GetFilePath (SaveFileName("Packet"));
        
        if( Extern.GetFileExists(filepath) == false) {
            m_Packet        = new JSONArray();
        }
        else {
            string FileString = Crypt.DecryptRJ256FromKey(Extern.LoadFile(filepath), Extern.SAVE_KEY, Extern.SAVE_IV);
            m_Packet          = JSONNode.Parse(FileString) as JSONArray;
        }
    }
    
    // Save - File
    void DataSave(AreaItems area) {
        // Each text is stored as a JSON string field rather than as nested JSON, which is why
        // DataLoad(area) reads it back as text.
        string filepath = Extern.GetFilePath (SaveFileName(area));
        
        JSONClass root  = new JSONClass();
        
        root["ITEM"]    = m_AreaData[area][HashItems.ITEMS];
        root["STAGE"]   = m_AreaData[area][HashItems.STAGES];
        
        Extern.SaveFile (filepath, Crypt.EncryptRJ256FromKey(root.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
    }
    
    // Load - File
    void DataLoad() {
        // A missing file or any read failure gives [] for all five keys.
        string filepath = Extern.GetFilePath (SaveFileName("Common"));
        
        if( Extern.GetFileExists(filepath) == false) {
            m_Data[HashItems.USER]      = "[]";
            m_Data[HashItems.AREAS]     = "[]";
            m_Data[HashItems.MAILBOX]   = "[]";
            m_Data[HashItems.POSTBOX]   = "[]";
            m_Data[HashItems.QUEST]     = "[]";
        }
        else {
            try {
                string FileString = Crypt.DecryptRJ256FromKey(Extern.LoadFile(filepath), Extern.SAVE_KEY, Extern.SAVE_IV);
                JSONNode root     = JSONNode.Parse(FileString);
                
                m_Data[HashItems.USER]     = root["USER"].Value;
                m_Data[HashItems.AREAS]    = root["AREA"].Value;
                m_Data[HashItems.MAILBOX]  = root["MAILBOX"].Value;
                m_Data[HashItems.POSTBOX]  = root["POSTBOX"].Value;
                m_Data[HashItems.QUEST]    = root["QUEST"].Value;
            }
            catch(System.Exception) {
                m_Data[HashItems.USER]     = "[]";
                m_Data[HashItems.AREAS]    = "[]";
                m_Data[HashItems.MAILBOX]  = "[]";
                m_Data[HashItems.POSTBOX]  = "[]";
                m_Data[HashItems.QUEST]   = "[]";
            }
        }
        
        // Hash for Client.
        m_Hash[HashItems.USER]    = Crypt.SHA1_HASH (m_Data[HashItems.USER]);
        m_Hash[HashItems.AREAS]   = Crypt.SHA1_HASH (m_Data[HashItems.AREAS]);
        m_Hash[HashItems.MAILBOX] = Crypt.SHA1_HASH (m_Data[HashItems.MAILBOX]);
        m_Hash[HashItems.POSTBOX] = Crypt.SHA1_HASH (m_Data[HashItems.POSTBOX]);
        m_Hash[HashItems.QUEST]   = Crypt.SHA1_HASH (m_Data[HashItems.QUEST]);
        
        // Syncing the server hashes to the local ones makes CompareHash(key) match right after a
        // load; CompareHash saves and restores the server hashes around its own call.
        m_HashFromServer[HashItems.USER]    = m_Hash[HashItems.USER];
        m_HashFromServer[HashItems.AREAS]   = m_Hash[HashItems.AREAS];
        m_HashFromServer[HashItems.MAILBOX] = m_Hash[HashItems.MAILBOX];
        m_HashFromServer[HashItems.POSTBOX] = m_Hash[HashItems.POSTBOX];
        m_HashFromServer[HashItems.QUEST]   = m_Hash[HashItems.QUEST];
    }

    // Save - File
    void DataSave() {
        // All five texts are written each time, so saving one key rewrites the whole common file.
        string filepath             = Extern.GetFilePath (SaveFileName("Common"));
        
        JSONClass root  = new JSONClass();

        root["USER"]    = m_Data[HashItems.USER];
        root["AREA"]    = m_Data[HashItems.AREAS];
        root["MAILBOX"] = m_Data[HashItems.MAILBOX];
        root["POSTBOX"] = m_Data[HashItems.POSTBOX];
        root["QUEST"]   = m_Data[HashItems.QUEST];

        Extern.SaveFile (filepath, Crypt.EncryptRJ256FromKey(root.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
    }

}
