/*
 * Builds the world map scene and hands out shared lookups to the objects placed in it.
 * InitWorldObjectManager runs the setup in a fixed order: it requests the mail state, loads the
 * walkable tiles, fills the star icon table, chooses which guest characters appear, loads their
 * prefabs, then spawns shops, decorations and characters and starts the background sound. After
 * setup, wandering characters claim and release tiles through GetStartTile, GetMoveTile and
 * GetWorldPos, and shops read their icon positions from GetWorldStarPos. Other callers reach the
 * single instance through GetPtr and use the public methods to update characters, shops, the
 * bench, sound and the tutorial.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldObjectManager : MonoBehaviour {

	/// <summary>
	/// Strict upper bound, in world units, on the distance between a position and a tile for
	/// GetMoveTile to offer that tile.
	/// </summary>
	private const int TILE_RADIUS = 250;
	/// <summary>
	/// Cap on the number of guest characters SetWorldChar places; characters with a quest count
	/// toward it first.
	/// </summary>
	private const int MAX_WORLD_CHAR = 12;

	private FacebookBench m_Bench = null;
	private WorldPost m_Post = null;
	private LuckMan m_LuckMan = null;

	private Sound m_WorldBgm = null;

	/// <summary>
	/// Shops keyed by area, filled by CreateWorldShop and looked up by AreaBuy.
	/// </summary>
	private Dictionary<AreaItems, WorldShop> m_WorldShopDic = new Dictionary<AreaItems, WorldShop>();
	private Dictionary<AreaItems, Vector3> m_WorldStarPosDic = new Dictionary<AreaItems, Vector3>();
	private List<WorldTile> m_WorldTileList = new List<WorldTile>();

	private Dictionary<GuestItems, GameObject> m_WorldCharPrefabsDic = new Dictionary<GuestItems, GameObject>();
	/// <summary>
	/// Guests chosen to appear on the map, mapped to their quest status; LoadWorldChar and the
	/// spawn loop in InitWorldObjectManager both iterate it.
	/// </summary>
	private Dictionary<GuestItems, GuestQuestStatus> m_QuestCharDic = new Dictionary<GuestItems, GuestQuestStatus>();
	/// <summary>
	/// Spawned characters by guest id; CompleteQuestIcon and DeleteWorldChar index it directly, so
	/// the id must already be present.
	/// </summary>
	private Dictionary<GuestItems, WorldChar> m_WorldCharDic = new Dictionary<GuestItems, WorldChar>();

	#region Instance
	static WorldObjectManager m_Ptr = null;
	/// <summary>
	/// Returns the manager already in the scene if one exists, otherwise creates a GameObject that
	/// carries a new one, and caches the result for later calls.
	/// </summary>
	public static WorldObjectManager GetPtr()
	{
		if (m_Ptr == null) 
		{
			m_Ptr = FindObjectOfType(typeof(WorldObjectManager)) as WorldObjectManager;
			if (m_Ptr == null)
			{
				GameObject obj = new GameObject ("WorldObjectManager");
				m_Ptr = obj.AddComponent(typeof(WorldObjectManager)) as WorldObjectManager;
			}
		}
		
		return m_Ptr;
	}
	#endregion
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	public void PauseSound()
	{
		if (m_WorldBgm) 
		{
			m_WorldBgm.Pause();
		}
	}

	/// <summary>
	/// Resumes the paused map sound when a handle exists; with no handle it starts the world map
	/// sound afresh and keeps the new handle.
	/// </summary>
	public void ResumeSound()
	{
		if (m_WorldBgm) 
		{
			m_WorldBgm.Resume();
		} 
		else 
		{
			m_WorldBgm = Sound.Play(SND.WORLD_MAP_SND, true);
		}
	}

	public void InitWorldObjectManager()
	{
		// Send Post Mail Packet
		SendPostMailPacket();

		// Set World Tile
		SetWorldTile();
		// Set World Star Position
		SetWorldStarPos();
		// Must run before LoadWorldChar, which loads prefabs only for the guests this step puts
		// into m_QuestCharDic.
		SetWorldChar();

		// Load World Char;
		LoadWorldChar();

		// Create Shops
		foreach ( AreaItems item in GameExtern.GetPtr().ThemaSeq )
		{
			// The star count passed here decides the shop's starting state in
			// WorldShop.InitWorldShop, where 0 or more means bought.
			CreateWorldShop(item, ModelManager.GetInstance().GetStageModel().GetAreaStars(item));
		}

		// Create Signs
		CreateNeonSign();
		CreateSign();
		CreateTrafficLight();
		CreateTv();
		CreateFacebookBench();
		CreatePost();
		CreateLuckBall();
		CreateDog();

		// CreateWorldChar reads from the prefab cache filled by LoadWorldChar, so this loop has to
		// come after that call.
		foreach (KeyValuePair<GuestItems, GuestQuestStatus> pair in m_QuestCharDic) 
		{
			CreateWorldChar(pair.Key, pair.Value);
		}

		m_WorldBgm = Sound.Play(SND.WORLD_MAP_SND, true);
	}

	// World Character
	void SetWorldChar()
	{
		// Guests with unfinished quests are added first, then guests with completed quests;
		// Dictionary.Add throws on a repeated key, so each of these quests has to map to a
		// different guest.
		List<GuestQuestStruct> lstQuest = ModelManager.GetInstance ().GetGuestQuestManager().GetQuests(GuestQuestStatus.NotEnought);
		for (int i = 0; i < lstQuest.Count; ++i)
		{
			// Add World Character
			GuestItems id = JsonParse.GetInstance().GetGuestByQuestID(lstQuest[i].ID);
			m_QuestCharDic.Add(id, lstQuest[i].Status);
		}

		lstQuest = ModelManager.GetInstance ().GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete);
		for (int i = 0; i < lstQuest.Count; ++i)
		{
			// Add World Character
			GuestItems id = JsonParse.GetInstance().GetGuestByQuestID(lstQuest[i].ID);
			m_QuestCharDic.Add(id, lstQuest[i].Status);
		}
		
		List<GuestItems> lstChar = new List<GuestItems>();
		lstChar.Add (GuestItems.C_0001);
		lstChar.Add (GuestItems.C_0002);
		lstChar.Add (GuestItems.C_0003);
		lstChar.Add (GuestItems.C_0004);
		lstChar.Add (GuestItems.C_0005);
		lstChar.Add (GuestItems.C_0006);
		lstChar.Add (GuestItems.C_0007);

	
		// Fill no quest character
		int nMaxCount = MAX_WORLD_CHAR - m_QuestCharDic.Count;
		
		// Draws random candidates without replacement. Candidates that already have a quest are
		// removed without using a slot. Example: 3 quest guests leave 9 slots, but only 7
		// candidates exist, so the loop stops once the list is empty.
		while ( nMaxCount > 0 && lstChar.Count > 0) 
		{
			int idx = UnityEngine.Random.Range(0, lstChar.Count);

			GuestItems id = lstChar[idx];
			lstChar.Remove(id);

			if (m_QuestCharDic.ContainsKey(id))
			{
				continue;
			}

			m_QuestCharDic.Add(id, GuestQuestStatus.NoQuest);
			nMaxCount--;
		}
	}

	/// <summary>
	/// Spawns from the cached prefab. The id must have been loaded by LoadWorldChar, or the
	/// dictionary lookup throws.
	/// </summary>
	void CreateWorldChar (GuestItems id, GuestQuestStatus status)
	{
		GameObject prefab = m_WorldCharPrefabsDic [id];
		GameObject newchar = UnityEngine.Object.Instantiate (prefab);
		WorldChar storyObj = newchar.AddComponent<WorldChar>();
		storyObj.InitWorldChar (id, status);

		m_WorldCharDic.Add (id, storyObj);
	}

	/// <summary>
	/// Loads the prefab straight from Resources rather than from the cache, so it works for guests
	/// chosen after setup; an id already in m_WorldCharDic makes Add throw.
	/// </summary>
	public void AddWorldChar (GuestItems id, GuestQuestStatus status)
	{
		GameObject prefab = Resources.Load ("Prefabs/WorldChar/World_" + id.ToString()) as GameObject;
		GameObject newchar = UnityEngine.Object.Instantiate (prefab);
		WorldChar storyObj = newchar.AddComponent<WorldChar>();
		storyObj.InitWorldChar (id, status);
		
		m_WorldCharDic.Add (id, storyObj);
	}

	public void CompleteQuestIcon (GuestItems id)
	{
		m_WorldCharDic[id].SetQuestIconMotion( QUEST_ICON_MOTION.COMPLETE);
	}

	/// <summary>
	/// Lets the character remove itself first, then drops its entry, so later lookups by this id
	/// fail.
	/// </summary>
	public void DeleteWorldChar (GuestItems id)
	{
		// Delete Char
		m_WorldCharDic[id].DeleteChar ();

		// Remove Char
		m_WorldCharDic.Remove (id);
	}

	/// <summary>
	/// Caches one prefab per chosen guest, loaded from the resource path built from the guest id.
	/// </summary>
	void LoadWorldChar ()
	{
		foreach (KeyValuePair<GuestItems, GuestQuestStatus> pair in m_QuestCharDic) 
		{
			// Make Resouces String
			string strPrefab = "Prefabs/WorldChar/World_" + pair.Key.ToString();
			// Load Prefabs
			GameObject prefab = Resources.Load(strPrefab) as GameObject;
			// Save Prefabs
			m_WorldCharPrefabsDic.Add(pair.Key, prefab);
		}
	}

	// World Tile
	void SetWorldTile()
	{
		// The tile data is an encrypted text asset. It is decrypted with the save key and IV, then
		// parsed as a JSON array whose entries hold a pos object with x, y and z.
		TextAsset text = (TextAsset)Resources.Load ("Data/WorldCharPos");
		string strJson = Crypt.DecryptRJ256FromKey(text.ToString (), Extern.SAVE_KEY, Extern.SAVE_IV);
		SimpleJSON.JSONNode jsonNode = SimpleJSON.JSONNode.Parse (strJson);
		for (int i = 0; i < jsonNode.Count; ++i) 
		{
			Vector3 pos = new Vector3(jsonNode[i]["pos"]["x"].AsFloat, jsonNode[i]["pos"]["y"].AsFloat, jsonNode[i]["pos"]["z"].AsFloat);
			// Each tile starts in the state that GetEmpty reports as true, so every loaded tile
			// can be chosen.
			WorldTile tile = new WorldTile(pos, true);
			m_WorldTileList.Add(tile);
		}
	}

	/// <summary>
	/// Picks random indices until one lands on an empty tile. It only returns the index;
	/// GetWorldPos is what marks the tile as taken.
	/// </summary>
	public int GetStartTile()
	{
		int nIdx = 0;
		while (true)
		{
			int idx = UnityEngine.Random.Range(0, m_WorldTileList.Count);
			if ( m_WorldTileList[idx].GetEmpty() )
			{
				nIdx = idx;
				break;
			}
		}
		return nIdx;
	}

	/// <summary>
	/// Offers every empty tile closer than TILE_RADIUS to pos. Example: a tile 240 units away
	/// qualifies and one 250 units away does not. Returns -1 when none qualify, and curIdx then
	/// stays as it was.
	/// </summary>
	public int GetMoveTile(int curIdx, Vector3 pos)
	{
		// Save Availible Position Index
		List<int> available = new List<int> ();
		
		// Find Availible Character
		for (int i = 0; i < m_WorldTileList.Count; ++i)
		{
			if (!m_WorldTileList[i].GetEmpty()) continue;
			
			if (Vector3.Distance(pos, m_WorldTileList[i].GetPos()) < TILE_RADIUS )
			{
				available.Add(i);
			}
		}
		
		// Stop Move (No Tile)
		if (available.Count <= 0)
		{
			return -1;
		}
		
		// Random Move
		int nRandIndex = UnityEngine.Random.Range(0, available.Count);
		// The caller's current tile is freed only when a move is returned; the chosen tile stays
		// empty until the caller passes it to GetWorldPos.
		m_WorldTileList[curIdx].SetEmpty(true);
		return available[nRandIndex];
	}

	public Vector3 GetWorldPos (int idx)
	{
		// Fetching a position also claims the tile, so other characters skip it until GetMoveTile
		// frees it again.
		m_WorldTileList [idx].SetEmpty (false);
		return m_WorldTileList [idx].GetPos ();
	}

	// World Star (Icon) Position
	void SetWorldStarPos()
	{
		// Local offsets for each area's star icon, relative to its shop; WorldShop.CreateIcon
		// applies them as localPosition.
		m_WorldStarPosDic.Add (AreaItems.A_0003, new Vector3 (39.0f, 282.0f, -1.0f));
		m_WorldStarPosDic.Add (AreaItems.A_0004, new Vector3 (-14.0f, 260.0f, -1.0f));
		m_WorldStarPosDic.Add (AreaItems.A_0001, new Vector3 (-58.0f, 248.0f, -1.0f));
		m_WorldStarPosDic.Add (AreaItems.A_0002, new Vector3 (11.0f, 237.0f, -1.0f));
	}

	/// <summary>
	/// Areas missing from the table get Vector3.zero, which places the icon at the shop's own
	/// origin.
	/// </summary>
	public Vector3 GetWorldStarPos(AreaItems area)
	{
		if (m_WorldStarPosDic.ContainsKey (area)) 
		{
			return m_WorldStarPosDic[area];
		}
		return Vector3.zero;
	}

	// World Shop
	void CreateWorldShop (AreaItems item, int star)
	{
		// The prefab name is built from the area id, so each area in ThemaSeq needs a matching
		// Shop_ resource.
		GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/Shop_" + item.ToString())) as GameObject;
		WorldShop shop = prefab.AddComponent<WorldShop>();
		shop.InitWorldShop (item, star);
		
		m_WorldShopDic.Add (item, shop);
	}

	public void AreaBuy(AreaItems item)
	{
		if ( m_WorldShopDic.ContainsKey(item) )
		{
			m_WorldShopDic[item].BuyShop();
		}
	}

	// NeonSign
	void CreateNeonSign()
	{
		// Spawns two neon signs from prefabs NeonSign_0 and NeonSign_1 and passes each its index.
		for (int i = 0; i < 2; ++i) 
		{
			GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/NeonSign_" + i)) as GameObject;
			NeonSign sign = prefab.AddComponent<NeonSign>();
			sign.InitNeonSign (i);
		}
	}

	// Sign
	void CreateSign()
	{
		// Spawns four signs, Sign_0 to Sign_3, and passes each its index.
		for (int i = 0; i < 4; ++i) 
		{
			GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/Sign_" + i)) as GameObject;
			Sign sign = prefab.AddComponent<Sign>();
			sign.InitSign (i);
		}

	}

	// FacebookBench
	void CreateFacebookBench()
	{
		GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/FaceBookBench")) as GameObject;
		m_Bench = prefab.AddComponent<FacebookBench>();
		m_Bench.InitFacebookBench ();
	}

	/// <summary>
	/// Depends on CreateFacebookBench having run, since m_Bench is null until then.
	/// </summary>
	public void ChangeFacebookBenchMotion(BENCH_MOTION motion)
	{
		m_Bench.SetFacebookBenchMotion (motion);
	}

	// WorldPost
	void CreatePost()
	{
		string strPrefab = "Prefabs/WorldObject/Post";
		
		GameObject prefab = Resources.Load (strPrefab) as GameObject;
		var obj = UnityEngine.Object.Instantiate (prefab);
		m_Post = obj.AddComponent<WorldPost>();
		m_Post.InitWorldPost ();
	}


	// LuckBall
	void CreateLuckBall()
	{
		GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/LuckBall")) as GameObject;
		m_LuckMan = prefab.AddComponent<LuckMan>();
		m_LuckMan.InitLuckMan ();
	}


	// Dog
	void CreateDog()
	{
		GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/Dog")) as GameObject;
		Dog dog = prefab.AddComponent<Dog>();
		dog.InitDog ();
	}

	// TrafficLight
	void CreateTrafficLight()
	{
		GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/TrafficLight")) as GameObject;
		TrafficLight pTrafficLight = prefab.AddComponent<TrafficLight>();
		pTrafficLight.InitTrafficLight ();
	}

	// Tv
	void CreateTv()
	{
		GameObject prefab = Instantiate( Resources.Load("Prefabs/WorldObject/Tv")) as GameObject;
		Tv pTv = prefab.AddComponent<Tv>();
		pTv.InitTv ();
	}

	// Tutorial
	public bool CheckTutorial()
	{
		// If area A_0003 already has any stars, no tutorial is shown. Otherwise the world tutorial
		// starts only when stage 1 of that area has no stars yet, and true reports that it
		// started.
		if (ModelManager.GetInstance ().GetStageModel().GetAreaStars(AreaItems.A_0003) > 0)
		{
			return false;
		}

		if (ModelManager.GetInstance().GetStageModel().GetStage(1, AreaItems.A_0003).STAR <= 0)
		{
			UITutorialManager.GetPtr().InitUITutorialManager("World", false);

			return true;
		}
		return false;
	}

	// Send Post Mail Packet
	public void SendPostMailPacket()
	{
		// The request carries only the session key; its reply goes to RecvPostMailPacket.
		GameObject obj = new GameObject( "Request");
		Request req = obj.AddComponent<Request>();
		req.JsonInsertString (ModelManager.GetInstance().GetSessionKey(), "session_key");
		req.DoneFun = new DoneFunc(this.RecvPostMailPacket);
		req.m_nCmd = Cmds.POST_MAIL;
		VirtualServer.GetPtr().PushPacket(req);
	}

	// Recv Post Mail Packet
	private void RecvPostMailPacket(SimpleJSON.JSONNode response, Errors error)
	{
		// Refreshes the post box animation, which switches between the new-mail and plain wait
		// loops according to the mail manager.
		m_Post.ChangePostMotion ();
	}
}
