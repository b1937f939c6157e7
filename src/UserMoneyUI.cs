using UnityEngine;

/// <summary>
/// The money bar (coin, gem, ticket) over the town and the stage map, with its coin number
/// rolling through NumberRollingAni while a popup shows a price.
/// </summary>
public class UserMoneyUI : MonoBehaviour
{
	const int BASE_DEPTH = 50;

	private GameObject objPrefab;
	private UIPanel panel;
	private UILabel labelCoin;
	private UILabel labelGem;
	private UILabel labelTicket;
	private UIButton[] buttons = new UIButton[0];
	private NumberRollingAni coinAni = new NumberRollingAni();
	private bool isUseNumberAni;
	private int showCoin;

	private static UserMoneyUI _instance = null;
	public static UserMoneyUI Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(UserMoneyUI)) as UserMoneyUI;
				if (!_instance)
				{
					GameObject obj = new GameObject("UserMoneyUI");
					_instance = obj.AddComponent(typeof(UserMoneyUI)) as UserMoneyUI;
				}
			}
			return _instance;
		}
	}

	public void Init()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/UserMoneyUI")) as GameObject;
		GameObject objUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		panel = objPrefab.GetComponent<UIPanel>();
		foreach (UILabel label in objPrefab.GetComponentsInChildren<UILabel>())
		{
			label.trueTypeFont = Config.GetPtr().FONT;
			if (label.name.Equals("Coin"))
				labelCoin = label;
			else if (label.name.Equals("Gem"))
				labelGem = label;
			else if (label.name.Equals("Ticket"))
				labelTicket = label;
		}
		buttons = objPrefab.GetComponentsInChildren<UIButton>();
		ResetDepth();
		UpdateUserMoney();
	}

	void Update()
	{
		if (!coinAni.IsUpdate())
			return;
		coinAni.Update();
		if (labelCoin != null)
			labelCoin.text = ((int)coinAni.curNumber).ToString();
	}

	public void UpdateUserMoney()
	{
		UserData user = ModelManager.GetInstance().GetUserData();
		showCoin = user.Coin;
		if (labelCoin != null)
			labelCoin.text = user.Coin.ToString();
		if (labelGem != null)
			labelGem.text = user.Gem.ToString();
		if (labelTicket != null)
			labelTicket.text = user.Ticket.ToString();
	}

	// Callers pass the depth of the popup on top plus a margin, so the bar shows over it.
	public void ChangeDepth(int depth)
	{
		if (panel != null)
			panel.depth = depth;
	}

	public void ResetDepth()
	{
		ChangeDepth(BASE_DEPTH);
	}

	public void IsShow(bool show)
	{
		if (objPrefab != null)
			objPrefab.SetActive(show);
	}

	public void EnableButton(bool enable)
	{
		foreach (UIButton btn in buttons)
			btn.isEnabled = enable;
	}

	public void EnableUseNumberAni()
	{
		isUseNumberAni = true;
		showCoin = ModelManager.GetInstance().GetUserData().Coin;
	}

	public void DisableNumberAni()
	{
		isUseNumberAni = false;
		if (coinAni.IsUpdate())
			coinAni.SetEnd();
	}

	// Rolls the shown coins by delta (the wallet itself is not changed); false when not enabled.
	public bool SetCoinNumberAni(int delta)
	{
		if (!isUseNumberAni)
			return false;
		coinAni.SetStart(showCoin, delta);
		showCoin += delta;
		return true;
	}

	public bool CanBuyCoin(int price)
	{
		int coin = isUseNumberAni ? showCoin : ModelManager.GetInstance().GetUserData().Coin;
		return coin >= price;
	}
}
