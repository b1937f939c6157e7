/*
 * Places the grill at a fixed world position, starts its looping "wait" skeleton animation, then
 * creates one slot object per machine slot and parents each at a preset offset. The slots are kept
 * in a list so that pausing and resuming sound reaches every one of them.
 */
using UnityEngine;
using System.Collections.Generic;


public class Grill : MonoBehaviour {

	SkeletonAnimation m_Ani = null;

	/// <summary>
	/// Local offsets indexed by slot number: entries 0 to 2 share y 327 and entries 3 to 5 share y
	/// 430; InitGrill reads entries 0 through SlotCount minus one.
	/// </summary>
	Vector3[] m_SlotPos = new Vector3[6]{
		new Vector3 (144.4245f,327f,-2f),
		new Vector3 (-0.1f    ,327f,-2f),
		new Vector3 (-144.6f  ,327f,-2f),
		new Vector3 (156f     ,430f,-1f),
		new Vector3 (29.75f   ,430f,-1f),
		new Vector3 (-101.5f  ,430f,-1f),
	};
	public List<GrillSlot> m_SlotList = new List<GrillSlot>();

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void InitGrill(ModelManager model, MachineStruct machine)
	{
		this.gameObject.transform.position = new Vector3 (-259f,-549f,-140f);
		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation> ();
		m_Ani.state.SetAnimation (0, "wait", true);

		for (int i = 0; i < machine.SlotCount; ++i) {
			// The prefab and object name carry the slot index, so slot 2 loads "M_3001_2".
			string name = "M_3001_" + i;
			GameObject res = MyAssetBundle.LoadPrefab (GameExtern.GetPtr ().GetAreaString (), name);
			GameObject obj = GameObject.Instantiate (res) as GameObject;
			GrillSlot slot = obj.AddComponent<GrillSlot> ();
			obj.transform.parent = this.gameObject.transform;
			// Set after parenting, so the offset is relative to the grill.
			obj.transform.localPosition = m_SlotPos [i];
			obj.name = name;
			MachineInfo info = new MachineInfo (machine);
			slot.InitGrillSlot (info,i);
			m_SlotList.Add (slot);
		}
		MyAssetBundle.ChangeShader (this.gameObject);
	}

	public void PauseSound()
	{
		// The list is empty until InitGrill runs, so this does nothing before then.
		foreach (GrillSlot s in m_SlotList) {
			s.PauseSound ();
		}
	}
	public void ResumeSound()
	{
		foreach (GrillSlot s in m_SlotList) {
			s.ResumeSound ();
		}
	}
}
