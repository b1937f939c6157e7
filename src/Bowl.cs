/*
 * Holds one bowl on a shop table: a recipe that accepts ingredients dropped onto it, the goods
 * that recipe yields, and the bowl's sprite, layer, particle and scale state. One of four InitBowl
 * overloads sets it up and records the scale that Selected enlarges and Collision and UnSelected
 * restore. The trigger callbacks pass matching overlaps to GameManager, and Collision then feeds
 * the dropped object to the recipe. Combine bowls stack layer sprites, while other bowls run the
 * coffee or sushi completion for the current area. ShakeBowl rocks an object three times with
 * shrinking amplitude.
 */
using System.Collections.Generic;
using UnityEngine;



public class Bowl : MonoBehaviour
{

	public TABLE_TYPE m_TableType;
	public int m_TableID;
	public BowlItems m_ID;
	tk2dSprite m_Spr;

	public GoodsRecipe m_MakeRecipe;
	public GoodsItems m_CompleteGoods;

	public int m_Lv;
	public string m_Image;

	ModelManager m_Model;
	
	/// <summary>
	/// Baseline scale taken at the end of every InitBowl. Selected enlarges the bowl from the
	/// current scale, and Collision and UnSelected snap it back to this value.
	/// </summary>
	Vector3 m_OrgScale = Vector3.zero;

	EllipsoidParticleEmitter m_Particle;
	/// <summary>
	/// Accepted ingredients in the order they arrived. Only AddStuff and the Combine branch of
	/// Collision append to it, and ChangeBowlImage rebuilds every layer from the whole list.
	/// </summary>
	List<StuffInfo> m_InputStuffInfo = new List<StuffInfo>();
	/// <summary>
	/// Chooses Collision's path: Combine stacks layers, while any other value hands the stuff to
	/// the area's completion method.
	/// </summary>
	GoodsType m_GoodsType;
	
	/// <summary>
	/// Make-animation instance, alive from MakeSushi until EndSushiMakeMotion destroys it.
	/// </summary>
	GameObject m_MakeSushiObj;

	
	
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	/// <summary>
	/// Sets up an empty bowl with id None and the particle on. It assigns no recipe, so
	/// OnTriggerEnter2D's null check keeps stuff from being forwarded to this bowl.
	/// </summary>
	public void InitBowl(Vector3 pos, Vector3 scale)
	{
		m_GoodsType = GoodsType.None;
		m_Model = ModelManager.GetInstance();
		
		m_ID = BowlItems.None;
		
		m_Spr = gameObject.GetComponent<tk2dSprite>();
		
		// m_ID was just reset, so the level is looked up under the name of BowlItems.None.
		m_Lv = m_Model.GetItemData().GetPriceLv(m_ID.ToString());
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		
		m_OrgScale = gameObject.transform.localScale;
		
		gameObject.name = "B_ITEM";
		
		m_Particle = gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
		if (m_Particle != null) {
			m_Particle.enabled = true;
		}
		
		m_CompleteGoods = GoodsItems.None;
	}
	

	/// <summary>
	/// Loads the recipe for the None bowl at its level and offers it the given stuff. When the
	/// recipe accepts it, m_CompleteGoods takes the recipe's result; otherwise it is None. The
	/// stuff is not stored in m_InputStuffInfo, so ChangeBowlImage will not count it.
	/// </summary>
	public void InitBowl(StuffInfo s_info, TABLE_TYPE table_type, int table_id, Vector3 pos, Vector3 scale, string formatter)
	{
		
		m_GoodsType = GoodsType.None;
		m_Model = ModelManager.GetInstance();
		
		m_ID = BowlItems.None;
		
		m_TableID = table_id;
		m_TableType = table_type;
		
		m_Spr = gameObject.GetComponent<tk2dSprite>();
		
		m_Lv = m_Model.GetItemData().GetPriceLv(m_ID.ToString());
		
		m_Image = s_info.Image;
		
		BowlInfo binfo = new BowlInfo(Extern.m_JsonParse.GetItemInfo(m_ID, m_Lv));
		
		
		m_MakeRecipe = Extern.m_JsonParse.GetRecipe(binfo);
		
		if ( m_MakeRecipe.AddStuff(s_info) ) {
			m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
		}
		else {
			m_CompleteGoods = GoodsItems.None;
		}
		
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		
		m_OrgScale = gameObject.transform.localScale;
		
		gameObject.name = "B_0000";
		
		m_Particle = gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
		
		if (m_Particle != null) {
			m_Particle.enabled = true;
		}
		
		// The sprite name joins the stuff ID's enum name, its image string and the suffix. For
		// example, S_0001, "Cup" and "_0" give "S_0001Cup_0".
		string log = string.Format("{0}{1}{2}", s_info.ID, s_info.Image, formatter);
		m_Spr.SetSprite(log);
	}
	



	/// <summary>
	/// Sets up a finished-goods bowl named by id, loads its recipe at the stored price level, and
	/// keeps the particle off.
	/// </summary>
	public void InitBowl(string id, TABLE_TYPE table_type, int table_id, Vector3 pos, Vector3 scale)
	{
		
		m_GoodsType = GoodsType.Completion;
		m_Model = ModelManager.GetInstance();
		
		// Enum.Parse throws when id is not an exact BowlItems name, so every later step depends on
		// a valid id.
		m_ID = (BowlItems)System.Enum.Parse(typeof(BowlItems), id);
		
		m_TableID = table_id;
		m_TableType = table_type;
		
		m_Spr = gameObject.GetComponent<tk2dSprite>();
		
		m_Lv = m_Model.GetItemData().GetPriceLv(id);
				
		BowlInfo binfo = new BowlInfo(Extern.m_JsonParse.GetItemInfo(m_ID, m_Lv));
		
		m_MakeRecipe = Extern.m_JsonParse.GetRecipe(binfo);
		
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		
		m_OrgScale = gameObject.transform.localScale;
		
		gameObject.name = id;
		
		m_Particle = gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
		
		if (m_Particle) {
			m_Particle.enabled = false;
		}
	}	
	
	/// <summary>
	/// Same setup, but the caller picks the goods type. m_Spr is not fetched here, so it keeps
	/// whatever value it held before.
	/// </summary>
	public void InitBowl(string id, TABLE_TYPE table_type, int table_id, Vector3 pos, Vector3 scale, GoodsType type)
	{
		
		m_GoodsType = type;
		m_Model = ModelManager.GetInstance();
		
		m_ID = (BowlItems)System.Enum.Parse(typeof(BowlItems), id);
		
		m_TableID = table_id;
		m_TableType = table_type;
		
		m_Lv = m_Model.GetItemData().GetPriceLv(id);
		
		BowlInfo binfo = new BowlInfo(Extern.m_JsonParse.GetItemInfo(m_ID, m_Lv));

		m_MakeRecipe = Extern.m_JsonParse.GetRecipe(binfo);
		
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		
		m_OrgScale = gameObject.transform.localScale;
		
		gameObject.name = id;
		
		// Every child sprite whose name contains "Layer_" starts hidden. ChangeBowlImage reveals
		// the ones that match the ingredients added later.
		tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();
		
		foreach (tk2dSprite item in sprs) {
			if(item.name.Contains("Layer_")) {
				item.GetComponent<MeshRenderer>().enabled = false;
			}
		}
		
		m_Particle = gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
		
		if (m_Particle) {
			m_Particle.enabled = false;
		}
	}	
	
    public void ClearTable() 
    {
        // A bowl not placed on a table has nothing to clear. Otherwise the shop object receives
        // SetEmptyTable with this bowl as its argument.
        if (m_TableType == TABLE_TYPE.NONE) return;

        ThemeManager.GetPtr().m_ObjShop.SendMessage("SetEmptyTable", this);
    }

	public void AddStuff(StuffInfo stuff)
	{
		// A rejected ingredient leaves m_CompleteGoods and the input list untouched. No sprite is
		// changed here, even on success.
		if ( !m_MakeRecipe.AddStuff(stuff) ) {
			return;
		}
		
		m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
		
		m_InputStuffInfo.Add(stuff);
		

	}
	
	/// <summary>
	/// Returns the ID of the accepted ingredient, or None when nothing was accepted.
	/// </summary>
	public StuffItems Collision(GameObject obj)
	{
		StuffItems stuff_id = StuffItems.None;
		// The scale is restored before any check, so even a rejected drop removes the selection
		// enlargement.
		gameObject.transform.localScale = m_OrgScale;
		
		if (m_GoodsType == GoodsType.Combine)
		{
			if (obj.name.Contains("S_"))
			{
				Stuff stuff = obj.GetComponent<Stuff>();
				
				if ( !m_MakeRecipe.AddStuff(stuff.m_StuffInfo) ) {
					return StuffItems.None;
				}
				
				m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
				m_InputStuffInfo.Add(stuff.m_StuffInfo);

				ChangeBowlImage();
				
				stuff_id = stuff.m_StuffInfo.ID;
			}
			
			// This is a separate if rather than an else, so a name containing both "S_" and "M_"
			// is offered to the recipe twice.
			if (obj.name.Contains("M_"))
			{
				PastaPan pan = obj.GetComponent<PastaPan>();
				
				if ( !m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) ) {
					return StuffItems.None;
				}
				
				m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
				m_InputStuffInfo.Add(pan.GetCompleteStuff());
				
				ChangeBowlImage();
				
				stuff_id = pan.GetCompleteStuff().ID;
			}
		}
		else
		{
			// For non-Combine bowls only "S_" objects count. Areas other than A_0001 and A_0004
			// match no case and return None with nothing changed.
			if (obj.name.Contains("S_"))
			{
				Stuff stuff = obj.GetComponent<Stuff>();
				
				switch (GameExtern.GetPtr().AreaItem) {
					case AreaItems.A_0001:
					stuff_id = CoffeeShopCompletion(stuff);
					break;
					case AreaItems.A_0004:
					stuff_id = SushiShopCompletion(stuff);
					break;
				}
				
				return stuff_id;
			}
		}
		
		return stuff_id;
	}
	
	/// <summary>
	/// Once the recipe accepts the stuff, the particle follows the recipe's effect. With no effect
	/// it is disabled and parked at z -1000; any other effect enables it. The bowl sprite is then
	/// set straight to the recipe's BowlImage.
	/// </summary>
	StuffItems CoffeeShopCompletion(Stuff stuff)
	{
		if ( !m_MakeRecipe.AddStuff(stuff.m_StuffInfo) ) {
			return StuffItems.None;
		}
		
		m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
		
		FX_Effect effect = m_MakeRecipe.Effect;
		
		if (m_Particle) {
			if (effect == FX_Effect.None) {
				m_Particle.enabled = false;
				m_Particle.transform.position = new Vector3(0.0f, 0.0f, -1000.0f);
			}
			else {
				m_Particle.enabled = true;
			}
			
		}
		
		m_Spr.SetSprite(m_MakeRecipe.BowlImage);
		
			
		return stuff.m_StuffInfo.ID;
	}
	
	/// <summary>
	/// Resets the tint to white. When the recipe now names finished goods, the bowl shows the goods
	/// image, hides itself and plays MakeSushi. Otherwise it shows the intermediate product image.
	/// </summary>
	StuffItems SushiShopCompletion(Stuff stuff)
	{
		if ( !m_MakeRecipe.AddStuff(stuff.m_StuffInfo) ) {
			return StuffItems.None;
		}
		
		m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
		
		m_Spr.color = Color.white;

		if (m_CompleteGoods != GoodsItems.None) {
			
			string image = GameExtern.GetPtr().GetGoodsItemImage(m_MakeRecipe.BowlImage);
			
			m_Spr.SetSprite(image);
			
			// With its renderer and collider off, the bowl is invisible and takes no trigger
			// contacts until EndSushiMakeMotion turns both back on.
			m_Spr.GetComponent<MeshRenderer>().enabled = false;
			gameObject.GetComponent<BoxCollider2D>().enabled = false;
			
			MakeSushi(m_MakeRecipe.BowlImage);
			
			
		}
		else {
			string image = GameExtern.GetPtr().GetProductItemImage(m_MakeRecipe.BowlImage);
			
			m_Spr.SetSprite(image);
		}
		
		return stuff.m_StuffInfo.ID;
	}
	

	
	
	void MakeSushi(string id)
	{	

		// Loads the prefab "MakeAni_" plus id from the current area's bundle and places it at the
		// bowl sprite's position.
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "MakeAni_" + id);
		
		m_MakeSushiObj = (GameObject)Instantiate(prefab);
	
		m_MakeSushiObj.transform.position = m_Spr.transform.position;
		
		SkeletonAnimation sa = m_MakeSushiObj.GetComponentInChildren<SkeletonAnimation>();
		// The completion handler is what restores the bowl, so this subscription must happen
		// before the animation starts.
		sa.state.Complete += EndSushiMakeMotion;
		
		string img = GameExtern.GetPtr().GetGoodsItemImage(id);
		sa.timeScale = 2.0f;
		// Plays "Make_" plus the goods image name once, without looping, at double speed, so
		// Complete fires at the end of that single run.
		sa.state.SetAnimation(0, "Make_" + img, false);


		// Invoke finds the target by its name, so renaming MakeSound would silently stop the sound
		// half a second in.
		Invoke("MakeSound", 0.5f);
		
		MyAssetBundle.ChangeShader(m_MakeSushiObj);
	}
	
	void MakeSound()
	{
		Sound.Play(SND.SUSHI_FINISH_SND, false);
	}
	
	/// <summary>
	/// Runs when the make animation finishes. It removes the instance and makes the bowl visible
	/// and droppable again.
	/// </summary>
	void EndSushiMakeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		Destroy(m_MakeSushiObj);
		
		m_Spr.GetComponent<MeshRenderer>().enabled = true;
		gameObject.GetComponent<BoxCollider2D>().enabled = true;
	}

	
	/// <summary>
	/// Each "Layer_" child shows the last of the bowl's inputs listed for it, or is hidden. The
	/// match is removed from a copy of the prefab info, so other bowls keep every layer.
	/// </summary>
	void ChangeBowlImage()
	{
		// The layer lists come from the prefab info for this bowl's m_ID.
		PrefabBowlInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(m_ID);
		
		tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();
		
		foreach (tk2dSprite item in sprs) {
			
			if(item.name.Contains("Layer_") == false) continue;
			
			List<StuffItems> listLayer = pInfo.GetLayer(item.name);
			bool actived = false;
			
			foreach (StuffInfo sInfo in m_InputStuffInfo) {
				
				if(listLayer.Contains(sInfo.ID))
				{
					string log = string.Format("{0}{1}", sInfo.ID, sInfo.Image);
					item.SetSprite(log);	
					
					pInfo.RemoveLayer(item.name, sInfo.ID);
					actived = true;
				}
			}
			
			// A layer stays visible only if some input matched it during this pass. Layers with no
			// match are hidden again, even if they were shown earlier.
			item.GetComponent<MeshRenderer>().enabled = actived;
			
			// Revealing the base layer also switches on the particle.
			if (item.name.Equals("Layer_0") && actived == true) {
				m_Particle.enabled = true;
			}
		}
	}
	
	
	
	/// <summary>
	/// Ignores contacts while this bowl is GameManager's selected object. Stuff is forwarded only
	/// when a recipe exists and would accept it. Among pans, only objects named with "M_2002" whose
	/// IsCollision is true are forwarded.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col)
	{
		if (GameManager.GetPtr().m_SelectObj == gameObject) return;
		
		if (col.gameObject.name.Contains("S_")) {
			Stuff stuff = col.gameObject.GetComponent<Stuff>();
			
			if (m_MakeRecipe != null && m_MakeRecipe.IsAdd(stuff.m_StuffInfo) == true) {
				GameManager.GetPtr().TriggerEnter(col.gameObject, gameObject);
			}
		}
		
		if (col.gameObject.name.Contains("M_2002")) {
			PastaPan pan = col.GetComponent<PastaPan>();
			
			if (pan.IsCollision()) {
				GameManager.GetPtr().TriggerEnter(col.gameObject, gameObject);
			}
		}	
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.GetPtr().m_CollisionObj == gameObject) return;
		
		// Repeats the enter check on each physics step of an overlap until GameManager records
		// this bowl as m_CollisionObj.
		OnTriggerEnter2D(col);
	}
	
	void OnTriggerExit2D(Collider2D col)
	{
		// No exit is reported while this bowl is the selected object.
		if (GameManager.GetPtr().m_SelectObj == gameObject) return;
		
		GameManager.GetPtr().TriggerExit(gameObject);
	}

	void Selected() {
		// Grows the bowl by 10% using only the x scale for both axes and sets z to 1. Repeated
		// calls compound, for example 2 becomes 2.2 and then 2.42.
		float scale = gameObject.transform.localScale.x;
		scale *= 1.1f;
		gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	void UnSelected() {
  		gameObject.transform.localScale = m_OrgScale;
	}
}

/// <summary>
/// Start adds a TweenRotation that swings z from -3 to +3 degrees in 0.1 s. Each finish calls
/// DoneShake, which halves the swing to 1.5 and then 0.75. After the third finish it destroys the
/// tween held in tr.
/// </summary>
public class ShakeBowl : MonoBehaviour
{
	TweenRotation tr;
	float m_Value;
	int m_ShakeCnt;

	void Start ()
	{
		m_ShakeCnt = 0;
		m_Value = 3.0f;
		Shake();
	}

	void Update ()
	{
	
	}
	
	void Shake()
	{
		// A new TweenRotation component is added on every call, and tr keeps only the newest one.
		tr = (TweenRotation)gameObject.AddComponent<TweenRotation>();
		tr.from = new Vector3(0.0f, 0.0f, -m_Value);
		tr.to = new Vector3(0.0f, 0.0f, m_Value); 
		tr.duration = 0.1f;
		tr.eventReceiver = gameObject;
		tr.callWhenFinished = "DoneShake";
	}
	
	void DoneShake()
	{
		if (++m_ShakeCnt >= 3) Destroy(tr);
		else
		{
			m_Value /= 2.0f;	
			Shake();
		}	
	}
}
