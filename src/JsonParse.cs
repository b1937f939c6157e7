/*
 * Loads the game's data tables at startup from Base64-encoded BSON text files and serves them
 * through typed lookup methods. GetInstance finds or creates one persistent component and, only
 * when it creates one, runs InitJsonParse. InitJsonParse calls the loaders in a fixed order:
 * settings first, which register the supported languages with Config, then the language file,
 * whose text table many later structures are built from, then items, upgrades, machines, goods,
 * bowls, stages and the remaining tables. Each loader reads one file through Read, treats an empty
 * result as a failure through LoadFail, and fills private dictionaries keyed by enums, strings or
 * integers. The public getters only read those dictionaries; many throw DataNotFoundException on a
 * missing key, while some return null, zero or an empty list instead.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// MonoBehaviour used as a process-wide data cache; every table lives in the private dictionaries
/// below and is filled by InitJsonParse and, for result texts, by LoadResultMent.
/// </summary>
public class JsonParse : MonoBehaviour {

	/// <summary>
	/// Starts true and is only set to false, by LoadFail, so callers can poll IsDone after
	/// initialization to learn whether any required file was missing or empty.
	/// </summary>
	private bool m_IsDone = true;
	public bool IsDone { get { return this.m_IsDone; } }

	/// <summary>
	/// Item index keyed by the raw key of each entry in the item file; the GetItemInfo overloads
	/// for bowls, machines, stuff, tables and interiors look entries up by the enum value's name,
	/// so file keys must match those names exactly.
	/// </summary>
	private Dictionary<string, ItemStruct> m_item = new Dictionary<string, ItemStruct>();

	/// <summary>
	/// Localized text by id; each inner dictionary always holds the keys name, description1 and
	/// description2, the descriptions being empty strings when the file omits them. Built by
	/// LoadText and passed to many struct constructors.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> m_text = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Area data keyed by the id field inside each area entry; its keys also decide which stage
	/// files are read and which picture book and result lists exist.
	/// </summary>
	private Dictionary<AreaItems, AreaStruct> m_area = new Dictionary<AreaItems, AreaStruct>();

	private Dictionary<GuestItems, GuestStruct> m_guest = new Dictionary<GuestItems, GuestStruct>();

	/// <summary>
	/// Six upgrade tables, one per table number 0 to 5 chosen in InitDictionary; each maps an item
	/// name to its entries by level and is read through the matching GetUpgrade method.
	/// </summary>
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Operation = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Slot = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Price = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Playtime = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Waittime = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Bonus = new Dictionary<string, Dictionary<int, UpgradeStruct>>();

	/// <summary>
	/// Bowl images by product; LoadBowlImage adds the same value to m_makebowlimage under the bowl
	/// named in the entry.
	/// </summary>
	private Dictionary<ProductItems, ProductStruct> m_bowlimage = new Dictionary<ProductItems, ProductStruct>();
	/// <summary>
	/// Every BowlItems value, None included, gets a list here even if it stays empty, so GetRecipe
	/// finds a key in this table for any bowl.
	/// </summary>
	private Dictionary<BowlItems, List<ProductStruct>> m_makebowlimage = new Dictionary<BowlItems, List<ProductStruct>>();

	/// <summary>
	/// Goods by id; LoadGoods adds the same value to m_makegoods under the goods' bowl.
	/// </summary>
	private Dictionary<GoodsItems, GoodsStruct> m_goods = new Dictionary<GoodsItems, GoodsStruct>();
	/// <summary>
	/// Goods grouped by the bowl they use, with bowl-less goods under BowlItems.None. Only bowls
	/// that have goods get a key, so GetRecipe throws KeyNotFoundException for a bowl without any.
	/// </summary>
	private Dictionary<BowlItems, List<GoodsStruct>> m_makegoods = new Dictionary<BowlItems, List<GoodsStruct>>();

	/// <summary>
	/// Function rows per machine, appended in the order the table object yields its keys.
	/// </summary>
	private Dictionary<MachineItems, List<MachineTable>> m_machinetable = new Dictionary<MachineItems, List<MachineTable>>();

	/// <summary>
	/// Per area, stage number to settings; only stages whose file entry has an orders field get an
	/// entry.
	/// </summary>
	private Dictionary<AreaItems, Dictionary<int, StageStruct>> m_stages = new Dictionary<AreaItems, Dictionary<int, StageStruct>>();

	/// <summary>
	/// Per area, stage number to its order list, filled alongside m_stages for the same stages.
	/// </summary>
	private Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>> m_orders = new Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>>();

	/// <summary>
	/// Image naming rule per machine; optional, so GetItemInfo for a machine passes null when a
	/// machine has none.
	/// </summary>
	private Dictionary<MachineItems, NamingRule> m_naming = new Dictionary<MachineItems, NamingRule>();

	/// <summary>
	/// In-game items per area, keyed by the integer key from the item shop file.
	/// </summary>
	private Dictionary<AreaItems, Dictionary<int, InGameItemsStruct>> m_ingames = new Dictionary<AreaItems, Dictionary<int, InGameItemsStruct>>();

	/// <summary>
	/// Daily bonus entries keyed by day number; GetBonus indexes it with a value from 0 to Count-1.
	/// </summary>
	private Dictionary<int, DailyBonusStruct> m_dailyBonus = new Dictionary<int, DailyBonusStruct>();

	private Dictionary<AreaItems, Dictionary<AchivementItems, AchivementStruct>> m_achivement = new Dictionary<AreaItems, Dictionary<AchivementItems, AchivementStruct>>();

	private Dictionary<AreaItems, Dictionary<int, GameResultMent>> m_gameresultment = new Dictionary<AreaItems, Dictionary<int, GameResultMent>>();

	/// <summary>
	/// Picture book entries per loaded area, kept sorted by their Open value.
	/// </summary>
	private Dictionary<AreaItems, List<PictureBook>> m_picturebook = new Dictionary<AreaItems, List<PictureBook>>(); 

	/// <summary>
	/// Tutorial steps per goods, in ascending numeric order of their step keys.
	/// </summary>
	private Dictionary<GoodsItems, List<TutorialStruct>> m_tutorial = new Dictionary<GoodsItems, List<TutorialStruct>>();
	/// <summary>
	/// UI tutorial steps per string key, ordered the same way as m_tutorial.
	/// </summary>
	private Dictionary<string, List<TutorialStruct>> m_ui_tutorial = new Dictionary<string, List<TutorialStruct>>();

	//LocalMail
	private Dictionary<LocalMailID, LocalMailStruct> m_LocalMail = new Dictionary<LocalMailID, LocalMailStruct>();
	/// <summary>
	/// Local mails grouped by the SHA1 hash of their case, area and trigger names concatenated;
	/// FindLocalMail rebuilds the same string to look them up.
	/// </summary>
	private Dictionary<string, List<LocalMailStruct>> m_LocalMailHash = new Dictionary<string, List<LocalMailStruct>>();

	//NoticeMail
	private Dictionary<string, MailStruct> m_NoticeMail = new Dictionary<string, MailStruct>();

	//PowerBall
	private Dictionary<PowerBallItems, int> m_PowerBall = new Dictionary<PowerBallItems,int>();

	//message 
	private Dictionary<string, List<string>> m_Message = new Dictionary<string, List<string>>();
	//shop
	private Dictionary<int, InappShop> m_GemShop = new Dictionary<int, InappShop>();
	/// <summary>
	/// Coin shop entries keyed by sequence number, the integer form of their key in the shop file.
	/// </summary>
	private Dictionary<int, InappShop> m_CoinShop = new Dictionary<int, InappShop>();
	private Dictionary<int, InappShop> m_SpcialShop = new Dictionary<int, InappShop>();
	/// <summary>
	/// In-game item shop entries grouped by the area each entry reports, then by its product id.
	/// </summary>
	private Dictionary<AreaItems, Dictionary<InGameItems, InGameItemShop>> m_InGameItemShop = new Dictionary<AreaItems, Dictionary<InGameItems, InGameItemShop>>();
	//setting
	private Dictionary<SettingType, int> m_Setting = new Dictionary<SettingType, int>();
	/// <summary>
	/// Languages listed as keys of the settings' language object, in key order; GetSupportLanguages
	/// returns this list itself.
	/// </summary>
	private List<SystemLanguage> m_SupportLanguages = new List<SystemLanguage>();
	//quest
	private Dictionary<GuestItems, int> m_QuestTriggerMaxCount = new Dictionary<GuestItems, int>();
	/// <summary>
	/// Per guest, the quest ids from slots quest1 to quest5 in slot order, with absent slots left
	/// out.
	/// </summary>
	private Dictionary<GuestItems, List<GuestQuestItems>> m_QuestTrigger = new Dictionary<GuestItems, List<GuestQuestItems>>();
	/// <summary>
	/// Quest details, present only for quest names found in the quest file.
	/// </summary>
	private Dictionary<GuestQuestItems, GuestQuestStruct> m_QuestStruct = new Dictionary<GuestQuestItems, GuestQuestStruct>();
	
    //IntroScene
    private Dictionary<string, List<IntroScene>> m_IntroScene = new Dictionary<string, List<IntroScene>>();
	//페이스북 공유 이벤트
	private Dictionary<AreaItems, List<int>> m_ShowFaceBookShareStage = new Dictionary<AreaItems, List<int>>();


	/// <summary>
	/// Prefix put before every data file name; it is initialized empty, so the bare file names are
	/// handed to Extern.GetFilePath.
	/// </summary>
	private string m_FilePath = string.Empty;




	/// <summary>
	/// Holds the result of the latest GetInstance call.
	/// </summary>
	private static JsonParse instance = null;
	public static JsonParse GetInstance()
	{
		// The scene is searched on every call instead of returning the cached field, so whichever
		// active JsonParse Unity finds is returned.
		instance = FindObjectOfType(typeof(JsonParse)) as JsonParse;
		// Only a component created here gets InitJsonParse; one found in the scene is returned as
		// it is, whether or not its tables were loaded.
		if (instance == null)
		{
			GameObject singleton = new GameObject("JsonParse");
			// Keeps the holder object alive across scene loads, so the loaded tables persist for
			// the whole run.
			DontDestroyOnLoad(singleton);
			instance = singleton.AddComponent(typeof(JsonParse)) as JsonParse;
			// All tables load synchronously before the first caller receives the instance.
			instance.InitJsonParse();
		}

		return instance;
	}


	/// <summary>
	/// Order matters: LoadSetting registers supported languages before LoadLangauge reads Config's
	/// language, and LoadLangauge fills m_text and m_area, which LoadItem, LoadGoods, LoadStages,
	/// LoadInGameItems, LoadShop and LoadQuest use. A failing loader only shows the dialog and
	/// clears IsDone; the following loaders still run. A second call throws ArgumentException from
	/// the Dictionary.Add calls in LoadSetting.
	/// </summary>
	public void InitJsonParse(){


		LoadSetting();

		LoadLangauge();

		LoadItem();
		LoadUpgradeTable();
		LoadMachineTable();
		LoadGoods();
		LoadBowlImage();
		LoadStages();
		LoadDailyTable();
		LoadInGameItems();
		LoadNoticeContents();
		LoadShop();

		LoadPowerBall();
		LoadQuest();
	}

	/// <summary>
	/// Every loader reads through this method, which adds the .txt extension and resolves the path
	/// through Extern.
	/// </summary>
	private BSONObject Read(string filePath){


		filePath = Extern.GetFilePath(filePath + ".txt");
		// A missing file yields an empty object, so each caller's Count <= 0 check turns it into
		// LoadFail; an existing file holding an empty object is treated the same way.
		if(!Extern.GetFileExists(filePath)) {
			return new BSONObject();
		}



		string readStr = Extern.LoadFile(filePath);
		// The file holds Base64 text; invalid Base64 makes Convert.FromBase64String throw
		// FormatException, which is not caught here.
		byte[] bson = System.Convert.FromBase64String(readStr);
		BSONObject bsonObj = SimpleBSON.Load(bson);

		return bsonObj;
	}
	private void QuitApp() {
		Application.Quit();
	}
	/// <summary>
	/// Shows an OK box with the localized REQUIRE_INTERNET message, passing QuitApp as its
	/// callback, and marks loading as failed. Only the calling loader returns; InitJsonParse
	/// continues with the next one.
	/// </summary>
	private void LoadFail(){
		GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), QuitApp);
		this.m_IsDone = false;
	}

    #region //─────────────────LoadJsonFile
	/// <summary>
	/// Reads global integer settings, the supported languages and the Facebook share stages from
	/// the settings file.
	/// </summary>
	private void LoadSetting(){

		string fileName = "MySource_setting";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Dictionary.Add throws ArgumentException when a key already exists, so these lines can
		// run only once per instance.
		this.m_Setting.Add(SettingType.Database, node["database"].int32Value);
		this.m_Setting.Add(SettingType.AdWatchCoolTime, node["adwatchcooltime"].int32Value);
		this.m_Setting.Add(SettingType.TrashMaxCount, node["trashmaxcount"].int32Value);
		this.m_Setting.Add(SettingType.TrashGenerateTime, node["trashgeneratetime"].int32Value);
		this.m_Setting.Add(SettingType.FaceBookSendCoolTime, node["facebookgiftcool"].int32Value);
		this.m_Setting.Add(SettingType.FaceBookSendCount, node["facebookgiftcount"].int32Value);
		this.m_Setting.Add(SettingType.FaceBookSendRewardCoin, node["facebooksenderreward"].int32Value);
		this.m_Setting.Add(SettingType.FaceBookReciveRewardTicket, node["facebookreceiverreward"].int32Value);

		BSONObject Language = node["language"] as BSONObject;
		// Only the keys of the language object are used; each must be a SystemLanguage name such
		// as Korean, or Enum.Parse throws ArgumentException.
		foreach(string ex in Language.Keys) {
			SystemLanguage lang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), ex);
			this.m_SupportLanguages.Add(lang);
		}
		// Config receives the list here, before LoadLangauge reads Config.LANGUAGE, which is why
		// InitJsonParse calls LoadSetting first.
		Config.GetPtr().ApplySupportLanguage(m_SupportLanguages);

		BSONObject shareevent = node["facebook_share"] as BSONObject;
		// Each key is an AreaItems name mapped to an array of stage numbers; IsShowFacebookShare
		// answers by checking membership in these lists.
		foreach(string ex in shareevent.Keys) {

			AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems), ex);
			// Add throws if the same area appears twice.
			this.m_ShowFaceBookShareStage.Add(area, new List<int>());
			BSONArray ArrayStage = shareevent[ex] as BSONArray;
			for(int s = 0; s < ArrayStage.Count; s++) {
				this.m_ShowFaceBookShareStage[area].Add((int)ArrayStage[s]);
			}

		}

	}


    /// <summary>
    /// Builds the file name from Config's language in lower case, so Korean gives
    /// MySource_Language_korean, and falls back to the english file when that file does not exist.
    /// </summary>
    private void LoadLangauge(){

		string strLang = Config.GetPtr().LANGUAGE.ToString().ToLower();

		string fileName = "MySource_Language_" + strLang;
		string filePath = this.m_FilePath + fileName;

		// The existence check resolves the path the same way Read does, so the fallback is chosen
		// before anything is read.
		if(!Extern.GetFileExists(Extern.GetFilePath(filePath + ".txt"))) {
			fileName = "MySource_Language_english";
			filePath = this.m_FilePath + fileName;
		}



		// If even the english file is missing, Read returns an empty object and the check below
		// calls LoadFail.
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Text must be loaded first: LoadArea, LoadGuest and the later loaders pass m_text to
		// their struct constructors.
		this.LoadText(node["text"] as BSONObject);

		// Areas come from their own file but load here, after the text they need and before
		// LoadPictureBook creates one list per area.
		this.LoadArea();

		this.LoadPictureBook(node["picturebook"] as BSONObject);

		this.LoadTutotalForBson(node["tuto"] as BSONObject);
		this.LoadUITutotalForBson(node["ui_tuto"] as BSONObject);
        this.LoadIntro(node["intro"] as BSONObject);

		this.LoadMailContents(node["mail"] as BSONObject);
		this.LoadMessage(node["msg"] as BSONObject);
		// Guests load last so the ment entries of this language file can be appended to the guest
		// structs built from the guest file.
		this.LoadGuest(node["ment"] as BSONObject);



	}

	/// <summary>
	/// Each child's id field becomes the key; a later child with the same id replaces the earlier
	/// one, since the indexer assigns rather than adds.
	/// </summary>
	private void LoadText(BSONObject bson){

		foreach(string key in bson.Keys) {

			BSONObject item = bson[key] as BSONObject;

			string itemID = item["id"].stringValue;
			string name = item["name"].stringValue;

			// Missing descriptions are stored as empty strings so lookups of those two keys never
			// miss.
			string desc1 = string.Empty;
			string desc2 = string.Empty;
			if(item.ContainsKey("description1")) {
				desc1 = item["description1"].stringValue;
			}
			if(item.ContainsKey("description2")) {
				desc2 = item["description2"].stringValue;
			}

			m_text[itemID] = new Dictionary<string, string>();
			m_text[itemID]["name"] = name;
			m_text[itemID]["description1"] = desc1;
			m_text[itemID]["description2"] = desc2;
		}

	}

	private void LoadArea(){

		string fileName = "MySource_area";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Walks every AreaItems value except None and expects a child named after it. The child's
		// own id field, parsed back to AreaItems, becomes the key, and Add throws if two children
		// carry the same id.
		foreach(AreaItems area in System.Enum.GetValues(typeof(AreaItems))) {

			if(area == AreaItems.None) {
				continue;
			}

			string areaKey = area.ToString();
			BSONObject item = node[areaKey] as BSONObject;

			AreaItems key = (AreaItems)System.Enum.Parse(typeof(AreaItems), item["id"].stringValue);
			AreaStruct value = new AreaStruct(item, this.m_text);

			m_area.Add(key, value);
		}

	}

	private void LoadGuest(BSONObject ment_bson){

		string fileName = "MySource_guest";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Walks every GuestItems value except None, reads the child of the same name and keys the
		// result by that child's id field; duplicate ids make Add throw.
		foreach(GuestItems item in System.Enum.GetValues(typeof(GuestItems))) {

			if(item == GuestItems.None) {
				continue;
			}

			string guestKey = item.ToString();
			BSONObject guestNode = node[guestKey] as BSONObject;

			GuestItems key = (GuestItems)System.Enum.Parse(typeof(GuestItems), guestNode["id"].stringValue);
			GuestStruct value = new GuestStruct(guestNode, this.m_text);

			m_guest.Add(key, value);

		}

		// Each ment entry names its guest by id; Enum.Parse throws for an unknown name, and the
		// indexer throws KeyNotFoundException when the guest file had no such guest.
		foreach(string ex in ment_bson.Keys) {

			BSONObject exBson = ment_bson[ex] as BSONObject;

			GuestItems key = (GuestItems)System.Enum.Parse(typeof(GuestItems), exBson["id"].stringValue);
			m_guest[key].AppendMent(exBson);
		}



	}

	private void LoadItem(){

		string fileName = "MySource_item_index";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);
		if(node.Count <= 0) {
			LoadFail();
			return;
		}



		foreach(string itemKey in node.Keys) {

			BSONObject item = node[itemKey] as BSONObject;
			// Entries whose area string is not an AreaItems name are skipped instead of failing;
			// Enum.IsDefined with a string compares names case-sensitively.
			if(!System.Enum.IsDefined(typeof(AreaItems), item["area"].stringValue)) {
				continue;
			}

			ItemStruct value = new ItemStruct(item, this.m_text);
			// Keyed by the entry's key in the file, not by a field inside the entry.
			m_item.Add(itemKey, value);
		}




	}

	private void LoadGoods(){

		string fileName = "MySource_goods";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Walks every GoodsItems value except None and expects a child named after each one.
		foreach(GoodsItems item in System.Enum.GetValues(typeof(GoodsItems))) {

			if(item == GoodsItems.None) {
				continue;
			}

			string jsonKey = item.ToString();
			BSONObject goodsNode = node[jsonKey] as BSONObject;

			// Goods without a bowl field are filed under BowlItems.None.
			BowlItems material = BowlItems.None;
			if(goodsNode.ContainsKey("bowl")) {
				material = (BowlItems)System.Enum.Parse(typeof(BowlItems), goodsNode["bowl"].stringValue);
			}

			if(!m_makegoods.ContainsKey(material)) {
				m_makegoods[material] = new List<GoodsStruct>();
			}

			GoodsStruct value = new GoodsStruct(goodsNode, this.m_text);

			m_makegoods[material].Add(value);
			m_goods.Add(item, value);
		}




	}

	private void LoadBowlImage(){
		string fileName = "MySource_bowl_image";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Lists are created for every bowl up front, so the loop below can append without checking
		// and GetRecipe finds a list even for bowls without images.
		foreach(BowlItems key in System.Enum.GetValues(typeof(BowlItems))) {
			m_makebowlimage[key] = new List<ProductStruct>();
		}

		foreach(ProductItems item in System.Enum.GetValues(typeof(ProductItems))) {

			if(item == ProductItems.None) {
				continue;
			}

			string bowlKey = item.ToString();
			BSONObject bowlNode = node[bowlKey] as BSONObject;

			// Unlike goods, every product entry must name a bowl.
			BowlItems material = (BowlItems)System.Enum.Parse(typeof(BowlItems), bowlNode["bowl"].stringValue);
			ProductStruct value = new ProductStruct(bowlNode);

			m_makebowlimage[material].Add(value);
			m_bowlimage.Add(item, value);
		}


	}

	private void LoadMachineTable(){

		string fileName = "MySource_machine_table";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		BSONObject tableNode = node["table"] as BSONObject;
		BSONObject imageNode = node["image"] as BSONObject;


		// Image rules and table rows are read only for keys that name a MachineItems value; other
		// keys are skipped rather than failing.
		foreach(string jsonKey in imageNode.Keys) {

			if(!System.Enum.IsDefined(typeof(MachineItems), jsonKey)) {
				continue;
			}

			MachineItems key = (MachineItems)System.Enum.Parse(typeof(MachineItems), jsonKey);
			NamingRule value = new NamingRule(imageNode[jsonKey] as BSONObject);

			m_naming.Add(key, value);
		}


		foreach(string jsonKey in tableNode.Keys) {

			if(!System.Enum.IsDefined(typeof(MachineItems), jsonKey)) {
				continue;
			}

			MachineItems key = (MachineItems)System.Enum.Parse(typeof(MachineItems), jsonKey);
			// The indexer replaces any list already there, and rows are appended in the order the
			// machine's object yields its keys.
			m_machinetable[key] = new List<MachineTable>();

			BSONObject item_node = tableNode[jsonKey] as BSONObject;
			foreach(string itemKey in item_node.Keys) {
				MachineTable item = new MachineTable(item_node[itemKey] as BSONObject);
				m_machinetable[key].Add(item);
			}


		}


	}

	private void LoadUpgradeTable(){

		string fileName = "MySource_upgrade_table";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// The file nests three levels: outer key, inner key, then level. The outer key is passed
		// to InitDictionary as its key parameter and the inner key as its func_id parameter, so
		// the inner key picks one of the six tables and the outer key names the entry inside it.
		// For an outer key K, inner key 2 and level 3, the entry ends up in m_upgrade_Price[K][3].
		foreach(string func_id in node.Keys) {

			BSONObject key_node = node[func_id] as BSONObject;

			foreach(string key in key_node.Keys) {

				BSONObject lv_node = key_node[key] as BSONObject;

				foreach(string lv in lv_node.Keys) {

					UpgradeStruct item = new UpgradeStruct(lv_node[lv] as BSONObject);
					InitDictionary(key, func_id, lv, item);
				}
			}
		}

	}

	/// <summary>
	/// Levels are parsed to int, so 03 and 3 name the same level and the later entry replaces the
	/// earlier one. A table number outside 0 to 5 matches no case and the entry is dropped; text
	/// that is not numeric makes Convert.ToInt32 throw FormatException.
	/// </summary>
	private void InitDictionary(string func_id, string key, string lv, UpgradeStruct item){

		int iLv = Convert.ToInt32(lv);

		switch(Convert.ToInt32(func_id)) {
		case 0:
			if(!m_upgrade_Operation.ContainsKey(key)){
				m_upgrade_Operation[key] = new Dictionary<int, UpgradeStruct>();
			}
			m_upgrade_Operation[key][iLv] = item;
			break;
		case 1:
			if(!m_upgrade_Slot.ContainsKey(key)){
				m_upgrade_Slot[key] = new Dictionary<int, UpgradeStruct>();
			}
			m_upgrade_Slot[key][iLv] = item;
			break;
		case 2:
			if(!m_upgrade_Price.ContainsKey(key)){
				m_upgrade_Price[key] = new Dictionary<int, UpgradeStruct>();
			}
			m_upgrade_Price[key][iLv] = item;
			break;
		case 3:
			if(!m_upgrade_Playtime.ContainsKey(key)){
				m_upgrade_Playtime[key] = new Dictionary<int, UpgradeStruct>();
			}
			m_upgrade_Playtime[key][iLv] = item;
			break;
		case 4:
			if(!m_upgrade_Waittime.ContainsKey(key)){
				m_upgrade_Waittime[key] = new Dictionary<int, UpgradeStruct>();
			}
			m_upgrade_Waittime[key][iLv] = item;
			break;
		case 5:
			if(!m_upgrade_Bonus.ContainsKey(key)){
				m_upgrade_Bonus[key] = new Dictionary<int, UpgradeStruct>();
			}
			m_upgrade_Bonus[key][iLv] = item;
			break;
		}

	}

	private void LoadStages(){

		string filePath = string.Empty;

		// Works on a copy of the loaded areas, so only areas present in m_area have their stage
		// file read. Each file is named MySource_ plus the area name, for example MySource_A_0002.
		List<AreaStruct> areas = m_area.Values.ToList();
		foreach(AreaStruct area in areas) {

			filePath = this.m_FilePath + "MySource_" + area.ID;

			// Both containers are created before LoadStage so it can index m_stages[area] and
			// m_orders[area] directly.
			if(!m_stages.ContainsKey(area.ID)) {
				m_stages[area.ID] = new Dictionary<int, StageStruct>();
			}

			if(!m_orders.ContainsKey(area.ID)) {
				m_orders[area.ID] = new Dictionary<int, List<OrderStruct>>();
			}

			this.LoadStage(area.ID, filePath);

		}



	}

	private void LoadStage(AreaItems area, string filePath){

		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// These lists accumulate over the whole file: each stage adds its open items to those of
		// the stages read before it, in key order, and is then given the lists as they stand.
		List<String> OpenBowl = new List<String>();
		List<String> OpenGoods = new List<String>();
		List<String> OpenGuest = new List<String>();
		List<String> OpenMachine = new List<String>();
		List<String> OpenStuff = new List<String>();
		List<String> OpenWorktable = new List<String>();

		foreach(string jsonKey in node.Keys) {

			// Every top-level key must be integer text; it becomes the stage number.
			int stage_id = System.Convert.ToInt32(jsonKey);

			BSONObject openNode = node[jsonKey]["open"] as BSONObject;
			BSONObject settingNode = node[jsonKey]["setting"] as BSONObject;

			OpenBowl.AddRange(LoadOpenItem(openNode["bowl"] as BSONArray));
			OpenGoods.AddRange(LoadOpenItem(openNode["goods"] as BSONArray));
			OpenGuest.AddRange(LoadOpenItem(openNode["guest"] as BSONArray));
            OpenMachine.AddRange(LoadOpenItem(openNode["machine"] as BSONArray));
            OpenStuff.AddRange(LoadOpenItem(openNode["stuff"] as BSONArray));
            OpenWorktable.AddRange(LoadOpenItem(openNode["worktable"] as BSONArray));

			// A stage without orders still adds its open items to the running lists, but gets no
			// settings and no order list, so GetStage, GetStageSetting and GetStageOrder do not
			// see it.
			if(!node[jsonKey].ContainsKey("orders")) {
				continue;
			}


			BSONObject orderNode = node[jsonKey]["orders"] as BSONObject;
			m_orders[area][stage_id] = new List<OrderStruct>();
			// Example: orders with OrderCount 2 and 3 give iOrderCount 2 and iFoodCount 5, both
			// passed into the StageStruct.
			int iOrderCount = orderNode.Count;
			int iFoodCount = 0;

			foreach(string orderKay in orderNode.Keys) {
				OrderStruct os = new OrderStruct(orderNode[orderKay] as BSONObject);
				iFoodCount += os.OrderCount;

				m_orders[area][stage_id].Add(os);
			}

			StageStruct setting = new StageStruct(stage_id, openNode, settingNode, iOrderCount, iFoodCount);
			setting.SetOpendItem(OpenBowl, OpenGoods, OpenGuest, OpenMachine, OpenStuff, OpenWorktable);
			// Add throws if two keys parse to the same stage number, such as 1 and 01.
			m_stages[area].Add(stage_id, setting);

		}




	}

	/// <summary>
	/// Copies the string values of a BSON array into a new list; an empty array gives an empty
	/// list.
	/// </summary>
	private List<string> LoadOpenItem(BSONArray items){

		List<string> OpenItem = new List<string>();

		for(int i = 0; i < items.Count; i++) {
			OpenItem.Add(items[i].stringValue);
		}

		return OpenItem;
	}

	private void LoadDailyTable(){

		string fileName = "MySource_daily_bonus";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		foreach(string jsonKey in node.Keys) {

			BSONObject item = node[jsonKey] as BSONObject;
			// Day keys must be integer text; duplicates after parsing make Add throw.
			int no = Convert.ToInt32(jsonKey);

			m_dailyBonus.Add(no, new DailyBonusStruct(item));
		}


	}

	private void LoadInGameItems(){

		string fileName = "MySource_item_shop";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Top-level keys are area names; Enum.Parse throws for unknown names, and None is skipped.
		foreach(string globalKey in node.Keys) {

			BSONObject areaNode = node[globalKey] as BSONObject;
			AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems), globalKey);

			if(area == AreaItems.None) {
				continue;
			}

			if(!m_ingames.ContainsKey(area)) {
				m_ingames[area] = new Dictionary<int, InGameItemsStruct>();
			}

			foreach(string no in areaNode.Keys) {
				int iNo = Convert.ToInt32(no);
				string itemId = areaNode[no]["item_id"].stringValue;
				// Each entry's item_id must have text in m_text, or the indexer throws
				// KeyNotFoundException; this is why the loader runs after LoadLangauge.
				m_ingames[area].Add(iNo, new InGameItemsStruct(areaNode[no] as BSONObject, m_text[itemId]));
			}

		}

	}

	/// <summary>
	/// Creates an empty list for each loaded area first, so an entry whose Area has no list throws
	/// KeyNotFoundException.
	/// </summary>
	public void LoadPictureBook(BSONObject bson){

		foreach(AreaItems key in this.m_area.Keys) {
			m_picturebook[key] = new List<PictureBook>();
		}

		foreach(string jsonKey in bson.Keys) {

			PictureBook item = new PictureBook(bson[jsonKey] as BSONObject);
			m_picturebook[item.Area].Add(item);
		}

		foreach(AreaItems key in this.m_area.Keys) {
			// Sorts by Open ascending; List.Sort is not stable, so entries with equal Open may
			// come out in any order.
			m_picturebook[key].Sort((PictureBook p1, PictureBook p2) => { return p1.Open.CompareTo(p2.Open); });
		}

	}

	/// <summary>
	/// Not called by InitJsonParse; it needs m_area filled, so it must run after initialization.
	/// The language fallback works as in LoadLangauge.
	/// </summary>
	public void LoadResultMent(){

        string strLang = Config.GetPtr().LANGUAGE.ToString().ToLower();

		string fileName = "MySource_resultment_" + strLang;
		string filePath = this.m_FilePath + fileName;

		if(!Extern.GetFileExists(Extern.GetFilePath(filePath + ".txt"))) {
			fileName = "MySource_resultment_english";
			filePath = this.m_FilePath + fileName;
		}

		BSONObject node = this.Read(filePath);
		if(node.Count <= 0) {
			LoadFail();
			return;
		}

        // Each call replaces the per-area dictionaries, so calling it again after a language
        // change rebuilds them from the new file.
        foreach (AreaItems key in this.m_area.Keys) {
			m_gameresultment[key] = new Dictionary<int, GameResultMent>();
		}

		foreach(string jsonKey in node.Keys) {

            GameResultMent item = new GameResultMent(node[jsonKey] as BSONObject);
			// Keyed by Result, the value GetGameResultMent receives as a star count; two entries
			// with the same Result in one area make Add throw.
			m_gameresultment[item.Area].Add(item.Result, item);
		}

	}

	public void LoadTutotalForBson(BSONObject bson){

		foreach(string key in bson.Keys) {

			// Each key must be a GoodsItems name; a repeated key replaces the earlier list.
			GoodsItems goods = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), key);
			m_tutorial[goods] = new List<TutorialStruct>();

			// Step keys are parsed to int and sorted numerically, so keys 1, 2 and 10 keep that
			// order instead of the string order 1, 10, 2.
			List<int> numbers = (bson[key] as BSONObject).Keys.Select((string s) => int.Parse(s)).ToList();
			numbers.Sort();

			foreach(int num in numbers) {
				// Steps are read back with num.ToString(), so keys must be plain integer text; a
				// key written as 01 would be looked up as 1.
				TutorialStruct item = new TutorialStruct(bson[key][num.ToString()] as BSONObject);
				m_tutorial[goods].Add(item);
			}


		}

	}

	public void LoadUITutotalForBson(BSONObject bson){

		foreach(string key in bson.Keys) {

			m_ui_tutorial[key] = new List<TutorialStruct>();

			// Same numeric ordering as for goods tutorials, but keyed by the raw string key.
			List<int> numbers = (bson[key] as BSONObject).Keys.Select((string s) => int.Parse(s)).ToList();
			numbers.Sort();

			foreach(int num in numbers) {
				TutorialStruct item = new TutorialStruct(bson[key][num.ToString()] as BSONObject);
				m_ui_tutorial[key].Add(item);
			}


		}

	}

    /// <summary>
    /// Expects exactly the four children scene1 to scene4; other children are ignored and each list
    /// keeps the order its scene object yields.
    /// </summary>
    private void LoadIntro(BSONObject bson) {

        BSONObject bsonScene1 = bson["scene1"] as BSONObject;
        BSONObject bsonScene2 = bson["scene2"] as BSONObject;
        BSONObject bsonScene3 = bson["scene3"] as BSONObject;
        BSONObject bsonScene4 = bson["scene4"] as BSONObject;

        m_IntroScene["scene1"] = new List<IntroScene>();
        m_IntroScene["scene2"] = new List<IntroScene>();
        m_IntroScene["scene3"] = new List<IntroScene>();
        m_IntroScene["scene4"] = new List<IntroScene>();

        foreach (string jsonKey in bsonScene1.Keys) {
            IntroScene item = new IntroScene(bsonScene1[jsonKey] as BSONObject);
            m_IntroScene["scene1"].Add(item);
        }
        foreach (string jsonKey in bsonScene2.Keys) {
            IntroScene item = new IntroScene(bsonScene2[jsonKey] as BSONObject);
            m_IntroScene["scene2"].Add(item);
        }
        foreach (string jsonKey in bsonScene3.Keys) {
            IntroScene item = new IntroScene(bsonScene3[jsonKey] as BSONObject);
            m_IntroScene["scene3"].Add(item);
        }
        foreach (string jsonKey in bsonScene4.Keys) {
            IntroScene item = new IntroScene(bsonScene4[jsonKey] as BSONObject);
            m_IntroScene["scene4"].Add(item);
        }
    }

    public void LoadMailContents(BSONObject bson){

		foreach(string jsonKey in bson.Keys) {

			LocalMailStruct item = new LocalMailStruct(bson[jsonKey] as BSONObject);
			// Mail ids must be unique, or Add throws.
			m_LocalMail.Add(item.ID, item);

			// Example: case STAGE, area A_0002 and trigger 5 give the query STAGEA_00025, which is
			// hashed with SHA1. FindLocalMail builds the same concatenation, so both sides must
			// keep the same order of parts.
			string query = item.Case.ToString() + item.Area.ToString() + item.Trigger.ToString();
			string hash = Crypt.SHA1_HASH(query);
			if(!m_LocalMailHash.ContainsKey(hash)) {
				m_LocalMailHash[hash] = new List<LocalMailStruct>();
			}
			m_LocalMailHash[hash].Add(item);

		}

	}

	private void LoadNoticeContents(){

		string fileName = "MySource_notice_depoly";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}


		// Notices are keyed by their own ID field; duplicates make Add throw.
		foreach(string jsonKey in node.Keys) {
			
			MailStruct item = new MailStruct(node[jsonKey] as BSONObject);
			m_NoticeMail.Add(item.ID, item);
		}

	}

	private void LoadMessage(BSONObject bson){

		foreach(string key in bson.Keys) {

			// Entries without a text field get no key, so GetMessage reports them as unknown.
			if(!bson[key].ContainsKey("text")) {
				continue;
			}

			m_Message[key] = new List<string>();

			// Text may be a single string or an array of strings; any other type leaves an empty
			// list.
			if(bson[key]["text"].valueType == BSONValue.ValueType.String) {
				m_Message[key].Add(bson[key]["text"].stringValue);
			}
			else if(bson[key]["text"].valueType == BSONValue.ValueType.Array) {
				BSONArray arr = bson[key]["text"] as BSONArray;
				for(int i = 0; i < arr.Count; i++) {
					m_Message[key].Add(arr[i].stringValue);
				}
			}

		}

	}

	private void LoadShop() {

		string fileName = "MySource_shop_display";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// The file must hold the gem, coin, spcial and item children.
		BSONObject GemShop = node["gem"] as BSONObject;
		BSONObject CoinShop = node["coin"] as BSONObject;
		BSONObject SpcialShop = node["spcial"] as BSONObject;
		BSONObject ItemShop = node["item"] as BSONObject;

		foreach(string key in GemShop.Keys) {
			// Keys are parsed as integers and passed into InappShop as its sequence, which the
			// list getters later sort by.
			int seq = int.Parse(key);
			InappShop o = new InappShop(GemShop[key] as BSONObject, seq, m_text);
			m_GemShop.Add(seq, o);
		}

		foreach(string key in CoinShop.Keys) {
			int seq = int.Parse(key);
			InappShop o = new InappShop(CoinShop[key] as BSONObject, seq, m_text);
			m_CoinShop.Add(seq, o);
		}

		foreach(string key in SpcialShop.Keys) {
			int seq = int.Parse(key);
			InappShop o = new InappShop(SpcialShop[key] as BSONObject, seq, m_text);
			m_SpcialShop.Add(seq, o);
		}

		// In-game shop entries are grouped by the Area and ProductId the struct reports; a
		// repeated product in one area makes Add throw.
		foreach(string key in ItemShop.Keys) {

			InGameItemShop o = new InGameItemShop(ItemShop[key] as BSONObject, m_text);
			if(!m_InGameItemShop.ContainsKey(o.Area)) {
				m_InGameItemShop[o.Area] = new Dictionary<InGameItems, InGameItemShop>();
			}

			m_InGameItemShop[o.Area].Add(o.ProductId, o);
		}

	}

	private void LoadPowerBall(){

		string fileName = "MySource_power_ball";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		// Seven fixed keys; the file must contain each of them.
		this.m_PowerBall.Add(PowerBallItems.SPIN_COIN, node["SPIN_COIN"].int32Value);
		this.m_PowerBall.Add(PowerBallItems.SPIN_FREE, node["SPIN_FREE"].int32Value);
		this.m_PowerBall.Add(PowerBallItems.SPIN_TICKET, node["SPIN_TICKET"].int32Value);
		this.m_PowerBall.Add(PowerBallItems.MATCH_1, node["MATCH_1"].int32Value);
		this.m_PowerBall.Add(PowerBallItems.MATCH_2, node["MATCH_2"].int32Value);
		this.m_PowerBall.Add(PowerBallItems.MATCH_3, node["MATCH_3"].int32Value);
		this.m_PowerBall.Add(PowerBallItems.MATCH_4, node["MATCH_4"].int32Value);

	}

	private void LoadQuest() {

		string fileName = "MySource_quest";
		string filePath = this.m_FilePath + fileName;
		BSONObject node = this.Read(filePath);

		if(node.Count <= 0) {
			LoadFail();
			return;
		}

		BSONObject questNode = node["quest"] as BSONObject;
		BSONObject triggerNode = node["trigger"] as BSONObject;

		// Only the max-count table is cleared here; the trigger lists are replaced guest by guest
		// through the indexer below.
		this.m_QuestTriggerMaxCount.Clear();

		// Guests are visited in enum order, and only those with a trigger child get entries. The
		// count field is required, while quest1 to quest5 are optional slots added in that order,
		// so a guest with quest1 and quest3 gets a two-item list.
		foreach(GuestItems guest in System.Enum.GetValues(typeof(GuestItems))) {

			string key = guest.ToString();
			if(!triggerNode.ContainsKey(key)) {
				continue;
			}

			this.m_QuestTriggerMaxCount.Add(guest, triggerNode[key]["count"].int32Value);

			this.m_QuestTrigger[guest] = new List<GuestQuestItems>();
			if(triggerNode[key].ContainsKey("quest1")) {
				GuestQuestItems quest1 = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), triggerNode[key]["quest1"].stringValue);
				this.m_QuestTrigger[guest].Add(quest1);
			}

			if(triggerNode[key].ContainsKey("quest2")) {
				GuestQuestItems quest2 = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), triggerNode[key]["quest2"].stringValue);
				this.m_QuestTrigger[guest].Add(quest2);
			}


			if(triggerNode[key].ContainsKey("quest3")) {
				GuestQuestItems quest3 = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), triggerNode[key]["quest3"].stringValue);
				this.m_QuestTrigger[guest].Add(quest3);
			}


			if(triggerNode[key].ContainsKey("quest4")) {
				GuestQuestItems quest4 = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), triggerNode[key]["quest4"].stringValue);
				this.m_QuestTrigger[guest].Add(quest4);
			}


			if(triggerNode[key].ContainsKey("quest5")) {
				GuestQuestItems quest5 = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), triggerNode[key]["quest5"].stringValue);
				this.m_QuestTrigger[guest].Add(quest5);
			}
		}


		// Quest details are built only for quest names present in the quest object.
		foreach(GuestQuestItems quest in System.Enum.GetValues(typeof(GuestQuestItems))) {

			string key = quest.ToString();
			if(!questNode.ContainsKey(key)) {
				continue;
			}

			GuestQuestStruct questInfo = new GuestQuestStruct(questNode[key] as BSONObject, m_text);
			this.m_QuestStruct.Add(quest, questInfo);
		}

	}
    #endregion


	public AreaStruct GetItemInfo(AreaItems item){

		if(!m_area.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_area[item];
	}

	public GuestStruct GetItemInfo(GuestItems item){
		if(!m_guest.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_guest[item];
	}

	/// <summary>
	/// Scans every item and returns a new list of those matching both area and type; no match gives
	/// an empty list.
	/// </summary>
	public List<ItemStruct> GetItemList(AreaItems item, string type){

		List<ItemStruct> list = m_item.Values.ToList();

		List<ItemStruct> findList = list.FindAll(
			delegate(ItemStruct i) {
				return  i.Area == item && type == i.Type;
			}
		);
		return findList;
	}


	public ItemStruct GetItemInfo(BowlItems item){
		string key = item.ToString();
		if(!m_item.ContainsKey(key)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_item[key];
	}

	/// <summary>
	/// BowlItems.None yields a default BowlStruct without any lookup; other bowls read the price
	/// upgrade table at the given level and throw when that level is missing.
	/// </summary>
	public BowlStruct GetItemInfo(BowlItems item, int lv){

		if(item == BowlItems.None) {
			return new BowlStruct();
		}

		UpgradeStruct size = this.GetUpgradePrice(item.ToString(), lv);

		if(size == null) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return new BowlStruct(item, size);
	}

	public ItemStruct GetItemInfo(MachineItems item){
		string key = item.ToString();
		if(!m_item.ContainsKey(key)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_item[key];
	}

	/// <summary>
	/// Combines the operation-time table at operation_lv with the slot table at slot_lv; a missing
	/// entry in either throws, while a missing naming rule only leads to null being passed.
	/// </summary>
	public MachineStruct GetItemInfo(MachineItems item, int operation_lv, int slot_lv){

		UpgradeStruct operation = this.GetUpgradeOperationTime(item.ToString(), operation_lv);
		UpgradeStruct price = this.GetUpgradeSlot(item.ToString(), slot_lv);




		if(operation == null) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		if(price == null) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		if(m_naming.ContainsKey(item)) {
			return new MachineStruct(item, operation, price, m_naming[item]);
		}

		return new MachineStruct(item, operation, price, null);





	}

	public ItemStruct GetItemInfo(StuffItems item){
		string key = item.ToString();
		if(!m_item.ContainsKey(key)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_item[key];
	}

	public StuffStruct GetItemInfo(StuffItems item, int lv){

		// Stuff reads the price upgrade table at the given level.
		UpgradeStruct size = this.GetUpgradePrice(item.ToString(), lv);

		if(size == null) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return new StuffStruct(item, size);
	}

	public ItemStruct GetItemInfo(TableItems item){
		string key = item.ToString();
		if(!m_item.ContainsKey(key)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_item[key];
	}

	public TableStruct GetItemInfo(TableItems item, int lv){

		// Tables read the slot upgrade table at the given level.
		UpgradeStruct time = this.GetUpgradeSlot(item.ToString(), lv);

		if(time == null) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return new TableStruct(item, time);
	}

	public ItemStruct GetItemInfo(InteriorItems item){
		string key = item.ToString();
		if(!m_item.ContainsKey(key)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_item[key];
	}

	public InteriorStruct GetItemInfo(InteriorItems item, int lv){
		return null;
	}


	/// <summary>
	/// 스타지 목록
	/// </summary>
	/// <returns>The stage.</returns>
	/// <param name="item">Item.</param>
	public List<int> GetStage(AreaItems item){

		// Returns a new list of stage numbers that have settings, in the dictionary's enumeration
		// order; stages without orders are absent.
		if(!m_stages.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}
		return m_stages[item].Keys.ToList();
	}

	public int GetStageCount(AreaItems item){
		// Counts only stages that have settings, as GetStage does.
		return this.GetStage(item).Count;
	}

	public StageStruct GetStageSetting(AreaItems item, int stage){
		if(!m_stages.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Area: " + item.ToString());
		}
		if(!m_stages[item].ContainsKey(stage)) {
			throw new DataNotFoundException("Not Found Stage: " + stage.ToString());
		}
		return m_stages[item][stage];
	}

	public List<OrderStruct> GetStageOrder(AreaItems item, int stage){
		if(!m_orders.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Area: " + item.ToString());
		}
		if(!m_orders[item].ContainsKey(stage)) {
			throw new DataNotFoundException("Not Found Stage: " + stage.ToString());
		}
		return m_orders[item][stage];
	}

	public bool IsEnableItem(AreaItems area, int stage_no, BowlItems item){

		// A missing area or stage throws through GetStageSetting; otherwise the answer is whether
		// the stage's opened-bowl list contains the item.
		StageStruct stage = this.GetStageSetting(area, stage_no);
		if(stage.OpenedBowl.Contains(item)) {
			return true;
		}

		return false;
	}

	public bool IsEnableItem(AreaItems area, int stage_no, GoodsItems item){

		StageStruct stage = this.GetStageSetting(area, stage_no);
		if(stage.OpenedGoods.Contains(item)) {
			return true;
		}

		return false;
	}

	public bool IsEnableItem(AreaItems area, int stage_no, GuestItems item){

		StageStruct stage = this.GetStageSetting(area, stage_no);
		if(stage.OpenedGuest.Contains(item)) {
			return true;
		}

		return false;
	}

	public bool IsEnableItem(AreaItems area, int stage_no, MachineItems item){

		StageStruct stage = this.GetStageSetting(area, stage_no);
		if(stage.OpenedMachine.Contains(item)) {
			return true;
		}

		return false;
	}

	public bool IsEnableItem(AreaItems area, int stage_no, StuffItems item){

		StageStruct stage = this.GetStageSetting(area, stage_no);
		if(stage.OpenedStuff.Contains(item)) {
			return true;
		}

		return false;
	}

	public bool IsEnableItem(AreaItems area, int stage_no, TableItems item){

		StageStruct stage = this.GetStageSetting(area, stage_no);
		if(stage.OpenedWorktable.Contains(item)) {
			return true;
		}

		return false;
	}

	public int GetItemOpenStage(AreaItems area, BowlItems item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		// Returns the first stage, in the dictionary's enumeration order, whose IsOpen reports the
		// item, and throws when no stage does.
		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}

	public int GetItemOpenStage(AreaItems area, GoodsItems item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}

	public int GetItemOpenStage(AreaItems area, GuestItems item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}

	public int GetItemOpenStage(AreaItems area, MachineItems item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}

	public int GetItemOpenStage(AreaItems area, StuffItems item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}

	public int GetItemOpenStage(AreaItems area, TableItems item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}

	public int GetItemOpenStage(AreaItems area, string item){

		if(!m_stages.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
		}

		// Same search as the enum overloads, matching the item by its string name.
		foreach(KeyValuePair<int, StageStruct> stage in m_stages[area]) {

			if(stage.Value.IsOpen(item)) {
				return stage.Key;
			}

		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}


	public List<MachineTable> GetMachineFunc(MachineItems item){
		if(!m_machinetable.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_machinetable[item];
	}

	public GoodsStruct GetItemInfo(GoodsItems item){
		if(!m_goods.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_goods[item];
	}

	public ProductStruct GetItemInfo(ProductItems item){
		if(!m_bowlimage.ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_bowlimage[item];
	}

	public int GetGoodsTimeBonus(GoodsItems id) {
		if(this.m_goods.ContainsKey(id)) {
			return this.m_goods[id].TimeBonus;
		}

		throw new DataNotFoundException("Not Found Goods [key=" + id.ToString() + "]");
	}

	/// <summary>
	/// Sums each goods' WaitTime: goods with 30 and 45 give 75, an empty list gives 0, and an
	/// unknown goods throws through GetItemInfo.
	/// </summary>
	public int GetGoodsDefaultWaitTime(List<GoodsItems> goods){
		
		int time = 0;
		foreach(GoodsItems g in goods) {
			time += this.GetItemInfo(g).WaitTime;
		}
		return time;
	}

	public GoodsRecipe GetRecipe(BowlInfo bowl){
		// m_makegoods has keys only for bowls that have goods, so a bowl without any makes this
		// throw KeyNotFoundException.
		return new GoodsRecipe(bowl, m_makegoods[bowl.ID], m_makebowlimage[bowl.ID]);
	}

	/// <summary>
	/// Returns null instead of throwing; the GetItemInfo overloads turn that null into
	/// DataNotFoundException.
	/// </summary>
	public UpgradeStruct GetUpgradeOperationTime(string key, int lv){

		if(!m_upgrade_Operation.ContainsKey(key)) { 
			return null;
		}

		if(!m_upgrade_Operation[key].ContainsKey(lv)) {
			return null;
		}

		return m_upgrade_Operation[key][lv];
	}

	public UpgradeStruct GetUpgradeSlot(string key, int lv){
		if(!m_upgrade_Slot.ContainsKey(key)) { 
			return null;
		}

		if(!m_upgrade_Slot[key].ContainsKey(lv)) {
			return null;
		}

		return m_upgrade_Slot[key][lv];
	}

	public UpgradeStruct GetUpgradePrice(string key, int lv){
		if(!m_upgrade_Price.ContainsKey(key)) { 
			return null;
		}

		if(!m_upgrade_Price[key].ContainsKey(lv)) {
			return null;
		}

		return m_upgrade_Price[key][lv];
	}



	public UpgradeStruct GetUpgradePlaytime(string key, int lv){
		if(!m_upgrade_Playtime.ContainsKey(key)) {
			return null;
		}

		if(!m_upgrade_Playtime[key].ContainsKey(lv)) {
			return null;
		}

		return m_upgrade_Playtime[key][lv];
	}

	public UpgradeStruct GetUpgradeWaittime(string key, int lv){
		if(!m_upgrade_Waittime.ContainsKey(key)) { 
			return null;
		}

		if(!m_upgrade_Waittime[key].ContainsKey(lv)) {
			return null;
		}

		return m_upgrade_Waittime[key][lv];
	}

	public UpgradeStruct GetUpgradeBonus(string key, int lv){
		if(!m_upgrade_Bonus.ContainsKey(key)) { 
			return null;
		}

		if(!m_upgrade_Bonus[key].ContainsKey(lv)) {
			return null;
		}

		return m_upgrade_Bonus[key][lv];
	}



	public InGameItemsStruct GetGameItem(AreaItems area, int no){

		if(!this.m_ingames.ContainsKey(area)) {
			throw new DataNotFoundException("Not Fount InGameItemsStruct Area: " + area);
		}

		if(!this.m_ingames[area].ContainsKey(no)) {
			throw new DataNotFoundException("Not Fount InGameItemsStruct No: " + no);
		}

		return m_ingames[area][no];
	}

	public InGameItemsStruct GetGameItem(AreaItems area, InGameItems item){

		if(!this.m_ingames.ContainsKey(area)) {
			throw new DataNotFoundException("Not Fount InGameItemsStruct Area: " + area);
		}


		// Linear scan over the area's items; returns null when none has the given ItemID.
		foreach(KeyValuePair<int, InGameItemsStruct> ingame in this.m_ingames[area]) {

			if(ingame.Value.ItemID == item) {
				return ingame.Value;
			}

		}

		return null;
	}


	public DailyBonusStruct GetBonus(int no){
		// Wraps the day number around the table size: with 7 entries, no 9 gives 9 % 7 = 2. The
		// lookup needs keys 0 to Count-1; an empty table makes the modulo throw
		// DivideByZeroException, and a negative no gives a negative remainder.
		int day = no % m_dailyBonus.Count;
		return m_dailyBonus[day];
	}

	public List<AchivementStruct> GetAchivement(AreaItems area){

		if(!this.m_achivement.ContainsKey(area)) {
			throw new DataNotFoundException("Not Fount AchivementStruct AreaItems: " + area);
		}

		// Returns a new list of the area's achievements, so the caller may change it freely.
		return m_achivement[area].Values.ToList();

	}
	public AchivementStruct GetAchivement(AreaItems area, AchivementItems item){

		if(!this.m_achivement.ContainsKey(area)) {
			throw new DataNotFoundException("Not Fount AchivementStruct AreaItems: " + area);
		}

		if(!this.m_achivement[area].ContainsKey(item)) {
			throw new DataNotFoundException("Not Fount AchivementStruct AchivementItems: " + item);
		}

		return m_achivement[area][item];


	}

	public List<PictureBook> GetPictureBook(AreaItems area){

		if(this.m_picturebook.ContainsKey(area)) {
			// Returns the cached, sorted list itself, so changes by the caller affect later calls.
			return this.m_picturebook[area];
		}
		throw new DataNotFoundException("Not Fount PictureBook AreaItems: " + area);

	}

	public GameResultMent GetGameResultMent(AreaItems area, int starcnt){

		if(!this.m_gameresultment.ContainsKey(area)) {
			throw new DataNotFoundException("Not Fount GameResultMent AreaItems: " + area);
		}

		if(!this.m_gameresultment[area].ContainsKey(starcnt)) {
			throw new DataNotFoundException("Not Fount GameResultMent StarCnt: " + starcnt);
		}

		return m_gameresultment[area][starcnt];
	}

	public List<TutorialStruct> GetTutorialList(GoodsItems goods){

		if(!this.m_tutorial.ContainsKey(goods)) {
			return null;
		}

		// Returns a copy of the cached list, so callers can remove steps as they play them without
		// changing the cache; null when the goods has no tutorial.
		return new List<TutorialStruct>(this.m_tutorial[goods]);

	}
	public List<TutorialStruct> GetTutorialList(string key){

		if(!this.m_ui_tutorial.ContainsKey(key)) {
			return null;
		}

		return new List<TutorialStruct>(this.m_ui_tutorial[key]);

	}

	/// <summary>
	/// Gets the intro scene.
	/// </summary>
	/// <returns>The intro scene.</returns>
	/// <param name="scenename">Scene name.</param>
	public List<IntroScene> GetIntroScene(string scenename){
        // Returns the cached list itself rather than a copy.
        if (!this.m_IntroScene.ContainsKey(scenename)) {
            throw new DataNotFoundException("Not Fount TutotalStruct m_IntroScene: " + scenename);
        }
        return this.m_IntroScene[scenename];
	}

	public LocalMailStruct GetLocalMail(LocalMailID id){

		if(!this.m_LocalMail.ContainsKey(id)) {
			return null;
		}

		return this.m_LocalMail[id];
	}

	public List<LocalMailID> FindLocalMail(AreaItems area, AchivementItems trigger){

		// Builds the same case, area and trigger string as LoadMailContents with case ACHIVES; no
		// match gives an empty list.
		string query = LocalMailSendCase.ACHIVES.ToString()
			+ area.ToString()
			+ trigger.ToString();

		string hash = Crypt.SHA1_HASH(query);

		List<LocalMailID> list = new List<LocalMailID>();

		if(this.m_LocalMailHash.ContainsKey(hash)) {
			foreach(LocalMailStruct o in this.m_LocalMailHash[hash]) {
				list.Add(o.ID);
			}

		}

		return list;
	}

	public List<LocalMailID> FindLocalMail(AreaItems area, int trigger){

		// Same lookup with case STAGE and the stage number as trigger.
		string query = LocalMailSendCase.STAGE.ToString()
			+ area.ToString()
			+ trigger.ToString();

		string hash = Crypt.SHA1_HASH(query);

		List<LocalMailID> list = new List<LocalMailID>();

		if(this.m_LocalMailHash.ContainsKey(hash)) {
			foreach(LocalMailStruct o in this.m_LocalMailHash[hash]) {
				list.Add(o.ID);
			}

		}

		return list;
	}

	public List<MailStruct> GetNoticeMail(){

		// Keeps notices whose start lies strictly before and whose expiry lies strictly after the
		// current UTC time, each bound compared against a fresh DateTime.UtcNow.
		List<MailStruct> list = m_NoticeMail.Values.ToList().FindAll(
                                    delegate(MailStruct i) {
                                        return  i.StartDate < DateTime.UtcNow && i.ExpireDate > DateTime.UtcNow;
                                    }
                                );
		
		//생성시간 순으로 정렬
		list.Sort(
			delegate(MailStruct x, MailStruct y) {
				// Orders the kept notices by creation time, oldest first.
				return x.CreatDate.CompareTo(y.CreatDate); 
			}
		);

		return list;
	}

	/// <summary>
	/// Gets the message.
	/// </summary>
	/// <returns>The message.</returns>
	/// <param name="id">Identifier.</param>
	public string GetMessage(string id){

		// An unknown id returns the id followed by a fixed marker instead of throwing.
		if(!m_Message.ContainsKey(id)) {
			return id +": 지정되지 않음.";
		}

		if(m_Message[id].Count == 1) {
			return m_Message[id][0];
		}

		int len = m_Message[id].Count;
		// Random.Range with int arguments excludes the upper bound, so with 3 texts no is 0, 1 or
		// 2.
		int no = UnityEngine.Random.Range(0, len);
			
		return m_Message[id][no];

	}


	public InappShop GetGemShopDisplay(int seq){
		if(m_GemShop.ContainsKey(seq)) {
			return m_GemShop[seq];
		}

		throw new DataNotFoundException("Not Found Key: " + seq.ToString());
	}

	public InappShop GetCoinShopDisplay(int seq){
		if(m_CoinShop.ContainsKey(seq)) {
			return m_CoinShop[seq];
		}

		throw new DataNotFoundException("Not Found Key: " + seq.ToString());
	}

	public InappShop GetSpcialShopDisplay(int seq){
		if(m_SpcialShop.ContainsKey(seq)) {
			return m_SpcialShop[seq];
		}

		throw new DataNotFoundException("Not Found Key: " + seq.ToString());
	}

	/// <summary>
	/// Flattens all areas into one new dictionary; an item id present in two areas makes Add throw
	/// ArgumentException.
	/// </summary>
	public Dictionary<InGameItems, InGameItemShop> GetInGameItem(){
		Dictionary<InGameItems, InGameItemShop> ret = new Dictionary<InGameItems, InGameItemShop>();
		foreach(KeyValuePair<AreaItems, Dictionary<InGameItems, InGameItemShop>> exArea in m_InGameItemShop) {

			foreach(KeyValuePair<InGameItems, InGameItemShop> exShop in exArea.Value) {
				ret.Add(exShop.Key, exShop.Value);
			}

		}
		return ret;
	}

	public InGameItemShop GetInGameItemShopDisplay(AreaItems area, InGameItems item){

		if(!m_InGameItemShop.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Key: " + area.ToString());
		}

		if(!m_InGameItemShop[area].ContainsKey(item)) {
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		}

		return m_InGameItemShop[area][item];
	}

	public List<InGameItemShop> GetInGameItemShopDisplay(AreaItems area){

		if(!m_InGameItemShop.ContainsKey(area)) {
			throw new DataNotFoundException("Not Found Key: " + area.ToString());
		}

		List<InGameItemShop> ret = m_InGameItemShop[area].Values.ToList();
		//스테이지 순으로 정렬
		ret.Sort(
			delegate(InGameItemShop x, InGameItemShop y) {
				// Orders the area's entries by their Stage value, lowest first.
				return x.Stage.CompareTo(y.Stage);
			}
		);
		return ret;
	}

	public List<InappShop> GetGemShopDisplay(){
		List<InappShop> ret = m_GemShop.Values.ToList();
		//시퀀스 순으로 정렬
		ret.Sort(
			delegate(InappShop x, InappShop y) {
				// Seq came from the integer key in the shop file, so this lists entries in
				// ascending key order.
				return x.Seq.CompareTo(y.Seq);
			}
		);
		return ret;
	}

	public List<InappShop> GetCoinShopDisplay(){
		List<InappShop> ret = m_CoinShop.Values.ToList();
		//시퀀스 순으로 정렬
		ret.Sort(
			delegate(InappShop x, InappShop y) {
				return x.Seq.CompareTo(y.Seq);
			}
		);
		return ret;
	}

	public List<InappShop> GetSpcialShopDisplay(){
		List<InappShop> ret = m_SpcialShop.Values.ToList();
		//시퀀스 순으로 정렬
		ret.Sort(
			delegate(InappShop x, InappShop y) {
				return x.Seq.CompareTo(y.Seq);
			}
		);
		return ret;
	}


	public int GetPowerBallValue(PowerBallItems item){
		// The indexer throws KeyNotFoundException when the power ball file failed to load.
		return m_PowerBall[item];
	}

	public int GetSettingValue(SettingType item){
		// The indexer throws KeyNotFoundException when the settings file failed to load.
		return m_Setting[item];
	}

	public int GuestQuestTriggerMaxCount(GuestItems item){
		// A guest without a trigger entry reports 0 instead of throwing.
		if(!m_QuestTriggerMaxCount.ContainsKey(item)) {
			return 0;
		}
		return m_QuestTriggerMaxCount[item];
	}
	public List<GuestQuestItems> GetTriggerQuest(GuestItems item){
		// Returns a new empty list for a guest without triggers, otherwise the cached list itself.
		if(!m_QuestTrigger.ContainsKey(item)) {
			return new List<GuestQuestItems>();
		}
		return m_QuestTrigger[item];
	}

	public GuestItems GetGuestByQuestID(GuestQuestItems id){
		// Returns the first guest, in enumeration order, whose trigger list contains the quest, or
		// GuestItems.None when none does.
		foreach(KeyValuePair<GuestItems, List<GuestQuestItems>> ex in m_QuestTrigger) {
			if(ex.Value.Contains(id)) {
				return ex.Key;
			}
		}
		return GuestItems.None;
	}

	public GuestQuestStruct GetGuestQuest (GuestQuestItems item) {
		// Throws KeyNotFoundException for a quest with no details in the quest file.
		return m_QuestStruct[item];
	}

	public List<SystemLanguage> GetSupportLanguages(){
		return m_SupportLanguages;
	}

    public bool IsShowFacebookShare(AreaItems area, int stage) {
        // True only when the area is listed in the settings' share object and the stage appears in
        // its array.
        if (!this.m_ShowFaceBookShareStage.ContainsKey(area)) {
            return false;
		}
		if(!this.m_ShowFaceBookShareStage[area].Contains(stage)) {
			return false;
		}

        return true;

    }






    void Test() {


        AreaItems area = AreaItems.A_0002;

        for(int i = 1; i <= 45; i++) {
            bool visual = this.IsShowFacebookShare(area, i);
            if (visual) {
                Debug.Log(i);
            }
        }


    }
}
