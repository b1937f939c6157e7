/*
 * Shows the daily reward calendar, marks today's reward and animates it into the money display.
 * CreatePopup fills one cell per Daily_N sprite from the bonus list, commits the bonus for the
 * entry whose IsNew is 1 and logs its index. When the open animation ends, EndOpen adds the
 * animated character and, if a today stamp was found, hides the close button and runs the stamp
 * tween, then a Bezier flight of the reward icon. bNotExit keeps the popup open until
 * DestroyBezier clears it, and closing sends a trigger packet whose flag depends on how the popup
 * was opened.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class DailyRewardPopup : MonoBehaviour {
	#region variable
	private GameObject objPrefab;
	private GameObject objNorma;
	private UIWidget widgetBg;
	private UISprite sprTitle;
	private UISprite sprTodayStamp;
	private UISprite sprIcon;
	private bool isOpenShowing;
	private bool isUIBtn;
	/// <summary>
	/// Parent of the reward icon before it is moved to UI Root for the flight; DoneBezierCurve puts
	/// the icon back under it.
	/// </summary>
	private Transform originTransform;
	private MoneyTypes rewardType;
	/// <summary>
	/// True from Init until the reward flight ends, or until EndOpen finds no today stamp;
	/// ClickClose does nothing while it is set.
	/// </summary>
	private bool bNotExit;
	private UIButton btnClose;
	private Dictionary<string, object> logParams = new Dictionary<string, object>();

	#endregion
	
	#region property
	static private DailyRewardPopup _instance = null;
	static public DailyRewardPopup Instance  {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(DailyRewardPopup)) as DailyRewardPopup;
				
				if(!_instance) {
					_instance = new GameObject("DailyRewardPopup").AddComponent(typeof(DailyRewardPopup)) as DailyRewardPopup;
				}
			} 
			
			return _instance;
		}
	}
	
	#endregion
	
	#region Lifetime
	/// <summary>
	/// ui_btn is stored and decides the flag passed to SendTriggerPacket when the popup closes.
	/// </summary>
	public void Init(bool ui_btn) {
		isUIBtn = ui_btn;
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup( gameObject);
		bNotExit = true;
		CreatePopup();
		UIWidget[] wdg = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget tempWdg in wdg) {
			if(tempWdg.name.Equals("Container")) {
				widgetBg = tempWdg;
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
	}
	
	void EndOpen() {
		isOpenShowing = false;
		CreateHelper();
		Sound.Play(SND.DAILY_CHECK_SND);
		// Waits one second before the stamp appears; the close button stays hidden until
		// DestroyBezier shows it again.
		if(sprTodayStamp != null) {
			btnClose.gameObject.SetActive( false );
			Invoke("StartStampEffect", 1f);
		} else {
			bNotExit = false;
		}
	}

	/// <summary>
	/// The stamp drops from 2.5 times its size to normal over half a second with a bounce, and the
	/// tween then calls CreateRewardEffect on this object by name.
	/// </summary>
	void StartStampEffect() {
		sprTodayStamp.enabled = true;
		TweenScale ts = sprTodayStamp.gameObject.AddComponent<TweenScale>();
		ts.from = new Vector3(2.5f, 2.5f, 1f);
		ts.to = new Vector3(1f, 1f, 1f);
		ts.duration = 0.5f;
		ts.method = UITweener.Method.BounceIn;
		ts.callWhenFinished = "CreateRewardEffect";
		ts.eventReceiver = gameObject;
	}

	void CreateRewardEffect() {
		GameObject gui = GameObject.Find("UI Root");
		Vector2 reward = Vector2.zero;
		// Each money type has its own fixed target point; any other type keeps Vector2.zero.
		switch(rewardType) {
		case MoneyTypes.Coin:
			reward = new Vector2(-388, 481);
			break;
		case MoneyTypes.Ticket:
			reward = new Vector2(258, 481);
			break;
		case MoneyTypes.Gem:
			reward = new Vector2(-34, 481);
			break;
		}
	
		// Setting the parent keeps the world position, so the localPosition read next is in UI
		// Root space, the same space as the fixed targets.
		originTransform = sprIcon.transform.parent;
		sprIcon.transform.parent = gui.transform;
		Bezier bezier = sprIcon.gameObject.AddComponent<Bezier>();
		
		Vector2 st = new Vector2(sprIcon.transform.localPosition.x, sprIcon.transform.localPosition.y);
		Vector2 ed = reward;
		// The control point shares the start's x and sits half the vertical distance below the
		// start, e.g. start (0, -100) and target (-388, 481) give a control point of (0, -390.5).
		Vector2 c0 = new Vector2(st.x, st.y - (Mathf.Abs(st.y - ed.y) / 2));
		bezier.InitBezier( gameObject, sprIcon.gameObject,  st, c0, ed, 0.02f );
	}

	/// <summary>
	/// Refreshes the money display and puts the icon back in its cell at the local origin.
	/// </summary>
	public void DoneBezierCurve(GameObject obj) {
		UserMoneyUI.Instance.UpdateUserMoney();
		sprIcon.transform.parent = originTransform;
		sprIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// Clearing bNotExit and showing the close button again is what lets ClickClose proceed after
	/// the reward flight.
	/// </summary>
	public void DestroyBezier() {
		bNotExit = false;
		btnClose.gameObject.SetActive( true );
	}

	void CreateHelper() {
		objNorma = Instantiate( Resources.Load("Prefabs/Char/PopupNorma") ) as GameObject;
		Vector3 vec = objNorma.transform.position;
		objNorma.transform.parent = objPrefab.transform;
		objNorma.transform.localScale = new Vector3( 1f, 1f, 1f );
		// The prefab's own world position is reused as its local position under the popup.
		objNorma.transform.localPosition = vec;
		objNorma.GetComponent<MeshRenderer>().sortingOrder = 3;
		
		SkeletonAnimation ske = objNorma.GetComponentInChildren<SkeletonAnimation>();
		ske.skeleton.SetToSetupPose();
		// The hello animation plays once and idle is queued to loop after it on the same track.
		ske.state.SetAnimation(0, "hello", false);
		ske.state.AddAnimation(0, "idle", true, 0);
	}

	void CreatePopup() {
		int iDay = 0;
		objPrefab = Instantiate( Resources.Load("Over100/UI/DailyRewardPopup") ) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );
		List<DailyBonus> list = ModelManager.GetInstance().GetDailyData().GetBonusList();
		
		UISprite[] sprite = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite tempSprite in sprite) {
			if(tempSprite.name.Equals("Title")) {
				sprTitle = tempSprite;
			}
			else if(tempSprite.name.Contains("Daily_") ) {
				// The cell index comes from the sprite name, e.g. Daily_3 gives idx 3 and the
				// label "4 DAY"; idx indexes list directly, and a remainder that is not an integer
				// makes Convert.ToInt32 throw.
				int idx = System.Convert.ToInt32(tempSprite.name.Replace("Daily_", string.Empty));
				
				UILabel[] label =  tempSprite.GetComponentsInChildren<UILabel>();
				foreach(UILabel tempLabel in label) {
					if(tempLabel.name.Equals("Day")) {
						tempLabel.trueTypeFont = Config.GetPtr().FONT;
						tempLabel.text = (idx+1) + " DAY";
					}
					else if(tempLabel.name.Equals("RewardCount") ) {
						tempLabel.text = Extern.GetByTheThousands(list[idx].RewardCount);
						// Entries with IsNew 2 get their count at half opacity, an off icon and a
						// visible stamp.
						if(list[idx].IsNew == 2) {
							Color tempColor = tempLabel.color;
							tempColor.a = 0.5f;
							tempLabel.color = tempColor;
						}
					}
				}
				
				UISprite[] sprCtrl = tempSprite.GetComponentsInChildren<UISprite>();
				foreach(UISprite tempCtrl in sprCtrl) {
					if(tempCtrl.name.Equals("Icon")) {
						int icon = 0;
						// Coin, ticket and gem map to icons 0, 1 and 2, except a gem at index 9,
						// which uses icon 3; a type not listed keeps icon 0.
						switch(list[idx].Reward) {
						case MoneyTypes.Coin:
							icon = 0;
							break;
						case MoneyTypes.Ticket:
							icon = 1;
							break;
						case MoneyTypes.Gem:
							if(idx == 9) { 
								icon = 3;
							} else {
								icon = 2;
							}
							break;
						}
						if(list[idx].IsNew == 2) { 
							tempCtrl.spriteName = "icon_"+icon+"_off";
						} else {
							tempCtrl.spriteName = "icon_"+icon+"_on";
						}
						if(list[idx].IsNew == 1) {
							sprIcon = tempCtrl;
						}
					} else if(tempCtrl.name.Equals("Stamp")) {
						if(list[idx].IsNew == 2) {
							tempCtrl.enabled = true;
							// Random.Range with ints excludes the upper bound, so each offset lies
							// between -10 and 9.
							int rotate = UnityEngine.Random.Range(-10, 10);
							int vertical = UnityEngine.Random.Range(-10, 10);
							tempCtrl.transform.localPosition = new Vector3(rotate, vertical, 0f);
						} else if(list[idx].IsNew == 1) {
							tempCtrl.enabled = false;
							sprTodayStamp = tempCtrl;
							// The bonus is committed while the popup is being built, before any
							// animation plays.
							ModelManager.GetInstance().GetDailyData().DoCommitBonus();
							iDay = idx;
							rewardType = list[idx].Reward;
						} else {
							tempCtrl.enabled = false;
						}
					}
				}
			}
		}
		
		UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton tempBtn in btn) {
			if(tempBtn.name.Equals("CloseBtn")) {
				tempBtn.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickClose) ) );
				btnClose = tempBtn;
			}
		}

		logParams.Clear();
		// iDay stays 0 when no entry has IsNew 1, so that case logs the same day as index 0.
		logParams.Add("Day", iDay);
		FacebookSDKManager.Instance.LogEvent("Daily Reward", logParams);
	}
	
	void ClickClose() {
		if(isOpenShowing ) return;
		if(bNotExit) return;
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, gameObject, "Release");
		// Sends true when the popup was not opened from the UI button, false when it was.
		if(!isUIBtn) {
			WorldManager.GetPtr().SendTriggerPacket(true);
		} else {
			WorldManager.GetPtr().SendTriggerPacket(false);
		}
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	void Release() {
		Destroy(objNorma);
		Destroy(objPrefab);
		Destroy(gameObject);
	}
	
	#endregion
}
