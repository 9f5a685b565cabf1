/*
 * Holds the player's profile, gold and leaf, shop upgrade levels, ad timers, adventure records and
 * basket soms. The Set methods copy fields in from messages in the som namespace. The Save methods
 * copy them back out into a som.Packet sent through HttpConnection, and every save message also
 * carries playerID, gold and leaf. SaveGameInfo additionally writes the state to PlayerPrefs.
 */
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
    /// <summary>
    /// The box and ad times are kept as strings, defaulting to "0", and are passed unchanged to and
    /// from som.TAd.
    /// </summary>
    public string lastFreePaperBoxTime = "0";
    public string lastWatchAdTime = "0";
    public string lastFreeFebricBoxTime = "0";
    public int treeSomCount;
    public int FreeAdCount;
    public int tutorial;
    /// <summary>
    /// Holds 80 book flags. SetAdventureInfo never writes past them.
    /// </summary>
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
        // Looks up the shop entry whose KEY is "BASKETCAP" and whose LEVEL equals the current
        // basketcap level, and casts its VALUE to int.
        get { return (int)GameManager.Get().shopInfo.Find(obj => obj.KEY == "BASKETCAP" && obj.LEVEL == basketcap).VALUE; }
    }

    public void AddGold(long amount)
    {
        gold += amount;
    }

    public void SubGold(long amount)
    {
        // There is no floor here: subtracting more than the player holds leaves a negative
        // balance.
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
        FreeAdCount = ad.freeAdCount;
        lastWatchAdTime = ad.lastWatchAdTime;
        lastFreePaperBoxTime = ad.lastFreePaperBoxTime;
        lastFreeFebricBoxTime = ad.lastFreeFebricBoxTime;
    }

    public void SetAdventureInfo(som.TAdventure adventure)
    {
        highestdistance = adventure.highestDistance;
        // Copies the smaller of the two lengths. A longer list is cut at 80 flags, and a shorter
        // one leaves the remaining flags as they were.
        for (int i = 0; i < adventure.bookInfo.Count && i < myBookInfo.Length; i++)
        {
            myBookInfo[i] = adventure.bookInfo[i];
        }
    }

    public void SetBasketInfo(som.TBasket basket)
    {
        // The basket is rebuilt from scratch, with each som made from its level and state and then
        // given its recover time.
        BasketSom.Clear();
        foreach (som.TBasketSom s in basket.soms)
        {
            OneBasketSom bs = new OneBasketSom();
            bs.MakeBasketSom(s.level, s.state, true);
            bs.SetDeltaRecoverTime(s.deltaRecoverTime);
            BasketSom.Add(bs);
        }
        totalmadesom = basket.totalMadeSom;
        treeSomCount = basket.treeSomCount;
        highestsomlevel = basket.highestSomLevel;
        deltaAutoMergeTime = basket.deltaAutoMergeTime;
    }

    public void SetPlayerInfo(som.TPlayer player)
    {
        // Language and tutorial are not part of this message and keep their current values.
        id = player.id;
        platformID = player.platformID;
        nickName = player.nickName;
        csCode = player.csCode;
        gold = player.gold;
        leaf = player.leaf;
    }

    public void SetShopInfo(som.TShop shop)
    {
        makesom = shop.makesom;
        automerge = shop.automerge;
        treelevel = shop.treelevel;
        basketcap = shop.basketcap;
        poopspeed = shop.poopspeed;
        poopofftime = shop.poopofftime;
        heartprobability = shop.heartprobability;
        leafprobability = shop.leafprobability;
        reduceblockdamage = shop.reduceblockdamage;
        reduceplanedamage = shop.reduceplanedamage;
        reducebirddamage = shop.reducebirddamage;
        plusheart = shop.plusheart;
    }

    public void SaveAdventureInfo()
    {
        // Sends all 80 book flags as a fresh list, whatever was received.
        som.TAdventure adventure = new som.TAdventure { highestDistance = highestdistance, bookInfo = new List<bool>(myBookInfo) };
        Send(som.Packet.Type.SAVE_ADVENTURE, new som.SaveAdventure { playerID = id, gold = gold, leaf = leaf, adventure = adventure });
    }

    public void SaveShopInfo()
    {
        som.TShop shop = new som.TShop
        {
            makesom = makesom, automerge = automerge, treelevel = treelevel, basketcap = basketcap,
            poopspeed = poopspeed, poopofftime = poopofftime, heartprobability = heartprobability, leafprobability = leafprobability,
            reduceblockdamage = reduceblockdamage, reduceplanedamage = reduceplanedamage, reducebirddamage = reducebirddamage, plusheart = plusheart,
        };
        Send(som.Packet.Type.SAVE_SHOP, new som.SaveShop { playerID = id, gold = gold, leaf = leaf, shop = shop });
    }

    public void SaveAdInfo()
    {
        som.TAd ad = new som.TAd { freeAdCount = FreeAdCount, lastWatchAdTime = lastWatchAdTime, lastFreePaperBoxTime = lastFreePaperBoxTime, lastFreeFebricBoxTime = lastFreeFebricBoxTime };
        Send(som.Packet.Type.SAVE_AD, new som.SaveAd { playerID = id, gold = gold, leaf = leaf, ad = ad });
    }

    private void Send<T>(som.Packet.Type type, T msg)
    {
        som.Packet packet = new som.Packet();
        packet.type = type;
        // Utility.AppendValue puts the typed message into the packet, which HttpConnection then
        // sends.
        Utility.AppendValue(packet, msg);
        HttpConnection.Get().SendPacket(packet);
    }

    public void SaveGameInfo()
    {
        // JsonUtility writes the public fields; the BasketSom property is stored separately below.
        PlayerPrefs.SetString("USER_DATA", JsonUtility.ToJson(this));
        // Each som's data is joined with commas and the soms are joined with colons, so soms
        // giving 3,1 and 5,0 are stored as "3,1:5,0".
        List<string> soms = BasketSom.ConvertAll(s => string.Join(",", s.GetSomData()));
        PlayerPrefs.SetString("SOM_DATA", string.Join(":", soms));
        // The event data is saved under EVENT_ONE or EVENT_TWO, depending on which event
        // GameManager reports.
        PlayerPrefs.SetString(GameManager.Get().isEventOne ? "EVENT_ONE" : "EVENT_TWO", JsonUtility.ToJson(GameManager.Get().myEventData));
        som.TBasket basket = new som.TBasket { totalMadeSom = totalmadesom, treeSomCount = treeSomCount, highestSomLevel = highestsomlevel, deltaAutoMergeTime = deltaAutoMergeTime };
        foreach (OneBasketSom s in BasketSom)
        {
            // Each som's state is sent as its ToString text, alongside its level and recover time.
            basket.soms.Add(new som.TBasketSom { level = s.char_value, state = s.state.ToString(), deltaRecoverTime = s.GetDeltaRecoverTimr() });
        }
        Send(som.Packet.Type.SAVE_GAME, new som.SaveGame { playerID = id, gold = gold, leaf = leaf, basket = basket });
    }
}
