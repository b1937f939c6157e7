/*
 * Drives a stage-select carousel laid out on an ellipse. InitCircleManager builds one object per
 * stage spaced 30 degrees apart plus 12 slot markers, turns the carousel to the focus stage, then
 * decides which popup to show. Each frame, Update first checks for a tap on a stage collider.
 * Otherwise a drag turns the carousel 2 degrees per frame, and a release starts an inertial spin
 * that decays. m_ScrollAngle holds the total turn, and the drag and spin paths check it against 0
 * and m_MaxAngle before turning. Initialization also collects stage unlock rewards and friend
 * pictures into public dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class CircleManager : MonoBehaviour
{
	[System.NonSerialized] private Vector3 m_StartPos = Vector3.zero;
	[System.NonSerialized] private Vector3 m_MovePos = Vector3.zero;
	[System.NonSerialized] private List<Vector3> m_MoveList = new List<Vector3>();
	private List<CircleSlot> m_SlotList = new List<CircleSlot>();
	private List<CircleObj> m_CircelObjList = new List<CircleObj>();
	public Dictionary<int, StageOpen> m_StageOpenDic = new Dictionary<int, StageOpen>();
	public Dictionary<int, string> m_PictureDic = new Dictionary<int, string>();

	public GameObject m_StarPrefab;
	public GameObject m_OpenGoodsPrefab;
	public GameObject m_OpenEventPrefab;
	
	//リスト数
	private const int MAX_POINT = 12;
	//サークルの横半径
	private const int RADIUS_X = 715;
	//サークルの縦半径
	private const int RADIUS_Y = 370;

	//! 回転の強さ
	private float m_Power;
	//! 左回転
	private bool m_bLeftSpin;
	//! 回転フラグ
	private bool m_bRotation;
	//! インターバル
	private float m_Interval;
	//! 最後のステージ数
	private int m_MaxSlot;
	//! 回転してる合計
	private int m_ScrollAngle;
	//! 回転できる最大角度
	private int m_MaxAngle;
	//! フォーカスステージ
	public int m_FoucsStage;
	//! スケールの基準位置
	private Vector3 m_ScalePoint;
	
	public GameObject m_Point;
	private Vector3 m_ClickPos;

	private static CircleManager m_Ptr = null;
	/// <summary>
	/// Lazily finds an existing instance, or creates a host object with the component if none
	/// exists.
	/// </summary>
	public static CircleManager GetPtr()
	{
		if (m_Ptr == null)
		{
			m_Ptr = FindObjectOfType(typeof(CircleManager)) as CircleManager;
			if (m_Ptr == null)
			{
				GameObject obj = new GameObject("CircleManager");
				m_Ptr = obj.AddComponent(typeof(CircleManager)) as CircleManager;
			}
		}
		return m_Ptr;
	}

	void Start()
	{
		GC.Collect();
	}

	void Update()
	{
		// No input, taps or rotation are handled while a popup is open.
		if (PopupUIManager.Instance.IsShowPopup())
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			// The press position is kept in world coordinates so the release can tell a tap from a
			// drag.
			m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Vector3 touch_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(touch_pos, Vector2.zero);
			if (hit.collider != null)
			{
				float distance = Vector3.Distance(m_ClickPos, touch_pos);
				// A release within 10 world units of the press counts as a tap. A tap on a stage
				// returns early, skipping ScrollCircel for that frame.
				if (distance <= 10.0f)
				{
					if (hit.collider.name.Contains("Stage_"))
					{
						ClickStage(hit.collider.gameObject);
						return;
					}
				}
			}
		}

		// During the tutorial, taps are still handled but the carousel cannot be turned.
		if (UITutorialManager.GetPtr().m_IsTutorial)
			return;

		ScrollCircel();
		RotationStage();
	}

	private void ClickStage(GameObject obj)
	{
		if (UITutorialManager.GetPtr().IsButtonDown(obj.name) == false)
			return;

		// "Stage_7" parses to 7. The start popup opens only if that stage is no later than the
		// furthest stage tried.
		GameExtern.GetPtr().Stage = System.Convert.ToInt32(obj.name.Replace("Stage_", string.Empty));
		if (ModelManager.GetInstance().GetStageModel().GetTryStage() >= GameExtern.GetPtr().Stage)
		{
			StartPopup.Instance.Init();
			StopRotation();
		}
	}

	public void InitCircleManager(int max_stage, int cur_stage, int focus_stage)
	{
		m_Point = GameObject.Find("UI Root");
		m_MaxSlot = max_stage;
		m_Interval = 30;
		m_FoucsStage = focus_stage;
		// Ten stages give a limit of 300 degrees of total turn.
		m_MaxAngle = (int)(max_stage * m_Interval);

		SetFriendMapInfo();
		SetData(m_MaxSlot);

		LoadSlotObject(cur_stage);
		RotationFromCurStage(focus_stage);

		// InitCycle runs after RotationFromCurStage. On first initialization the slot loop there
		// finds m_SlotList empty, so slots start at their base angles.
		InitCycle();

		// Only one popup path runs: the upgrade shop flag comes first, then a grade level-up, and
		// only if neither applies the share and quest checks.
		if (GameExtern.GetPtr().m_IsUpgradeShop == true)
		{
			GameExtern.GetPtr().m_IsUpgradeShop = false;
			UpgradePopup.Instance.Init(false);
		}
		else if (!CheckLevelUpShop())
		{
			CheckShareAndQuestPopup();
		}

		StageMenuUI.Instance.Init();
	}

	/// <summary>
	/// The quest trigger packet is sent only when no share popup was opened.
	/// </summary>
	public void CheckShareAndQuestPopup()
	{
		// checkとsendポップアップは後に呼ぶこと
		if (!CheckFacebookShare())
		{
			SendTriggerPacket();
		}
	}

	bool CheckFacebookShare()
	{
		if (Extern.m_OldScene != SCENE.GAME)
		{
			return false;
		}

		if (!FacebookSDKManager.Instance.IsLogin())
		{
			return false;
		}
		int stage_count = Extern.m_JsonParse.GetStageCount(GameExtern.GetPtr().AreaItem);
		int stage;

		// With 10 stages, a focus of 5 shares stage 4, and a focus of 10 or more shares stage 10.
		if (m_FoucsStage >= stage_count)
		{
			stage = stage_count;
		}
		else
		{
			stage = m_FoucsStage - 1;
		}

		string code = GameExtern.GetPtr().AreaItem + "_" + stage;

		// The code "<AreaItem>_<stage>" already marked as shared suppresses the popup.
		if (Config.GetPtr().IsDoneShare(code))
		{
			return false;
		}

		if (JsonParse.GetInstance().IsShowFacebookShare(GameExtern.GetPtr().AreaItem, stage))
		{
			string target = GameExtern.GetPtr().AreaItem + "_" + stage;
			FacebookSharePopup.Instance.Init(target);

			return true;
		}

		return false;
	}

	bool CheckLevelUpShop()
	{
		if (Extern.m_OldScene != SCENE.GAME)
		{
			return false;
		}

		int grade = 0;
		int star = ModelManager.GetInstance().GetStageModel().GetAreaStars(GameExtern.GetPtr().AreaItem);
		var sales_group = JsonParse.GetInstance().GetItemInfo(GameExtern.GetPtr().AreaItem).GetSalesGroup(star);

		if (sales_group != null)
		{
			grade = sales_group.Grade;
		}

		// The popup fires only when the star count reaches a higher sales grade than last
		// recorded, and the new grade is stored so it fires once.
		if (Extern.m_OldGrade < grade)
		{
			Extern.m_OldGrade = grade;
			LevelUpPopup.Instance.Init(false);

			return true;    // レベルUPポップアップを出して何もしない
		}

		return false;
	}

	void LoadSlotObject(int cur_stage)
	{
		m_StarPrefab = Resources.Load("Prefabs/CircleStage/StageStar") as GameObject;
		m_OpenGoodsPrefab = Resources.Load("Prefabs/CircleStage/OpenGoods") as GameObject;
		m_OpenEventPrefab = Resources.Load("Prefabs/CircleStage/GB_0001") as GameObject;

		GameObject slot_yoke = Resources.Load("Prefabs/CircleStage/CircleStage") as GameObject;

		for (int i = 0; i < m_MaxSlot; i++)
		{
			GameObject slot = (GameObject)Instantiate(slot_yoke);
			slot.transform.position = new Vector3(0, 2000f, 0);

			CircleObj co = slot.AddComponent<CircleObj>();
			// Stage i sits at 180 + 30i degrees: stage 0 at 180, stage 3 at 270.
			float angle = (180f + m_Interval * i);
			co.InitCircleObj(i, angle, cur_stage);

			m_CircelObjList.Add(co);
		}
	}

	void RotationFromCurStage(int cur_stage)
	{
		m_ScrollAngle = 0;
		if (cur_stage == 1)
			return;

		// A focus of 4 turns everything 90 degrees and sets m_ScrollAngle to 90. A focus of 1
		// leaves it at 0.
		int rotate = (cur_stage - 1) * 30;

		for (int i = 0; i < m_CircelObjList.Count; i++)
		{
			m_CircelObjList[i].Rotation(rotate, true);
		}

		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList[i].Rotation((int)rotate, true);
			m_SlotList[i].SetPos(GetSlotPos(m_SlotList[i].m_Angle));
			m_SlotList[i].SetScale(GetScale(m_SlotList[i].m_Obj.transform.position.y));
		}
		m_ScrollAngle += (int)rotate;
	}

	public void InitCycle()
	{
		GameObject slot = Resources.Load("Prefabs/CircleStage/CircleSlot") as GameObject;

		// The scale reference is the bottom of the ellipse, where items are drawn at full size.
		m_ScalePoint = new Vector3(0f, -(RADIUS_Y), 0f);

		for (int i = 0; i < MAX_POINT; ++i)
		{
			// Twelve slots at 0, 30, ... 330 degrees cover the whole ellipse.
			float angle = m_Interval * i;
			CircleSlot data = new CircleSlot(i, angle, slot, GetSlotPos(angle));
			data.SetScale(GetScale(data.m_Obj.transform.position.y));

			m_SlotList.Add(data);
		}
	}

	public GameObject GetObject(float angle)
	{
		for (int i = 0; i < m_CircelObjList.Count; i++)
		{
			// Angles are matched exactly as floats; returns null if no stage object holds that
			// angle.
			if (m_CircelObjList[i].m_Angle == angle)
				return m_CircelObjList[i].gameObject;
		}
		return null;
	}

	/* 楕円の座標を計算する */
	private Vector3 GetSlotPos(float angle)
	{
		Vector3 v = Vector3.zero;
		// The angle is offset by 90 degrees, so angle 0 maps to (0, 370) at the top and angle 180
		// maps to (0, -370) at the bottom.
		double rad = System.Math.PI * (angle + 90f) / 180d;
		v.x = (float)(RADIUS_X * System.Math.Cos(rad));
		v.y = (float)(RADIUS_Y * System.Math.Sin(rad));
		v.z = -350;

		return v;
	}

	/* 遠近感を出すために縮小処理を実施 */
	private Vector3 GetScale(float y)
	{
		// Distance from the bottom point over 740 gives 0 at the bottom (scale 1) and 1 at the top
		// (scale 0.3).
		float a = Vector2.Distance(m_ScalePoint, new Vector2(0f, y));
		float b = a / (370 + RADIUS_Y);
		float c = 1f - (0.7f * b);

		if (c >= 1f)
		{
			c = 1f;
		}
		return new Vector3(c, c, 1f);
	}

	/* 惰性のパワーを設定 */
	private void SetPower(int power, bool left)
	{
		m_bRotation = true;
		m_Power = (float)power;
		m_bLeftSpin = left;
	}

	/* 回転ストップ */
	private void StopRotation()
	{
		m_bRotation = false;
		m_Power = 0f;
	}

	/* 惰性回転処理 */
	private void RotationStage()
	{
		if (!m_bRotation)
		{
			return;
		}

		// The spin decays by its own step each frame. Power 150 turns 5 degrees and leaves 145,
		// and so on, until power drops below 30 and the step becomes 0.
		int rotate = (int)(m_Power / 30f);

		if (m_bLeftSpin)
		{
			if (m_ScrollAngle >= m_MaxAngle)
			{
				return;
			}
		}
		else
		{
			if (m_ScrollAngle <= 0)
			{
				return;
			}
		}

		for (int i = 0; i < m_CircelObjList.Count; i++)
		{
			m_CircelObjList[i].Rotation(rotate, m_bLeftSpin);
		}

		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList[i].Rotation(rotate, m_bLeftSpin);
			m_SlotList[i].SetPos(GetSlotPos(m_SlotList[i].m_Angle));
			m_SlotList[i].SetScale(GetScale(m_SlotList[i].m_Obj.transform.position.y));
		}

		if (m_bLeftSpin)
		{
			m_ScrollAngle += (int)rotate;
		}
		else
		{
			m_ScrollAngle -= (int)rotate;
		}
		m_Power -= rotate;

		// A zero step ends the spin after one frame that turns nothing.
		if (rotate <= 0)
		{
			StopRotation();
		}
	}

	/* クリックした方向に、少しづつ回転 */
	private void DircetRotation(bool left)
	{
		// The direction is stored even when the limit check below blocks the turn.
		m_bLeftSpin = left;
		if (m_bLeftSpin)
		{
			if (m_ScrollAngle >= m_MaxAngle)
			{
				return;
			}
		}
		else
		{
			if (m_ScrollAngle <= 0)
			{
				return;
			}
		}

		for (int i = 0; i < m_CircelObjList.Count; i++)
		{
			m_CircelObjList[i].Rotation(2, m_bLeftSpin);
		}

		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList[i].Rotation(2, m_bLeftSpin);
			m_SlotList[i].SetPos(GetSlotPos(m_SlotList[i].m_Angle));
			m_SlotList[i].SetScale(GetScale(m_SlotList[i].m_Obj.transform.position.y));
		}

		if (m_bLeftSpin)
		{
			m_ScrollAngle += 2;
		}
		else
		{
			m_ScrollAngle -= 2;
		}
	}

	/* ステージートークンデータ(とりあえずここでやっとく) */
	private void SetData(int max_stage)
	{
		//2から書最後
		for (int i = 2; i <= max_stage; i++)
		{
			if (Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, i).OpenStuff.Count > 0)
			{
				m_StageOpenDic.Add(i, new StageOpen(STAGE_OPEN_TYPE.STUFF, Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, i).OpenStuff[0].ToString()));
			}
			else if (Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, i).OpenGuest.Count > 0)
			{
				m_StageOpenDic.Add(i, new StageOpen(STAGE_OPEN_TYPE.CUSTOMER, Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, i).OpenGuest[0].ToString()));
			}
			else if (Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, i).EventType != StageGiftBox.GB_0000)
			{
				m_StageOpenDic.Add(i, new StageOpen(STAGE_OPEN_TYPE.EVENT, Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, i).EventType.ToString()));
			}
			else
			{
				//何も報酬なし
			}
		}
	}

	/* フレンドXモバイル */
	private void SetFriendMapInfo()
	{
		if (!FacebookSDKManager.Instance.IsLogin())
		{
			return;
		}
		if (GameExtern.GetPtr().m_FaceBookFriend == null)
		{
			return;
		}
		Dictionary<int, List<FacebookFriend>> map = GameExtern.GetPtr().m_FaceBookFriend.GetFriendMap(GameExtern.GetPtr().AreaItem);

		foreach (KeyValuePair<int, List<FacebookFriend>> item in map)
		{
			if (item.Value.Count < 1)
				continue;

			// The player's own entry is preferred over the first friend listed for that stage.
			FacebookFriend friend = item.Value.Find(f => { return f.ME == true; });
			if (friend == null)
				friend = item.Value[0];

			// Only the first picture per stage key is kept.
			if (!m_PictureDic.ContainsKey(item.Key))
			{
				m_PictureDic.Add(item.Key, friend.PictureUrl);
			}
		}
	}

	/* マウスでサークル回転させる */
	private void ScrollCircel()
	{
		if (Input.GetMouseButtonDown(0))
		{
			m_bRotation = false;
			m_MovePos = m_StartPos = Input.mousePosition;
			m_MoveList.Clear();
		}

		if (Input.GetMouseButtonUp(0))
		{
			MouseUp();
			return;
		}

		//最初のポジションはクリックしたときのみ入っているので、初期化のままならreturn
		if (m_StartPos.x == 0 && m_StartPos.y == 0)
		{
			return;
		}

		//マウスボタンが押してた最中の処理
		if (Input.GetMouseButton(0))
		{
			m_MovePos = Input.mousePosition;
			m_MoveList.Add(m_MovePos);

			// The offset is measured from the press point, not the previous frame, so while held
			// beyond 5 pixels the carousel keeps turning 2 degrees per frame. Dragging left spins
			// left and raises m_ScrollAngle.
			int x = (int)(m_MovePos.x - m_StartPos.x);

			//5以下のスクロールは無視。通常のタップでも少しは縦のスクロールが入る為、反応しやすい方向は除外
			if (Math.Abs(x) > 5)
			{
				if (x < 0)
				{
					DircetRotation(true);
				}
				else
				{
					DircetRotation(false);
				}
			}
		}
	}

	private void MouseUp()
	{
		// At least two samples are needed to measure the last frame's motion; otherwise any spin
		// is stopped.
		if (m_MoveList.Count <= 1)
		{
			StopRotation();
			return;
		}

		Vector3 last = m_MoveList[m_MoveList.Count - 1];
		Vector3 last_but = m_MoveList[m_MoveList.Count - 2];

		// A last step of -4 pixels gives power 60, a leftward spin that starts at 2 degrees per
		// frame; steps of 10 pixels or more hit the cap of 150.
		float diff = last.x - last_but.x;
		int ab = (int)Mathf.Abs(diff);
		int power = ab * 15;
		if (power >= 150)
		{

			power = 150;
		}

		if (diff < 0)
		{
			SetPower(power, true);
		}
		else
		{
			SetPower(power, false);
		}
	}
	public void SendTriggerPacket()
	{
		string trigger = ModelManager.GetInstance().GetGuestQuestManager().GetTriggerString();

		// An empty trigger string sends no request.
		if (trigger.Length == 0)
		{
			return;
		}

		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		req.JsonInsertString(trigger , "trigger");

		// The reply is handled asynchronously by RecvTriggerPacket.
		req.DoneFun = RecvTriggerPacket;
		req.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.GetPtr().PushPacket(req);
	}

	void RecvTriggerPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
			case Errors.NO_ERROR:

				List<GuestQuestItems> complete = new List<GuestQuestItems>();
				// Each returned quest id is parsed into GuestQuestItems by name and passed to the
				// quest popup; any other error result is ignored.
				for (int i = 0; i < response["quest"].Count; i++)
				{
					complete.Add((GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value));
				}

				QuestPopupManager.Instance.InitQuestManager(complete, GuestQuestStatus.NotEnought, false);
				break;
			default:
				break;
		}
	}
}
