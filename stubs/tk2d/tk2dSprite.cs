// Stand-in for 2D Toolkit (tk2d, the 2D sprite library): tk2dBaseSprite and tk2dSprite, written for this project.
// A sprite is only its name, color and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    string m_SpriteName = "";
    Color m_Color = Color.white;
    Vector3 m_Scale = Vector3.one;

    // Host side: the current sprite's name (a view may set it; the player's screen prints it).
    public string spriteName { get { return m_SpriteName; } set { m_SpriteName = value ?? ""; } }

    public Color color { get { return m_Color; } set { m_Color = value; } }
    public Vector3 scale { get { return m_Scale; } set { m_Scale = value; } }

    public bool SetSprite(string spriteName)
    {
        m_SpriteName = spriteName ?? "";
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}
