/*
 * Shows a level-up or star-info popup for the current area, built from a UI prefab placed under
 * "UI Root". Init reads the area's star count to find the current sales grade, builds the prefab
 * and wires its stars, labels and OK button, adds a shop building, and starts the open effect.
 * When the open effect calls back EndStartEffect, the star animation is spawned. ClickOK is
 * ignored until that callback has run; after it, the popup plays its close effect and Release
 * destroys the spawned objects. isInfo selects the info variant (no sound or analytics event, star
 * count shown, looping wait animation) or the level-up variant (a one-shot start animation, then
 * the wait loop).
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class LevelUpPopup : MonoBehaviour {
	private const int MIN_GRADE = 1;
	private const int MAX_GRADE = 5;
	
	private GameObject objPrefab;
	private GameObject objShop;
	private GameObject objStar;

	/// <summary>
	/// These arrays are indexed by the number after "Star_" in the prefab's sprite names, so that
	/// number must be 0 to 2.
	/// </summary>
	private UISprite[] sprStar = new UISprite[3];
	private UILabel[] labelStarMoney = new UILabel[3];
	private UILabel[] labelStarGrade = new UILabel[3];
	private UILabel labelExplain;
	private UIWidget widgetBg;

	private static LevelUpPopup _instance = null;
	public static LevelUpPopup Instance {
		get {
			// Reuses any LevelUpPopup already in the scene; only if none exists is a new
			// GameObject created to hold one.
			if(!_instance) {
				_instance = FindObjectOfType(typeof(LevelUpPopup)) as LevelUpPopup;
				
				if(!_instance) {
					GameObject container = new GameObject("LevelUpPopup");
					_instance = container.AddComponent(typeof(LevelUpPopup)) as LevelUpPopup;
				}
			}
			
			return _instance;
		}
	}

	private AreaAutoSales salesInfo;
	private int curGrade;

	private bool isOpenShowing;
	private bool isInfo;
	public void Init(bool IsInfo = false) {
		//info는 소리 X
		if(!IsInfo)
			Sound.Play(SND.REST_LEVELUP_SND);

		isOpenShowing = true;
		isInfo = IsInfo;
		PopupUIManager.Instance.AddPopup(gameObject);

		// With no sales group for this star count, curGrade becomes 0, which StartGrade treats as
		// grade 1, so no star slot is highlighted.
		int CurStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(GameExtern.GetPtr().AreaItem);
		salesInfo = JsonParse.GetInstance().GetItemInfo(GameExtern.GetPtr().AreaItem).GetSalesGroup(CurStar);
		if(salesInfo != null)
			curGrade = salesInfo.Grade;
		else
			curGrade = 0;

		// CreatePopup must run first because it creates objPrefab, which the Bg search below
		// reads. CreateBuilding and CreateStar both parent to widgetBg, so the prefab needs a
		// widget named "Bg".
		CreatePopup();

		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets) {
			if(widget.name.Equals("Bg")) {
				widgetBg = widget;

				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndStartEffect");
				break;
			}
		}

		CreateBuilding();

		if(!isInfo) {
			Dictionary<string, object> dicParams = new Dictionary<string, object>();
			dicParams.Add("Current Thema", GameExtern.GetPtr().GetAreaString());
			dicParams.Add("Current Stage", GameExtern.GetPtr().Stage);
			dicParams.Add("Current Level", curGrade);
			FacebookSDKManager.Instance.LogEvent("Level Up Popup", dicParams);
		}
	}

	private void CreatePopup() {
		objPrefab = Instantiate(Resources.Load("Over100/UI/LevelUpPopup")) as GameObject;
		GameObject uiTrans = GameObject.Find("UI Root");
		objPrefab.transform.parent = uiTrans.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites) {
			if(sprite.name.Contains("Star_")) {
				// For example, "Star_2" gives key 2; a name whose remainder is not a number makes
				// ToInt32 throw.
				int key = System.Convert.ToInt32(sprite.name.Replace("Star_", string.Empty));
				sprStar[key] = sprite;

				UILabel[] Labels = sprite.gameObject.GetComponentsInChildren<UILabel>();
				foreach(UILabel label in Labels) {
					if(label.name.Equals("Money"))
						labelStarMoney[key] = label;

					else if(label.name.Equals("Grade"))
						labelStarGrade[key] = label;
				}
			}
		}

		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btns) {
			if(btn.name.Equals("OKBtn")) {
				btn.onClick.Add(new EventDelegate(ClickOK));
			}
		}

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels) {
			if(label.name.Equals("Explain")) {
				label.trueTypeFont = Config.GetPtr().FONT;

				labelExplain = label;
			}

			else if(label.name.Equals("StarCount")) {
				if(isInfo) {
					int starCount = ModelManager.GetInstance().GetStageModel().GetAreaStars(GameExtern.GetPtr().AreaItem);
					// Each stage holds three stars, so 10 stages give 30.
					int starAll = Extern.m_JsonParse.GetStageCount(GameExtern.GetPtr().AreaItem) * 3;
					label.text = string.Format("{0}/{1}", starCount, starAll);
				} else {
					label.gameObject.SetActive(false);
				}
			}
		}

		// Depends on the prefab having a label named "Explain"; otherwise labelExplain is still
		// null here.
		if(!isInfo)
			labelExplain.text = string.Format(Extern.GetMsg("SHOP_LEVEL_UP"), GameExtern.GetPtr().GetThemaName(GameExtern.GetPtr().AreaItem), curGrade);
		else
			labelExplain.text = string.Format(Extern.GetMsg("SHOP_STAR_INFO"), GameExtern.GetPtr().GetThemaName(GameExtern.GetPtr().AreaItem));

		// Runs last because it writes into the star sprites and labels collected above.
		SetLevelUpReward();
	}

	/// <summary>
	/// Called by name when the open effect finishes. The star is created only then, and ClickOK
	/// stops being ignored.
	/// </summary>
	private void EndStartEffect() {
		isOpenShowing = false;

		CreateStar();
	}

	private void CreateStar() {
		objStar = Instantiate(Resources.Load("Prefabs/WorldObject/LevelUpStar")) as GameObject;
		objStar.transform.parent = widgetBg.gameObject.transform;
		objStar.gameObject.layer = widgetBg.gameObject.layer;
		objStar.transform.localScale = new Vector3(1, 1, 1);
		objStar.transform.localPosition = new Vector3(0.0f, 400, -10.0f);

		SkeletonAnimation SA = objStar.GetComponentInChildren<SkeletonAnimation>();
		SA.gameObject.layer = objPrefab.layer;
		SA.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
		// Once "_start" completes, EndMotion switches to the looping "_wait" animation for the
		// same grade.
		SA.state.Complete += EndMotion;
		SA.skeleton.SetToSetupPose();

		// Animation names are built from the grade, so grade 3 plays "3_start" or "3_wait".
		if(isInfo)
			SA.state.SetAnimation(0, curGrade + "_wait", true);
		else
			SA.state.SetAnimation(0, curGrade + "_start", false);
	}

	void EndMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {
		SkeletonAnimation SA = objStar.GetComponentInChildren<SkeletonAnimation>();
		if(isInfo)
			SA.state.SetAnimation(0, curGrade + "_wait", true);
		else
			SA.state.SetAnimation(0, curGrade + "_wait", true);
	}

	//건물 생성하기
	private void CreateBuilding() {
		objShop = Instantiate(Resources.Load("Prefabs/WorldObject/Shop_" + GameExtern.GetPtr().GetAreaString())) as GameObject;
		objShop.transform.parent = widgetBg.gameObject.transform;
		objShop.gameObject.layer = widgetBg.gameObject.layer;
		objShop.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		objShop.transform.localPosition = new Vector3(0.0f, 160, 0.0f);

		SkeletonAnimation SA = objShop.GetComponentInChildren<SkeletonAnimation>();
		SA.gameObject.layer = objPrefab.layer;
		SA.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
		SA.skeleton.SetToSetupPose();
		SA.state.SetAnimation(0, "2_wait_0", true);
	}

	/// <summary>
	/// Fills three slots with consecutive grades starting at StartGrade. With curGrade 3, slots 0
	/// to 2 show grades 2, 3 and 4, and slot 1 is highlighted. The star sprite whose grade equals
	/// curGrade is the one highlighted.
	/// </summary>
	private void SetLevelUpReward() {
		int StartGrade = this.StartGrade();

		for(int i = StartGrade; i < StartGrade + 3; i++) {
			if(i == curGrade) {
				sprStar[(i - StartGrade)].spriteName = "levelup_2";
			}

			AreaAutoSales sales = JsonParse.GetInstance().GetItemInfo(GameExtern.GetPtr().AreaItem).GetSalesGroupFromGarde(i);

			labelStarMoney[(i - StartGrade)].text = Extern.GetByTheThousands(sales.EarnCoin);
			labelStarGrade[(i - StartGrade)].text = Extern.GetByTheThousands(sales.RequireStar);
		}
	}

	//별 3개만 가능
	private int StartGrade() {
		//레벨 1이면
		if(curGrade <= 1)
			return MIN_GRADE;

		else if(curGrade == MAX_GRADE)
			return MAX_GRADE - 2;

		// Otherwise the window is centred on the current grade. Grade 4 gives 3 (grades 3 to 5),
		// and grade 5 also gives 3, so the window stays within MAX_GRADE.
		return curGrade - 1;
	}

	//popup 닫기
	void ClickOK() {
		// Clicks during the open effect are dropped; EndStartEffect clears this flag.
		if(isOpenShowing)
			return;

		CircleManager.GetPtr().CheckShareAndQuestPopup();

		// The popup is unregistered before the close effect starts, and that effect calls Release
		// by name when it ends.
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
	}

	void ClickClose() {
		ClickOK();
	}

	void Release() {
		// Destroys the building, the star, the UI prefab and this component's own GameObject.
		Destroy(objShop);
		Destroy(objStar);
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
