/*
 * Queues guest quests and shows them one popup at a time through QuestPopup. InitQuestManager can
 * first place each quest's guest in the world. It then queues the quests, logs a "Quest Start"
 * event and opens the first one. Each non-reward popup that closes calls CheckNextQuest to open
 * the next.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class QuestPopupManager : MonoBehaviour
{
    private static QuestPopupManager _instance = null;
    private GuestQuestStatus m_Status;
    private List<GuestQuestStruct> m_QuestList = new List<GuestQuestStruct>();
    private Dictionary<string, object> logParams = new Dictionary<string, object>(); 

    public static QuestPopupManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (QuestPopupManager)FindObjectOfType(typeof(QuestPopupManager));

                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "QuestPopupManager";

                    _instance = (QuestPopupManager)obj.AddComponent(typeof(QuestPopupManager));
                }
            }
            return _instance;
        }
    }
 
    public void InitQuestManager(List<GuestQuestItems> new_quest, GuestQuestStatus status, bool create = false)
    {
        if (create == true)
        {
            for (int i = 0; i < new_quest.Count; i++)
            {
                GuestItems id = JsonParse.GetInstance().GetGuestByQuestID(new_quest[i]);
                // Guests are added in the not-yet-complete state.
                WorldObjectManager.GetPtr().AddWorldChar(id, GuestQuestStatus.NotEnought);
            }
            
        }

        m_Status = status;
        for (int i = 0; i < new_quest.Count; i++)
        { 
            m_QuestList.Add(ModelManager.GetInstance().GetGuestQuestManager().GetQuest(new_quest[i]));
        }

        if (m_QuestList.Count <= 0) return;

        // Logs every quest now in the queue, including any left over from an earlier call.
        for (int i = 0; i < m_QuestList.Count; i++)
        {
            logParams.Clear();
            logParams.Add("Quest ID", m_QuestList[i].ID.ToString());
            FacebookSDKManager.Instance.LogEvent("Quest Start", logParams);
        }

        NextQuest();
    }

    void Start() { }

    void Update() { }

    public void NextQuest()
    {
        if (m_QuestList.Count <= 0) return;

        QuestPopup.Instance.Init(m_QuestList[0]);
        // Removed from the queue once shown, so an empty queue ends the chain.
        m_QuestList.RemoveAt(0);
    }

    public void CheckNextQuest()
    {
        // Destroy completes only after the current frame, so calling NextQuest directly would
        // reuse the popup being destroyed; after the delay, Instance builds a new one.
        Invoke("NextQuest", 0.1f);
    }

    public void InitQuestManager(GuestQuestStruct quest)
    {
        // Shows one quest directly without touching the queue.
        QuestPopup.Instance.Init(quest);
    }
}
