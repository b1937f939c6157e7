/*
 * Plays a Spine-animated ball machine and a companion ball box as two chained animation sequences.
 * Init parents the machine, hooks its Complete event and starts IN. Each finished machine
 * animation picks the next one from m_MachineCurMotion: IN, START, then BALL_1 to BALL_4, each of
 * which spawns one shown ball a second later. After BALL_4 the manager's MC motion starts and, a
 * second later, OUT plays. When OUT finishes, the box is sent to its own OUT and the manager
 * deletes the machine. The box moves IN then WAIT, creating its cover in between, and on OUT
 * destroys the cover, the balls and itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;
public class PowerBallMachine : MonoBehaviour
{
	/// <summary>
	/// Read by EndPowerBallMachineMotion to choose the next step, so it must be set before the
	/// animation starts.
	/// </summary>
	private POWERBALL_MACHINE_MOTION m_MachineCurMotion;
	private SkeletonAnimation m_MachineAni;
	
	private BALLBOX_MOTION m_BoxCurMotion;
	private SkeletonAnimation m_BoxAni;
	
	private GameObject m_BallBox;
	private GameObject m_BallBoxCover;
	
	public PowerBallMachine()
	{
	}
	void Start ()
	{
	}
	void Update ()
	{
	}
	/// <summary>
	/// Must run before any other method, since the animation fields are assigned here; parent must
	/// be non-null.
	/// </summary>
	public void Init(GameObject parent)
	{
		this.gameObject.transform.parent		= parent.transform;;
		this.gameObject.transform.localScale	= new Vector3(1.0f, 1.0f, 1.0f);
		this.gameObject.transform.localPosition = new Vector3(-622.0f, -543.0f, 0.0f);

		m_MachineAni = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Subscribed before the first SetAnimation so that the completion of IN is caught.
		m_MachineAni.state.Complete += EndPowerBallMachineMotion;
		SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.IN);
		
		CreateBallBox();
	}
	private void SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION motion)
	{
		// Resets bones so poses left by the previous animation do not carry into the next one.
		m_MachineAni.skeleton.SetToSetupPose();
		m_MachineCurMotion = motion;
		// Triples the speed of every machine animation; the one-second Invoke delays are not
		// affected by this.
		m_MachineAni.timeScale = 3.0f;
		switch (m_MachineCurMotion)
		{
		case	POWERBALL_MACHINE_MOTION.IN:
				m_MachineAni.state.SetAnimation(0, "0_in", false);
				break;
				
		case	POWERBALL_MACHINE_MOTION.START:
				PlaySoundMachine();
				m_MachineAni.state.SetAnimation(0, "1_start", false);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_1:
				PlaySoundRolling();
				// The count of m_ShowBallList at spawn time picks the ball, so BALL_1 to BALL_4
				// show winning numbers 0 to 3.
				Invoke("CreateShowBall", 1.0f);
				m_MachineAni.state.SetAnimation(0, "2_ball_1", false);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_2:
				PlaySoundRolling();
				Invoke("CreateShowBall", 1.0f);
				m_MachineAni.state.SetAnimation(0, "2_ball_2", false);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_3:
				PlaySoundRolling();
				Invoke("CreateShowBall", 1.0f);
				m_MachineAni.state.SetAnimation(0, "2_ball_3", false);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_4:
				PlaySoundRolling();
				Invoke("CreateShowBall", 1.0f);
				m_MachineAni.state.SetAnimation(0, "2_ball_4", false);
				break;
				
		case	POWERBALL_MACHINE_MOTION.OUT:
				m_MachineAni.state.SetAnimation(0, "3_out", false);
				break;
		}
	}
	private void EndPowerBallMachineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_MachineCurMotion)
		{
		case	POWERBALL_MACHINE_MOTION.IN:
				SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.START);
				break;
				
		case	POWERBALL_MACHINE_MOTION.START:
				SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_1);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_1:
				SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_2);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_2:
				SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_3);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_3:
				SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_4);
				break;
				
		case	POWERBALL_MACHINE_MOTION.BALL_4:
				// No further machine animation is set here, so OUT only arrives through the
				// delayed CheckPowerBallResult.
				PowerBallManager.GetPtr().SetMcMotion(MC_MOTION.IN);
				Invoke("CheckPowerBallResult", 1.0f);
				StopSoundMachine();
				break;
				
		case	POWERBALL_MACHINE_MOTION.OUT:
				SetBallBoxMotion(BALLBOX_MOTION.OUT);
				PowerBallManager.GetPtr().DeleteBallMachine();
				break;
		}
	}
	void	PlaySoundRolling()
	{
		Sound sound = Sound.Play(SND.LUCKYBALL_ROLLING_SND, false);
		// Sound.Play may return a false-testing result, so it is checked before the speed is
		// changed.
		if (sound)
		{
			sound.Speed(1.2f);
		}

	}
	void	PlaySoundMachine()
	{
		// Kept so StopSoundMachine can stop this sound once BALL_4 finishes.
		m_MachineBgm = Sound.Play(SND.LUCKYBALL_MACHINE_SND, false);
	}
	void	StopSoundMachine()
	{
		if (m_MachineBgm)
		{
			m_MachineBgm.Stop();
		}
	}
	private void CheckPowerBallResult()
	{
		SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.OUT);
	}
	private void CreateBallBox()
	{
		m_BallBox = Instantiate(Resources.Load("Prefabs/PowerBall/BallBox")) as GameObject;
		// Parented to the machine's parent, so its local position is in the same space as the
		// machine's.
		m_BallBox.transform.parent		 = this.gameObject.transform.parent;
		m_BallBox.transform.localScale	 = new Vector3(1.0f, 1.0f, 1.0f);
		m_BallBox.transform.localPosition = new Vector3(341.8f, -415.8f, 0.0f);
		
		m_BoxAni	= m_BallBox.GetComponentInChildren<SkeletonAnimation>();
		m_BoxAni.state.Complete += EndBallBoxMotion;
		SetBallBoxMotion(BALLBOX_MOTION.IN);
	}
	private void DeleteBallBox()
	{
		Destroy(m_BallBox);
	}

	public void SetBallBoxMotion(BALLBOX_MOTION motion)
	{
		// Unlike the machine, the box keeps its default animation speed.
		m_BoxAni.skeleton.SetToSetupPose();

		m_BoxCurMotion = motion;
		switch (m_BoxCurMotion)
		{
		case	BALLBOX_MOTION.IN:
				m_BoxAni.state.SetAnimation(0, "0_in", false);
				break;
			
		case	BALLBOX_MOTION.WAIT:
				m_BoxAni.state.SetAnimation(0, "1_wait", false);
				break;
			
		case	BALLBOX_MOTION.OUT:
				// The cover and all shown balls are destroyed when OUT starts, before the box
				// animation plays.
				DeleteBallBoxCover();
				m_BoxAni.state.SetAnimation(0, "2_out", false);
				break;
		}
	}
	private void EndBallBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_BoxCurMotion)
		{
		case	BALLBOX_MOTION.IN:
				CreateBallBoxCover();
				SetBallBoxMotion(BALLBOX_MOTION.WAIT);
				break;
			
		// WAIT is a resting state and the box stays there until SetBallBoxMotion(OUT) is called.
		case	BALLBOX_MOTION.WAIT:
				break;
			
		case	BALLBOX_MOTION.OUT:
				// The box object is destroyed only after its OUT animation has finished.
				DeleteBallBox();
				break;
		}
	}
	private void CreateBallBoxCover()
	{
		m_BallBoxCover = Instantiate(Resources.Load("Prefabs/PowerBall/BallBox_Cover")) as GameObject;
		m_BallBoxCover.transform.parent		  = this.gameObject.transform.parent;
		m_BallBoxCover.transform.localScale	  = new Vector3(1.0f, 1.0f, 1.0f);
		m_BallBoxCover.transform.localPosition = new Vector3(450.68f, -394.1f, 0.0f);
	}
	private void DeleteBallBoxCover()
	{
		DeleteShowBall();
		Destroy(m_BallBoxCover);
	}
	
	private	List<GameObject> m_ShowBallList		= new List<GameObject>();
	
    private	void 	CreateShowBall()
    {
    	// cnt is both the winning-number index and the landing slot; for the third ball cnt is 2,
    	// giving x = 40 + 2 × 160 = 360 and a duration of 0.5 − 0.2 = 0.3 s.
    	int cnt	= m_ShowBallList.Count;
    	
		GameObject ball = Instantiate(Resources.Load("Prefabs/PowerBall/Ball")) as GameObject;
		ball.transform.parent		= this.gameObject.transform.parent;
		ball.transform.localScale	= new Vector3(1.0f, 1.0f, 1.0f);
		ball.transform.localPosition= new Vector3(828.0f, -390.0f, 0.0f);
		
		tk2dSprite tk2dspr	= ball.GetComponent<tk2dSprite>();
		int winningNumber	= PowerBallManager.GetPtr().GetWinnigNumber(cnt);
		tk2dspr.SetSprite("ball_" + winningNumber);

		TweenPosition	tween		= ball.AddComponent<TweenPosition>();
		tween.from					= ball.transform.localPosition;
		tween.to					= new Vector3(40.0f + cnt * 160.0f, -421.0f, 0.0f);
		tween.duration				= 0.5f - cnt * 0.1f;
		tween.style					= UITweener.Style.Once;
		tween.method				= UITweener.Method.Linear;
		
		TweenRotation rotTween		= ball.AddComponent<TweenRotation>();
		// A random starting angle keeps the balls from spinning in step.
		rotTween.from				= new Vector3(0.0f, 0.0f, (float)UnityEngine.Random.Range(0, 360));
		rotTween.to					= new Vector3(0.0f, 0.0f, -360.0f);
		rotTween.style				= UITweener.Style.Loop;
		rotTween.duration			= 0.2f;
		
		// The spin component is removed when the slide ends, so the ball stops turning once it is
		// at rest.
		Destroy(rotTween, tween.duration);
		
		m_ShowBallList.Add(ball);
	}
	private void	DeleteShowBall()
	{
		for (int i = 0; i < m_ShowBallList.Count; ++i)
		{
			Destroy(m_ShowBallList[i]);
		}
		// The list is cleared so a later spawn starts again at index 0.
		m_ShowBallList.Clear();
	}
    private Sound m_MachineBgm;
}
