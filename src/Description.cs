/*
 *  전체 스테이지에 대한 정보 ( 스테이지 번호, 오픈되어 있는 아이템 정보 등 )
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Kernys.Bson;
using SimpleJSON;

/// <summary>
/// Per-stage configuration built from two BSON objects: "open" lists item names for six categories,
/// and "setting" holds timers, star values, a gold cap and a gift-box event.
/// </summary>
public class StageStruct{
	
	private int m_stageno;
	private List<BowlItems> m_bowl = new List<BowlItems>();
	private List<GoodsItems> m_goods = new List<GoodsItems>();
	private List<GuestItems> m_guest = new List<GuestItems>();
	private List<MachineItems> m_machine = new List<MachineItems>();
	private List<StuffItems> m_stuff = new List<StuffItems>();
	private List<TableItems> m_worktable = new List<TableItems>();
	/// <summary>
	/// Raw name strings from all six categories in the order bowl, goods, guest, machine, stuff,
	/// worktable; the string overload of IsOpen searches this list.
	/// </summary>
	private List<string> m_allitem = new List<string>();
	/// <summary>
	/// The Opened lists are filled only by SetOpendItem and are separate from the category lists
	/// the constructor fills; ToString writes them under keys starting with "Open".
	/// </summary>
	private List<BowlItems> m_opened_bowl = new List<BowlItems>();
	private List<GoodsItems> m_opened_goods = new List<GoodsItems>();
	private List<GuestItems> m_opened_guest = new List<GuestItems>();
	private List<MachineItems> m_opened_machine = new List<MachineItems>();
	private List<StuffItems> m_opened_stuff = new List<StuffItems>();
	private List<TableItems> m_opened_worktable = new List<TableItems>();
	private int m_playtime;
	private int m_waittime;
	private int m_next_gem_time;
	/// <summary>
	/// One entry per element of the setting's "star" array, in array order.
	/// </summary>
	private List<int> m_stars = new List<int>();
    private int m_maxcoin;
	private StageGiftBox m_event_type;
	private int m_event_value;
	private int m_guest_cnt;
	private int m_order_cnt;

	// 생성자
	public StageStruct(int stage, BSONObject open, BSONObject setting, int guest_cnt, int order_cnt){
		m_stageno = stage;
		// All six category keys must hold arrays; the as cast gives null for any other value, and
		// the Count read in the loops below then throws.
		BSONArray bowl = open["bowl"] as BSONArray;
		BSONArray goods = open["goods"] as BSONArray;
		BSONArray guest = open["guest"] as BSONArray;
		BSONArray machine = open["machine"] as BSONArray;
		BSONArray stuff = open["stuff"] as BSONArray;
		BSONArray worktable = open["worktable"] as BSONArray;
		this.m_guest_cnt = guest_cnt;
		this.m_order_cnt = order_cnt;

		for(int ii=0; ii<bowl.Count; ii++) {
			// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
			// member, so one unknown name aborts the whole constructor; the raw string is also
			// kept for the string lookup.
			BowlItems item = (BowlItems)Enum.Parse(typeof(BowlItems), bowl[ii].stringValue);
			m_bowl.Add (item);
			m_allitem.Add(bowl[ii].stringValue);
		}

		for(int ii=0; ii<goods.Count; ii++) {
			GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods[ii].stringValue);
			m_goods.Add (item);
			m_allitem.Add(goods[ii].stringValue);
		}

		for(int ii=0; ii<guest.Count; ii++) {
			GuestItems item = (GuestItems)Enum.Parse(typeof(GuestItems), guest[ii].stringValue);
			m_guest.Add (item);
			m_allitem.Add(guest[ii].stringValue);
		}

		for(int ii=0; ii<machine.Count; ii++) {
			MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), machine[ii].stringValue);
			m_machine.Add (item);
			m_allitem.Add(machine[ii].stringValue);
		}

		for(int ii=0; ii<stuff.Count; ii++) {
			StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), stuff[ii].stringValue);
			m_stuff.Add (item);
			m_allitem.Add(stuff[ii].stringValue);
		}
		
		for(int ii=0; ii<worktable.Count; ii++) {
			TableItems item = (TableItems)Enum.Parse(typeof(TableItems), worktable[ii].stringValue);
			m_worktable.Add (item);
			m_allitem.Add(worktable[ii].stringValue);
		}
		
		// setting parameters
		BSONArray simple_star = setting["star"] as BSONArray;
		m_playtime = setting["play_time"].int32Value;
		m_waittime = setting["wait_time"].int32Value;
		m_next_gem_time = setting["next_gem_time"].int32Value;
		m_maxcoin = setting["max_gold"].int32Value;
		for(int ii=0; ii<simple_star.Count; ii++) {
			m_stars.Add(simple_star[ii].int32Value);
		}
		// event_type is read as a string and must name a StageGiftBox member exactly, or
		// Enum.Parse throws.
		m_event_type = (StageGiftBox)Enum.Parse(typeof(StageGiftBox), setting["event_type"].stringValue);
		m_event_value = setting["event_value"].int32Value;
	}

	// 644 프로그램의 윗버전으로 돌렸을경우 오픈아이템이 저장되어 있지않음
	public void SetOpendItem(List<string> open_bowl, List<string> open_goods, List<string> open_guest, List<string> open_machine, List<string> open_stuff, List<string> open_worktable)
	{
		for(int ii = 0; ii < open_bowl.Count; ii++)
		{
			BowlItems item = (BowlItems)Enum.Parse(typeof(BowlItems), open_bowl[ii]);
			this.m_opened_bowl.Add(item);
		}
		for(int ii = 0; ii < open_goods.Count; ii++)
		{
			GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), open_goods[ii]);
			this.m_opened_goods.Add(item);
		}
		for(int ii = 0; ii < open_guest.Count; ii++)
		{
			GuestItems item = (GuestItems)Enum.Parse(typeof(GuestItems), open_guest[ii]);
			this.m_opened_guest.Add(item);
		}
		for(int ii = 0; ii < open_machine.Count; ii++)
		{
			MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), open_machine[ii]);
			this.m_opened_machine.Add(item);
		}
		for(int ii = 0; ii < open_stuff.Count; ii++)
		{
			StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), open_stuff[ii]);
			this.m_opened_stuff.Add(item);
		}
		for(int ii = 0; ii < open_worktable.Count; ii++)
		{
			TableItems item = (TableItems)Enum.Parse(typeof(TableItems), open_worktable[ii]);
			this.m_opened_worktable.Add(item);
		}
	}
	
	// 해당 스테이지
	public int Stage{
		get{ return m_stageno; }
	}
	
	// 가지고 있는 볼
	public List<BowlItems> OpenBowl{
		// Returns the live list, so a caller that adds to or removes from it changes later IsOpen
		// results.
		get{ return m_bowl; }
	}
	
	// 가지고 있는 구매이종
	public List<GoodsItems> OpenGoods{
		get{ return m_goods; }
	}
	
	// 가지고 있는 손님종류
	public List<GuestItems> OpenGuest{
		get{ return m_guest; }
	}
	
	// 가지고 있는 기계
	public List<MachineItems> OpenMachine{
		get{ return m_machine; }
	}
	
	// 가지고 있는 스댄드
	public List<StuffItems> OpenStuff{
		get{ return m_stuff; }
	}
	
	// 가지고 있는 테이블
	public List<TableItems> OpenWorktable{
		get{ return m_worktable; }
	}

	// 가지고 있는 아이템 전부
	public List<string> OpenAll{
		get{ return m_allitem; }
	}

    public List<BowlItems> OpenedBowl
    {
        get { return m_opened_bowl; }
    }
	
    public List<GoodsItems> OpenedGoods
    {
        get { return m_opened_goods; }
    }
	
    public List<GuestItems> OpenedGuest
    {
        get { return m_opened_guest; }
    }
	
    public List<MachineItems> OpenedMachine
    {
        get { return m_opened_machine; }
    }
	
    public List<StuffItems> OpenedStuff
    {
        get { return m_opened_stuff; }
    }
	
    public List<TableItems> OpenedWorktable
    {
        get { return m_opened_worktable; }
    }

	public int Playtime{
		get{ return m_playtime; }
	}
	
	public int Waittime{
		get{ return m_waittime; }
	}

	public int NextGenTime{
		get{ return m_next_gem_time; }
	}

	public List<int> Stars{
		get{ return m_stars; }
	}

    public int MaxCoin{
		get{ return m_maxcoin; }
	}
    
	public StageGiftBox EventType {
		get { return m_event_type; }
	}

	public int EventValue{
		get{ return m_event_value; }
	}

	public int GuestCount{
		get{ return m_guest_cnt; }
	}
	
	public int OrderCount{
		get{ return m_order_cnt; }
	}

	// 40 오픈아이템 체크
	// 오픈상태 검사
	public bool IsOpen(BowlItems item){
		if(OpenBowl.Contains(item)) return true;
		else return false;
	}
	// 오픈상태 검사
	public bool IsOpen(GoodsItems item){
		if(OpenGoods.Contains(item)) return true;
		else return false;
	}
	// 오픈상태 검사
	public bool IsOpen(GuestItems item){
		if(OpenGuest.Contains(item)) return true;
		else return false;
	}
	// 오픈상태 검사
	public bool IsOpen(MachineItems item){
		if(OpenMachine.Contains(item)) return true;
		else return false;
	}
	// 오픈상태 검사
	public bool IsOpen(StuffItems item){
		if(OpenStuff.Contains(item)) return true;
		else return false;
	}
	// 오픈상태 검사
	public bool IsOpen(TableItems item){
		if(OpenWorktable.Contains(item)) return true;
		else return false;
	}

	/// <summary>
	/// Matches against the raw strings from the data, so spelling and case must be identical to
	/// what the "open" object held.
	/// </summary>
	public bool IsOpen(string item){
		if(OpenAll.Contains(item)) return true;
		else return false;
	}
	
	// 리얼타임 서버용
	public override string ToString()
	{
		// Every value is written as a string, so a play time of 120 becomes "120". Category lists
		// become arrays of enum names in list order.
		JSONClass Result = new JSONClass();
		Result["Stage"] = Stage.ToString();
		foreach(BowlItems item in OpenBowl)
		{
			Result["Bowl"].Add(item.ToString());
		}
		foreach(GoodsItems item in OpenGoods)
		{
			Result["Goods"].Add(item.ToString());
		}
		foreach(GuestItems item in OpenGuest)
		{
			Result["Guest"].Add(item.ToString());
		}
		foreach(MachineItems item in OpenMachine)
		{
			Result["Machine"].Add(item.ToString());
		}
		foreach(StuffItems item in OpenStuff)
		{
			Result["Stuff"].Add(item.ToString());
		}
		foreach(TableItems item in OpenWorktable)
		{
			Result["Worktable"].Add(item.ToString());
		}
		foreach(BowlItems item in OpenedBowl)
		{
			Result["OpenBowl"].Add(item.ToString());
		}
		foreach(GoodsItems item in OpenedGoods)
		{
			Result["OpenGoods"].Add(item.ToString());
		}
		foreach(GuestItems item in OpenedGuest)
		{
			Result["OpenGuest"].Add(item.ToString());
		}
		foreach(MachineItems item in OpenedMachine)
		{
			Result["OpenMachine"].Add(item.ToString());
		}
		foreach(StuffItems item in OpenedStuff)
		{
			Result["OpenStuff"].Add(item.ToString());
		}
		foreach(TableItems item in OpenedWorktable)
		{
			Result["OpenWorktable"].Add(item.ToString());
		}
		Result["Playtime"] = Playtime.ToString();
		Result["Waittime"] = Waittime.ToString();
		Result["NextGenTime"] = NextGenTime.ToString();
		foreach(int itime in Stars)
		{
			Result["Stars"].Add(itime.ToString());
		}
		Result["MaxGold"] = MaxCoin.ToString();
		Result["EventType"] = EventType.ToString();
		Result["EventValue"] = EventValue.ToString();
		return Result.ToString();
	}
}

// 주제품 재료 스탠드 정보
public class StuffStruct
{
	private StuffItems m_id;
	private int m_lv;
	private int m_price;
	private int m_cost1;
	private int m_cost2;

	// 생성자
	public StuffStruct(StuffItems id, UpgradeStruct info){
		m_id = id;
		m_lv = info.Lv;
		m_price = info.Value;
		m_cost1 = info.Coin;
		m_cost2 = info.Gem;
	}

	public StuffItems ID{
		get{ return m_id; }
	}
	
	public int Lv{
		get{ return m_lv; }
	}

	public int Price{
		get{ return m_price; }
	}

	public int Coin{
		get{ return m_cost1; }
	}
	
	public int Gem{
		get{ return m_cost2; }
	}
	
	// for server
	public override string ToString() {
		JSONClass Result = new JSONClass();
		Result.Add("ID",ID.ToString());
		Result.Add("Lv",Lv.ToString());
		Result.Add("Price",Price.ToString());
		// Coin and Gem go out under Cost1 and Cost2, matching the cost1 and cost2 keys of the
		// upgrade data.
		Result.Add("Cost1",Coin.ToString());
		Result.Add("Cost2",Gem.ToString());
		return Result.ToString();
	}
}


// 테이블 정보
public class TableStruct
{
	private TableItems m_id;
	private int m_lv;
	private int m_slot;
	private int m_cost1;
	private int m_cost2;

	// 생성자
	public TableStruct(TableItems id, UpgradeStruct info){
		m_id = id;
		m_lv = info.Lv;
		m_slot = info.Value;
		m_cost1 = info.Coin;
		m_cost2 = info.Gem;
	}
	
	public TableItems ID{
		get{ return m_id; }
	}
	
	public int Lv{
		get{ return m_lv; }
	}

	public int Slot{
		get{ return m_slot; }
	}

	public int Coin{
		get{ return m_cost1; }
	}

	public int Gem{
		get{ return m_cost2; }
	}

	// for server
	public override string ToString() {
		JSONClass Result = new JSONClass();
		Result.Add("ID",ID.ToString());
		Result.Add("Lv",Lv.ToString());
		Result.Add("Slot",Slot.ToString());
		Result.Add("Cost1",Coin.ToString());
		Result.Add("Cost2",Gem.ToString());
		return Result.ToString();
	}
}

/// <summary>
/// One tutorial step. Type 0 carries a character position, a face and a text; any other type
/// carries focus and target names. Fields belonging to the other branch stay at their defaults, so
/// text is null for non-zero types and focus and target are null for type 0.
/// </summary>
public class TutorialStruct{
	private TutorialTypes type;
	private TutorialCharPos charpos;
	private NORMA_MOTION face;
	private string text;
	private string focus;
	private string target;
	
	public TutorialStruct(JSONNode node){
		// The type int is cast to the enum without a check, so an int with no named member still
		// gives a value.
		type = (TutorialTypes)node["type"].AsInt;
		if(node["type"].AsInt == 0){
			charpos = (TutorialCharPos)node["charpos"].AsInt;
			face = (NORMA_MOTION)node["face"].AsInt;
			text = node["text"].Value;
		}else{
			focus = string.Empty;
			target = string.Empty;
			// focus and target are read only when the node's runtime type is named JSONData, i.e.
			// a plain value; anything else leaves the empty string.
			if(node["focus"].GetType().Name.Equals("JSONData")) focus = node["focus"].Value;
			if(node["target"].GetType().Name.Equals("JSONData")) target = node["target"].Value;
		}
	}

	// 625 New Format
	public TutorialStruct(BSONObject node){
		type = (TutorialTypes)node["type"].int32Value;
		if(node["type"].int32Value == 0){
			charpos = (TutorialCharPos)node["charpos"].int32Value;
			face = (NORMA_MOTION)node["face"].int32Value;
			text = node["text"].stringValue;
		}else{
			focus = string.Empty;
			target = string.Empty;
			// The BSON form tests for the key itself, and a missing key leaves the empty string.
			if(node.ContainsKey("focus")) focus = node["focus"].stringValue;
			if(node.ContainsKey("target")) target = node["target"].stringValue;
		}
	}
	
	public TutorialTypes Type{ get { return type; } }
	public TutorialCharPos Charpos{ get { return charpos; } }
	public NORMA_MOTION Face{ get { return face; } }
	public string Text{ get { return text; } }
	public string Focus{ get { return focus; } }
	public string Target{ get { return target; } }
	
	public override string ToString() {
		JSONClass Result = new JSONClass();
		Result.Add("Type",Type.ToString());
		if(Type == TutorialTypes.Ment){
			Result.Add("Charpos",Charpos.ToString());
			Result.Add("Face",Face.ToString());
			Result.Add("Text",Text.ToString());
		}else{
			Result.Add("Focus",Focus.ToString());
			Result.Add("Target",Target.ToString());
		}
		return Result.ToString();
	}
}

// upgrade data
public class UpgradeStruct {
	private string m_ID;
	private UpgradeAttribute function_id;
	private int m_Lv;
	private int m_Value;
	private int m_cost1;
	private int m_cost2;
	// 625 new format
	public UpgradeStruct(BSONObject node){
		m_ID = node["id"].stringValue;
		function_id = (UpgradeAttribute)node["function_id"].int32Value;
		m_Lv = node["lv"].int32Value;
		m_Value = node["value"].int32Value;
		m_cost1 = node["cost1"].int32Value;
		m_cost2 = node["cost2"].int32Value;
	}
	public string ID{
		get{ return m_ID; } 
	}
	public UpgradeAttribute UpgradeAttr{
		get{ return function_id; } 
	}
	public int Lv{
		get{ return m_Lv; } 
	}
	public int Value{
		get{ return m_Value; } 
	}
	public int Coin{
		get{ return m_cost1; } 
	}
	public int Gem{
		get{ return m_cost2; } 
	}
	// for server
	public override string ToString() {
		JSONClass Result = new JSONClass();
		Result.Add("m_ID",m_ID.ToString());
		Result.Add("function_id",function_id.ToString());
		Result.Add("m_Lv",m_Lv.ToString());
		Result.Add("m_Value",m_Value.ToString());
		Result.Add("m_cost1",m_cost1.ToString());
		Result.Add("m_cost2",m_cost2.ToString());
		return Result.ToString();
	}
}
