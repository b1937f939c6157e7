using UnityEngine;

/// <summary>
/// A full-screen colour fade on the UI, then the callback.
/// </summary>
public class FadeInOut : MonoBehaviour
{
	private System.Action m_Done;
	private UITexture m_Screen;
	private Color m_Color;
	private bool m_FadeIn;
	private float m_Duration;
	private float m_Delay;
	private float m_Time;

	public static void StartAlphaFade(Color color, bool fadeIn, float duration, float delay, System.Action done)
	{
		GameObject obj = new GameObject("FadeInOut");
		GameObject root = GameObject.Find("UI Root");
		if (root != null)
		{
			obj.transform.parent = root.transform;
			obj.layer = root.layer;
		}
		obj.transform.localScale = new Vector3(1f, 1f, 1f);
		FadeInOut fade = obj.AddComponent<FadeInOut>();
		fade.m_Screen = obj.AddComponent<UITexture>();
		fade.m_Screen.depth = 1000;
		fade.m_Color = color;
		fade.m_FadeIn = fadeIn;
		fade.m_Duration = duration;
		fade.m_Delay = delay;
		fade.m_Done = done;
		fade.SetAlpha(0f);
	}

	void SetAlpha(float t)
	{
		Color c = m_Color;
		// A fade in goes from the colour to clear, a fade out from clear to the colour.
		c.a = m_FadeIn ? 1f - t : t;
		m_Screen.color = c;
	}

	void Update()
	{
		m_Time += Time.deltaTime;
		if (m_Time < m_Delay)
			return;
		float t = (m_Duration > 0f) ? Mathf.Clamp01((m_Time - m_Delay) / m_Duration) : 1f;
		SetAlpha(t);
		if (t < 1f)
			return;
		System.Action done = m_Done;
		m_Done = null;
		Destroy(gameObject);
		if (done != null)
			done();
	}
}
