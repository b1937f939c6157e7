/*
 * Builds a coffee machine with one child slot for each slot in the machine's item data, and
 * forwards pause, resume and sound calls to every slot. InitEspresso has to run first, because it
 * fills the slot list the other methods loop over.
 */
using UnityEngine;
using System.Collections.Generic;

public class Espresso : MonoBehaviour
{
	/// <summary>
	/// Local slot positions indexed by slot number, each one 92 units left of the one before.
	/// </summary>
	Vector3[] m_SlotPos = new Vector3[3] { new Vector3(62f, 12, -1), new Vector3(-30f, 12, -1), new Vector3(-122f, 12, -1) };
	List<EspressoSlot> m_SlotList = new List<EspressoSlot>();

	void Start ()
	{		
	}
	void Update ()
	{		
	}

	public void Pause()
	{
		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList [i].Pause ();
		}
	}
	public void Resume()
	{
		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList [i].Resume ();
		}
	}

	public void PauseSound()
	{
		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList [i].PauseSound ();
		}
	}
	public void ResumeSound()
	{
		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList [i].ResumeSound ();
		}
	}

	public void InitEspresso (ModelManager model)
	{
		int operationLv = model.GetItemData ().GetOperationLv (MachineItems.M_1001.ToString ());
		int slotLv = model.GetItemData ().GetSlotLv (MachineItems.M_1001.ToString ());
		// The machine gets a fixed world position, and its object name becomes the machine ID,
		// which ClickEspressoMachine passes to the tutorial check.
		gameObject.transform.position = new Vector3 (-520, -125, -150);
		gameObject.name = MachineItems.M_1001.ToString ();

		MachineStruct machineItem = Extern.m_JsonParse.GetItemInfo (MachineItems.M_1001
		                                                           , operationLv
		                                                           , slotLv);
		
		for (int slotCount = 0; slotCount < machineItem.SlotCount; slotCount++)
		{
			GameObject coffeeSlot = MyAssetBundle.LoadPrefab (GameExtern.GetPtr ().GetAreaString (), "CoffeeMerchineSlot");
			
			GameObject obj = GameObject.Instantiate (coffeeSlot) as GameObject;
			
			EspressoSlot coffee = obj.AddComponent<EspressoSlot> ();
			
			obj.transform.parent = gameObject.transform;
			
			obj.transform.localPosition = m_SlotPos [slotCount];
			
			MachineInfo info = new MachineInfo (machineItem);
			
			coffee.InitEspressoSlot (info, slotCount);
			
			m_SlotList.Add (coffee);
		}
	}
	public void ClickEspressoMachine ()
    {
        // Clicks the tutorial does not allow are ignored; otherwise the nearest product is picked
        // up and every slot is asked to make espresso.
        if (TutorialManager.GetPtr().IsButtonDown(gameObject.name) == false)
            return;

		FindEspresso ();

		for (int i = 0; i < m_SlotList.Count; i++)
		{
			m_SlotList [i].MakeEspresso ();
		}
	}
	/// <summary>
	/// Hands the slot product nearest the pointer to GameManager. Distances are truncated to whole
	/// units and only those under 100 count; ties keep the lower slot, e.g. 40.7 and 40.2 both
	/// become 40. Returns false if none is in range.
	/// </summary>
	bool FindEspresso ()
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		int selectIndex = -1;
		int espressoNear = 100;
		int otherNear = 100;
		for (int i = 0; i < m_SlotList.Count; i++)
		{
			if (m_SlotList[i].m_ProductObj)
			{
				int distance = (int)Vector2.Distance(pos, m_SlotList[i].m_ProductObj.transform.position);
				if (distance < otherNear)
				{
					if (distance < espressoNear)
					{
						espressoNear = distance;
						selectIndex = i;
					}
				}
			}
		}
		
		if (selectIndex == -1)
		{
			return false;
		}
		else
		{
			GameManager.GetPtr().SelectObject(m_SlotList [selectIndex].m_ProductObj);
			return true;
		}
	}
}
