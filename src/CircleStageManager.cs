/*
 * Runs the stage map scene. Start builds the background and shop, then starts a request chain.
 * Item info is fetched only when the local hash differs, then stage info under the same rule.
 * SetStageDefaultInfo then fixes the current and focus stages and calls LoadStage, which builds
 * the circle and checks tutorials. Any error response ends the chain, so the circle is never
 * built.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;


/// <summary>
/// Pairs an unlock kind with an id string. CircleObj uses the id as a prefab suffix or a stuff
/// name.
/// </summary>
public class StageOpen {
	
	public STAGE_OPEN_TYPE Type { get; set; }
	public string ID { get; set; }

	public StageOpen(STAGE_OPEN_TYPE type, string id) {
		Type = type;
		ID = id;
	}
}


public class CycleStageManager : MonoBehaviour {


	
	private int m_CurStage;
	private int m_FocusStage;

	private Sound m_StageBgm;

	private Dictionary<int, StageOpen> m_StageOpenDic = new Dictionary<int, StageOpen>();

	private Dictionary<string, GameObject> m_TileDic = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> m_ObjDic = new Dictionary<string, GameObject>();

	
	Dictionary<int, string> m_PictureDic = new Dictionary<int, string>();

	
	#region CycleStageManager, Start&Update
	// Use this for initialization
	void Awake () {
		Extern.UIRootChange_WebGl();
	}
	
	void Start () {

		LoadStageBg();

		SendItemInfoPacket();
		
		FacebookSDKManager.Instance.LogScene("Scene", "StageMap");

		m_StageBgm = Sound.Play(SND.INTOR_STAGE_SND, true);
	}
	
	void Update () {

	}
	#endregion


	#region [Function] Load
	void CheckTutorial()
	{
		// Tutorials exist only for area A_0003. Stage 1 triggers one while it has no stars, stage
		// 2 while slot T_3001 is at level 1, and stage 4 while price S_3007 is at level 1.
		if (GameExtern.GetPtr().AreaItem == AreaItems.A_0003)
		{		
			switch (m_CurStage)
			{
			case 1:
				if (ModelManager.GetInstance().GetStageModel().GetStage(1, AreaItems.A_0003).STAR <= 0)
					UITutorialManager.GetPtr().InitUITutorialManager("Stage_0", false);
				break;
			case 2:
				int slotLev = ModelManager.GetInstance().GetItemData().GetSlotLv("T_3001");
				if (slotLev == 1)
					UITutorialManager.GetPtr().InitUITutorialManager("Stage_1", false);
				break;
			case 4:
				int priceLev = ModelManager.GetInstance().GetItemData().GetPriceLv("S_3007");
				if (priceLev == 1)
					UITutorialManager.GetPtr().InitUITutorialManager("Stage_3", false);
				break;
			}
		}
	}

	void LoadStageBg()
	{
		 GameObject tex = Resources.Load("Prefabs/CircleStage/StageBg") as GameObject;
		 GameObject bg = (GameObject)GameObject.Instantiate(tex);
		 bg.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		
		
		// The shop prefab is chosen by the area string and placed at z -300.
		GameObject shopTex = Instantiate(Resources.Load("Prefabs/WorldObject/Shop_" + GameExtern.GetPtr().GetAreaString())) as GameObject;
		shopTex.transform.position = new Vector3(0.0f, 20.0f, -300.0f);
		SkeletonAnimation anim = shopTex.GetComponentInChildren<SkeletonAnimation>();
		anim.state.SetAnimation(0, "2_wait_0", true);
	}
	
	void LoadStage()
	{
		int stage_cnt = Extern.m_JsonParse.GetStageCount(GameExtern.GetPtr().AreaItem);
		
		CircleManager.GetPtr().InitCircleManager(stage_cnt, m_CurStage, m_FocusStage);

		CheckTutorial();
		
	}
	#endregion
	
	#region [Function] Packet
	void SendItemInfoPacket()
	{
		
		// A matching item hash skips the item request and goes straight to the stage step.
		if(LocalData.GetInstance().CompareHash(GameExtern.GetPtr().AreaItem, HashItems.ITEMS) == false)
		{
			ModelManager model = ModelManager.GetInstance();
			
			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(model.GetSessionKey(), "session_key");
			req.JsonInsertString(GameExtern.GetPtr().AreaItem.ToString(), "area_id");
			
			req.DoneFun = RecvItemInfoPacket;
			req.m_nCmd = Cmds.ITEM_INFO;
			
			VirtualServer.GetPtr().PushPacket(req);
		}
		else
		{
			SendStageInfoPacket();
		}
		
	}

	void RecvItemInfoPacket(JSONNode response, Errors error)
	{	

		switch(error)
		{
		case Errors.NO_ERROR:
			// Success continues the chain. Any other error stops it here.
			SendStageInfoPacket();
			break;
		default:
			break;
		}
	}
	
	
	void SendStageInfoPacket()
	{
		if(LocalData.GetInstance().CompareHash(GameExtern.GetPtr().AreaItem, HashItems.STAGES) == false)
		{
			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
			req.JsonInsertString(GameExtern.GetPtr().GetAreaString(), "area_id");
			
			req.DoneFun = RecvStageInfoPacket;
			req.m_nCmd = Cmds.STAGE_INFO;
			
			VirtualServer.GetPtr().PushPacket(req);
		}
		else
		{
			SetStageDefaultInfo(true);
		}
	}
	
	void SetStageDefaultInfo(bool local)
	{
		ModelManager model = ModelManager.GetInstance();
		
		// With cached data, the stage and item models are pointed at the area and item defaults
		// are filled from the clear stage before any stage is read.
		if(local == true)
		{
			model.GetStageModel().SelectArea(GameExtern.GetPtr().AreaItem);
			
			model.GetItemData().SetArea(GameExtern.GetPtr().AreaItem);
			model.GetItemData().SetDefault(GameExtern.GetPtr().AreaItem, model.GetStageModel().GetClearStage());
		}
			
		m_CurStage = model.GetStageModel().GetTryStage();
		
		int focus_stage = Config.GetPtr().GetFocusStage(GameExtern.GetPtr().AreaItem);
		
		// A nonzero saved focus wins, so focus 3 with current stage 5 focuses stage 3. A focus of
		// 0 falls back to the current stage.
		if (focus_stage != 0) {
			m_FocusStage = focus_stage;
		}
		else {
			m_FocusStage = m_CurStage;
		}
		
		GameExtern.GetPtr().SetAreaInfo(GameExtern.GetPtr().GetAreaString(), m_CurStage);
		

		
		Config.GetPtr().SaveConfig();

		LoadStage();
	}

	void RecvStageInfoPacket(JSONNode response, Errors error)
	{	

		switch(error)
		{
		case Errors.NO_ERROR:
			
			if (FacebookSDKManager.Instance.IsLogin())
			{
				FacebookFriend myFriend = FacebookSDKManager.Instance.GetFacebookMyInfo();
				if (myFriend != null) {
					// For a logged-in player with profile info, each returned stage score is
					// stored, the map is set to the clear stage, and the stages are refreshed.
					for(int i = 0; i < response["stage"].Count; i++)
					{
						int stage = response["stage"][i]["stage"].AsInt;
						int score =  response["stage"][i]["score"].AsInt;
						int star = response["stage"][i]["star"].AsInt;
						
						myFriend.SetScore(GameExtern.GetPtr().AreaItem, stage, score);
					}
					
					myFriend.SetMap(GameExtern.GetPtr().AreaItem, ModelManager.GetInstance().GetStageModel().GetClearStage());
					
					myFriend.UpdateStages(GameExtern.GetPtr().AreaItem);
				}
			}

			// Called with false, so the area selection and item defaults done for cached data are
			// skipped.
			SetStageDefaultInfo(false);
			break;
		default:
			break;
		}
	}
	#endregion

}
