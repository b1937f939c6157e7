/*
 * Shows an image hint with an animated character on the UI root, then removes everything when the
 * hint's button is clicked. GetPtr finds or creates the single instance. InitImageTutorialManager
 * sets m_IsTutorial, registers this object as a popup and instantiates both prefabs, binding the
 * hint's button to ClickExit. ClickExit unregisters the popup, clears the flag and destroys the
 * two instances along with this object.
 */
using UnityEngine;

public class ImageTutorialManager : MonoBehaviour
{
    public bool m_IsTutorial = false;

    private static ImageTutorialManager m_Ptr = null;
    private GameObject m_Norma = null;
    private GameObject m_Hint = null;

    // Use this for initialization
    void Start()
    {
        System.GC.Collect();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns the cached instance, else one already in the scene, else a new GameObject carrying a
    /// fresh component.
    /// </summary>
    public static ImageTutorialManager GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = FindObjectOfType(typeof(ImageTutorialManager)) as ImageTutorialManager;
            if (m_Ptr == null)
            {
                GameObject obj = new GameObject("ImageTutorialManager");
                m_Ptr = obj.AddComponent(typeof(ImageTutorialManager)) as ImageTutorialManager;
            }
        }
        return m_Ptr;
    }

    public void InitImageTutorialManager(int hintID)
    {
        m_IsTutorial = true;
        // hintID only picks the hint prefab by name suffix, so hint 3 loads
        // Prefabs/Tutorial/ImageHint_3.
        PopupUIManager.Instance.AddPopup(gameObject);

        GameObject UIRoot = GameObject.Find("UI Root");
        // Norma 
        m_Norma = Instantiate(Resources.Load("Prefabs/Char/Norma")) as GameObject;
        m_Norma.transform.parent = UIRoot.transform;
        m_Norma.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_Norma.transform.localPosition = new Vector3(-700, -545, 0);
        m_Norma.layer = UIRoot.layer;
        m_Norma.GetComponent<MeshRenderer>().sortingOrder = 1;

        SkeletonAnimation sa = m_Norma.GetComponentInChildren<SkeletonAnimation>();
        sa.skeleton.SetToSetupPose();
        sa.state.SetAnimation(0, "refer", true);

        // Hint
        m_Hint = Instantiate(Resources.Load("Prefabs/Tutorial/ImageHint_" + hintID)) as GameObject;
        m_Hint.transform.parent = UIRoot.transform;
        m_Hint.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        UIButton button = m_Hint.GetComponentInChildren<UIButton>();
        button.onClick.Add(new EventDelegate(ClickExit));
    }

    void ClickExit()
    {
        // m_IsTutorial stays true from init until this click handler runs.
        PopupUIManager.Instance.RemoveObject(gameObject);
        m_IsTutorial = false;

        Destroy(m_Norma);
        Destroy(m_Hint);
        Destroy(this.gameObject);
    }
}
