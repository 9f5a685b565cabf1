/// <summary>
/// Shop table row: the VALUE of KEY at LEVEL, plus UNIT and PRICE text.
/// </summary>
public class Shop_info
{
    public string KEY;
    public int LEVEL;
    public float VALUE;
    public string UNIT;
    public string PRICE;
}
