// Stand-in for the NGUI widget kit's drawn widgets: UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot.
using UnityEngine;

/// <summary>What TweenAlpha fades: a widget or a panel.</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

/// <summary>A rectangle drawn by the kit. Nothing is rendered here; the widget keeps what it would draw.</summary>
public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;
    int mWidth = 100;
    int mHeight = 100;

    public int width { get => mWidth; set { mWidth = value; MarkAsChanged(); } }
    public int height { get => mHeight; set { mHeight = value; MarkAsChanged(); } }
    public Pivot pivot { get => mPivot; set { mPivot = value; MarkAsChanged(); } }
    public Color color { get => mColor; set { mColor = value; MarkAsChanged(); } }
    public override float alpha { get => mColor.a; set { Color c = mColor; c.a = value; color = c; } }

    /// <summary>Where the pivot sits in the rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            float x = (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft) ? 0f
                : (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) ? 1f : 0.5f;
            float y = (mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight) ? 1f
                : (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) ? 0f : 0.5f;
            return new Vector2(x, y);
        }
    }

    public Vector2 localSize => new Vector2(mWidth, mHeight);

    /// <summary>Nothing is redrawn here: what the widget holds is what it shows.</summary>
    public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
    string mText = "";
    public int fontSize = 16;

    public string text { get => mText; set { mText = value ?? ""; MarkAsChanged(); } }

    /// <summary>Size of the printed text: longest line * fontSize * 0.5 wide, lines * fontSize high.</summary>
    public Vector2 printedSize
    {
        get
        {
            if (mText.Length == 0) return new Vector2(0f, 0f);
            string[] lines = mText.Split('\n');
            int longest = 0;
            foreach (string l in lines) if (l.Length > longest) longest = l.Length;
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
        }
    }
}

public class UISprite : UIWidget
{
    string mSpriteName = "";
    float mFill = 1f;

    public string spriteName { get => mSpriteName; set { mSpriteName = value ?? ""; MarkAsChanged(); } }
    /// <summary>Part of the sprite drawn, 0..1 (a progress fill).</summary>
    public float fillAmount { get => mFill; set { mFill = Mathf.Clamp01(value); MarkAsChanged(); } }
}

public class UITexture : UIWidget
{
    Texture mTexture;

    public Texture mainTexture { get => mTexture; set { mTexture = value; MarkAsChanged(); } }

    /// <summary>Sizes the widget to its texture, one pixel per unit.</summary>
    public void MakePixelPerfect()
    {
        if (mTexture == null) return;
        width = mTexture.width;
        height = mTexture.height;
    }
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>Design height the screen is scaled to.</summary>
    public int manualHeight = 720;
}
