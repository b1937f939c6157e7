/*
 * Runs the lucky-ball spin screen, where the player picks numbers on a paper, pays with coins or
 * tickets or uses a timed free spin, and watches the draw. A spin request carries the chosen
 * numbers; a successful reply charges the cost locally, stores the winning numbers and starts the
 * presenter's OUT motion, which hands the paper its play step and then creates the ball machine.
 * Each revealed number goes through GetWinnigNumber, which counts matches and advances the winning
 * table. The IN motion pays out through CheckReward and the reward flow, then EndSpinGame readies
 * the paper and slides the spin controls back in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class PowerBallManager : MonoBehaviour
{
	/// <summary>
	/// Root UI object for the whole screen; the paper, presenter, table and machine are given it or
	/// parented to it, so it must exist before they are created.
	/// </summary>
	private GameObject m_Bg;
	private PowerBallPaper m_Paper;
	private PowerBallMachine m_Machine;

	private SkeletonAnimation m_McAni;
	private SkeletonAnimation m_BgAni;
	/// <summary>
	/// Current presenter motion; the completion handler and SetBgMotion both branch on it, so it
	/// must be assigned before either runs.
	/// </summary>
	private MC_MOTION m_CurMcMotion;

	private GameObject m_SpinControl;
	/// <summary>
	/// Position of the spin control at Init, used as the fixed anchor for both slide tweens so
	/// repeated slides never drift.
	/// </summary>
	private Vector3 m_OrgPosSpinControl;

	private SkeletonAnimation m_WinningTabelAni;
	private WINNING_TABLE_MOTION m_CurTableMotion;
	/// <summary>
	/// Matches counted so far in the current spin; reset to zero when a reply arrives and only
	/// increased by GetWinnigNumber.
	/// </summary>
	private int m_MatchCount;
	private List<int> m_WinningNumbers = new List<int>();

	/// <summary>
	/// Local copies of the user's balances, read once in SetPowerBallMoney and changed here for
	/// costs and rewards; the shared money display is refreshed only on exit.
	/// </summary>
	private int m_Coin;
	private int m_Gem;
	private int m_Ticket;
	private DateTime m_FreeSpinTime;

	private int m_CoinCost;
	private int m_TicketCost;

	private UILabel m_labelCoin;
	private UILabel m_labelGem;
	private UILabel m_labelTicket;
	private UILabel m_labelFreeTime;
	private UILabel m_labelCoinCost;
	private UILabel m_labelTicketCost;
	private UIButton m_btnFreeTime;

	private Dictionary<string, object> logParams = new Dictionary<string, object>();

	/// <summary>
	/// Seconds accumulated since the free-spin label was last refreshed.
	/// </summary>
	private float m_Time;

	/// <summary>
	/// Set while a spin request is in flight so that a second click cannot send a duplicate.
	/// </summary>
	private bool m_bSendPacket;
	/// <summary>
	/// Set from sending a spin until DeleteBallMachine or a failed reply; while set, exit is
	/// ignored.
	/// </summary>
	private bool m_bPlayLuckBall;

	private Sound m_PowerBallBgm;

	/// <summary>
	/// Get instance
	/// </summary>
	private static PowerBallManager m_Ptr = null;
	/// <summary>
	/// Returns the instance in the scene, or creates a new GameObject carrying one when none
	/// exists.
	/// </summary>
	public static PowerBallManager GetPtr()
	{
		if (m_Ptr == null)
		{
			m_Ptr = FindObjectOfType(typeof(PowerBallManager)) as PowerBallManager;
			if (m_Ptr == null)
			{
				GameObject obj = new GameObject("PowerBallManager");
				m_Ptr = obj.AddComponent(typeof(PowerBallManager)) as PowerBallManager;
			}
		}
		return m_Ptr;
	}

	/// <summary>
	/// Pauses world sound and starts the looping screen music, which ClickExit stops before
	/// resuming world sound.
	/// </summary>
	private void Start()
	{
		GC.Collect();

		WorldObjectManager.GetPtr().PauseSound();
		m_PowerBallBgm = Sound.Play(SND.LUCKYBALL_SND, true);
	}

	/// <summary>
	/// Refreshes the free-spin countdown once per second; the accumulator is reset to zero, so any
	/// fraction past one second is dropped. This needs Init to have already found the free button
	/// and label.
	/// </summary>
	private void Update()
	{
		m_Time += Time.deltaTime;
		if( m_Time >= 1.0f )
		{
			m_Time = 0.0f;
			UpdateFreeTime();
		}
	}

	/// <summary>
	/// Builds the screen. The order matters: balances and costs are loaded before the label loop
	/// writes the cost text, and m_Bg is created before the paper, presenter and table attach to
	/// it.
	/// </summary>
	public void Init()
	{
		// disable world ui.
		WorldMenuUI.Instance.IsShow(false);
		// The world UI is hidden here and shown again in ClickExit.
		UserMoneyUI.Instance.IsShow(false);

		PopupUIManager.Instance.AddPopup(gameObject);

		GameObject UIRoot = GameObject.Find("UI Root");

		// create bg.
		m_Bg = Instantiate(Resources.Load("Prefabs/PowerBall/BackGround")) as GameObject;
		m_Bg.transform.parent = UIRoot.transform;
		m_Bg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_BgAni = m_Bg.GetComponentInChildren<SkeletonAnimation>();

		m_SpinControl = GameObject.Find("SpinControl");
		m_OrgPosSpinControl = m_SpinControl.transform.localPosition;

		SetPowerBallMoney();

		// create paper.
		CreatePaper();

		// create mc.
		CreateMc();

		// create winning table
		CreateWinningTable();

		// init for getIn spin control
		GetInSpinControl();

		//set button onclick.
		UIButton[] buttons = m_Bg.GetComponentsInChildren<UIButton>();
		// Buttons and labels are matched by exact child name; a child with any other name is left
		// unwired.
		foreach ( UIButton button in buttons )
		{
			if( button.name.Equals("CoinBtn"))
				button.onClick.Add(new EventDelegate(ClickCoinSpin));
			else if ( button.name.Equals("TicketBtn"))
				button.onClick.Add(new EventDelegate(ClickTicketSpin));
			else if ( button.name.Equals("FreeBtn"))
			{
				m_btnFreeTime = button;
				button.onClick.Add(new EventDelegate(ClickFreeSpin));
			}
			else if ( button.name.Equals("ExitBtn"))
			    button.onClick.Add(new EventDelegate(ClickExit));
		}

		UILabel[] labels = m_Bg.GetComponentsInChildren<UILabel>();
		foreach ( UILabel label in labels )
		{
			if ( label.name.Equals("CoinLabel"))
			{
				m_labelCoinCost = label;
				label.text = Extern.GetByTheThousands(m_CoinCost);
			}
			else if ( label.name.Equals("TicketLabel"))
			{
				m_labelTicketCost = label;
				label.text = Extern.GetByTheThousands(m_TicketCost);
			}
			else if ( label.name.Equals("FreeLabel"))
				m_labelFreeTime = label;
			else if ( label.name.Equals("CoinCnt"))
				m_labelCoin = label;
			else if ( label.name.Equals("GemCnt"))
				m_labelGem = label;
			else if ( label.name.Equals("TicketCnt"))
				m_labelTicket = label;
		}

		UpdateUI();
		UpdateFreeTime();
	}

	/// <summary>
	/// Writes all three balances and turns a cost label red when the balance is below it, for
	/// example 900 coins against a 1,000 cost shows red.
	/// </summary>
	private void UpdateUI()
	{
		m_labelCoin.text = Extern.GetByTheThousands(m_Coin);
		m_labelGem.text = Extern.GetByTheThousands(m_Gem);
		m_labelTicket.text = Extern.GetByTheThousands(m_Ticket);

		if( m_Coin < m_CoinCost )
			m_labelCoinCost.color = Color.red;
		else
			m_labelCoinCost.color = Color.white;

		if ( m_Ticket < m_TicketCost )
			m_labelTicketCost.color = Color.red;
		else
			m_labelTicketCost.color = Color.white;
	}

	/// <summary>
	/// A positive remaining time shows the countdown on the free button; at zero or below, the
	/// label is cleared and the button switches to the other sprite.
	/// </summary>
	private void UpdateFreeTime()
	{
		int remainTime = Extern.GetRemainderTimeFromSecond(m_FreeSpinTime);
		if( remainTime > 0 )
		{
			m_btnFreeTime.normalSprite = "btn_2";
			m_labelFreeTime.text = Extern.GetRemainderTimeFromString(m_FreeSpinTime, false);
		}
		else
		{
			m_btnFreeTime.normalSprite = "btn_3";
			m_labelFreeTime.text = string.Empty;
		}
	}

	private void SetPowerBallMoney()
	{
		m_Coin = ModelManager.GetInstance().GetUserData().Coin;
		m_Gem = ModelManager.GetInstance().GetUserData().Gem;
		m_Ticket = ModelManager.GetInstance().GetUserData().Ticket;
		m_FreeSpinTime = ModelManager.GetInstance().GetUserData().PowerBallSpinTime;

		m_CoinCost = JsonParse.GetInstance().GetPowerBallValue(PowerBallItems.SPIN_COIN);
		m_TicketCost = JsonParse.GetInstance().GetPowerBallValue(PowerBallItems.SPIN_TICKET);
	}

	/// <summary>
	/// Applies a successful spin to local state. A free spin rereads the next free time from user
	/// data and schedules a local notification for the remaining seconds; coin and ticket spins
	/// subtract the cost.
	/// </summary>
	private void SetCostMoeny(SPIN_KIND kind)
	{
		if( kind == SPIN_KIND.FREE )
		{
			m_FreeSpinTime = ModelManager.GetInstance().GetUserData().PowerBallSpinTime;

			int remainTime = Extern.GetRemainderTimeFromSecond(m_FreeSpinTime);
			if( remainTime > 0 )
			{
				Extern.LocalPush( remainTime, LOCAL_PUSH.FREE_TICKET );
			}
		}
		else if( kind == SPIN_KIND.COIN )
		{
			m_Coin -= m_CoinCost;
		}
		else if( kind == SPIN_KIND.TICKET )
		{
			m_Ticket -= m_TicketCost;
		}
		UpdateUI();
	}

	/// <summary>
	/// Ignored while a spin is playing, so the screen cannot close mid-draw; otherwise it restores
	/// world UI and sound, sends the trigger packet and destroys both objects.
	/// </summary>
	private void ClickExit()
	{
		if( m_bPlayLuckBall )
			return;

		// update usermoney
		UserMoneyUI.Instance.UpdateUserMoney();

		WorldMenuUI.Instance.IsShow(true);
		UserMoneyUI.Instance.IsShow(true);

		PopupUIManager.Instance.RemoveObject(this.gameObject);

		if(m_PowerBallBgm) m_PowerBallBgm.Stop();

		WorldObjectManager.GetPtr().ResumeSound();
		WorldManager.GetPtr().SendTriggerPacket(false);

		Destroy(m_Bg);
		Destroy(gameObject);
	}

	private void ClickClose()
	{
		ClickExit();
	}

	/// <summary>
	/// With enough coins, a spin is sent only when the paper holds at least four chosen numbers;
	/// with fewer, the click is forwarded to the paper instead.
	/// </summary>
	private void ClickCoinSpin()
	{
		if( m_Coin >= m_CoinCost )
		{
			if( m_Paper.GetChoiceNumberList().Count >= 4 )
			{
				SendPowerBallSpinPacket(SPIN_KIND.COIN);
			}
			else
			{
				m_Paper.ClickPaper();
			}
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
		}
	}

	private void ClickTicketSpin()
	{
		if( m_Ticket >= m_TicketCost )
		{
			if( m_Paper.GetChoiceNumberList().Count >= 4 )
			{
				SendPowerBallSpinPacket(SPIN_KIND.TICKET);
			}
			else
			{
				m_Paper.ClickPaper();
			}
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TICKET"), null);
		}
	}

	/// <summary>
	/// A free spin is allowed once the remaining time reaches zero or less; the same four-number
	/// rule applies.
	/// </summary>
	private void ClickFreeSpin()
	{
		int remainTime = Extern.GetRemainderTimeFromSecond(m_FreeSpinTime);
		if( remainTime <= 0 )
		{
			if(m_Paper.GetChoiceNumberList().Count >= 4 )
			{
				SendPowerBallSpinPacket(SPIN_KIND.FREE);
			}
			else
			{
				m_Paper.ClickPaper();
			}
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TIME"), null);
		}
	}

	/// <summary>
	/// Adds a fresh TweenPosition each call, starting from wherever the control currently is and
	/// ending 300 units above its Init position over 0.2 seconds.
	/// </summary>
	public void GetInSpinControl()
	{
		TweenPosition tween = m_SpinControl.AddComponent<TweenPosition>();
		tween.from = m_SpinControl.transform.localPosition;
		Vector3 to = m_OrgPosSpinControl; to.y = m_OrgPosSpinControl.y + 300.0f;
		tween.to = to;
		tween.duration = 0.2f;
		tween.style = UITweener.Style.Once;
		tween.method = UITweener.Method.Linear;
	}

	/// <summary>
	/// Mirror of GetInSpinControl, ending 300 units below the Init position; it is played when a
	/// spin reply succeeds.
	/// </summary>
	public void GetOutSpinControl()
	{
		TweenPosition tween = m_SpinControl.AddComponent<TweenPosition>();
		tween.from = m_SpinControl.transform.localPosition;
		Vector3 to = m_OrgPosSpinControl; to.y = m_OrgPosSpinControl.y - 300.0f;
		tween.to = to;
		tween.duration = 0.2f;
		tween.style = UITweener.Style.Once;
		tween.method = UITweener.Method.Linear;
	}

	private void CreatePaper()
	{
		GameObject paperObject = Instantiate(Resources.Load("Prefabs/PowerBall/Paper")) as GameObject;
		m_Paper = paperObject.AddComponent<PowerBallPaper>();
		m_Paper.Init(m_Bg);
	}

	private void CreateMc()
	{
		GameObject McObject = Instantiate(Resources.Load("Prefabs/PowerBall/Mc")) as GameObject;
		McObject.transform.parent = m_Bg.transform;
		McObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		McObject.transform.localPosition = new Vector3(-590.0f, -510.0f, -10.0f);
		m_McAni = McObject.GetComponentInChildren<SkeletonAnimation>();
		// Completion of each presenter animation drives its next motion through EndMcMotion.
		m_McAni.state.Complete += EndMcMotion;

		SetMcMotion(MC_MOTION.HI_1);
	}

	private void CreateWinningTable()
	{
		GameObject tableObject = Instantiate(Resources.Load("Prefabs/PowerBall/WinningTabel")) as GameObject;
		tableObject.transform.parent = m_Bg.transform;
		tableObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		tableObject.transform.localPosition = new Vector3(630.0f, 40.0f, -110.0f);
		m_WinningTabelAni = tableObject.GetComponentInChildren<SkeletonAnimation>();
		m_WinningTabelAni.state.Complete += EndWinningTabelMotion;

		SetWinningTabelMotion(WINNING_TABLE_MOTION.HI_1);
	}

	private void CreateBallMachine()
	{
		GameObject ballMachineObject = Instantiate(Resources.Load("Prefabs/PowerBall/PowerBall_Machine")) as GameObject;
		m_Machine = ballMachineObject.AddComponent<PowerBallMachine>();
		m_Machine.Init(m_Bg);
	}

	/// <summary>
	/// Clears the playing flag, which lets ClickExit work again.
	/// </summary>
	public void DeleteBallMachine()
	{
		m_bPlayLuckBall = false;
		Destroy(m_Machine);
	}

	/// <summary>
	/// Selects the clip by m_CurMcMotion rather than by its argument, so SetMcMotion assigns that
	/// field before calling here; the background clip names match the presenter's.
	/// </summary>
	public void SetBgMotion(MC_MOTION motion)
	{
		m_BgAni.skeleton.SetToSetupPose();

		switch ( m_CurMcMotion )
		{
		case MC_MOTION.HI_1:
			m_BgAni.state.SetAnimation(0, "0_hi_1", false);
			break;
		
		case MC_MOTION.HI_2:
			m_BgAni.state.SetAnimation(0, "0_hi_2", false);
			break;
		
		case MC_MOTION.WAIT_0:
			m_BgAni.state.SetAnimation(0, "1_wait_1", false);
			break;
		
		case MC_MOTION.WAIT_1:
			m_BgAni.state.SetAnimation(0, "1_wait_2", false);
			break;
		
		case MC_MOTION.WAIT_2:
			m_BgAni.state.SetAnimation(0, "1_wait_3", false);
			break;
			
		case MC_MOTION.TOUCH:
			m_BgAni.state.SetAnimation(0, "2_touch", false);
			break;
		
		case MC_MOTION.TOUCH_WAIT:
			m_BgAni.state.SetAnimation(0, "2_touch_wait", true);
			break;
		
		case MC_MOTION.IN:
			m_BgAni.state.SetAnimation(0, "3_in", false);
			break;
		
		case MC_MOTION.OUT:
			m_BgAni.state.SetAnimation(0, "3_out", false);
			break;

		case MC_MOTION.GOOD:
			m_BgAni.state.SetAnimation(0, "4_good", false);
			break;

		case MC_MOTION.BAD:
			m_BgAni.state.SetAnimation(0, "5_bad", false);
			break;
		}
	}

	/// <summary>
	/// Besides the presenter clip, IN triggers the reward check and puts the table into WAIT, while
	/// OUT resets the table to the looping zero-of-four clip and starts the paper's play step.
	/// </summary>
	public void SetMcMotion(MC_MOTION motion)
	{
		m_McAni.skeleton.SetToSetupPose();

		m_CurMcMotion = motion;

		SetBgMotion(motion);

		switch ( m_CurMcMotion )
		{
		case MC_MOTION.HI_1:
			m_McAni.state.SetAnimation(0, "0_hi_1", false);
			break;
		
		case MC_MOTION.HI_2:
			m_McAni.state.SetAnimation(0, "0_hi_2", false);
			break;
		
		case MC_MOTION.WAIT_0:
			m_McAni.state.SetAnimation(0, "1_wait_1", false);
			break;
		
		case MC_MOTION.WAIT_1:
			m_McAni.state.SetAnimation(0, "1_wait_2", false);
			break;
		
		case MC_MOTION.WAIT_2:
			m_McAni.state.SetAnimation(0, "1_wait_3", false);
			break;
			
		case MC_MOTION.TOUCH:
			m_McAni.state.SetAnimation(0, "2_touch", false);
			break;
		
		case MC_MOTION.TOUCH_WAIT:
			m_McAni.state.SetAnimation(0, "2_touch_wait", true);
			break;
		
		case MC_MOTION.IN:
			CheckReward(m_MatchCount);
			SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);
			m_McAni.state.SetAnimation(0, "3_in", false);
			break;
		
		case MC_MOTION.OUT:
			SetWinningTabelMotion(WINNING_TABLE_MOTION.ZERO);
			m_Paper.PlayBall();
			m_McAni.state.SetAnimation(0, "3_out", false);
			break;

		case MC_MOTION.GOOD:
			m_McAni.state.SetAnimation(0, "4_good", false);
			break;

		case MC_MOTION.BAD:
			Sound.Play(SND.LUCKYBALL_SORRY_SND, false);
			m_McAni.state.SetAnimation(0, "5_bad", false);
			break;
		}
	}

	/// <summary>
	/// Chains motions: HI_1 to HI_2, then the idle loop; IN ends in GOOD when any number matched
	/// and BAD otherwise; OUT ends by creating the ball machine.
	/// </summary>
	private void EndMcMotion(Spine.AnimationState state, int trackIndex, int loopcnt )
	{
		switch (m_CurMcMotion)
		{
		case MC_MOTION.HI_1:
			SetMcMotion(MC_MOTION.HI_2);
			break;
		
		case MC_MOTION.HI_2:
		case MC_MOTION.WAIT_1:
		case MC_MOTION.WAIT_2:
		case MC_MOTION.GOOD:
		case MC_MOTION.BAD:
			SetMcMotion(MC_MOTION.WAIT_0);
			break;
		
		case MC_MOTION.WAIT_0:
		{
			// Range on ints excludes 100, so values 0 to 99 give WAIT_0 half the time and WAIT_1
			// and WAIT_2 a quarter each.
			int ran = UnityEngine.Random.Range(0, 100);
			if( ran < 50 )
				SetMcMotion(MC_MOTION.WAIT_0);
			else if ( ran >= 50 && ran < 75 )
				SetMcMotion(MC_MOTION.WAIT_1);
			else
				SetMcMotion(MC_MOTION.WAIT_2);
		}
			break;
		
		case MC_MOTION.TOUCH:
			SetMcMotion(MC_MOTION.TOUCH_WAIT);
			break;
		
		case MC_MOTION.IN:
		
			if( m_MatchCount > 0 )
				SetMcMotion(MC_MOTION.GOOD);
			else
				SetMcMotion(MC_MOTION.BAD);
			
			break;
		
		case MC_MOTION.OUT:
			CreateBallMachine();
			break;
		}
	}

	/// <summary>
	/// Only ZERO loops; ONE to FOUR play once with the prize sound and then stay until another
	/// motion is set.
	/// </summary>
	private void SetWinningTabelMotion(WINNING_TABLE_MOTION motion)
	{
		m_WinningTabelAni.skeleton.SetToSetupPose();

		m_CurTableMotion = motion;

		switch( m_CurTableMotion )
		{
		case WINNING_TABLE_MOTION.HI_1:
			m_WinningTabelAni.state.SetAnimation(0, "0_hi_1", false);
			break;
		
		case WINNING_TABLE_MOTION.HI_2:
			m_WinningTabelAni.state.SetAnimation(0, "0_hi_2", false);
			break;
		
		case WINNING_TABLE_MOTION.WAIT:
			m_WinningTabelAni.state.SetAnimation(0, "1_wait", false);
			break;
		
		case WINNING_TABLE_MOTION.ZERO:
			m_WinningTabelAni.state.SetAnimation(0, "2_0of4", true);
			break;
		
		case WINNING_TABLE_MOTION.ONE:
			Sound.Play(SND.LUCKYBALL_PRIZE_SND, false);
			m_WinningTabelAni.state.SetAnimation(0, "2_1of4", false);
			break;
		
		case WINNING_TABLE_MOTION.TWO:
			Sound.Play(SND.LUCKYBALL_PRIZE_SND, false);
			m_WinningTabelAni.state.SetAnimation(0, "2_2of4", false);
			break;
		
		case WINNING_TABLE_MOTION.THREE:
			Sound.Play(SND.LUCKYBALL_PRIZE_SND, false);
			m_WinningTabelAni.state.SetAnimation(0, "2_3of4", false);
			break;
		
		case WINNING_TABLE_MOTION.FOUR:
			Sound.Play(SND.LUCKYBALL_PRIZE_SND, false);
			m_WinningTabelAni.state.SetAnimation(0, "2_4of4", false);
			break;
		
		}
	}

	private void EndWinningTabelMotion(Spine.AnimationState state, int trackIndex, int loopcnt )
	{
		// WAIT restarts itself on completion, so the table idles until a spin changes it.
		switch (m_CurTableMotion)
		{
		case WINNING_TABLE_MOTION.HI_1:
			SetWinningTabelMotion(WINNING_TABLE_MOTION.HI_2);
			break;
		
		case WINNING_TABLE_MOTION.HI_2:
			SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);
			break;
		
		case WINNING_TABLE_MOTION.WAIT:
			SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);
			break;
		}
	}

	// 0 - 없을 때
	// 1 - coin
	// 2,3,4 - gem
	private void CheckReward(int match)
	{
		// No match skips the effect and goes straight to DestroyBezier after one second; one match
		// flies a coin effect, two to four fly a gem effect from a row whose height rises 100
		// units per match.
		switch( match )
		{
		case 0:
			Invoke("DestroyBezier", 1.0f);
			break;
		
		case 1:
			CreateRewardEffect(new Vector3(665.0f, -195.0f, -1), new Vector2(-382, 490), "coin");
			break;
		
		case 2:
			CreateRewardEffect(new Vector3(665.0f, -95.0f, -1), new Vector2(-28, 490), "gem");
			break;
		
		case 3:
			CreateRewardEffect(new Vector3(665.0f, 5.0f, -1), new Vector2(-28, 490), "gem");
			break;
		
		case 4:
			CreateRewardEffect(new Vector3(665.0f, 105.0f, -1), new Vector2(-28, 490), "gem");
			break;
		}
	}

	/// <summary>
	/// The effect object is named by tag so DoneBezierCurve can pick its final sprite. The curve's
	/// control point sits below the start by half the vertical distance: for the coin, start y is
	/// -195 and target y is 490, so the gap is 685 and the control point is at y -537.5.
	/// </summary>
	private void CreateRewardEffect(Vector3 pos, Vector2 target, string tag)
	{
		GameObject UIRoot = GameObject.Find("UI Root");
		GameObject obj = null;
		if( tag.Equals("coin") )
			obj = Instantiate(Resources.Load("Prefabs/Effect/CoinEffect")) as GameObject;
		else
			obj = Instantiate(Resources.Load("Prefabs/Effect/GemEffect")) as GameObject;
		obj.transform.parent = UIRoot.transform;
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		obj.transform.localPosition = pos;
		obj.name = tag;

		GameObject controlPmt = new GameObject("Bezier");
		Bezier bezier = controlPmt.AddComponent<Bezier>();

		Vector2 vEnd = new Vector2( pos.x, pos.y );
		Vector2 vTarget = target;
		Vector2 vCen = new Vector2( pos.x, pos.y - Math.Abs(vEnd.y - vTarget.y) / 2.0f );
		
		bezier.InitBezier(this.gameObject, obj, vEnd, vCen, vTarget, 0.02f, false, true);
	}

	public void DoneBezierCurve(GameObject obj)
	{
		if( obj.name.Equals("coin") )
			obj.GetComponentInChildren<UISprite>().spriteName = "cony_0";
		else
			obj.GetComponentInChildren<UISprite>().spriteName = "jem_0";
	}

	/// <summary>
	/// Adds the reward for m_MatchCount, coins for one and gems for two to four, each read from the
	/// spin settings; zero adds nothing. After one second EndSpinGame resets the paper and
	/// controls.
	/// </summary>
	public void DestroyBezier()
	{
		switch( m_MatchCount )
		{
		case 1:
			m_Coin += JsonParse.GetInstance().GetPowerBallValue(PowerBallItems.MATCH_1);
			break;
		case 2:
			m_Gem += JsonParse.GetInstance().GetPowerBallValue(PowerBallItems.MATCH_2);
			break;
		case 3:
			m_Gem += JsonParse.GetInstance().GetPowerBallValue(PowerBallItems.MATCH_3);
			break;
		case 4:
			m_Gem += JsonParse.GetInstance().GetPowerBallValue(PowerBallItems.MATCH_4);
			break;
		}
		UpdateUI();

		Invoke("EndSpinGame", 1.0f);
	}

	private void EndSpinGame()
	{
		m_Paper.ReadyBall();
		GetInSpinControl();
	}

	/// <summary>
	/// cnt must be an index into the list from the last reply. If the paper's chosen numbers
	/// include this winning number, the count rises. The table changes only when the count reaches
	/// a new value: with picks 3, 7, 12 and 20, a draw of 7 moves it to ONE, and a following 15
	/// leaves ONE playing without a restart.
	/// </summary>
	public int GetWinnigNumber(int cnt)
	{
		int winningNumber = m_WinningNumbers[cnt];
		if( m_Paper.GetChoiceNumberList().Contains(winningNumber) ) m_MatchCount++;

		switch( m_MatchCount )
		{
		case 1:
			if( m_CurTableMotion != WINNING_TABLE_MOTION.ONE)
				SetWinningTabelMotion(WINNING_TABLE_MOTION.ONE);
			break;
		
		case 2:
			if( m_CurTableMotion != WINNING_TABLE_MOTION.TWO)
				SetWinningTabelMotion(WINNING_TABLE_MOTION.TWO);
			break;
		
		case 3:
			if( m_CurTableMotion != WINNING_TABLE_MOTION.THREE)
				SetWinningTabelMotion(WINNING_TABLE_MOTION.THREE);
			break;
		
		case 4:
			if( m_CurTableMotion != WINNING_TABLE_MOTION.FOUR)
				SetWinningTabelMotion(WINNING_TABLE_MOTION.FOUR);
			break;
		}

		return winningNumber;
	}

	/// <summary>
	/// Returns at once while a request is pending; otherwise it marks the spin as playing and sends
	/// the session key, spin kind and chosen numbers, with the reply handled in
	/// RecvPowerBallSpinPacket.
	/// </summary>
	private void SendPowerBallSpinPacket(SPIN_KIND kind)
	{
		if( m_bSendPacket )
			return;

		m_bSendPacket = true;
		m_bPlayLuckBall = true;

		Request reqObject = new GameObject("Request").AddComponent<Request>();
		reqObject.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		reqObject.JsonInsertInt((int)kind, "kind");
		reqObject.JsonInsertString(m_Paper.GetChoiceNumber(), "numbers");
		reqObject.DoneFun = RecvPowerBallSpinPacket;
		reqObject.m_nCmd = Cmds.POWERBALL_SPIN;

		VirtualServer.GetPtr().PushPacket(reqObject);

	}

	private void RecvPowerBallSpinPacket(JSONNode response, Errors error)
	{
		// Cleared before the error is checked, so any reply, including a failure, allows the next
		// request.
		m_bSendPacket = false;

		switch (error)
		{
		case Errors.NO_ERROR:
		
			// On success the controls slide out and the OUT motion starts before the cost and
			// winning numbers are stored; all of this runs in the same call, before the OUT clip
			// completes and creates the machine.
			GetOutSpinControl();
			SetMcMotion(MC_MOTION.OUT);

			SPIN_KIND kind = (SPIN_KIND)response["spin"]["kind"].AsInt;
			int match = response["spin"]["match"].AsInt;

			SetCostMoeny(kind);

			// Clearing the count and the number list here keeps results from the previous spin out
			// of GetWinnigNumber.
			m_MatchCount = 0;
			m_WinningNumbers.Clear();
			JSONNode numbers = response["spin"]["result"];
			for( int i = 0 ; i < numbers.Count ; i++)
			{
				m_WinningNumbers.Add(numbers[i].AsInt);
			}

			// quest
			ModelManager.GetInstance().GetGuestQuestManager().AddTrigger
				( GuestItems.C_2004, 1 );

			// The kind value 0 is compared numerically.
			if ( (int) kind == 0)
			{
				ModelManager.GetInstance().GetGuestQuestManager().AddQuest
					( GuestQuestItems.GQ_1022, 1 );
			}

			switch ( match )
			{
			case 0:
				ModelManager.GetInstance().GetGuestQuestManager().AddQuest
					( GuestQuestItems.GQ_1021, 1 );
				break;
			case 1:
				ModelManager.GetInstance().GetGuestQuestManager().AddQuest
					( GuestQuestItems.GQ_1020, 1 );
				break;
			}

			WorldManager.GetPtr().SendQuestPacket();

			int spinMatchCount = response["spin"]["match"].AsInt;
			logParams.Clear();

			logParams.Add("SpinType", kind.ToString());

			// Logged as a rank where more matches give a smaller value: four matches log 1 and
			// none log 5.
			logParams.Add("Ranking", 5 - spinMatchCount);

			FacebookSDKManager.Instance.LogEvent("LuckBall", logParams);

			break;

		case Errors.UNSTABLE_NETWORK:
			
			// Each failure clears the playing flag, so the player can exit or spin again after the
			// message.
			m_bPlayLuckBall = false;
			GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), null);
			break;

		case Errors.NOT_ENOUGHT_COIN:
			
			m_bPlayLuckBall = false;
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
			break;

		case Errors.NOT_ENOUGHT_TICKET:

			m_bPlayLuckBall = false;
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TICKET"), null);
			break;

		default:

			m_bPlayLuckBall = false;
			GameExtern.OkBox("에러코드: " + error, null);
			break;
		}
	}
}
