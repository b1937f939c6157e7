/*
 * Plays the time-over animation and then ends the game. InitTimeOver sends out all customers and
 * starts a non-looping Spine animation with its sound. The Complete handler hides the object and,
 * 2.5 seconds later, destroys it, triggers the automatic tip click and calls GameOver.
 */
using UnityEngine;
using Spine;

public class TimeOver : MonoBehaviour {
    private SkeletonAnimation m_Ani = null;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitTimeOver()
    {
        CustomerManager.GetPtr().GetOutAllCustomer();

        m_Ani = gameObject.GetComponent<SkeletonAnimation>();
        m_Ani.state.Complete += EndTimeOverMotion;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.SetAnimation(0, "animation", false);

        Sound.Play(SND.TIMEOVER_SND, false);
    }

    private void EndTimeOverMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        gameObject.transform.localScale = new Vector3(0, 0, 0);
        Invoke("GameOver", 2.5f);
    }

    private void GameOver()
    {
        Destroy(gameObject);
        ChairManager.GetPtr().AutoTipClick();
        GameManager.GetPtr().GameOver();
    }
}
