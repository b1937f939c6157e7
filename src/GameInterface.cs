/*
 * Runs the in-game HUD: it counts play time against a stage limit, shows coin progress with star
 * thresholds on a bar, and feeds customers into the shop on a timer from a queue of icons.
 * InitGameInterface must run before Update does useful work, because it reads the stage settings,
 * finds child widgets by name and builds the icon queue. Each frame, unless the game is paused or
 * in a tutorial, Update advances the clock, or after game over turns leftover time into coins, and
 * then advances the customer timer. When that timer fills and a chair is free, the front icon
 * animates out, a customer is created, and DoneEnterShop and AddNextCustomerIcon shift and refill
 * the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameInterface : MonoBehaviour
{
	private const int MAX_NEXT_ICON = 4;
	private const int WARNING_TIME = 10;

	/// <summary>
	/// Elapsed seconds, counting up and clamped at m_MaxPlayTime; remaining time is always derived
	/// as m_MaxPlayTime minus this value, and AddPlayTime lowers it to give time back.
	/// </summary>
	public float m_PlayTime = 0.0f;

	private UILabel m_labelPlayTime;
	private UILabel m_labelMaxPlayer;
	private UILabel m_labelCoin;
	private UIProgressBar m_CoinBar;
	private UIProgressBar m_CallTimeBar;
	private UISprite m_ShopIcon;

	public float m_MaxPlayTime = 0.0f;
	/// <summary>
	/// Pixel width of the CoinBar_Front sprite, used to turn star coin thresholds into x offsets
	/// along the bar.
	/// </summary>
	private int m_MaxBarLen;

	private float m_AddCustomerTime = 0.0f;
	private int m_CustomerGenTime;

	/// <summary>
	/// Coin thresholds for each star, taken from the stage. m_StarImg is indexed by the number in
	/// each "Star_N" sprite name, so indices 0 to 2 fit.
	/// </summary>
	private List<int> m_StarPoint = new List<int>();
	private List<float> m_StarPos = new List<float>();
	private UISprite[] m_StarImg = new UISprite[3];
	/// <summary>
	/// Marks stars whose pop animation has already played, so that frequent UpdateCoin calls start
	/// it only once per star.
	/// </summary>
	private bool[] m_StarAni = new bool[3];

	private bool m_bWarning = false;
	private GameObject m_WarningObj;

	private Sound m_WarningSnd;

	private List<GameObject> m_NextCustomerIcon = new List<GameObject>();

	public DataType m_MaxCoin = new DataType ();

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (GameManager.GetPtr().m_bPause)
			return;
		if(ImageTutorialManager.GetPtr().m_IsTutorial)
			return;
		if(!GameManager.GetPtr().m_bGameOver) {
			CheckPlayTime();
		}
		else {
			// After game over, one second of remaining time is converted into coins on every frame
			// until the clock reaches its limit.
			TimeBonusEffect(1);
		}
		CheckAddCustomer();
	}

	private void CheckAddCustomer()
	{
		if(TutorialManager.GetPtr().m_IsTutorial)
		{
			// In the tutorial, the customer timer holds while exactly one customer is present.
			if(CustomerManager.GetPtr().m_CustomerCnt == 1)
				return;
		}

		// 게임이 종료 됐다면 손님 입장 불가.
		if(GameManager.GetPtr().m_bGameOver)
			return;

		m_AddCustomerTime += Time.deltaTime;
		
		// Fraction of the spawn interval that has passed: with NextGenTime 5 and 2.5 s accrued it
		// is 0.5. If EnterShop fails, the timer stays full and entry is retried on every frame.
		float scale = m_AddCustomerTime / m_CustomerGenTime;
		if(scale >= 1.0f) {
			scale = 1.0f;
			if(EnterShop())
				m_AddCustomerTime = 0.0f;
		}
		
		m_CallTimeBar.value = scale;
	}

	public void InitGameInterface(ModelManager model)
	{
		StageStruct stage = Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage);
		
		m_CustomerGenTime = stage.NextGenTime;

		GameObject root = GameObject.Find("UI Root");

		gameObject.transform.parent = root.transform;
		gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		m_StarPoint = stage.Stars;
		m_MaxCoin.INT = stage.MaxCoin; 
		// The time limit is the stage play time plus the interior upgrade bonus for play time.
		m_MaxPlayTime = stage.Playtime + GameManager.GetPtr().GetInteirorValue (UpgradeAttribute.PlayTime);
		
		UILabel []labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels) {
			if(label.name.Equals("PlayTime")) {
				m_labelPlayTime = label;
			}
			else if(label.name.Equals("MaxPlayer")) {
				m_labelMaxPlayer = label;
			}
			else if(label.name.Equals("Coin")) {
				m_labelCoin = label;
			}
		}

		UISprite []sprite = gameObject.GetComponentsInChildren<UISprite>();
		foreach(UISprite s in sprite) {
			if(s.name.Contains("Star_")) {
				// "Star_2" gives index 2.
				int idx = Convert.ToInt32(s.name.Replace("Star_", string.Empty));
				m_StarImg[idx] = s;
			}
			else if(s.name.Equals("CoinBar_Front")) {
				m_MaxBarLen = s.width;
			}
			else if(s.name.Equals("ShopIcon")) {
				m_ShopIcon = s;
				s.spriteName = "thema_" + GameExtern.GetPtr().GetAreaString();
			}
		}
		
		UIButton []btns = gameObject.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btns) {
			if(btn.name.Equals("PauseBtn")) {
				EventDelegate e = new EventDelegate(new EventDelegate.Callback(ClickPauseBtn));
				EventDelegate.Add(btn.onClick, e);
			}
		}

		UIProgressBar []progs = gameObject.GetComponentsInChildren<UIProgressBar>();
		foreach(UIProgressBar prog in progs) {
			if(prog.name.Equals("CoinBg")) {
				m_CoinBar = prog;
			}
			else if(prog.name.Equals("CallTimeBg")) {
				m_CallTimeBar = prog;
			}
		}

		float maxCoin = m_MaxCoin.INT;
		for(int i = 0; i < m_StarPoint.Count; i++) {
			// Example: a threshold of 500 with MaxCoin 1000 on a 400 px bar gives an offset of
			// 200.
			float pos = (float)m_StarPoint[i] / (float)maxCoin;
			m_StarPos.Add(m_MaxBarLen * pos);
			SetStarReposition(i, (int)m_StarPos[i]);
		}

		UpdatePlayTimeUI();
		UpdateCoin();

		// Each icon consumes the first name in CustomerManager's icon list.
		for (int i = 0; i < MAX_NEXT_ICON; i++)
			CreateNextCustomerIcon (i, new Vector3(1.0f, 1.0f, 1.0f));
	}

	public void ClickPauseBtn()
	{
		if(TutorialManager.GetPtr().m_IsTutorial)
			return;
		if(GameManager.GetPtr().m_bPause)
			return;
		// Pausing is refused once the remaining time truncates to zero.
		if(CheckTimeOver())
			return;
		GameManager.GetPtr().m_bPause = true;
		ThemeManager.GetPtr().m_ObjShop.SendMessage("PauseGame");
		CustomerManager.GetPtr().Pause();
		PausePopup.Instance.Init();
	}

	public void ResumeGame()
	{
		GameManager.GetPtr().m_bPause = false;
		ThemeManager.GetPtr().m_ObjShop.SendMessage("ResumeGame");
		CustomerManager.GetPtr().Resume();
	}

	private void SetStarReposition(int idx, int pos)
	{
		Vector3 sp = m_StarImg[idx].transform.localPosition;
		// The bar is treated as centered on its pivot, so its left edge is at -width/2. In the
		// example above, -200 + 200 places the star at 0.
		sp.x = -(m_MaxBarLen / 2) + pos;
		m_StarImg[idx].transform.localPosition = sp;
	}

	protected void CheckPlayTime()
	{
		if(TutorialManager.GetPtr().m_IsTutorial)
			return;
		m_PlayTime += Time.deltaTime;

		UpdatePlayTimeUI();

		if(m_PlayTime >= m_MaxPlayTime)
		{
			m_PlayTime = m_MaxPlayTime;
			GameManager.GetPtr().TimeOver();
		}
	}

	public bool CheckTimeOver()
	{
		// Truncation means 0.7 s left already counts as over.
		if((int)(m_MaxPlayTime - m_PlayTime) <= 0)
			return true;
		return false;
	}

	/// <summary>
	/// Moves the clock forward by sec seconds and pays sec × TimeBonus coins for each step. The
	/// step that reaches the limit pays nothing and ends the bonus. With TimeBonus 10 and 3.5 s
	/// left, the first three calls pay 10 each and the fourth clamps and ends.
	/// </summary>
	public void TimeBonusEffect(int sec)
	{
		if(m_PlayTime >= m_MaxPlayTime)
			return;

		AreaStruct item = Extern.m_JsonParse.GetItemInfo(GameExtern.GetPtr().AreaItem);
		int getCoin = sec * item.TimeBonus;
		m_PlayTime += sec;
		UpdatePlayTimeUI ();
		if(m_PlayTime >= m_MaxPlayTime)
		{
			m_PlayTime = m_MaxPlayTime;
			GameManager.GetPtr().EndTimeBonusEffect();
		}
		else
		{
			GameManager.GetPtr().m_TotalCoin.INT += getCoin;
			GameManager.GetPtr().UpdateUI();
		}
	}

	public int GetRemainingTime()
	{
		return (int)(m_MaxPlayTime - m_PlayTime);
	}

	public void AddPlayTime(int sec)
	{
		int getTime = sec;
		// Giving back time lowers elapsed time, which is not allowed to go below zero.
		m_PlayTime -= sec;
		if(m_PlayTime <= 0.0f)
		{
			getTime -= (int)m_PlayTime;
			m_PlayTime = 0.0f;
		}

		// The label stays enlarged and green for getTime seconds, until OrgColor restores it.
		m_labelPlayTime.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
		m_labelPlayTime.color = Color.green;
		Invoke("OrgColor", getTime);

		float remainingTime = m_MaxPlayTime - m_PlayTime;
		// Clears the countdown warning if the added time lifts the remaining time above 10 s.
		// Because m_bWarning is reset, a later drop into the 9–10 s window can raise the warning
		// again.
		if(remainingTime > WARNING_TIME)
			DeleteWarning();
	}

	private void OrgColor()
	{
		m_labelPlayTime.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_labelPlayTime.color = Color.white;
	}

	private void UpdatePlayTimeUI()
	{
		float remainingTime = m_MaxPlayTime - m_PlayTime;
		// Example: 75.4 s remaining shows as 01:15.
		int minute = (int)(remainingTime  / 60.0f);
		int sec = (int)(remainingTime % 60.0f);
		m_labelPlayTime.text = string.Format("{0:00}:{1:00}", minute, sec);

		m_labelMaxPlayer.text = CustomerManager.GetPtr().GetCurrentCustomerCount();

		// The window is about a second wide, so some frame lands inside it. The m_bWarning check
		// in CreateWarning keeps the warning to a single instance.
		if(remainingTime >= 9.0f && remainingTime <= 10.0f)
			CreateWarning();
	}

	private void CreateWarning()
	{
        if (m_bWarning || GameManager.GetPtr().m_bTimeOver || GameManager.GetPtr().m_bGameOver)
            return;
		m_bWarning = true;
		m_WarningObj = Instantiate (Resources.Load("Prefabs/Box/Warning")) as GameObject;
		m_WarningSnd = Sound.Play (SND.CLOSE_ALARM_SND, false);
	}

	public void DeleteWarning()
	{
		if(m_WarningSnd)
			m_WarningSnd.Stop ();
		m_bWarning = false;
		Destroy (m_WarningObj);
	}

	public void UpdateCoin()
	{
		m_CoinBar.value = (float)GameManager.GetPtr().m_TotalCoin.INT / (float)m_MaxCoin.INT;
		m_labelCoin.text = string.Format("{0:#,0}", GameManager.GetPtr().m_TotalCoin.INT);

		for(int i = 0; i < m_StarPoint.Count; i++) {
			if(GameManager.GetPtr().m_TotalCoin.INT >= m_StarPoint[i]) {
				if(m_StarAni[i] == false) {
					m_StarAni[i] = true;
					StarScaleAni(m_StarImg[i].gameObject);
				}
				// A star whose threshold is no longer met reverts to ui_10, but m_StarAni stays
				// set, so its animation does not replay.
				m_StarImg[i].spriteName = "ui_11";
			}
			else {
				m_StarImg[i].spriteName = "ui_10";
			}
		}
	}

	/// <summary>
	/// Doubles the star's scale over 0.2 s. iTween then calls DoneStarScaleAni on this object,
	/// which halves the scale back to the original size.
	/// </summary>
	private void StarScaleAni(GameObject obj)
	{
		Hashtable hash = new Hashtable();
		hash.Add("x", 2);
		hash.Add("y", 2);
		hash.Add("time", 0.2f);
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("oncomplete", "DoneStarScaleAni");
		hash.Add("oncompletetarget", this.gameObject);
		hash.Add("oncompleteparams", obj);
		
		iTween.ScaleBy(obj, hash);
	}

	private void DoneStarScaleAni(GameObject obj)
	{
		Hashtable hash = new Hashtable();
		hash.Add("x", 0.5f);
		hash.Add("y", 0.5f);
		hash.Add("time", 0.2f);
		hash.Add("easetype", iTween.EaseType.linear);
		
		iTween.ScaleBy(obj, hash);
	}

	private void CreateNextCustomerIcon(int idx, Vector3 scale)
	{
		GameObject obj = Instantiate (Resources.Load("Prefabs/UI/NextCustomerIcon")) as GameObject;
		UISprite sp = obj.GetComponent<UISprite> ();
		
		obj.transform.parent = m_ShopIcon.transform;
		obj.transform.localScale = scale;
		// Slots are spaced 100 units apart, starting at x=113 relative to the shop icon.
		obj.transform.localPosition = new Vector3 (113 + idx * 100, 0, -1);
		
		string name = CustomerManager.GetPtr ().m_CustomerIconList [0];
		sp.spriteName = name;
		CustomerManager.GetPtr ().m_CustomerIconList.Remove (name);
		
		m_NextCustomerIcon.Add (obj);
	}

	/// <summary>
	/// Returns false when the queue is empty or no chair is free, so CheckAddCustomer does not
	/// reset its timer. Otherwise the front icon slides 0.2 units left and shrinks to 0.2 scale
	/// over 0.3 s, while the customer is created at once. DoneEnterShop receives the icon's
	/// starting x.
	/// </summary>
	private bool EnterShop()
	{
		if (m_NextCustomerIcon.Count <= 0)
			return false;
		
		int idx = ChairManager.GetPtr().GetEmptyChairIndex();
		if(idx == -1)
		{
			return false;
		}
		
		// Make Effect
		GameObject obj = m_NextCustomerIcon[0];
		Hashtable hash0 = new Hashtable();
		hash0.Add("x", obj.transform.position.x - 0.2f);
		hash0.Add("time", 0.3f);
		hash0.Add("easetype", iTween.EaseType.linear);
		hash0.Add("oncomplete", "DoneEnterShop");
		hash0.Add("oncompletetarget", this.gameObject);
		hash0.Add("oncompleteparams", obj.transform.position.x);
		iTween.MoveTo(obj, hash0);
		
		Hashtable hash1 = new Hashtable();
		hash1.Add("x", 0.2f);
		hash1.Add("y", 0.2f);
		hash1.Add("time", 0.3f);
		hash1.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleBy(obj, hash1);
		
		CustomerManager.GetPtr().CreateCustomer(idx);
		
		return true;
	}

	private void DoneEnterShop(float pos)
	{
		// Each remaining icon tweens to the position of the one ahead of it. That position is read
		// before its own tween has moved it, so the queue shifts by exactly one slot.
		Destroy (m_NextCustomerIcon [0]);
		m_NextCustomerIcon.Remove (m_NextCustomerIcon[0]);
		
		float nextPos = pos;
		for(int i = 0; i < m_NextCustomerIcon.Count; i++) {
			iTween.MoveTo(m_NextCustomerIcon[i], iTween.Hash("x", nextPos, "time", 0.5f));
			nextPos = m_NextCustomerIcon[i].transform.position.x; 
		}
		
		// Waits 0.5 s, the length of the shift tween, before appending a new icon.
		Invoke("AddNextCustomerIcon", 0.5f);
	}

	private void AddNextCustomerIcon()
	{
		if (CustomerManager.GetPtr ().m_CustomerIconList.Count <= 0)
			return;
		// Slot 3 is the last of the four slots. The new icon starts at 0.2 scale and ScaleBy 5
		// brings it to full size.
		int idx = 3;
		CreateNextCustomerIcon (idx, new Vector3 (0.2f, 0.2f, 1.0f));
		
		GameObject obj = m_NextCustomerIcon [idx];
		Hashtable hash = new Hashtable ();
		hash.Add ("x", 5);
		hash.Add ("y", 5);
		hash.Add ("time", 0.2f);
		hash.Add ("easetype", iTween.EaseType.linear);
		
		iTween.ScaleBy (obj, hash);
	}
}
