/*
 * Plays the intro comic in four steps, each a Spine toon prefab whose animations "cut1", "cut2"
 * and so on play one per click, each with a typed caption. A click only moves within a step. When
 * Spine reports that the last cut's animation is complete, the toon is destroyed and the next step
 * is loaded, or after step 4 the world scene opens. The skip button opens the world scene at any
 * time, and every frame the TypingString text is copied into the label.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;
using Spine;

public class IntroManager : MonoBehaviour
{
    int m_Step;
    int m_MaxStep;

    int m_Cut;
    int m_MaxCut;

    enum TOON_MOTION : int
    {
        NONE,
        PAGE_1,
        PAGE_2,
        PAGE_3,
        PAGE_4,
        PAGE_5,
        PAGE_6,
        PAGE_7,
    }

    GameObject m_ToonObj;
    SkeletonAnimation m_ToonAni;
    
    List<IntroScene> m_Info = new List<IntroScene>();

    /// <summary>
    /// Indexed by step, not by step minus one, so entry 0 is padding; step 1 has seven cuts and
    /// step 4 has six.
    /// </summary>
    int[] MAX_PAGE = {0,7,7,7,6 };
    UILabel m_labelMent;

    TypingString m_TypingStr;
    bool m_AutoPage;

    void Start()
    {
        System.GC.Collect();
        
        GameObject uiRoot = GameObject.Find("UI Root");
        m_labelMent = uiRoot.GetComponentInChildren<UILabel>();
        m_labelMent.trueTypeFont = Config.GetPtr().FONT;
        
        m_TypingStr = m_labelMent.gameObject.AddComponent<TypingString>();

        UIButton btn = uiRoot.GetComponentInChildren<UIButton>();
        btn.onClick.Add(new EventDelegate(ClickSkip));

        m_Step = 1;
        m_MaxStep = 4;

        m_Cut = 1;
        m_MaxCut = MAX_PAGE[m_Step];
        LoadToonStep();

        Sound.Play(SND.INTOR_STAGE_SND, true);
    }

    void Update()
    {
        // Next does nothing on the last cut, so moving to the next step waits for EndToonMotion.
        if (Input.GetMouseButtonDown(0))
        {
            Next();
        }
        UpdateMent();
    }

    void ClickSkip()
    {
        Extern.GoScene(SCENE.WORLD, SCENE.NONE);
    }

	void UpdateMent()
	{
		if (m_labelMent != null)
		{
			m_labelMent.text = m_TypingStr.GetTypingString ();
		}
	}

    void LoadToonStep()
    {
        // Caption entries for this step; entry i belongs to cut i+1.
        m_Info = JsonParse.GetInstance().GetIntroScene(string.Format("scene{0}",m_Step));
        m_ToonObj = Instantiate(Resources.Load("Prefabs/Intro/Toon_" + m_Step)) as GameObject;
        m_ToonAni = m_ToonObj.GetComponent<SkeletonAnimation>();
        m_ToonAni.state.Complete += EndToonMotion;
        switch( m_Step )
        {
            case 1:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 5, 0);
                break;

            case 2:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 15, 0);
                break;

            case 4:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                break;

            default:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 10, 0);
                break;
        }
        SetToonMotion(m_Cut);
    }

    void SetToonMotion(int page)
    {
        m_ToonAni.skeleton.SetToSetupPose();
        // The animation name comes from m_Cut, which every caller passes as page, so cut 3 plays
        // "cut3".
        m_ToonAni.state.SetAnimation(0,"cut"+m_Cut, false);
        int index = page -1;
        // On the last cut the caption label is hidden, though a caption entry for that cut is
        // still written to it.
        if ( page == m_MaxCut  )
        {
            m_TypingStr.gameObject.SetActive(false);
        }
		if ( index >= m_Info.Count)
			return;
        // The first cut of a step fades the caption in over one second and only starts typing once
        // the fade has ended.
        if ( index == 0)
        {
            m_TypingStr.gameObject.SetActive(true);

            Invoke("DelayShowMent", 1.0f);
            {
                TweenAlpha tw = m_TypingStr.gameObject.AddComponent<TweenAlpha>();
                tw.from = 0;
                tw.to = 1;
                tw.duration = 1;
                tw.method = UITweener.Method.Linear;
                Destroy(tw, 1.0f);
            }
        }
        // Type 0 starts a new caption; any other type appends to the one on screen.
        if (m_Info[index].Type == 0)
		{
			m_TypingStr.SetOrgString (m_Info [index].Text, true);
		} else
		{
			m_TypingStr.AddString (m_Info [index].Text , true);
		}

        if (m_Info[index].Effect == 1) SetAlphaText();
    }

    void DelayShowMent()
    {
        m_TypingStr.StartTyping();
    }

    void SetAlphaText()
    {
        TweenAlpha tw = m_TypingStr.gameObject.AddComponent<TweenAlpha>();
        tw.from = 1;
        tw.to = 0;
        tw.duration = 1;
        tw.method = UITweener.Method.Linear;
        Destroy(tw, 1.0f);
    }

    private void EndToonMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Complete fires for every finished animation, so only the last cut of a step ends it; for
        // example, with step 1 at cut 7 of 7 this loads step 2 at cut 1.
        if (m_Cut >= m_MaxCut)
        {
			if ( m_Step >= m_MaxStep )
			{
				Extern.GoScene (SCENE.WORLD, SCENE.NONE);
			} else
			{
	            Destroy(m_ToonObj);
                m_Step++;
	            m_Cut = 1;
	            m_MaxCut = MAX_PAGE[m_Step];
	            LoadToonStep();
			}

        }
    }

    private void AutoNextPage()
    {
        if ( m_AutoPage ) Next();
    }

    void Next()
    {
        m_AutoPage = false;
        if (m_Cut < m_MaxCut)
        {
            m_Cut++;
            SetToonMotion(m_Cut);
        }
    }
}
