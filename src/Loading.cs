/*
 * Init attaches this object to UI Root at unit scale and finds the Title and State labels and the
 * progress bar among its children. It gives every label the configured font and shows or hides Bg.
 * SetTitle and UpdateState then change the texts and bar, skipping any part that was not found,
 * and Release destroys the object.
 */
using UnityEngine;

/// <summary>
/// The full-screen loading UI (Over100/UI/LoadingUI): a title, a state text and a progress bar.
/// </summary>
public class Loading : MonoBehaviour
{
	private UILabel m_Title;
	private UILabel m_State;
	private UIProgressBar m_Bar;

	public void Init(string title, bool showBg)
	{
		GameObject root = GameObject.Find("UI Root");
		if (root != null)
		{
			transform.parent = root.transform;
			gameObject.layer = root.layer;
		}
		transform.localScale = new Vector3(1f, 1f, 1f);

		// Passing true includes inactive children, so labels under a hidden Bg are found and given
		// the font too.
		foreach (UILabel label in GetComponentsInChildren<UILabel>(true))
		{
			if (label.name.Equals("Title"))
				m_Title = label;
			else if (label.name.Equals("State"))
				m_State = label;
			label.trueTypeFont = Config.GetPtr().FONT;
		}
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			if (widget.name.Equals("Bg"))
				widget.gameObject.SetActive(showBg);
		}
		m_Bar = GetComponentInChildren<UIProgressBar>();
		SetTitle(title);
		// Starts with an empty state text and the bar at 0.
		UpdateState(string.Empty, 0f);
	}

	public void SetTitle(string title)
	{
		if (m_Title != null)
			m_Title.text = title;
	}

	public void UpdateState(string state, float progress)
	{
		if (m_State != null)
			m_State.text = state;
		if (m_Bar != null)
			m_Bar.value = progress;
	}

	public void Release()
	{
		Destroy(gameObject);
	}
}
