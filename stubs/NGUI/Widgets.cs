// Stand-in for NGUI's widgets (the real plug-in is not available): they hold their values, nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    /// <summary>
    /// The size is always 100 by 100 here. NGUI sizes the widget to its content, such as the
    /// sprite's pixels.
    /// </summary>
    public void MakePixelPerfect()
    {
        width = 100;
        height = 100;
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Tiled }

    public Type type;
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    public enum Effect { None, Outline }

    public string text = "";
    public int fontSize = 16;
    public Effect effectStyle;
    public Vector2 effectDistance;
    public Color effectColor;
    public Font trueTypeFont = new Font();
}
