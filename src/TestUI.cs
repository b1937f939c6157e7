/*
 * Provides an immediate-mode debug screen for sending any server command by hand. Init lists every
 * Cmds value and sizes three scroll areas from the screen height. Update reruns Init whenever the
 * camera's projected screen corners move, such as after a window resize. Clicking a command loads
 * its dummy fields from ModelManager into editable text boxes. SEND builds a Request from them in
 * MakePacket, and ResponsDone stores the reply text for the right-hand area.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class TestUI : MonoBehaviour {

	#region Public variables
	#endregion

	#region Private variables
	ModelManager m_Model;

	List<Cmds> m_Buttons = new List<Cmds>();
	Cmds m_Cmd;
	Dictionary<string,string> m_PacketData = new Dictionary<string, string>();
	List<string> m_PacketFields;

	Vector2 scrollCmdVector = Vector2.zero;
	float _BtnDefaultLeft = 5f;
	float _BtnDefaultTop = 5f;
	float _BtnWidth = 150f;
	float _BtnHeight = 30f;
	
	Vector2 scrollPacketVector = Vector2.zero;
	float _LabelLeft;
	float _LabelTop = 5f;
	float _LabelWidth = 150f;
	float _LabelHight = 30f;
	float _TextFieldWidth = 300f;

	Vector2 scrollResponseVector = Vector2.zero;

	string m_RecvData = string.Empty;

	GameObject MainCamera;
	Vector3 initialVectorBottomLeft;
	Vector3 initialVectorTopRight;
	Vector3 UpdatedVectorBottomLeft;
	Vector3 UpdatedVectorTopRight;


	Rect _ScrollCmdViewSize;
	Rect _ScrollCmdBodySize;
	
	Rect _ScrollPacketViewSize;
	Rect _ScrollPacketBodySize;

	Rect _ScrollResponseViewSize;
	Rect _ScrollResponseBodySize;



	#endregion
	
	#region MonoBehaviour methods
	void Start () {

		MainCamera = GameObject.Find("Main Camera");
		// The screen corners projected at depth 30 act as a reference. A later change in either
		// corner means the screen or camera changed.
		initialVectorBottomLeft = MainCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0, 30));
		initialVectorTopRight = MainCamera.GetComponent<Camera>().ScreenToWorldPoint (new Vector3(Screen.width, Screen.height, 30));

		m_Model = ModelManager.GetInstance();
		Init();
	}

	void Update()
	{
		UpdatedVectorBottomLeft = MainCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0, 30));
		UpdatedVectorTopRight = MainCamera.GetComponent<Camera>().ScreenToWorldPoint (new Vector3(Screen.width, Screen.height, 30));

		if(initialVectorBottomLeft != UpdatedVectorBottomLeft ||
		   initialVectorTopRight != UpdatedVectorTopRight) {
			initialVectorBottomLeft = UpdatedVectorBottomLeft;
			initialVectorTopRight = UpdatedVectorTopRight;
			Init();
		}
	}
	#endregion

	void Init()
	{
		m_Buttons = GetPacketList();
		
		_ScrollCmdViewSize = new Rect(10f,10f,200f,Screen.height-(20));
		// The content height fits every button: each row takes 35 units, plus 5 at the top, so 10
		// commands need 355.
		_ScrollCmdBodySize = new Rect(0f,0f,(_BtnWidth+10f),m_Buttons.Count*(_BtnHeight+_BtnDefaultTop) + _BtnDefaultTop);
		
		// Ends 70 units above the bottom, leaving room for the SEND button drawn at height minus
		// 50 with a height of 40.
		_ScrollPacketViewSize = new Rect(220f,10f,470f,Screen.height-(70));
		
		
		_ScrollResponseViewSize = new Rect(700f,10f,700f,Screen.height-20);
		_ScrollResponseBodySize = new Rect(700f,10f,700f,Screen.height-20);
	}

	#region Public methods
	public List<Cmds> GetPacketList()
	{
		List<Cmds> list = new List<Cmds>();
		
		foreach (var item in System.Enum.GetValues(typeof(Cmds)))
		{
			list.Add((Cmds)item);
		}
		
		return list;
	}
	#endregion
	
	void OnGUI()
	{
		scrollCmdVector = GUI.BeginScrollView(_ScrollCmdViewSize,scrollCmdVector,_ScrollCmdBodySize);
		
		for(int i=0;i<m_Buttons.Count;i++)
		{
			float top = (_BtnHeight+_BtnDefaultTop) * i;
			if(GUI.Button(new Rect(_BtnDefaultLeft, top, _BtnWidth, _BtnHeight),((int)m_Buttons[i]).ToString()+": "+m_Buttons[i].ToString()))
			{
				m_Cmd = m_Buttons[i];
				PreviewPacketData(m_Buttons[i]);
			}
		}
		GUI.EndScrollView();

		// The field editor and SEND button appear only after a command with at least one dummy
		// field has been chosen.
		if(m_PacketData.Count>0)
		{
			// packet data
			_ScrollPacketBodySize = new Rect(0f,0f,400f,(_LabelHight+_LabelTop)*m_PacketData.Count);
			scrollPacketVector = GUI.BeginScrollView(_ScrollPacketViewSize,scrollPacketVector,_ScrollPacketBodySize);
			
			int i = 0;
			// Iterates the key list captured in PreviewPacketData instead of the dictionary.
			// Assigning into m_PacketData while enumerating its own keys would throw.
			foreach(string key in m_PacketFields)
			{
				float top = (_LabelHight+_LabelTop)*i;
				GUI.Label(new Rect(_LabelLeft, top, _LabelWidth, _LabelHight),key);
				// GUI.TextField returns the current text each frame, and writing it back is what
				// keeps the user's edits.
				m_PacketData[key] = GUI.TextField(new Rect(_LabelLeft+_LabelWidth, top, _TextFieldWidth, _LabelHight),m_PacketData[key]);
				
				++i;
			}
			GUI.EndScrollView();
			
			if(GUI.Button(new Rect(220f, Screen.height-50,470, 40),"SEND"))
			{
				MakePacket();
			}
		}

		// response
		scrollResponseVector = GUI.BeginScrollView(_ScrollResponseViewSize,scrollResponseVector,_ScrollResponseBodySize);
		if(m_RecvData != string.Empty)
		{
			GUI.TextArea(_ScrollResponseBodySize,m_RecvData);
		}
		GUI.EndScrollView();

	}

	void PreviewPacketData(Cmds cmd)
	{
		m_PacketData = m_Model.GetPacketDummy(cmd);
		// The key list is copied once here, so the editor keeps the dictionary's key order from
		// the moment of selection.
		m_PacketFields = m_PacketData.Keys.ToList<string>();
	}

	void MakePacket()
	{
		Request request = new GameObject ("Request").AddComponent<Request> ();
		foreach (KeyValuePair<string,string> kvp in m_PacketData) {
			// Every field goes in as a string, in the dictionary's enumeration order, which also
			// sets the order of the hash input.
			request.JsonInsertString(kvp.Value,kvp.Key);
		}

		request.DoneFun = new DoneFunc(ResponsDone);
		// JsonAsk is called without force, so the request goes through Network.Push with force
		// false.
		request.JsonAsk(m_Cmd);
	}

	private void ResponsDone(JSONNode node,Errors error)
	{
		// The error code is not checked, so whatever reply node arrives is shown as text.
		m_RecvData = node.ToString();
	}

}
