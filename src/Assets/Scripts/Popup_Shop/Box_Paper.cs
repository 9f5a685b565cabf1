/// <summary>
/// Box_Base variant holding one sprite and a gold label.
/// </summary>
public class Box_Paper : Box_Base
{
    public UISprite sprite_som;
    public UILabel label_gold;
}
