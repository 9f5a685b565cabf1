/// <summary>
/// Box_Base variant holding three sprites and no behaviour of its own.
/// </summary>
public class Box_Fabric : Box_Base
{
    public UISprite sprite_som1;
    public UISprite sprite_som2;
    public UISprite sprite_som3;
}
