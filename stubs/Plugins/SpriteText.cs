// Stands in for EZ GUI's SpriteText: holds its text; sizes are measured on a fixed-width font, nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Width is the number of characters left once colour codes are removed, times characterSize and
/// CharWidth. The box spans the widest line and stacks the lines at characterSize times
/// lineSpacing. TopLeft and BottomRight place that box around the origin by the anchor.
/// </summary>
public class SpriteText : MonoBehaviour
{
    public enum Anchor_Pos
    {
        Upper_Center,
        Middle_Center,
        Middle_Right,
        Lower_Center
    }

    public enum Alignment_Type
    {
        Center
    }

    // Inline colour codes ("[#rrggbb]" and Color.ToString()'s "RGBA(r, g, b, a)") take no room.
    static readonly Regex ColorCode = new Regex(@"\[#[0-9a-fA-F]{6,8}\]|RGBA\([^)]*\)");
    const float CharWidth = 0.5f;

    public string text = "";
    public Anchor_Pos anchor;
    public float characterSize = 1f;
    public float lineSpacing = 1.1f;

    Color color = Color.white;
    float maxW;
    bool hidden;
    Alignment_Type alignment;

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public Anchor_Pos Anchor
    {
        set { anchor = value; }
    }

    public float maxWidth
    {
        set { maxW = value; }
    }

    public Color Color
    {
        get { return color; }
        set { color = value; }
    }

    // Also reached by SendMessage/BroadcastMessage("SetColor").
    public void SetColor(Color c)
    {
        color = c;
    }

    public void Hide(bool tf)
    {
        hidden = tf;
    }

    public bool IsHidden()
    {
        return hidden;
    }

    public void SetAlignment(Alignment_Type a)
    {
        alignment = a;
    }

    public void SetCharacterSize(float size)
    {
        characterSize = size;
    }

    public void SetLineSpacing(float spacing)
    {
        lineSpacing = spacing;
    }

    public float BaseHeight
    {
        get { return characterSize; }
    }

    public float GetWidth(string str)
    {
        return ColorCode.Replace(str ?? "", "").Length * characterSize * CharWidth;
    }

    // The widest line.
    public float TotalWidth
    {
        get
        {
            float w = 0f;
            foreach (string line in text.Split('\n'))
                if (GetWidth(line) > w)
                    w = GetWidth(line);
            return w;
        }
    }

    public int GetDisplayLineCount()
    {
        return text.Split('\n').Length;
    }

    float TotalHeight
    {
        get { return characterSize + (GetDisplayLineCount() - 1) * characterSize * lineSpacing; }
    }

    // Corners in local space, placed by the anchor.
    public Vector3 TopLeft
    {
        get
        {
            float w = TotalWidth, h = TotalHeight;
            float x = anchor == Anchor_Pos.Middle_Right ? -w : -w / 2f;
            float y = anchor == Anchor_Pos.Upper_Center ? 0f : anchor == Anchor_Pos.Lower_Center ? h : h / 2f;
            return new Vector3(x, y, 0f);
        }
    }

    public Vector3 BottomRight
    {
        get
        {
            Vector3 tl = TopLeft;
            return new Vector3(tl.x + TotalWidth, tl.y - TotalHeight, 0f);
        }
    }
}
