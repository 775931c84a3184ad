// Stands in for EZ GUI / SpriteManager 2 sprites (SpriteRoot, SimpleSprite, AutoSpriteBase, PackedSprite): plain holders, nothing is drawn.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public enum ANCHOR_METHOD
    {
        UPPER_CENTER,
        BOTTOM_CENTER
    }

    public float width;
    public float height;
    public Vector3 offset;

    Color color = Color.white;
    bool hidden;
    bool anchorSet;
    ANCHOR_METHOD anchor;
    Rect uvs = new Rect(0f, 0f, 1f, 1f);
    Texture2D texture;
    int pixelWidth, pixelHeight, lowerLeftX, lowerLeftY;

    public Color Color
    {
        get { return color; }
    }

    // Also reached by SendMessage/BroadcastMessage("SetColor") and iTween's onupdate.
    public virtual void SetColor(Color c)
    {
        color = c;
    }

    public virtual void Hide(bool tf)
    {
        hidden = tf;
    }

    public bool IsHidden()
    {
        return hidden;
    }

    public void SetSize(float w, float h)
    {
        width = w;
        height = h;
    }

    public void Setup(float w, float h)
    {
        SetSize(w, h);
    }

    public void SetOffset(Vector3 o)
    {
        offset = o;
    }

    public void SetAnchor(ANCHOR_METHOD a)
    {
        anchor = a;
        anchorSet = true;
    }

    // Local centre: the middle of the sprite unless SetAnchor put the anchor on its top or bottom edge.
    public Vector3 GetCenterPoint()
    {
        float y = 0f;
        if (anchorSet)
            y = anchor == ANCHOR_METHOD.UPPER_CENTER ? -height / 2f : height / 2f;
        return new Vector3(offset.x, offset.y + y, offset.z);
    }

    public Rect GetUVs()
    {
        return uvs;
    }

    public void SetTexture(Texture2D tex)
    {
        texture = tex;
    }

    public void SetPixelDimensions(int w, int h)
    {
        pixelWidth = w;
        pixelHeight = h;
    }

    public void SetLowerLeftPixel(int x, int y)
    {
        lowerLeftX = x;
        lowerLeftY = y;
    }

    // Copies the other sprite's appearance.
    public virtual void Copy(SpriteRoot s)
    {
        width = s.width;
        height = s.height;
        offset = s.offset;
        color = s.color;
        anchorSet = s.anchorSet;
        anchor = s.anchor;
        uvs = s.uvs;
        texture = s.texture;
        pixelWidth = s.pixelWidth;
        pixelHeight = s.pixelHeight;
        lowerLeftX = s.lowerLeftX;
        lowerLeftY = s.lowerLeftY;
    }
}

public class SimpleSprite : SpriteRoot
{
}

// An animation only records which one plays; it counts as running for AnimLength seconds of
// Time.time (nothing is drawn, so no frames advance).
public class AutoSpriteBase : SpriteRoot
{
    const float AnimLength = 0.5f;

    public TextureAnim[] States = new TextureAnim[0];

    int curAnimIndex = -1;
    string curAnimName;
    float animEnd;
    bool paused;

    public int CurAnimIndex
    {
        get { return curAnimIndex; }
    }

    public void PlayAnim(int index, int frame)
    {
        curAnimIndex = index;
        curAnimName = null;
        Run();
    }

    public void PlayAnim(string name, int frame)
    {
        curAnimName = name;
        Run();
    }

    public void PlayAnim(string name)
    {
        PlayAnim(name, 0);
    }

    void Run()
    {
        paused = false;
        animEnd = Time.time + AnimLength;
    }

    public void PauseAnim()
    {
        paused = true;
    }

    public void StopAnim()
    {
        paused = false;
        animEnd = 0f;
    }

    public bool IsAnimating()
    {
        return !paused && Time.time < animEnd;
    }
}

public class PackedSprite : AutoSpriteBase
{
}

public class TextureAnim
{
    public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];
}

public class CSpriteFrame
{
    public Rect uvs = new Rect(0f, 0f, 1f, 1f);
}
