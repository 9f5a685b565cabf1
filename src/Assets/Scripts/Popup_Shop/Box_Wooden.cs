/// <summary>
/// Box_Base variant holding five sprites and no behaviour of its own.
/// </summary>
public class Box_Wooden : Box_Base
{
    public UISprite sprite_som1;
    public UISprite sprite_som2;
    public UISprite sprite_som3;
    public UISprite sprite_som4;
    public UISprite sprite_som5;
}
