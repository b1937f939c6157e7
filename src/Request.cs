/*
 * Carries one JSON request to the server and its decoded reply. Callers first add fields in order
 * with the JsonInsert methods, then call JsonAsk or JsonAskFriend. Both rebuild the JSON through
 * Generator, append a SHA1 hash of the field values, store the serialized text as the send buffer
 * and hand the object to Network. RecvData later decodes the reply, calls RecvFun and sets the
 * state to 2.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Request : MonoBehaviour, System.ICloneable {

	#region Public variables
	public Cmds m_nCmd;
	public bool m_Force;
	#endregion

	#region Private variables
	int m_nState;						/// 0 : new 1 : mining 2 : done
	string m_szSendBuf;				/// 보낼데이터 버퍼
	string m_szRecvBuf;				/// 받은 데이터
	public List<string> m_szHash;	/// 패킷 해쉬
	public DeleFunc RecvFun;				/// 결과연산 함수포인터
	public DoneFunc DoneFun;				/// 결과연산 함수포인터

	JSONNode m_Json;
	JSONNode m_RecvJson;
	
	public Dictionary<string,string> m_DataDic = new Dictionary<string, string>();
	public List<string> m_Keys = new List<string>();
	#endregion

	#region MonoBehaviour methods
	void Awake() {
		m_szSendBuf = null;
		m_szRecvBuf = null;
		m_szHash = new List<string>();
		Encoding = EncodingType.Base64;
		
		// The object survives scene loads, so a pending reply still finds its receiver.
		DontDestroyOnLoad(gameObject);
	}
	#endregion
	
	#region Public methods
	public object Clone()
	{
		Request clone = new GameObject("RequestClone").AddComponent<Request>();
		clone.m_nCmd = m_nCmd;
		clone.m_Force = m_Force;
		clone.m_nState = m_nState;
		clone.m_szSendBuf = m_szSendBuf;
		clone.m_szRecvBuf = m_szRecvBuf;
		// The clone receives the same dictionary, key list and hash list objects, so additions
		// through either instance are visible in both.
		clone.m_DataDic = m_DataDic;
		clone.m_szHash = m_szHash;
		clone.RecvFun = RecvFun;
		clone.DoneFun = DoneFun;
		clone.m_Json = m_Json;
		clone.m_RecvJson = m_RecvJson;
		clone.m_Keys = m_Keys;

		return clone;

	}
	
	public void RemoveRequest()
	{
		try{
			Destroy(gameObject);
		}
		catch(System.Exception)
		{

		}
	}
	public EncodingType Encoding{ get; set;}
	public string URL{ get; set;}
	public string GetSendBuf() {	return m_szSendBuf;}
	public JSONNode GetRecvBuf() {	return m_RecvJson;}
	
	public void SetState(int state) {	m_nState = state; }
	public int GetState() {	return m_nState; }


	public void JsonInsertInt(int nValue,string key) { 
		// Add throws on a duplicate key. m_Keys keeps insertion order, which fixes the field order
		// in both the JSON and the hash input.
		m_DataDic.Add(key,nValue.ToString());
		m_Keys.Add(key);
	}
	
	public void JsonInsertFloat(float fValue,string key) { 
		m_DataDic.Add(key,fValue.ToString());
		m_Keys.Add(key);
	}
	
	public void JsonInsertDouble(double dValue,string key) { 
		m_DataDic.Add(key,dValue.ToString());
		m_Keys.Add(key);
	}
	
	public void JsonInsertString(string szValue,string key) { 
		m_DataDic.Add(key,szValue);
		m_Keys.Add(key);
	}

	public void Generator()
	{
		m_Json = new JSONClass();
		m_szHash.Clear();
		foreach(var key in m_Keys){
			m_Json.Add(key,m_DataDic[key]);
			m_szHash.Add(m_DataDic[key]);
		}


	}

	public void ChangeKey(string key)
	{
		// Only the stored value changes. The JSON and hash are rebuilt from m_DataDic on the next
		// JsonAsk, so the new key takes effect there.
		m_DataDic["session_key"] = key;



	}
	
	public void JsonAsk()
	{
		// Shows the loading indicator, which RecvData removes when the reply arrives.
		Network.GetPtr().Loading();
		Generator();
		
		m_nState = 0;
		
		var model = ModelManager.GetInstance();
		
		URL = model.GetServerPath(m_nCmd);
		Encoding = model.GetEncoding(m_nCmd);
		RecvFun = model.ParseReponse;
		
		// make hash
		string str = string.Join("|",m_szHash.ToArray());
		// The hash input is the field values alone, in insertion order, joined by "|". Fields with
		// values a then b hash the string "a|b".
		string hash = Crypt.SHA1_HASH(str);
		
		// Added after Generator, so the hash is never part of its own input and is rebuilt on
		// every send.
		m_Json["hash"] = hash;

		
		m_szSendBuf = m_Json.ToString();

		Network.GetPtr().Push(this, m_Force);

	}
	
	public void JsonAsk(Cmds nCmd, bool force = false)
	{
		m_nCmd = nCmd;
		m_Force = force;
		JsonAsk();
	}
	
	public void JsonAskFriend(Cmds nCmd)
	{
		m_nCmd = nCmd;
		// Builds the request the same way as JsonAsk but skips the loading indicator and force
		// flag, and queues through PushFriend instead.
		Generator();
		
		m_nState = 0;

		var model = ModelManager.GetInstance();
		
		URL = model.GetServerPath(m_nCmd);
		Encoding = model.GetEncoding(m_nCmd);
		RecvFun = model.ParseReponse;
		
		// make hash
		string str = string.Join("|",m_szHash.ToArray());
		string hash = Crypt.SHA1_HASH(str);
		
		m_Json["hash"] = hash;
		
		
		m_szSendBuf = m_Json.ToString();
		
		Network.GetPtr().PushFriend(this);
		
	}
	
	public void RecvData(string str)
	{
		Network.GetPtr().DeleteLoading();
		// State 4 always decodes as Base64 whatever Encoding says. Other states use the encoding
		// chosen for the command in JsonAsk.
		if(m_nState == 4)
		{
			m_szRecvBuf = Crypt.DecodeFrom64(str);
			m_RecvJson = JSONNode.Parse(m_szRecvBuf);
		}
		else
		{
		switch(Encoding)
		{
		case EncodingType.Base64:
			m_szRecvBuf = Crypt.DecodeFrom64(str);
			m_RecvJson = JSONNode.Parse(m_szRecvBuf);
			break;
		case EncodingType.Rijndael:
			m_szRecvBuf = Crypt.DecryptRJ256(str);
			m_RecvJson = JSONNode.Parse(m_szRecvBuf);
			break;
		}
		}
		// The reply handler runs before the state becomes 2, so during the handler GetState still
		// returns the earlier value.
		RecvFun(this);
		SetState(2);
	}
	#endregion
}
