using UnityEngine;

/// <summary>
/// Typewriter text: the owner polls GetTypingString each frame and shows it in its label.
/// </summary>
public class TypingString : MonoBehaviour
{
	const float CHAR_PER_SECOND = 30f;

	private string m_OrgString = string.Empty;
	private float m_Count;
	private bool m_IsTyping;

	public void SetOrgString(string str, bool start)
	{
		m_OrgString = str ?? string.Empty;
		m_Count = 0f;
		m_IsTyping = start;
	}

	public void AddString(string str, bool start)
	{
		// What is already on screen stays; only the added part is typed.
		m_Count = m_OrgString.Length;
		m_OrgString += str ?? string.Empty;
		m_IsTyping = start;
	}

	public void StartTyping()
	{
		m_IsTyping = true;
	}

	public string GetTypingString()
	{
		return m_OrgString.Substring(0, Mathf.Min((int)m_Count, m_OrgString.Length));
	}

	public bool IsDoneTyping()
	{
		return (int)m_Count >= m_OrgString.Length;
	}

	public void SetDoneTyping()
	{
		m_Count = m_OrgString.Length;
	}

	// The typed text's balloon is done with: it goes with its text.
	public void DeleteTypingString()
	{
		Destroy(gameObject);
	}

	void Update()
	{
		if (!m_IsTyping || IsDoneTyping())
			return;
		m_Count = Mathf.Min(m_Count + CHAR_PER_SECOND * Time.deltaTime, m_OrgString.Length);
	}
}
