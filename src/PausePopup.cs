/*
 * Builds and runs the in-game pause popup. Init registers this object with PopupUIManager, hides
 * order balloons, instantiates the prefab under "UI Root" and plays the grow-edge open tween on
 * its child widget named Bg. CreatePopup finds child labels and buttons by name, fills in the
 * stage number and message texts, and wires each button to a Click handler. isOpenShowing stays
 * true from Init until the tween calls EndOpen; the close, exit, BGM and sound handlers return
 * early while it is set.
 */
using UnityEngine;

public class PausePopup : MonoBehaviour
{
    private static PausePopup _instance = null;
    /// <summary>
    /// Returns the cached component, otherwise the first PausePopup in the scene, otherwise one
    /// added to a new GameObject named PausePopup. Unity's overloaded bool test treats a destroyed
    /// instance as missing, so it gets replaced too.
    /// </summary>
    public static PausePopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(PausePopup)) as PausePopup;
                if (!_instance)
                {
                    var obj = new GameObject();
                    obj.name = "PausePopup";
                    _instance = obj.AddComponent(typeof(PausePopup)) as PausePopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Root of the instantiated prefab, a separate object from this component's GameObject, so
    /// Release destroys both.
    /// </summary>
    private GameObject objPrefab = null;
    private UILabel labelStageNumber = null;
    private UIWidget widgetBg = null;
    private UIButton btnBGM = null;
    private UIButton btnSoundEffect = null;
    private bool isOpenShowing = false;
	
    public void Init()
    {
        isOpenShowing = true;

        CustomerManager.GetPtr().HideOrderBalloon();
        // Registering this object lets PopupUIManager's Escape handling send ClickClose to it
        // while it is the last popup in the list.
        PopupUIManager.Instance.AddPopup(this.gameObject);
        CreatePopup();

        UIWidget[] findWidgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in findWidgets)
        {
            if (widget.name.Equals("Bg"))
            {
                widgetBg = widget;
                // EndOpen on this GameObject is named as the finish callback, so it clears
                // isOpenShowing when the 0.3 second tween ends. The break stops at the first child
                // named Bg.
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
                break;
            }
        }
    }

    private void EndOpen()
    {
        isOpenShowing = false;
    }

    private void CreatePopup()
    {
        Object obj = Resources.Load("Over100/UI/PausePopup");
        objPrefab = Instantiate(obj) as GameObject;

        GameObject uiRoot = GameObject.Find("UI Root");
        // Reparents the popup under the object named UI Root and then resets its local scale to 1.
        objPrefab.transform.parent = uiRoot.transform;
        objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        UILabel[] findLabels = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in findLabels)
        {
            if (label.name.Equals("StageNumber"))
            {
                labelStageNumber = label;
            }
        }

        // labelStageNumber is set only if some child label is named StageNumber, so the prefab
        // must contain one.
        labelStageNumber.text = GameExtern.GetPtr().Stage.ToString();

        // Each matched button gets one handler. The three text buttons also get the configured
        // font and a message looked up by key on their child named Label. BgmBtn and
        // SoundEffectBtn are kept so their sprites can be swapped later.
        UIButton[] findButtons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in findButtons)
        {
            if (button.name.Equals("CloseBtn"))
            {
                button.onClick.Add(new EventDelegate(ClickClose));

                UILabel[] findTexts = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel text in findTexts)
                {
                    if (text.name.Equals("Label"))
                    {
                        text.trueTypeFont = Config.GetPtr().FONT;
                        text.text = Extern.GetMsg("PAUSE_RESUME");
                    }
                }
            }
            else if (button.name.Equals("ExitBtn"))
            {
                button.onClick.Add(new EventDelegate(ClickExit));

                UILabel[] findTexts = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel text in findTexts)
                {
                    if (text.name.Equals("Label"))
                    {
                        text.trueTypeFont = Config.GetPtr().FONT;
                        text.text = Extern.GetMsg("PAUSE_EXIT");
                    }
                }
            }
            else if (button.name.Equals("RestartBtn"))
            {
                button.onClick.Add(new EventDelegate(ClickRestart));

                UILabel[] findTexts = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel text in findTexts)
                {
                    if (text.name.Equals("Label"))
                    {
                        text.trueTypeFont = Config.GetPtr().FONT;
                        text.text = Extern.GetMsg("PAUSE_RESTART");
                    }
                }
            }
            else if (button.name.Equals("BgmBtn"))
            {
                btnBGM = button;
                btnBGM.onClick.Add(new EventDelegate(ClickBGM));
            }
            else if (button.name.Equals("SoundEffectBtn"))
            {
                btnSoundEffect = button;
                btnSoundEffect.onClick.Add(new EventDelegate(ClickSoundEffect));
            }
        }

        // Applies the saved settings on open, so the sprites match Config and playback is paused
        // or resumed before any click.
        ChangeBGM(Config.GetPtr().MUSIC);
        ChangeSoundEffect(Config.GetPtr().SOUND);

    }

    /// <summary>
    /// Zero means off: it shows the off sprite and sends PauseSound for the BGM channel to the shop
    /// object. Any other value shows the on sprite and sends ResumeSound.
    /// </summary>
    private void ChangeBGM(int BGM)
    {
        if (BGM == 0)
        {
            btnBGM.normalSprite = "pause_music_off";

            ThemeManager.GetPtr().m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
        }
        else
        {
            btnBGM.normalSprite = "pause_music_on";

            ThemeManager.GetPtr().m_ObjShop.SendMessage("ResumeSound", SOUND_TYPE.BGM);
        }
    }

    /// <summary>
    /// Same rule as ChangeBGM, applied to the sound-effect button and the EFFECT channel.
    /// </summary>
    private void ChangeSoundEffect(int SoundEffect)
    {
        if (SoundEffect == 0)
        {
            btnSoundEffect.normalSprite = "pause_sound_off";

            ThemeManager.GetPtr().m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);
        }
        else
        {
            btnSoundEffect.normalSprite = "pause_sound_on";

            ThemeManager.GetPtr().m_ObjShop.SendMessage("ResumeSound", SOUND_TYPE.EFFECT);
        }
    }

    private void ClickBGM()
    {
        if (isOpenShowing)
            return;

        // XOR with 1 turns 0 into 1 and 1 into 0. The value is saved before ChangeBGM applies it.
        Config.GetPtr().MUSIC ^= 1;
        Config.GetPtr().SaveConfig();
        ChangeBGM(Config.GetPtr().MUSIC);

        Sound.Play(SND.SELECT_BT_SND, false);
    }

    private void ClickSoundEffect()
    {
        if (isOpenShowing)
            return;

        Config.GetPtr().SOUND ^= 1;
        Config.GetPtr().SaveConfig();
        ChangeSoundEffect(Config.GetPtr().SOUND);

        Sound.Play(SND.SELECT_BT_SND, false);
    }

    private void ClickExit()
    {
        if (isOpenShowing)
            return;

        // The popup leaves the list at once, and the close tween calls Release on this object when
        // it ends. The scene change is requested right away without waiting for the tween.
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");

        Sound.Play(SND.SELECT_BT_SND, false);

        Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
    }

    private void ClickRestart()
    {
        // Rebuilds the list from scratch. For each of the three item slots of the current
        // AreaItem, it adds the shop entry's ProductId only if that entry is SoldOut, then reloads
        // the GAME scene.
        GameExtern.GetPtr().m_UseItemList.Clear();
       
        for (int i = 0; i < 3; ++i)
        {
            InGameItemsStruct it = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, i);
            InGameItemShop shop = JsonParse.GetInstance().GetInGameItemShopDisplay(GameExtern.GetPtr().AreaItem, it.SpcialItemId);
            if(shop.IsSale == SaleState.SoldOut)
                GameExtern.GetPtr().m_UseItemList.Add(shop.ProductId);
        }
        
        Extern.GoScene(SCENE.GAME, SCENE.NONE);
    }

    private void ClickClose()
    {
        if (isOpenShowing)
            return;

        // Undoes Init in order: balloons are shown again, the popup leaves the list, both objects
        // are destroyed and the game UI resumes.
        CustomerManager.GetPtr().ShowOrderBalloon();
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        Release();
        GameManager.GetPtr().m_GameUI.ResumeGame();

        Sound.Play(SND.SELECT_BT_SND, false);
    }

    private void Release()
    {
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
}
