/*
 * Puts the electric stove at a fixed world position and loops an animation picked by which stuff
 * items are enabled for area A_0002 at the current stage.
 */
using UnityEngine;

public class ElectricStove : MonoBehaviour {

    SkeletonAnimation m_Ani = null;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
    public void InitElectricStove()
    {
        this.gameObject.transform.position = new Vector3(360f,-520f,-170f);
        m_Ani = this.gameObject.GetComponent<SkeletonAnimation>();
        m_Ani.state.SetAnimation(0, GetAnimationName(), true);
        MyAssetBundle.ChangeShader(this.gameObject);
    }
    string GetAnimationName()
    {
        int stage = GameExtern.GetPtr().Stage;
        // S_2004 is checked first, so with both enabled the result is 3on; with neither enabled it
        // is 1on.
        if (Extern.m_JsonParse.IsEnableItem(AreaItems.A_0002, stage, StuffItems.S_2004) == true)
            return "3on";
        else if (Extern.m_JsonParse.IsEnableItem(AreaItems.A_0002, stage, StuffItems.S_2003) == true)
            return "2on";
        else
            return "1on";
    }

}
