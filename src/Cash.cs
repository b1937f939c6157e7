/*
 * Spawns a collectible money pickup driven by a Spine skeleton animation, and credits its amount
 * when tapped. InitCash must run first: it stores the amount and tip, positions the object, hooks
 * the animation's Complete event and plays the start clip. When that clip completes, the pickup
 * switches to a looping wait clip. CollisionCash plays the touch clip and adds the amounts to
 * GameManager's totals, and when the touch clip completes the amounts are zeroed and the object is
 * destroyed.
 */
using UnityEngine;

public class Cash : MonoBehaviour
{
    public DataType m_CashValue = new DataType();
    public DataType m_TipValue = new DataType();

    private SkeletonAnimation m_CashAni;
    private MONEY_MOTION m_Motion;

    private MONEY_EFFECT m_MoneyEffectType;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void InitCash(int id, MONEY_EFFECT type, int value, int tip, Vector3 pos)
    {
        m_MoneyEffectType = type;

        this.m_CashValue.INT = value;
        this.m_TipValue.INT = tip;
        // Raises the pickup 250 units above the given point, so a pos.y of 100 gives 350; z is
        // fixed at -200 whatever the input.
        this.gameObject.transform.position = new Vector3(pos.x, pos.y + 250.0f, -200.0f);
        this.gameObject.name = "Cash_" + id;

        m_CashAni = this.gameObject.GetComponent<SkeletonAnimation>();
        m_CashAni.state.Complete += CompleteMoneyMotion;

        SetCashMotion(MONEY_MOTION.START);
    }

    public bool CheckCollisionCash(GameObject hit)
    {
        bool touched = false;

        if (this.gameObject == hit)
        {
            touched = CollisionCash();
        }

        return touched;
    }

    public bool CollisionCash()
    {
        // The TOUCH check makes collection happen once: a second hit during the touch clip returns
        // false and adds nothing to the totals.
        if (m_Motion != MONEY_MOTION.TOUCH)
        {
            SetCashMotion(MONEY_MOTION.TOUCH);

            GameObject num = null;
            num = Instantiate(Resources.Load("Prefabs/Effect/NumberEffect")) as GameObject;
            num.transform.position = this.gameObject.transform.position;
            UILabel lb = num.GetComponentInChildren<UILabel>();
            lb.text = string.Format("+{0}", m_CashValue.INT);
            Destroy(num, 1.0f);

            GameManager.GetPtr().m_TotalCoin.INT += m_CashValue.INT;
            GameManager.GetPtr().m_TotalTip.INT += m_TipValue.INT;
            GameManager.GetPtr().UpdateUI();

            return true;
        }

        return false;
    }

    void SetCashMotion(MONEY_MOTION motion)
    {
        m_Motion = motion;

        m_CashAni.skeleton.SetToSetupPose();

        string strTip = string.Empty;
        switch(m_MoneyEffectType)
        {
        case MONEY_EFFECT.NOT_TIP:
            strTip = "0%";
            break;
        case MONEY_EFFECT.TIP_50:
            strTip = "50%";
            break;
        case MONEY_EFFECT.TIP_100:
            strTip = "100%";
            break;
        }

        switch (m_Motion)
        {
            case MONEY_MOTION.START:
                // Clip names join a motion prefix with the tip label, so TIP_50 at START plays
                // "0_50%_start".
                m_CashAni.state.SetAnimation(0, "0_" + strTip + "_start", false);
                break;
            case MONEY_MOTION.WAIT:
                m_CashAni.state.SetAnimation(0, "1_" + strTip + "_wait", true);
                break;
            case MONEY_MOTION.TOUCH:
                m_CashAni.state.SetAnimation(0, "2_" + strTip + "_touch", false);
                break;
        }

        if (m_Motion == MONEY_MOTION.TOUCH)
        {
            Sound.Play(SND.MONEY_GET_SND, false);
        }
    }

    public void CompleteMoneyMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // WAIT has no case here, so completions of the looping wait clip change nothing.
        switch (m_Motion)
        {
            case MONEY_MOTION.START:
                SetCashMotion(MONEY_MOTION.WAIT);
                break;
            case MONEY_MOTION.TOUCH:
                m_CashValue.INT = 0;
                m_TipValue.INT = 0;
                Destroy(this.gameObject);
                break;
        }
    }
}
