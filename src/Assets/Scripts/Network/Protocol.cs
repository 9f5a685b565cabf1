// The game's messages to and from its server: each request and answer rides in a Packet as the
// extension whose field number is (int)Packet.type.
using System.Collections.Generic;
using ProtoBuf;

namespace som
{
    /// <summary>
    /// SUCCESS, OK and STATUS_SUCCESS are all 0, so any of them matches a successful reply. The
    /// numbers, not the names, go over the wire.
    /// </summary>
    public enum STATUS
    {
        SUCCESS = 0,
        OK = 0,
        STATUS_SUCCESS = 0,
        FAIL = 1,
        NEW_VERSION_REQUIRED = 2,
        LOCKED = 3,
        STATUS_FAIL_ACCONT_EXITST = 4,
    }

    public enum OS_TYPE
    {
        /// <summary>
        /// This is the only OS and also the default 0, so a Login whose clientOS is never set still
        /// says Android.
        /// </summary>
        OS_ANDROID = 0,
    }

    public enum LANGUAGE_CODE
    {
        /// <summary>
        /// Later names count up from 0, so LC_ENGLISH is 1 and LC_THAI is 3. Putting a new name in
        /// the middle would renumber every name after it.
        /// </summary>
        LC_KOREAN = 0,
        LC_ENGLISH,
        LC_JAPANESE,
        LC_THAI,
    }

    public enum RANKING_TYPE
    {
        RANKING_TYPE_WAVELEVEL = 0,
        RANKING_TYPE_MADE_SOM,
        RANKING_TYPE_MY_WAVELEVEL,
        RANKING_TYPE_MY_MADE_SOM,
    }

    public enum CP_STATUS
    {
        /// <summary>
        /// RECEIVED is 0, which is also what an unset cpStatus reads as.
        /// </summary>
        RECEIVED = 0,
        NOT_INSTALL,
        NOT_RECEIVED,
    }

    /// <summary>
    /// ICON_TYPE and ITEM_TYPE share GOLD 1 and LEAF 2 but differ at 0 (SOM versus NONE). A gift
    /// box with neither field set therefore has iconType SOM and rewardType NONE.
    /// </summary>
    public enum ICON_TYPE
    {
        SOM = 0,
        GOLD,
        LEAF,
    }

    public enum ITEM_TYPE
    {
        NONE = 0,
        GOLD,
        LEAF,
        NUTRIENT,
    }

    [ProtoContract]
    public class Packet : Extensible
    {
        /// <summary>
        /// Counting up from INIT 10, each request is followed by its result: LOGIN is 12 and
        /// LOGIN_RESULT is 13, up to RES_GIFT_BOX_REWARD at 35. Requests are even and results odd.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// NONE (0) is not a valid protobuf field number, so an extension can be appended only
            /// once type holds a real value.
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Starting at 10 keeps every extension number clear of field 1, which type itself
            /// uses.
            /// </summary>
            INIT = 10,
            INIT_RESULT,
            LOGIN,
            LOGIN_RESULT,
            SAVE_ADVENTURE,
            SAVE_ADVENTURE_RESULT,
            SAVE_SHOP,
            SAVE_SHOP_RESULT,
            SAVE_GAME,
            SAVE_GAME_RESULT,
            SAVE_AD,
            SAVE_AD_RESULT,
            RANKING,
            RANKING_RESULT,
            CP_STATUS,
            CP_STATUS_RESULT,
            NICKNAME_CHANGE,
            NICKNAME_CHANGE_RESULT,
            ACCOUNT_CHANGE,
            ACCOUNT_CHANGE_RESULT,
            REQ_COUPON,
            RES_COUPON,
            REQ_LOAD_GIFT_BOX,
            RES_LOAD_GIFT_BOX,
            REQ_GIFT_BOX_REWARD,
            RES_GIFT_BOX_REWARD,
        }

        [ProtoMember(1)] public Type type;
    }

    [ProtoContract]
    public class Common
    {
        /// <summary>
        /// status is a plain int here, unlike the STATUS fields of the other replies, so it needs a
        /// cast to compare with STATUS values.
        /// </summary>
        [ProtoMember(1)] public int status;
        [ProtoMember(2)] public long latestAndroidVersion;
        /// <summary>
        /// String fields start as "" so that an absent string reads as empty rather than null when
        /// protobuf-net builds the object through its constructor.
        /// </summary>
        [ProtoMember(3)] public string androidLink = "";
    }

    [ProtoContract]
    public class Init
    {
    }

    [ProtoContract]
    public class InitResult
    {
        [ProtoMember(1)] public Common common = new Common();
    }

    [ProtoContract]
    public class Login
    {
        [ProtoMember(1)] public OS_TYPE clientOS;
        [ProtoMember(2)] public string deviceUID = "";
        [ProtoMember(3)] public LANGUAGE_CODE languageCode;
        [ProtoMember(4)] public string platformID = "";
    }

    [ProtoContract]
    public class TPlayer
    {
        [ProtoMember(1)] public long id;
        [ProtoMember(2)] public string platformID = "";
        [ProtoMember(3)] public string nickName = "";
        [ProtoMember(4)] public string csCode = "";
        [ProtoMember(5)] public long gold;
        [ProtoMember(6)] public long leaf;
    }

    [ProtoContract]
    public class TAd
    {
        [ProtoMember(1)] public int freeAdCount;
        /// <summary>
        /// Times are carried as text and default to "0" rather than empty.
        /// </summary>
        [ProtoMember(2)] public string lastWatchAdTime = "0";
        [ProtoMember(3)] public string lastFreePaperBoxTime = "0";
        [ProtoMember(4)] public string lastFreeFebricBoxTime = "0";
    }

    [ProtoContract]
    public class TAdventure
    {
        [ProtoMember(1)] public double highestDistance;
        [ProtoMember(2)] public List<bool> bookInfo = new List<bool>();
    }

    [ProtoContract]
    public class TBasketSom
    {
        [ProtoMember(1)] public int level;
        [ProtoMember(2)] public string state = "";
        [ProtoMember(3)] public float deltaRecoverTime;
    }

    [ProtoContract]
    public class TBasket
    {
        /// <summary>
        /// Basket soms are kept in list order, each with its level, a state text and its own
        /// recovery timer.
        /// </summary>
        [ProtoMember(1)] public List<TBasketSom> soms = new List<TBasketSom>();
        [ProtoMember(2)] public long totalMadeSom;
        [ProtoMember(3)] public int treeSomCount;
        [ProtoMember(4)] public int highestSomLevel;
        [ProtoMember(5)] public float deltaAutoMergeTime;
    }

    [ProtoContract]
    public class TShop
    {
        /// <summary>
        /// Each field is a level. The scenes read levels with these same names from the player
        /// state and look up their effect with SomTreeMrg.GetValue(key, level).
        /// </summary>
        [ProtoMember(1)] public int makesom;
        [ProtoMember(2)] public int automerge;
        [ProtoMember(3)] public int treelevel;
        [ProtoMember(4)] public int basketcap;
        [ProtoMember(5)] public int poopspeed;
        [ProtoMember(6)] public int poopofftime;
        [ProtoMember(7)] public int heartprobability;
        [ProtoMember(8)] public int leafprobability;
        [ProtoMember(9)] public int reduceblockdamage;
        [ProtoMember(10)] public int reduceplanedamage;
        [ProtoMember(11)] public int reducebirddamage;
        [ProtoMember(12)] public int plusheart;
    }

    [ProtoContract]
    public class LoginResult
    {
        [ProtoMember(1)] public STATUS status;
        /// <summary>
        /// Nested parts start non-null, so a reply missing one still gives an empty object instead
        /// of null.
        /// </summary>
        [ProtoMember(2)] public TAd ad = new TAd();
        [ProtoMember(3)] public TAdventure adventure = new TAdventure();
        [ProtoMember(4)] public TBasket basket = new TBasket();
        [ProtoMember(5)] public TPlayer player = new TPlayer();
        [ProtoMember(6)] public TShop shop = new TShop();
    }

    // Every save carries the wallet (gold, leaf) with its part of the player's data.
    [ProtoContract]
    public class SaveAdventure
    {
        /// <summary>
        /// playerID names whose data this is, and field 4 holds the one part being saved.
        /// </summary>
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public long gold;
        [ProtoMember(3)] public long leaf;
        [ProtoMember(4)] public TAdventure adventure = new TAdventure();
    }

    [ProtoContract]
    public class SaveShop
    {
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public long gold;
        [ProtoMember(3)] public long leaf;
        [ProtoMember(4)] public TShop shop = new TShop();
    }

    [ProtoContract]
    public class SaveGame
    {
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public long gold;
        [ProtoMember(3)] public long leaf;
        [ProtoMember(4)] public TBasket basket = new TBasket();
    }

    [ProtoContract]
    public class SaveAd
    {
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public long gold;
        [ProtoMember(3)] public long leaf;
        [ProtoMember(4)] public TAd ad = new TAd();
    }

    [ProtoContract]
    public class SaveResult
    {
        /// <summary>
        /// A reply carrying nothing but a status.
        /// </summary>
        [ProtoMember(1)] public STATUS status;
    }

    [ProtoContract]
    public class Ranking
    {
        [ProtoMember(1)] public RANKING_TYPE type;
        /// <summary>
        /// page asks for a slice of the list rather than all of it; RankingResult.totalCount gives
        /// the full size.
        /// </summary>
        [ProtoMember(2)] public int page;
        [ProtoMember(3)] public long playerID;
    }

    [ProtoContract]
    public class TRanking
    {
        [ProtoMember(1)] public long rank;
        [ProtoMember(2)] public long playerID;
        [ProtoMember(3)] public string nickname = "";
        /// <summary>
        /// highestDistance is a long here but a double in TAdventure, so moving a distance into a
        /// ranking entry drops its fraction.
        /// </summary>
        [ProtoMember(4)] public long highestDistance;
        [ProtoMember(5)] public long totalMadeSom;
    }

    [ProtoContract]
    public class RankingResult
    {
        [ProtoMember(1)] public RANKING_TYPE type;
        [ProtoMember(2)] public long totalCount;
        [ProtoMember(3)] public List<TRanking> rankList = new List<TRanking>();
    }

    [ProtoContract]
    public class CPStatus
    {
        /// <summary>
        /// Sends both the device id and the player id; the answer is a single CP_STATUS value.
        /// </summary>
        [ProtoMember(1)] public string deviceUID = "";
        [ProtoMember(2)] public long playerID;
    }

    [ProtoContract]
    public class CPStatusResult
    {
        [ProtoMember(1)] public CP_STATUS cpStatus;
    }

    [ProtoContract]
    public class NickNameChange
    {
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public string nickName = "";
    }

    [ProtoContract]
    public class NickNameChangeResult
    {
        [ProtoMember(1)] public STATUS status;
    }

    [ProtoContract]
    public class AccountChange
    {
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public string platformID = "";
    }

    [ProtoContract]
    public class AccountChangeResult
    {
        [ProtoMember(1)] public STATUS status;
    }

    [ProtoContract]
    public class Coupon
    {
        [ProtoMember(1)] public long playerID;
        [ProtoMember(2)] public string couponNo = "";
    }

    [ProtoContract]
    public class CouponResult
    {
        [ProtoMember(1)] public STATUS status;
    }

    [ProtoContract]
    public class TGiftBox
    {
        [ProtoMember(1)] public long id;
        [ProtoMember(2)] public ICON_TYPE iconType;
        /// <summary>
        /// localizeKey names a text to look up, not the text itself.
        /// </summary>
        [ProtoMember(3)] public string localizeKey = "";
        [ProtoMember(4)] public ITEM_TYPE rewardType;
        [ProtoMember(5)] public long rewardAmount;
        [ProtoMember(6)] public long expiredAt;
    }

    [ProtoContract]
    public class LoadGiftBox
    {
        [ProtoMember(1)] public long playerID;
    }

    [ProtoContract]
    public class LoadGiftBoxResult
    {
        [ProtoMember(1)] public List<TGiftBox> giftboxes = new List<TGiftBox>();
    }

    [ProtoContract]
    public class GiftBoxReward
    {
        [ProtoMember(1)] public long playerID;
        /// <summary>
        /// id picks one box from those that LoadGiftBoxResult listed.
        /// </summary>
        [ProtoMember(2)] public long id;
    }

    [ProtoContract]
    public class GiftBoxRewardResult
    {
        [ProtoMember(1)] public STATUS status;
        /// <summary>
        /// Carries the box id along with the status, so a reply can be tied to the GiftBoxReward it
        /// answers.
        /// </summary>
        [ProtoMember(2)] public long id;
    }
}
