/*
 * Shows a guest character on the world map that wanders between tiles and that the player can tap.
 * InitWorldChar places it on the start tile, hooks the Spine Complete events and starts a wait
 * motion. Each finished non-move animation picks the next motion at random, with a 30% chance of
 * moving. A move tweens the object to another tile, and iTween then calls DoneMove, which picks
 * again with a 20% chance of moving. A quest icon child replays its own animation on completion,
 * and a tap opens the guest's quest popup at most once per second.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class WorldChar : MonoBehaviour
{
    /// <summary>
    /// Passed to iTween as the "time" value, so each one-tile move lasts 2 seconds at linear speed
    /// whatever the tile distance.
    /// </summary>
    private const int MOVE_SPEED = 2;

    private GuestItems m_ID;
    private int        m_TileID;
    /// <summary>
    /// Decides whether a quest icon is created and which pool of idle motions EndWorldCharMotion
    /// and DoneMove draw from.
    /// </summary>
    private GuestQuestStatus m_Status    = GuestQuestStatus.NoQuest;

    private WORLD_CHAR_MOTION m_CurMotion;

    private SkeletonAnimation m_Ani;	
    private GameObject        m_IconObj;
    /// <summary>
    /// Remembered so EndQuestIconMotion can restart the same icon animation once it completes.
    /// </summary>
    private QUEST_ICON_MOTION m_CurIconMotion;
    private SkeletonAnimation m_IconAni;

    /// <summary>
    /// World position at mouse-down, compared with the release point so that a drag is not taken as
    /// a tap.
    /// </summary>
    private Vector3 m_ClickPos;
    /// <summary>
    /// Debounce flag: set by ClickWorldChar and cleared one second later by EnableClickChar.
    /// </summary>
    private bool    m_bClickChar;

    void Start()
    {
    }

    /// <summary>
    /// Every character polls input on its own, but the raycast check means only the instance whose
    /// collider was hit reacts.
    /// </summary>
    void Update()
    {
        // WorldManager keeps this false until its startup packets finish, so characters ignore
        // taps until then.
        if (WorldManager.GetPtr().m_bEnableClick == false)
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            //클릭한곳
            m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0))
        {           
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction 2D raycast works as a point test: it returns the collider under the
            // release point, if there is one.
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit.collider != null)
            {
                if (this.gameObject == hit.collider.gameObject)
                {
                    float dist = Vector3.Distance(m_ClickPos, pos);
                    // Example: pressing at (100, 0) and releasing at (106, 8) gives a distance of
                    // 10, which still counts as a tap; a release at (107, 8) is treated as a drag.
                    if (dist <= 10f)
                    {
                        //손을뗸곳
                        ClickWorldChar();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the icon and then the character itself; the icon is a child of the character.
    /// </summary>
    public void DeleteChar()
    {
        Destroy(m_IconObj);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The popup opens only if the quest manager returns a struct for this guest; the one-second
    /// lock applies even when it returns null.
    /// </summary>
    private void ClickWorldChar()
    {           
        if (m_bClickChar)
            return;
        m_bClickChar = true;

        GuestQuestStruct questinfo = ModelManager.GetInstance().GetGuestQuestManager().GetQuestStruct(m_ID);
        if (questinfo != null)
            QuestPopupManager.Instance.InitQuestManager(questinfo);

        // Invoke finds the method by its name string, so renaming EnableClickChar would silently
        // stop the lock from clearing.
        Invoke("EnableClickChar", 1f);
    }

    private void EnableClickChar()
    {
        m_bClickChar = false;
    }

    /// <summary>
    /// Must be called before any animation runs, because m_Ani and the Complete hook are set up
    /// only here.
    /// </summary>
    public void InitWorldChar(GuestItems id, GuestQuestStatus status)
    {
        m_ID = id;
        m_Status = status;
        m_bClickChar = false;
        m_TileID = WorldObjectManager.GetPtr().GetStartTile();
        this.gameObject.transform.position = WorldObjectManager.GetPtr().GetWorldPos(m_TileID);

        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Subscribing here drives the whole idle and move cycle; each completed animation comes
        // back through EndWorldCharMotion.
        m_Ani.state.Complete += EndWorldCharMotion;
        SetWorldCharMotion(WORLD_CHAR_MOTION.WAIT_0);

        if (m_Status != GuestQuestStatus.NoQuest)
        {
            CreateQuestIcon();
        }
    }

    /// <summary>
    /// Parenting the icon to the character makes it follow the iTween moves; the local offset puts
    /// it 535 units above the character's origin.
    /// </summary>
    private void CreateQuestIcon()
    {
        GameObject obj = Resources.Load("Prefabs/WorldObject/QuestIcon") as GameObject;
        m_IconObj = Instantiate(obj) as GameObject;
        m_IconObj.transform.parent = this.gameObject.transform;
        m_IconObj.transform.localPosition = new Vector3(0f, 535f, -1f);

        m_IconAni = m_IconObj.GetComponentInChildren<SkeletonAnimation>();
        m_IconAni.state.Complete += EndQuestIconMotion;

        // Only NotEnought and Complete get an icon animation; any other non-NoQuest status creates
        // the icon without starting one.
        if (m_Status == GuestQuestStatus.NotEnought)
        {
            SetQuestIconMotion(QUEST_ICON_MOTION.PROCEEDING);
        }
        else if (m_Status == GuestQuestStatus.Complete)
        {
            SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
        }
    }

    /// <summary>
    /// Resetting to the setup pose first keeps bone positions from the previous animation from
    /// carrying over into the new one.
    /// </summary>
    public void SetQuestIconMotion(QUEST_ICON_MOTION motion)
    {
        m_IconAni.skeleton.SetToSetupPose();

        m_CurIconMotion = motion;
        switch (m_CurIconMotion)
        {
            case QUEST_ICON_MOTION.COMPLETE:                
                m_IconAni.state.SetAnimation(0, "good", false);
                break;

            case QUEST_ICON_MOTION.PROCEEDING:
                m_IconAni.state.SetAnimation(0, "wait", false);
                break;
        }
    }

    /// <summary>
    /// The icon animations are started without looping, so this handler replays the current one to
    /// keep it cycling.
    /// </summary>
    private void EndQuestIconMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurIconMotion)
        {
            case QUEST_ICON_MOTION.COMPLETE: 
                SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
                break;

            case QUEST_ICON_MOTION.PROCEEDING:
                SetQuestIconMotion(QUEST_ICON_MOTION.PROCEEDING);
                break;
        }
    }

    private void DeleteQuestIcon()
    {
        Destroy(m_IconObj);
    }

    /// <summary>
    /// Every case except MOVE plays a one-shot animation whose completion starts the next motion
    /// choice.
    /// </summary>
    private void SetWorldCharMotion(WORLD_CHAR_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case WORLD_CHAR_MOTION.GOOD:
                m_Ani.state.SetAnimation(0, "good", false);
                break;

            case WORLD_CHAR_MOTION.HAPPY:
                m_Ani.state.SetAnimation(0, "happy", false);
                break;

            case WORLD_CHAR_MOTION.MOVE:               
                // A result of -1 means there is no tile to move to.
                int nexttile = WorldObjectManager.GetPtr().GetMoveTile(m_TileID, this.gameObject.transform.position);
                if (nexttile != -1)
                {
                    m_TileID = nexttile;
                    Vector3 nextpos = WorldObjectManager.GetPtr().GetWorldPos(m_TileID);                    
                    Move(this.gameObject.transform.position, nextpos);
                    // The move animation loops for as long as the tween runs; EndWorldCharMotion
                    // ignores its Complete events while m_CurMotion is MOVE.
                    m_Ani.state.SetAnimation(0, "move", true);
                }
                else
                {
                    //목적지가 없으면 제자리에서 가만히 있는 동작.
                    SetWorldCharMotion(WORLD_CHAR_MOTION.WAIT_0);
                }
                break;

            case WORLD_CHAR_MOTION.WAIT_0:
                m_Ani.state.SetAnimation(0, "wait_0", false);
                break;

            case WORLD_CHAR_MOTION.WAIT_1:             
                m_Ani.state.SetAnimation(0, "wait_1", false);
                break;

            case WORLD_CHAR_MOTION.WAIT_2:
                m_Ani.state.SetAnimation(0, "wait_2", false);
                break;
        }
    }

    /// <summary>
    /// Returning early for MOVE leaves the next choice to DoneMove once the tween ends, so looping
    /// move animations cannot start a second move.
    /// </summary>
    private void EndWorldCharMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {           
        if (m_CurMotion == WORLD_CHAR_MOTION.MOVE)
            return;
        
        // Range(0, 100) on ints gives 0 to 99, so values 0 to 29 mean a 30% chance to move.
        int ranmotion = UnityEngine.Random.Range(0, 100);         
        if (ranmotion < 30)
        {
            SetWorldCharMotion(WORLD_CHAR_MOTION.MOVE);
        }
        else
        {
            if (m_Status == GuestQuestStatus.Complete)
            {
                // The int Range excludes its upper bound: this gives 1 or 2, and the other branch
                // gives 3 to 6. The motion used is whichever WORLD_CHAR_MOTION member has that
                // value.
                ranmotion = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                ranmotion = UnityEngine.Random.Range(3, 7);
            }
            SetWorldCharMotion((WORLD_CHAR_MOTION)ranmotion);
        }
    }

    public void Move(Vector3 curPos, Vector3 nextPos)
    {
        // When the target is level or to the right, the character is rotated 180 degrees around Y;
        // otherwise it is reset to no rotation.
        if (curPos.x <= nextPos.x)
        {
            this.gameObject.transform.localRotation = Quaternion.Euler(0, 180, 0);   
        }
        else if (curPos.x > nextPos.x)
        {
            this.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);  
        }

        if (m_IconObj != null)
        {
            // The icon gets the same local rotation as its parent.
            m_IconObj.transform.localRotation = this.gameObject.transform.localRotation;
        }

        // "oncomplete" is sent by name to this object, so DoneMove has to keep that exact name.
        iTween.MoveTo(this.gameObject, iTween.Hash("x", nextPos.x, "y", nextPos.y, "z", nextPos.z, "time", MOVE_SPEED, "easetype", "linear", "oncomplete", "DoneMove", "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Same choice as EndWorldCharMotion, except that a further move has only a 20% chance (0 to 19
    /// out of 0 to 99).
    /// </summary>
    void DoneMove()
    {
        int ranmotion = UnityEngine.Random.Range(0, 100);
        if (ranmotion < 20)
        {
            SetWorldCharMotion(WORLD_CHAR_MOTION.MOVE);
        }
        else
        {
            if (m_Status == GuestQuestStatus.Complete)
            {
                ranmotion = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                ranmotion = UnityEngine.Random.Range(3, 7);
            }
            SetWorldCharMotion((WORLD_CHAR_MOTION)ranmotion);
        }
    }
}
