/*
 * Init builds the town HUD: the money bar through UserMoneyUI first, then this prefab under "UI
 * Root" at unit scale, with its OptionBtn wired to ClickOption. IsShow toggles only this prefab
 * and leaves the money bar as it is. The options popup opens only while PopupUIManager shows no
 * other popup.
 */
using UnityEngine;

/// <summary>
/// The town's HUD: the money bar and the options button.
/// </summary>
public class WorldMenuUI : MonoBehaviour
{
	private GameObject objPrefab;

	private static WorldMenuUI _instance = null;
	public static WorldMenuUI Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(WorldMenuUI)) as WorldMenuUI;
				if (!_instance)
				{
					GameObject obj = new GameObject("WorldMenuUI");
					_instance = obj.AddComponent(typeof(WorldMenuUI)) as WorldMenuUI;
				}
			}
			return _instance;
		}
	}

	public void Init()
	{
		UserMoneyUI.Instance.Init();

		objPrefab = Instantiate(Resources.Load("Over100/UI/WorldMenuUI")) as GameObject;
		GameObject objUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		foreach (UIButton btn in objPrefab.GetComponentsInChildren<UIButton>())
		{
			// ClickOption is bound by its name string, so renaming that method breaks the button.
			if (btn.name.Equals("OptionBtn"))
				btn.onClick.Add(new EventDelegate(this, "ClickOption"));
		}
	}

	public void IsShow(bool show)
	{
		if (objPrefab != null)
			objPrefab.SetActive(show);
	}

	void ClickOption()
	{
		if (PopupUIManager.Instance.IsShowPopup())
			return;
		OptionPopup.Instance.Init();
	}
}
