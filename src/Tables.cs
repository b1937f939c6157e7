/*
 * A bowl slot at a fixed position and scale; its Empty flag tells SushiShop whether a bowl
 * occupies it, and InitTables names, places and frees the slot.
 */
using UnityEngine;

public class Tables : MonoBehaviour {
    public bool Empty { get; set; }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void InitTables(TableItems item, Vector3 pos, Vector3 scale)
	{
		Empty = true;
		gameObject.name = item.ToString ();
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
	}

	public Vector3 GetObjPos()
	{
		return gameObject.transform.position;
	}

	public Vector3 GetObjScale()
	{
		return gameObject.transform.localScale;
	}
}
