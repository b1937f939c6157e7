/*
 * Shows a popup that lists the recipe entries for the current area in a scrollable grid, and
 * handles its opening, its arrow hints and its closing. Init loads the entry list, builds the
 * popup under the "UI Root" object and starts a grow animation on its Bg widget, passing the name
 * AddScroll to run next. AddScroll starts a chain of CreateScroll coroutines that add one cell per
 * frame. After the last cell, OnDragFinished is hooked to the scroll view and updates the arrows.
 * Close clicks are ignored until AddScroll has run. Closing plays a shrink animation that names
 * Release, which destroys both the prefab instance and this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class RecipesPopup : MonoBehaviour
{
    private static RecipesPopup _instance = null;
    /// <summary>
    /// Returns the cached instance, else one found in the scene, else a new GameObject carrying
    /// this component. Unity's object test also treats a destroyed instance as missing, so a
    /// destroyed instance gets replaced.
    /// </summary>
    public static RecipesPopup Instance
    {
        get 
        {
            if (!_instance)
            {
                // check if an RecipesPopup is already available in the scene graph
                _instance = FindObjectOfType(typeof(RecipesPopup)) as RecipesPopup;
                
                // nope, create a new one
                if (!_instance)
                {
                    var obj = new GameObject("RecipesPopup");
                    _instance = obj.AddComponent(typeof(RecipesPopup)) as RecipesPopup;
                }
            }
            
            return _instance;
        }
    }

    GameObject objPrefab = null;
    UISprite sprLeftArrow = null;
    UISprite sprRightArrow = null;
    UIWidget widgetBg = null;

	UIScrollView recipesScrollView = null;
	UIGrid scrollViewGrid = null;
	UIPanel  scrollViewPanel = null;

	/// <summary>
	/// Stays true from Init until AddScroll runs, and while it is set ClickClose returns at once.
	/// </summary>
	bool isOpenShowing = false;

    List<PictureBook> cellRecipesList = null;

    GameObject objRecipesCell = null;
    /// <summary>
    /// Holds the index of the next cell that CreateScroll builds. maxCellCount is fixed to the list
    /// size when building starts.
    /// </summary>
    int curCellCount = 0;
    int maxCellCount = 0;

    public void Init()
    {
        isOpenShowing = true;   

        PopupUIManager.Instance.AddPopup(gameObject);      
 
        objRecipesCell = Resources.Load("Over100/UI/RecipesCell") as GameObject;

        // The list must be loaded here because AddScroll later reads its count.
        SetRecipesData();       //カルーセル情報をセット
        CreatePopup();          //背景等のオブジェクト生成

        //親オブジェクトの大きさに合うようにスプライトを効果的に大きくして表示
        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        // Only the first widget named Bg gets the open animation. If there is none, AddScroll is
        // never named, so no cells are built and the close button stays locked.
        foreach (UIWidget widget in widgets)
        {
            if (widget.name.Equals("Bg"))
            {
                widgetBg = widget;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "AddScroll");
                break;
            }
        }
        FacebookSDKManager.Instance.LogScene("Scene", "Recipes");
        Sound.Play(SND.RECIPE_BT_SND, false);
    }

    void AddScroll()
    {
        curCellCount = 0;
        maxCellCount = cellRecipesList.Count;
        StartCoroutine("CreateScroll");
        isOpenShowing = false;
    }

    //背景等のオブジェクト生成
    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/UI/RecipesPopup")) as GameObject;
        GameObject uiRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = uiRoot.transform;
        objPrefab.transform.localScale = new Vector3(
            1.0f, 1.0f, 1.0f
        );

		//ScrollCarousel情報
		recipesScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		scrollViewGrid = recipesScrollView.GetComponentInChildren<UIGrid>();
		scrollViewPanel = recipesScrollView.GetComponent<UIPanel>();

		//ボタン処理を追加
        UIButton[] uiButtons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton uiButton in uiButtons)
        {
            if (uiButton.name.Equals("CloseBtn"))
            {
                uiButton.onClick.Add(new EventDelegate(ClickClose));
            }
        }

        UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("LeftArrow"))
            {
                sprLeftArrow = sprite;
            }
            else if (sprite.name.Equals("RightArrow"))
            {
                sprRightArrow = sprite;
            }
        }
    }

    IEnumerator CreateScroll()
    {
        bool load = CreateCell(curCellCount);

        // Yielding a plain bool makes Unity resume on the next frame, so each cell appears one
        // frame after the one before it.
        yield return load;

        // With 3 entries, cells 0, 1 and 2 are built; at index 2 the test 2 < 2 fails and the
        // arrow setup runs. With an empty list, CreateCell(0) returns at once and the arrows are
        // set up after one frame.
        if (curCellCount < maxCellCount-1)
        {
            curCellCount++;
            // Each step starts a fresh coroutine instead of looping, and destroying this object
            // stops the chain.
            StartCoroutine("CreateScroll");
        }
        else
        {
            recipesScrollView.onDragFinished = OnDragFinished;
            OnDragFinished();
        }
    }


    bool CreateCell(int Index)
    {
        // Guards an empty list, so an index past the end adds no cell.
        if (Index >= cellRecipesList.Count)
        {
            return true;
        }

        PictureBook cellMyRecipes = cellRecipesList[Index];

        GameObject cell = Instantiate(objRecipesCell) as GameObject;
        cell.name = "cell_" + cellMyRecipes.ID;
        cell.transform.parent = scrollViewGrid.gameObject.transform;
        cell.transform.localScale = new Vector3(1f, 1f, 1f);

        UILabel[] labels = cell.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("Name"))
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = cellMyRecipes.Name;
                // An entry whose Open value is above the reached Stage is dimmed to 20% opacity.
                // For example, Open 5 at Stage 3 is dimmed, while at Stage 5 it shows fully.
                if (cellMyRecipes.Open > GameExtern.GetPtr().Stage)
                {
                    label.alpha = 0.2f;
                }
            }
            else if (label.name.Equals("Explain"))
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = cellMyRecipes.Description;
                if (cellMyRecipes.Open > GameExtern.GetPtr().Stage)
                {
                    label.alpha = 0.2f;
                }
            }
        }

        UITexture[] textures = cell.GetComponentsInChildren<UITexture>();
        foreach (UITexture texture in textures)
        {
            if (texture.name.Equals("Icon"))
            {
                // Icon and Material textures are looked up in the current area's bundle by a
                // prefix plus the entry ID.
                Texture tex = MyAssetBundle.LoadTexture(GameExtern.GetPtr().GetAreaString(), "picturebook_" + cellMyRecipes.ID);
                GameExtern.ChangeUITextures(texture, tex, 1f, 1f);
                if (cellMyRecipes.Open > GameExtern.GetPtr().Stage)
                {
                    texture.color = new Color(1f, 1f, 1f, 0.2f);
                }
            }
            else if (texture.name.Equals("Material"))
            {
                Texture tex = MyAssetBundle.LoadTexture(GameExtern.GetPtr().GetAreaString(), "material_" + cellMyRecipes.ID);
                GameExtern.ChangeUITextures(texture, tex, 1f, 1f);
                if (cellMyRecipes.Open > GameExtern.GetPtr().Stage)
                {
                    texture.color = new Color(1f, 1f, 1f, 0.2f);
                }
            }
               
        }

		// Runs after every cell so the grid layout and the scroll bounds stay current while cells
		// arrive.
		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		recipesScrollView.disableDragIfFits = true;

        return true;
    }

	void OnDragFinished()
	{
		sprLeftArrow.enabled = true;
		sprRightArrow.enabled = true;
		// A positive x offset hides the right arrow, a negative one hides the left arrow, and zero
		// keeps both visible.
		Vector3 constraint = scrollViewPanel.CalculateConstrainOffset(recipesScrollView.bounds.min, recipesScrollView.bounds.max);
		if (constraint.x > 0f)
		{
			sprRightArrow.enabled = false;
		}
		else if(constraint.x < 0f)
		{
			sprLeftArrow.enabled = false;
		}
	}

    void SetRecipesData()
    {
        cellRecipesList = Extern.m_JsonParse.GetPictureBook(GameExtern.GetPtr().AreaItem);
    }

    void ClickClose()
    {
        if (isOpenShowing)
        { return; }

        // Removes the popup from the manager before starting the close animation, which names
        // Release as the step that follows.
        PopupUIManager.Instance.RemoveObject(gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
        Sound.Play(SND.SELECT_BT_SND, false);
    }

    void Release()
    {
        // objPrefab sits under UI Root, not under this object, so it has to be destroyed on its
        // own.
        Destroy(objPrefab);
        Destroy(gameObject);
    }
}
