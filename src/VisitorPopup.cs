using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The restaurant's visitors (guests) popup, opened from the stage map's side menu: one cell per
/// guest the area's stages bring (each stage's OpenGuest list, in stage order), with the guest's
/// name, its Description2 line and the guest standing on the cell. Guests of stages above the try
/// stage are faded, locked, and tell the stage that brings them.
/// </summary>
public class VisitorPopup : MonoBehaviour
{
	private GameObject objPrefab;
	private GameObject objVisitorCell;
	private UIWidget widgetBg;
	private bool isOpenShowing;

	private UIScrollView visitorScrollView;
	private UIGrid scrollViewGrid;
	private UIPanel scrollViewPanel;
	private UISprite sprLeftArrow;
	private UISprite sprRightArrow;

	// The guests in the order their stages open them, each with the first stage that brings it.
	private List<KeyValuePair<GuestItems, int>> visitorList = new List<KeyValuePair<GuestItems, int>>();
	private int tryStage;
	private int curCellCount;

	static private VisitorPopup _instance = null;
	static public VisitorPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(VisitorPopup)) as VisitorPopup;
				if (!_instance)
					_instance = new GameObject("VisitorPopup").AddComponent(typeof(VisitorPopup)) as VisitorPopup;
			}
			return _instance;
		}
	}

	public void Init()
	{
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup(gameObject);

		objVisitorCell = Resources.Load("Over100/UI/VisitorCell") as GameObject;
		SetVisitorData();
		CreatePopup();
		foreach (UIWidget wdg in objPrefab.GetComponentsInChildren<UIWidget>())
		{
			if (wdg.name.Equals("Bg"))
			{
				widgetBg = wdg;
				// The cells are built once the popup is fully open.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "AddScroll");
				break;
			}
		}
		FacebookSDKManager.Instance.LogScene("Scene", "Visitor");
		Sound.Play(SND.SELECT_BT_SND);
	}

	void SetVisitorData()
	{
		visitorList.Clear();
		tryStage = ModelManager.GetInstance().GetStageModel().GetTryStage();

		int stageCount = Extern.m_JsonParse.GetStageCount(GameExtern.GetPtr().AreaItem);
		for (int stage = 1; stage <= stageCount; stage++)
		{
			foreach (GuestItems guest in Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, stage).OpenGuest)
			{
				if (visitorList.Exists(v => v.Key == guest))
					continue;
				visitorList.Add(new KeyValuePair<GuestItems, int>(guest, stage));
			}
		}
	}

	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/VisitorPopup")) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		visitorScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		scrollViewGrid = visitorScrollView.GetComponentInChildren<UIGrid>();
		scrollViewPanel = visitorScrollView.GetComponent<UIPanel>();

		foreach (UIButton btn in objPrefab.GetComponentsInChildren<UIButton>())
		{
			if (btn.name.Equals("CloseBtn"))
				btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
		}

		foreach (UISprite sprite in objPrefab.GetComponentsInChildren<UISprite>())
		{
			if (sprite.name.Equals("LeftArrow"))
				sprLeftArrow = sprite;
			else if (sprite.name.Equals("RightArrow"))
				sprRightArrow = sprite;
		}
	}

	void AddScroll()
	{
		curCellCount = 0;
		StartCoroutine("CreateScroll");
		isOpenShowing = false;
	}

	// One cell per frame; the arrows are set once the last one exists.
	IEnumerator CreateScroll()
	{
		bool load = CreateCell(curCellCount);
		yield return load;

		if (curCellCount < visitorList.Count - 1)
		{
			curCellCount++;
			StartCoroutine("CreateScroll");
		}
		else
		{
			visitorScrollView.onDragFinished = OnDragFinished;
			OnDragFinished();
		}
	}

	bool CreateCell(int Index)
	{
		if (Index >= visitorList.Count)
			return true;

		GuestItems guestItem = visitorList[Index].Key;
		int openStage = visitorList[Index].Value;
		bool isOpen = openStage <= tryStage;
		GuestStruct guestStruct = Extern.m_JsonParse.GetItemInfo(guestItem);

		GameObject cell = Instantiate(objVisitorCell) as GameObject;
		cell.name = "cell_" + guestItem.ToString();
		cell.transform.parent = scrollViewGrid.gameObject.transform;
		cell.transform.localScale = new Vector3(1f, 1f, 1f);

		foreach (UILabel label in cell.GetComponentsInChildren<UILabel>())
		{
			if (label.name.Equals("Name"))
			{
				label.trueTypeFont = Config.GetPtr().FONT;
				label.text = guestStruct.Name;
				if (!isOpen)
					label.alpha = 0.2f;
			}
			else if (label.name.Equals("Ment"))
			{
				label.trueTypeFont = Config.GetPtr().FONT;
				// A guest still to come tells the stage that brings it instead of its line.
				if (isOpen)
					label.text = guestStruct.Description2;
				else
					label.text = string.Format(Extern.GetMsg("OPEN_STAGE"), openStage);
			}
		}

		UISprite sprShadow = null;
		foreach (UISprite sprite in cell.GetComponentsInChildren<UISprite>())
		{
			if (sprite.name.Equals("Shadow"))
				sprShadow = sprite;
			else if (sprite.name.Equals("Lock"))
				sprite.gameObject.SetActive(!isOpen);
		}

		// The guest stands 30 above its shadow, as in the start popup; a locked one is not shown.
		if (isOpen)
		{
			GameObject objGuest = Instantiate(Resources.Load("Prefabs/CircleChar/Circle_" + guestItem.ToString())) as GameObject;
			objGuest.transform.parent = cell.transform;
			objGuest.gameObject.layer = objPrefab.layer;
			objGuest.transform.localScale = new Vector3(1f, 1f, 1f);
			objGuest.transform.localPosition = new Vector3(sprShadow.transform.localPosition.x, sprShadow.transform.localPosition.y + 30f, sprShadow.transform.localPosition.z);

			foreach (SkeletonAnimation sa in objGuest.GetComponentsInChildren<SkeletonAnimation>())
			{
				sa.gameObject.layer = objPrefab.layer;
				sa.GetComponent<MeshRenderer>().sortingOrder = 1;
				sa.skeleton.SetToSetupPose();
				sa.state.SetAnimation(0, "wait_0", true);
			}
		}

		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		visitorScrollView.disableDragIfFits = true;
		return true;
	}

	// A positive constrain offset x hides the right arrow, a negative one the left.
	void OnDragFinished()
	{
		sprLeftArrow.enabled = true;
		sprRightArrow.enabled = true;
		Vector3 constraint = scrollViewPanel.CalculateConstrainOffset(visitorScrollView.bounds.min, visitorScrollView.bounds.max);
		if (constraint.x > 0f)
			sprRightArrow.enabled = false;
		else if (constraint.x < 0f)
			sprLeftArrow.enabled = false;
	}

	void ClickClose()
	{
		if (isOpenShowing)
			return;
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND);
	}

	void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
