using System.Collections.Generic;
using UnityEngine;

public class PlayerState
{
    public long id;
    public string platformID;
    public string nickName;
    public string csCode;
    public int Language;

    public long gold;
    public long leaf;

    public int makesom;
    public int automerge;
    public int treelevel;
    public int basketcap;
    public int poopspeed;
    public int poopofftime;
    public int heartprobability;
    public int leafprobability;
    public int reduceblockdamage;
    public int reduceplanedamage;
    public int reducebirddamage;
    public int plusheart;

    public float deltaAutoMergeTime;
    public int highestsomlevel;
    public double highestdistance;
    public long totalmadesom;
    public string lastFreePaperBoxTime = "0";
    public string lastWatchAdTime = "0";
    public string lastFreeFebricBoxTime = "0";
    public int treeSomCount;
    public int FreeAdCount;
    public int tutorial;
    public bool[] myBookInfo = new bool[80];

    // a property, so that JsonUtility leaves the soms out of USER_DATA
    public List<OneBasketSom> BasketSom { get; set; } = new List<OneBasketSom>();

    public long MyGold
    {
        get { return gold; }
    }

    public long MyLeaf
    {
        get { return leaf; }
    }

    public int GetMaxBasketCapacity
    {
        get { return (int)GameManager.Get().shopInfo.Find(obj => obj.KEY == "BASKETCAP" && obj.LEVEL == basketcap).VALUE; }
    }

    public void AddGold(long amount)
    {
        gold += amount;
    }

    public void SubGold(long amount)
    {
        gold -= amount;
    }

    public void AddLeaf(long amount)
    {
        leaf += amount;
    }

    public void SubLeaf(long amount)
    {
        leaf -= amount;
    }

    public void SetADInfo(som.TAd ad)
    {
    }

    public void SetAdventureInfo(som.TAdventure adventure)
    {
    }

    public void SetBasketInfo(som.TBasket basket)
    {
    }

    public void SetPlayerInfo(som.TPlayer player)
    {
    }

    public void SetShopInfo(som.TShop shop)
    {
    }

    public void SaveAdventureInfo()
    {
    }

    public void SaveShopInfo()
    {
    }

    public void SaveAdInfo()
    {
    }

    public void SaveGameInfo()
    {
        PlayerPrefs.SetString("USER_DATA", JsonUtility.ToJson(this));
        List<string> soms = BasketSom.ConvertAll(s => string.Join(",", s.GetSomData()));
        PlayerPrefs.SetString("SOM_DATA", string.Join(":", soms));
        PlayerPrefs.SetString(GameManager.Get().isEventOne ? "EVENT_ONE" : "EVENT_TWO", JsonUtility.ToJson(GameManager.Get().myEventData));
    }
}
