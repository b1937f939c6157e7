using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads a picture (a friend's or a stage's) and shows it on a UITexture.
/// </summary>
public class Photo : MonoBehaviour
{
	private UITexture m_Target;

	public void SetInfoFromUrl(string url, UITexture target, int layer)
	{
		m_Target = target;
		if (m_Target != null)
			m_Target.gameObject.layer = layer;
		if (string.IsNullOrEmpty(url))
			return;
		StartCoroutine(LoadPhoto(url));
	}

	IEnumerator LoadPhoto(string url)
	{
		WWW w = new WWW(url);
		yield return w;

		if (w.error == null && m_Target != null)
		{
			m_Target.mainTexture = w.texture;
		}
	}
}
