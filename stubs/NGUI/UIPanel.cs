// Stand-in for NGUI's UIPanel (the real plug-in is not available): holds its depth, alpha and render queue.
public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt }

    public int depth;
    public RenderQueue renderQueue;
    public int startingRenderQueue;
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value; }
    }
}
