// Stand-in for NGUI 3.x (UI library, global namespace): widgets and panels as data holders
// (UIRect, UIWidget, UILabel, UISprite, UI2DSprite, UITexture, UIPanel), written for this
// project. Nothing is drawn; the host reads texts, sprite names, colors and alphas.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = value; } }
    public virtual int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] Font mTrueTypeFont;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    // There is no atlas: a sprite's size is the widget's current size.
    public UISpriteData GetAtlasSprite()
    {
        return new UISpriteData { name = mSpriteName, width = mWidth, height = mHeight };
    }
}

public class UI2DSprite : UIWidget
{
    [SerializeField] Sprite mSprite;

    public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    public void Refresh() { }

    // No clipping is computed: the content always fits.
    public virtual Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max) { return Vector3.zero; }
}
