/*
 * Wraps one instantiated slot object on the stage circle together with its angle. Rotation keeps
 * the angle within 0–360 and lets the slot hold a child from CircleManager only while the angle is
 * between 30 and 330. Near the top the child goes back under m_Point. SetScale shrinks empty slots
 * to zero.
 */
using UnityEngine;

public class CircleSlot {

	const int ANGLE_GAP = 30;
	
	public GameObject m_Obj;
	public GameObject m_Child;
	
	public float m_Angle;
	public int m_Idx;
	public float m_TotalAngle;

	
	#region CircleSlot, Start&Update
	public CircleSlot(int idx, float angle, GameObject prefab, Vector3 pos)
	{
		m_Idx = idx;
		m_Angle = angle;
		
		m_Obj = (GameObject)GameObject.Instantiate(prefab);
		
		m_Obj.name = "CircelSlot_" + idx;
		
		SetPos(pos);
		
		// A slot created at 0 or 360 starts without a child.
		if (m_Angle == 0.0f || m_Angle == 360.0f) return;
		
		AddChild(m_Angle);
	
		
	}
	

	void Start () {
		

	}
	
	void Update () {

	}
	#endregion
	

	void AddChild(float angle)
	{
		if (m_Child != null) return;
		
		m_Child = CircleManager.GetPtr().GetObject(angle);
		
		if (m_Child != null)
		{
			m_Child.transform.parent = m_Obj.transform;
			m_Child.transform.localPosition = new Vector3(0.0f, 20.0f, 0.0f);
			m_Child.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	void RemoveChild()
	{
		if (m_Child != null)
		{
			m_Child.transform.parent = CircleManager.GetPtr().m_Point.transform;
			m_Child.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			m_Child.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			m_Child = null;
		}
	}

	public void SetPos(Vector3 pos)
	{
		m_Obj.transform.position = pos;
	}
	
	public void SetScale(Vector3 scale) 
	{
		if (m_Child != null) {
			m_Obj.transform.localScale = scale;
		}
		else {
			m_Obj.transform.localScale = Vector3.zero;
		}
	}
	
	public void Rotation(float angle, bool left) {
		
		if (left) {
			m_Angle -= angle;
			
			// At 40 degrees, rotating left by 30 gives 10, so the child is returned and none is
			// added. At 10, rotating left by 30 gives -20, which wraps to 340, still outside the
			// range.
			if (m_Angle < 30.0f) {
				RemoveChild();
			}
			
			if (m_Angle < 0.0f) {
				m_Angle += 360.0f;
			}
			
			if (m_Angle < 330.0f && m_Angle > 30.0f) {
				AddChild(m_Angle);
			}			
		}
		else {
			m_Angle += angle;
		
			// At 320, rotating right by 30 gives 350, so the child is returned. Rotating right by
			// 30 again gives 380, which wraps to 20, and no child is added.
			if (m_Angle >= 330.0f) {
				RemoveChild();
			}
			
			if (m_Angle >= 360.0f) {
				m_Angle -= 360.0f;
			}			
			
			if (m_Angle > 30.0f && m_Angle < 330.0f) {
				AddChild(m_Angle);
			}
		}		
	}
}
