/*
 * Shows a two-tab mail popup: one list for local mail and one for event posts, both read from the
 * mail manager when Init runs. Init builds the UI from a prefab, selects the local tab and starts
 * an open animation whose end calls AddScroll, which fills the active list one cell per frame
 * through the CreateScroll coroutine; the other tab is filled when it is first selected. Each
 * cell's object name carries its mail ID, which the More and Decide handlers strip back out to
 * find the data. Opening a cell hides the lists and shows a detail box, which Back or a tab switch
 * removes. While isOpenShowing is true, More and Close clicks are ignored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MailPopup : MonoBehaviour
{
	//------------------------------------------------------------------
	private static MailPopup _instance = null;

	/// <summary>
	/// Finds a MailPopup already in the scene, or creates a new GameObject carrying one; Unity's
	/// null check is also false for a destroyed object, so after Release the next access builds a
	/// fresh popup.
	/// </summary>
	public static MailPopup Instance
	{
		get
		{
			if (!_instance)
			{
				// check if a MailPopup is already available in the scene graph
				_instance = FindObjectOfType(typeof(MailPopup)) as MailPopup;
				// nope, create a new one
				if (!_instance)
				{
					var obj = new GameObject( "MailPopup" );
					_instance = obj.AddComponent( typeof( MailPopup ) ) as MailPopup;
				}
			}
			
			return _instance;
		}
	}
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	private GameObject objPrefab;
	//------------------------------------------------------------------
	private UIButton btnPlayTap = null;
	private UIButton btnEventTap = null;
	/// <summary>
	/// Up and down scroll hints are shared by both tabs; the OnDragFinished handlers toggle them
	/// from the active panel's constrain offset.
	/// </summary>
	private UISprite sprUpArrow = null;
	private UISprite sprDownArrow = null;
	/// <summary>
	/// The mark is shown only when the selected tab's list is empty.
	/// </summary>
	private UISprite sprMark = null;
	private UILabel labelExplain = null;
	UIPanel PlayScrollViewPanel = null;
	UIScrollView PlayScrollView = null;
	UIGrid PlayGrid = null;
	UIPanel EventScrollViewPanel = null;
	UIScrollView EventScrollView = null;
	UIGrid EventGrid = null;
	/// <summary>
	/// These point into the current detail box and are reassigned each time CreateMailMoreBox
	/// builds one.
	/// </summary>
	UIPanel RewardScrollViewPanel = null;
	UIScrollView RewardScrollView = null;
	UIGrid RewardGrid = null;
	UIWidget widgetBg = null;
	//------------------------------------------------------------------
	private bool isPlayTab = false;
	/// <summary>
	/// Set in Init and cleared only in AddScroll at the end of the open animation; while it is set,
	/// tab clicks skip filling and More and Close return early.
	/// </summary>
	private bool isOpenShowing = false;
	/// <summary>
	/// Data behind each tab, replaced from the mail manager in Init; cell i of a grid shows entry i
	/// of its list.
	/// </summary>
	private List<MailData> cellPlayList = new List<MailData>();
	private List<PostData> cellEventList = new List<PostData>();
	/// <summary>
	/// Index of the next cell to build and the list length for the running fill; AddScroll sets
	/// both for the active tab.
	/// </summary>
	private int curCellCount = 0;
	private int maxCellCount = 0;
	/// <summary>
	/// Cells already built per tab, kept as last built index plus one; AddScroll resumes from here,
	/// so a fill stopped by a tab switch continues where it left off instead of building the same
	/// cells again.
	/// </summary>
	private int builtPlayCount = 0;
	private int builtEventCount = 0;
	/// <summary>
	/// Cell prefab loaded in Init and cloned by CreateCell; the detail box reference is non-null
	/// only while a box is open.
	/// </summary>
	private GameObject objMailCell = null;
	private GameObject objMailMoreBox = null;
	/// <summary>
	/// Link of the event post whose detail box was built last; ClickLink opens it.
	/// </summary>
	private string addressLinkPage = string.Empty;
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	private WorldPost _WorldPost;
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	public void Init(WorldPost curWorldPost)
	{
		_WorldPost = curWorldPost;
		// Set before ClickPlayTap so that call only switches tabs and does not start filling;
		// filling waits for the open animation.
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup(gameObject);
		objMailCell = Resources.Load("Over100/UI/MailBoxCell") as GameObject;
		objMailMoreBox = null;
		// Order matters: the lists must be loaded before the tab handler counts them, and
		// CreatePopup must run before ClickPlayTap because the handler uses the panels, buttons
		// and sprites it looks up.
		SetPlayData();
		SetEventData();
		CreatePopup();
		ClickPlayTap();
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			if(widget.name.Equals("Bg"))
			{
				widgetBg = widget;
				// The animation is given this object and the method name AddScroll; AddScroll is
				// the only place isOpenShowing is cleared, so the lists stay empty and More and
				// Close stay blocked unless this callback arrives. The first widget named Bg is
				// used, and it also becomes the parent of detail boxes.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "AddScroll");
				break;
			}
		}
		Sound.Play(SND.MAIL_SND);
	}
	//------------------------------------------------------------------

	//------------------------------------------------------------------
	void AddScroll()
	{
		// Fills whichever tab is active when the open animation finishes; the other tab stays
		// empty until it is selected, where the tab handlers fill it on demand.
		StopCoroutine("CreateScroll");
		// StopCoroutine by name cancels any fill chain started by name below, so a fill for the
		// previous tab cannot keep adding cells. The visible panel is tested rather than
		// isPlayTab; the tab handlers keep the two in step.
		if (PlayScrollViewPanel.gameObject.activeSelf)
		{
			curCellCount = builtPlayCount;
			maxCellCount = cellPlayList.Count;
		}
		else
		{
			curCellCount = builtEventCount;
			maxCellCount = cellEventList.Count;
		}
		// Example: five play mails with two already built give cur 2 and max 5, so the coroutine
		// builds cells 2, 3 and 4.
		if(curCellCount < maxCellCount)
			StartCoroutine("CreateScroll");
		//----------------------------------------------------	
		isOpenShowing = false;
	}
	//------------------------------------------------------------------
	
	
	//------------------------------------------------------------------
	void CreatePopup()
	{
		// Setting a parent keeps the world scale, so the local scale is reset to 1 after attaching
		// under the object named UI Root.
		objPrefab = Instantiate(Resources.Load("Over100/UI/MailPopup")) as GameObject;
		GameObject ui_root = GameObject.Find("UI Root");
		objPrefab.transform.parent = ui_root.transform; 
		objPrefab.transform.localScale = new Vector3(1, 1, 1);
		// Children are matched by object name, so these names must match the prefab; a field whose
		// object is absent stays null and its first use throws.
		UIScrollView[] panels = objPrefab.GetComponentsInChildren<UIScrollView>();
		foreach(UIScrollView panel in panels)
		{
			if(panel.name.Equals("PlayScrollView"))
			{
				PlayScrollView = panel;
				PlayGrid = panel.GetComponentInChildren<UIGrid>();
				PlayScrollViewPanel = panel.GetComponent<UIPanel>();
			}
			else if(panel.name.Equals("EventScrollView"))
			{
				EventScrollView = panel;
				EventGrid = panel.GetComponentInChildren<UIGrid>();
				EventScrollViewPanel = panel.GetComponent<UIPanel>();
			}
		}
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("CloseBtn"))
			{
				button.onClick.Add( new EventDelegate(ClickClose) );
			}
			else if(button.name.Equals("PlayTapBtn"))
			{
				btnPlayTap = button;
			}
			else if(button.name.Equals("EventTapBtn"))
			{
				btnEventTap = button;
			}
		}
		btnPlayTap.onClick.Add( new EventDelegate(ClickPlayTap));
		btnEventTap.onClick.Add( new EventDelegate(ClickEventTap));
		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.name.Equals("UpArrow"))
			{
				sprUpArrow = sprite;
			}
			else if(sprite.name.Equals("DownArrow"))
			{
				sprDownArrow = sprite;
			}
			else if(sprite.name.Equals("Mark"))
			{
				sprMark = sprite;
			}
		}
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)
		{
			if(label.name.Equals("MailExplain"))
			{
				label.trueTypeFont = Config.GetPtr().FONT;
				labelExplain = label;
			}
		}
		labelExplain.text = string.Empty;
		//------------------------------------------------------------------
	}
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	IEnumerator CreateScroll()
	{
		// CreateCell always returns true; yielding a value that is not a YieldInstruction resumes
		// the coroutine on the next frame, so cells appear one per frame.
		bool load = CreateCell(curCellCount);		
		yield return load;
		
		// Each step starts a fresh coroutine by name, which AddScroll's StopCoroutine can cancel.
		// Example with max 3: cells 0, 1 and 2 are built, then the test 2 < 2 fails and the chain
		// ends.
		if(curCellCount < maxCellCount - 1)
		{
			curCellCount++;
			StartCoroutine("CreateScroll");
		}
		else
		{
			// After the last cell the active view's drag-finished callback is hooked and called
			// once so the arrows match the filled list.
			if (PlayScrollViewPanel.gameObject.activeSelf)
			{
				PlayScrollView.onDragFinished = new UIScrollView.OnDragNotification(OnDragFinished_Play);
				OnDragFinished_Play();
			}
			else
			{
				EventScrollView.onDragFinished = new UIScrollView.OnDragNotification(OnDragFinished_Event);
				OnDragFinished_Event();
			}
		}
	}
	
	/// <summary>
	/// Builds cell Index for the tab chosen by isPlayTab and returns true; an index past the end of
	/// the list returns true without building anything.
	/// </summary>
	bool CreateCell(int Index)
	{
		UIScrollView curScrollView;
		UIGrid curGrid;
		UIPanel curPanel;
		MailData mailData;
		PostData postData;
		string id = string.Empty;
		string sendName = string.Empty;
		string title = string.Empty;
		string iconResource = string.Empty;
		bool isChecked = false;
		if(isPlayTab)
		{
			if(Index >= cellPlayList.Count)
				return true;
			curScrollView = PlayScrollView;
			curGrid = PlayGrid;
			curPanel = PlayScrollViewPanel;
			mailData = cellPlayList[Index];
			id = mailData.ID.ToString();
			iconResource = mailData.Icon;
			sendName = mailData.Name;
			title = mailData.Title;
			isChecked = mailData.IsChecked;
		}
		else
		{
			if(Index >= cellEventList.Count)
				return true;
			curScrollView = EventScrollView;
			curGrid = EventGrid;
			curPanel = EventScrollViewPanel;
			postData = cellEventList[Index];
			id = postData.ID.ToString();
			iconResource = postData.Icon;
			sendName = postData.Name;
			title = postData.Title;
			isChecked = postData.IsChecked;
		}
		GameObject objCell = GameObject.Instantiate(objMailCell) as GameObject;
		// The name carries the mail ID; CreateMailMoreBox and ClickDecide strip the prefix to find
		// the data again, so renaming cells breaks those lookups.
		objCell.name = "cell_" + id;
		objCell.transform.parent = curGrid.gameObject.transform;
		objCell.transform.localScale = new Vector3(1, 1, 1);
		UILabel[] labels = objCell.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)			
		{
			if(label.name.Equals("SenderName"))
			{				
				label.trueTypeFont = Config.GetPtr().FONT;
				label.text = sendName;
			}
			else if(label.name.Equals("MailTitle"))
			{
				label.trueTypeFont = Config.GetPtr().FONT;
				label.text = title;
			}
		}
		UISprite[] sprites = objCell.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.name.Equals("New"))
			{
				// The New badge stays visible only for entries not yet checked.
				if(isChecked)
				{
					sprite.enabled = false;
				}
			}
			else if(sprite.name.Equals("SenderIcon"))
			{
				sprite.spriteName = iconResource;
			}
		}
		UIButton[] buttons = objCell.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("MoreBtn"))
			{
				// Bound by method name with the cell as its single parameter, so ClickMore
				// receives which cell was pressed.
				EventDelegate eventDelegate = new EventDelegate(this, "ClickMore");
				eventDelegate.parameters[0] = new EventDelegate.Parameter();
				eventDelegate.parameters[0].obj = objCell;
				eventDelegate.parameters[0].expectedType = typeof(GameObject);

				EventDelegate.Add(button.onClick, eventDelegate);

				// Event cells use a different More sprite; this tests panel visibility while the
				// data branch above tests isPlayTab.
				if (EventScrollViewPanel.gameObject.activeSelf)
				{
					UISprite spriteMore = button.GetComponent<UISprite>();
					spriteMore.spriteName = "mail_present";
				}
				break;
			}
		}
	
		// Layout is redone after every cell so each new row is placed in the frame it appears.
		curGrid.Reposition();
		curPanel.Refresh();
		curScrollView.disableDragIfFits = true;
		if(isPlayTab)
			builtPlayCount = Index + 1;
		else
			builtEventCount = Index + 1;
		return true;
	}
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	void OnDragFinished_Play()
	{
		// Both arrows are shown first, then one is hidden by the sign of the panel's constrain
		// offset on y: positive hides up, negative hides down, and zero keeps both.
		sprUpArrow.enabled = true;
		sprDownArrow.enabled = true;
		Vector3 constraint = PlayScrollViewPanel.CalculateConstrainOffset(PlayScrollView.bounds.min, PlayScrollView.bounds.max);
		if (constraint.y > 0.0f)
		{
			sprUpArrow.enabled = false;
		}
		else if (constraint.y < 0.0f)
		{
			sprDownArrow.enabled = false;
		}
	}
	
	/// <summary>
	/// Same logic as OnDragFinished_Play, measured on the event view.
	/// </summary>
	void OnDragFinished_Event()
	{
		sprUpArrow.enabled = true;
		sprDownArrow.enabled = true;
		Vector3 constraint = EventScrollViewPanel.CalculateConstrainOffset(EventScrollView.bounds.min, EventScrollView.bounds.max);
		if (constraint.y > 0.0f)
		{
			sprUpArrow.enabled = false;
		}
		else if (constraint.y < 0.0f)
		{
			sprDownArrow.enabled = false;
		}
	}
	//------------------------------------------------------------------
		
	//------------------------------------------------------------------
	void SetPlayData()
	{		
		MailManager mailManager = ModelManager.GetInstance().GetMailManager();
		cellPlayList = mailManager.GetLocalMailList();
	}
	
	void SetEventData()
	{
		MailManager mailManager = ModelManager.GetInstance().GetMailManager();
		cellEventList = mailManager.GetPostMailList();
	}
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	void SetShowScrollView()
	{
		// Restores only the selected tab's panel, together with the arrows and label that
		// SetHideScrollView turned off.
		if(isPlayTab)
			PlayScrollViewPanel.gameObject.SetActive(true);
		else
			EventScrollViewPanel.gameObject.SetActive(true);
		sprDownArrow.gameObject.SetActive(true);
		sprUpArrow.gameObject.SetActive(true);
		labelExplain.gameObject.SetActive(true);
	}
	
	void SetHideScrollView()
	{
		// Both lists and their hints are hidden while a detail box covers them.
		PlayScrollViewPanel.gameObject.SetActive(false);
		EventScrollViewPanel.gameObject.SetActive(false);
		sprDownArrow.gameObject.SetActive(false);
		sprUpArrow.gameObject.SetActive(false);
		labelExplain.gameObject.SetActive(false);
	}
	
	void CreateMailMoreBox(GameObject cellObj)
	{
		// Recovers the ID from the cell name and matches it against each entry's ID.ToString();
		// with no match the method returns without building a box. A match is marked read through
		// the manager before it is shown.
		string id = cellObj.name.Replace("cell_", string.Empty);
		string sendName = string.Empty;
		string title = string.Empty;
		string content = string.Empty;
		string icon = string.Empty;
		MailData mailData = null;
		PostData postData = null;
		if(isPlayTab)
		{
			mailData = cellPlayList.Find(delegate(MailData item)
			                                     {
				return item.ID.ToString() == id;
			});
			if(mailData == null)
				return;
			ModelManager.GetInstance().GetMailManager().ReadLocalMail(mailData.ID);
			sendName = mailData.Name;
			title = mailData.Title;
			content = mailData.Content;
			icon = mailData.Icon;
		}
		else
		{
			postData = cellEventList.Find(delegate(PostData item)
			                                      {
				return item.ID.ToString() == id;
			});
			if(postData == null)
				return;
			ModelManager.GetInstance().GetMailManager().ReadPostMail(postData.ID);
			sendName = postData.Name;
			title = postData.Title;
			content = postData.Content;
			icon = postData.Icon;
		}
		// The box sits at the center of Bg with unit scale, and only the latest one is held in
		// objMailMoreBox.
		objMailMoreBox = Instantiate(Resources.Load("Over100/UI/MailMoreBox")) as GameObject;
		objMailMoreBox.name = "MoreBox";
		objMailMoreBox.transform.parent = widgetBg.gameObject.transform; 
		objMailMoreBox.transform.localScale = new Vector3(1, 1, 1);
		objMailMoreBox.transform.localPosition = new Vector3(0f, 0f, 0f);
		RewardScrollView = objMailMoreBox.GetComponentInChildren<UIScrollView>();
		RewardGrid = RewardScrollView.GetComponentInChildren<UIGrid>();
		RewardScrollViewPanel = RewardScrollView.GetComponent<UIPanel>();
		UILabel[] labels = objMailMoreBox.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)			
		{
			// Every label gets the configured font; the link label is filled only on the event
			// tab, where postData is non-null because a missing post returned earlier.
			label.trueTypeFont = Config.GetPtr().FONT;
			if(label.name.Equals("SenderName"))
			{
				label.text = sendName;
			}
			else if(label.name.Equals("MailTitle"))
			{
				label.text = title;
			}
			else if(label.name.Equals("MailMsg"))
			{
				label.text = content;
			}
			else if(label.name.Equals("LinkBtn") && isPlayTab == false)
			{
				label.text = postData.Link;
				addressLinkPage = postData.Link;
			}
		}
		UISprite[] sprites = objMailMoreBox.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			if(sprite.name.Equals("SenderIcon"))
			{
				sprite.spriteName = icon;
				break;
			}
		}
		UIButton[] buttons = objMailMoreBox.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			// Decide receives the cell object like More does; on the play tab it shows a delete
			// icon, on the event tab a check icon.
			if(button.name.Equals("DecideBtn"))
			{
				EventDelegate eventDelegate = new EventDelegate(this, "ClickDecide");
				eventDelegate.parameters[0] = new EventDelegate.Parameter();
				eventDelegate.parameters[0].obj = cellObj;
				eventDelegate.parameters[0].expectedType = typeof(GameObject);
				
				EventDelegate.Add(button.onClick, eventDelegate);

				if (isPlayTab)
				{
					button.normalSprite = "btn04";
				
					UISprite[] PlaySprites = button.GetComponentsInChildren<UISprite>();
					foreach (UISprite sprite in PlaySprites)
					{
						if(sprite.name.Equals("Icon"))
						{
							sprite.spriteName = "icon_delete";
						}
					}
				}
				else
				{
					button.normalSprite = "btn01";

					UISprite[] EventSprites = button.GetComponentsInChildren<UISprite>();
					foreach (UISprite sprite in EventSprites)
					{
						if(sprite.name.Equals("Icon"))
						{
							sprite.spriteName = "icon_check";
						}
					}
				}
			}
			else if(button.name.Equals("BackBtn"))
			{
				button.onClick.Add( new EventDelegate(ClickBack) );
			}
			else if(button.name.Equals("LinkBtn"))
			{
				// The link button is kept only for an event post whose link is not empty.
				if(isPlayTab)
				{
					button.gameObject.SetActive(false);
				}
				else
				{
					if(postData.Link.Length < 1)
					{
						button.gameObject.SetActive(false);
					}
					else
					{
						button.onClick.Add( new EventDelegate(ClickLink) );
					}
				}
			}
		}
		// Reward cells are built only for an event post with a reward code, one per money type
		// from Gem through Ticket whose count is at least 1. Example: counts of 0 gems and 2
		// tickets build only the ticket cell.
		if (isPlayTab == false && postData.RewardCode.Length > 0)
		{
			for (MoneyTypes i = MoneyTypes.Gem; i <= MoneyTypes.Ticket; i++)
			{
				if (postData.RewardCount(i) < 1)
					continue;

				GameObject objRewardCell = Instantiate(Resources.Load("Over100/UI/MailReward")) as GameObject;
				objRewardCell.name = "reward_cell_" + i.ToString();
				objRewardCell.transform.parent = RewardGrid.gameObject.transform; 
				objRewardCell.transform.localScale = new Vector3(1, 1, 1);
				
				UISprite[] RewardSprites = objRewardCell.GetComponentsInChildren<UISprite>();
				foreach (UISprite sprite in RewardSprites)
				{
					if(sprite.name.Equals("Icon"))
					{
						switch (i)
						{
							case MoneyTypes.Gem:
								sprite.spriteName = "jem_1";
								break;
							case MoneyTypes.Coin:
								sprite.spriteName = "coin01";
								break;
							case MoneyTypes.Ticket:
								sprite.spriteName = "ticket_1";
								break;
						}
					}
				}
				
				UILabel label = objRewardCell.GetComponentInChildren<UILabel>();
				label.text = Extern.GetByTheThousands(postData.RewardCount(i));
			}
			
			// Layout is refreshed once, after all reward cells exist.
			RewardGrid.Reposition();
			RewardScrollViewPanel.Refresh();
			RewardScrollView.disableDragIfFits = true;			
		}
	}
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	void ClickPlayTap()
	{
		if(objMailMoreBox)
		{
			Destroy(objMailMoreBox);
			objMailMoreBox = null;
		}
		isPlayTab = true;
		PlayScrollViewPanel.gameObject.SetActive(true);
		EventScrollViewPanel.gameObject.SetActive(false);
		btnPlayTap.normalSprite = "mail_tab1_1";
		btnEventTap.normalSprite = "mail_tab2_2";
		// During the open animation only the tab changes; afterwards a tab whose list is not fully
		// built is filled, and AddScroll stops any fill still running for the other tab.
		if(!isOpenShowing && builtPlayCount < cellPlayList.Count)
		{
			AddScroll();
		}
		// An empty list hides the arrows and shows the mark instead.
		if(cellPlayList.Count < 1)
		{
			sprUpArrow.gameObject.SetActive(false);
			sprDownArrow.gameObject.SetActive(false);
			sprMark.gameObject.SetActive(true);
		}
		else
		{
			sprMark.gameObject.SetActive(false);
		}
		//------------------------------------------------------------------
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	/// <summary>
	/// Same steps as ClickPlayTap for the event list, with the tab sprites swapped.
	/// </summary>
	void ClickEventTap()
	{
		if(objMailMoreBox)
		{
			Destroy(objMailMoreBox);
			objMailMoreBox = null;
		}
		isPlayTab = false;
		PlayScrollViewPanel.gameObject.SetActive(false);
		EventScrollViewPanel.gameObject.SetActive(true);
		btnPlayTap.normalSprite = "mail_tab1_2";
		btnEventTap.normalSprite = "mail_tab2_1";
		// Lazily fills the event list the first time its tab is opened after the popup has
		// finished opening; cells already built are not rebuilt.
		if(!isOpenShowing && builtEventCount < cellEventList.Count)
		{
			AddScroll();
		}
		if(cellEventList.Count < 1)
		{
			sprUpArrow.gameObject.SetActive(false);
			sprDownArrow.gameObject.SetActive(false);
			sprMark.gameObject.SetActive(true);
		}
		else
		{
			sprMark.gameObject.SetActive(false);
		}
		//------------------------------------------------------------------
		Sound.Play(SND.SELECT_BT_SND);
	}

	/// <summary>
	/// Ignored until the open animation ends. Hides the cell's New badge, then swaps the lists for
	/// the detail box; the read flag itself is set through the manager in CreateMailMoreBox.
	/// </summary>
	void ClickMore(GameObject cellObj)
	{
		if(isOpenShowing)
			return;
		UISprite[] sprites = cellObj.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			if(sprite.name.Equals("New"))
			{
				sprite.enabled = false;
				break;
			}
		}
		//------------------------------------------------------------------
		SetHideScrollView();
		//------------------------------------------------------------------
		CreateMailMoreBox(cellObj);
		//------------------------------------------------------------------
		Sound.Play(SND.SELECT_BT_SND);
	}
	//------------------------------------------------------------------
	
	//------------------------------------------------------------------
	void ClickDecide(GameObject cellObj)
	{
		string id = cellObj.name.Replace("cell_", string.Empty);
		//------------------------------------------------------------------
		//Play
		if (isPlayTab)
		{
			// Enum.Parse accepts a member name or a numeric string, so the ID text written into
			// the cell name parses back to a LocalMailID.
			LocalMailID nId = (LocalMailID)Enum.Parse(typeof(LocalMailID), id);
			ModelManager.GetInstance().GetMailManager().DeleteLocalMail(nId);
			// The cell is removed from the grid and the layout redone before the object is
			// destroyed and the detail box closed.
			PlayGrid.RemoveChild(cellObj.gameObject.transform);
			PlayGrid.Reposition();
			PlayGrid.repositionNow = true;
			PlayScrollViewPanel.Refresh();
			PlayScrollView.disableDragIfFits = true;

			Destroy(cellObj.gameObject);
			ClickBack();			
		}
		else
		{
			// Event posts are not deleted here; a post with a reward code opens the coupon popup
			// with that code and leaves the detail box open, and one without simply goes back.
			PostData postData = cellEventList.Find(delegate(PostData item)
			{
				return item.ID.ToString() == id;
			});
			if(postData.RewardCode.Length > 0)
			{
				//------------------------------------------------------------------
				CouponPopup.Instance.Init(postData.RewardCode);
			}
			else
			{
				ClickBack();
			}
		}
	}
	
	void ClickBack()
	{
		Sound.Play(SND.SELECT_BT_SND);

		Destroy(objMailMoreBox);
		objMailMoreBox = null;
		//------------------------------------------------------------------
		SetShowScrollView();
	}
	
	void ClickLink()
	{
		// Opens the link saved when the last event detail box was built.
		Application.OpenURL(addressLinkPage);
	}
	//------------------------------------------------------------------

	//------------------------------------------------------------------
	void ClickClose()
	{
		// Ignored while opening. Calls ChangePostMotion on the WorldPost given to Init,
		// unregisters from the popup manager and starts the close animation, which is handed
		// Release as its method name.
		if(isOpenShowing)
			return;
		_WorldPost.ChangePostMotion();
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release" );
		//------------------------------------------------------------------
		Sound.Play(SND.SELECT_BT_SND);
	}
	//------------------------------------------------------------------

	//------------------------------------------------------------------
	void Release()
	{
		// Destroys both the UI built from the prefab and this popup's own object, so Instance
		// creates a new popup on its next access.
		Destroy(objPrefab);
		Destroy(gameObject);
	}
	//------------------------------------------------------------------
}
