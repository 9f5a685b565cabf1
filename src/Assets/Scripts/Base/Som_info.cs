/// <summary>
/// Data for one kind of som: index, ID, texts, in and out times and coins, HP and recovery time.
/// Set copies each of these fields from another instance onto this one.
/// </summary>
public class Som_info
{
    public int INDEX;
    public string ID;
    public string NAME;
    public string DESC;
    public float IN_TIME;
    public long IN_COIN;
    public float OUT_TIME;
    public long OUT_COIN;
    public int HP;
    public float RECOVER_TIME;

    public void Set(Som_info other)
    {
        INDEX = other.INDEX;
        ID = other.ID;
        NAME = other.NAME;
        DESC = other.DESC;
        IN_TIME = other.IN_TIME;
        IN_COIN = other.IN_COIN;
        OUT_TIME = other.OUT_TIME;
        OUT_COIN = other.OUT_COIN;
        HP = other.HP;
        RECOVER_TIME = other.RECOVER_TIME;
    }
}
