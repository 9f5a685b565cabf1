/*
 * Holds game-wide state behind a static accessor. At construction it reads three CSV tables of
 * som, adventure level and shop rows into public lists, and Load_UserData later fills the player
 * state, basket entries and event counters from PlayerPrefs. Scenes register themselves through
 * HandleSceneEntered and HandleSceneLeft. ShowPopup attaches each popup prefab under the current
 * scene's panel, stacks panel depths above 4000, and tracks the popup in a list until the popup
 * reports itself hidden. LockScreen and UnlockScreen reuse that path for a single loading popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;

public class GameManager : EventPublisher
{
    /// <summary>
    /// Created by the static initializer, so Get returns an instance before any Awake; Awake later
    /// replaces it.
    /// </summary>
    private static GameManager singleton = new GameManager();

    /// <summary>
    /// Popups shown through ShowPopup, in opening order; entries leave through HandlePopupHided or,
    /// once destroyed, through the sweep in HasPopup.
    /// </summary>
    private List <Popup_Base> alerts = new List <Popup_Base>();

    /// <summary>
    /// The current scene; ShowPopup parents every popup under it, so a scene must be registered
    /// before a popup is shown.
    /// </summary>
    private Scene_Base scene;

    private GameObject loadingPrefab;
    /// <summary>
    /// The one loading popup opened by LockScreen, or null while the screen is unlocked.
    /// </summary>
    private Popup_Base loadingPopup;

    public PlayerState tplayer = new PlayerState();

    public List<Som_info> somInfo = new List<Som_info>();
    public List<Adventure_level> adventureLevel = new List<Adventure_level>();
    public List<Shop_info> shopInfo = new List<Shop_info>();

    public string exploer_charID;
    public float treeSceneTime=0;
    public float basketSceneTime = 0;
    public bool isFromIntro = false;

    public bool getNewSom = false;

    public float _bgmVolume;
    public float _fxVolume;
    public float _voiceVolume;
    public int _sendPush;

    public bool isWatchAD = false;

    public bool DontSaveLoad = false;

    public bool isreservedPoop = false;

    public bool isLoginGPGS = false;

    public string lastNutrientTime;
    public string lastNutrientX4Time;

    public bool isEventOne = true;

    public EventData myEventData = new EventData();

    /// <summary>
    /// Read by isEnableChristmasEvent as three dot-separated numbers, year.month.day; an empty
    /// value turns the event off.
    /// </summary>
    public string christmasEvent = string.Empty;

    public int CHRISTMASTOMB_PROBABILITY;

    /// <summary>
    /// True until 23:59:59 local time on the configured end day. A value that does not split into
    /// exactly three parts yields false, while a part that is not a number makes Int32.Parse throw.
    /// </summary>
    public bool isEnableChristmasEvent 
    {
        get
        {
            if (Get().christmasEvent.Length > 0)
            {
                string[] eventSplit = Get().christmasEvent.Split('.');
                if(eventSplit.Length == 3)
                {
                    // The current time comes from UnbiasedTime and is converted to local time so
                    // it compares against a local end-of-day bound.
                    DateTime now = UnbiasedTime.Instance.Now().ToLocalTime();
                    DateTime end = new DateTime(Int32.Parse(eventSplit[0]), Int32.Parse(eventSplit[1]), Int32.Parse(eventSplit[2]),23,59,59);
                    if (now.Ticks < end.Ticks)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Loads the three CSV tables for this instance and caches the loading popup prefab used by
    /// LockScreen; a missing column or an unparsable cell throws from here.
    /// </summary>
    private GameManager()
    {
        Load_Som_Info();
        Load_AdventureLevel_Info();
        Load_Shop_Info();

        loadingPrefab = Resources.Load("Popups/Popup_Loading2D", typeof(GameObject)) as GameObject;
    }

    public static GameManager Get()
    {
        return singleton;
    }

    /// <summary>
    /// From here on Get returns this instance instead of the one built by the static initializer.
    /// </summary>
    void Awake()
    {
        singleton = this;
    }

    /// <summary>
    /// Loads the prefab from Resources/Popups by name; callers cast the returned Popup_Base to the
    /// concrete popup type.
    /// </summary>
    public Popup_Base ShowPopup(string id)
    {
        GameObject prefab = Resources.Load("Popups/" + id, typeof(GameObject)) as GameObject;
        return ShowPopup(prefab);
    }

    public Popup_Base ShowPopup(GameObject prefab)
    {
        // NGUITools.AddChild instantiates the prefab under the current scene's object.
        GameObject popup = NGUITools.AddChild(scene.gameObject, prefab);
        Popup_Base pb = popup.GetComponent<Popup_Base>();
        UIPanel panelOfPopup = popup.GetComponent<UIPanel>();

        // Finds the highest panel depth among the popups still in the list.
        int currentTopPopupDepth = 0;
        foreach (Popup_Base p in alerts) {
            int depth = p.GetComponent<UIPanel>().depth;
            if (currentTopPopupDepth < depth) {
                currentTopPopupDepth = depth;
            }
        }

        alerts.Add(pb);
        int stackCount = alerts.Count;
        // Depth slots are 4000 plus 100 per stacked popup plus 1, so with popups at 4101 and 4201
        // the third gets 4301. If popups below were closed and the list shrank, the count-based
        // depth can fall under a survivor: with one popup left at 4501, the count of 2 gives 4201,
        // so the branch computes (4501-4001)/100+1 = 6 and uses 4601, keeping the new popup on
        // top.
        int newDepth = 4000 + stackCount * 100 + 1;
        if (currentTopPopupDepth >= newDepth) {
            int newStack = (currentTopPopupDepth - 4001)/100 + 1;
            newDepth = 4000 + newStack * 100 + 1;
        }
        Utility.SetActiveNGUI(popup, true);

        UIPanel panelOfScene = scene.GetComponent<UIPanel>();
        panelOfPopup.transform.parent = panelOfScene.transform;
        panelOfPopup.depth = newDepth;
        // Starts the panel's render queue at its depth so popups draw in the same order as their
        // depths.
        panelOfPopup.renderQueue = UIPanel.RenderQueue.StartAt;
        panelOfPopup.startingRenderQueue = newDepth;

        // GetComponentsInChildren includes the root panel, which already has newDepth and is
        // skipped. Each nested panel keeps its own depth as an offset, so a child at 2 becomes
        // newDepth + 2.
        UIPanel[] childPanels = popup.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel childPanel in childPanels) {
            if (childPanel.depth != newDepth) {
                childPanel.depth = panelOfPopup.depth + childPanel.depth;
            }
        }
        return pb;
    }

    /// <summary>
    /// Hides any loading popup already shown before opening a new one, so only one is referenced at
    /// a time.
    /// </summary>
    public void LockScreen()
    {
        if (loadingPopup != null)
        {
            loadingPopup.Hide();
        }
        loadingPopup = ShowPopup(loadingPrefab);
    }

    public void UnlockScreen()
    {
        if (loadingPopup != null)
        {
            loadingPopup.Hide();
            loadingPopup = null;
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be checked; destroyed popups
    /// compare equal to null under Unity's equality and are dropped before counting.
    /// </summary>
    public bool HasPopup()
    {
        for (int i=alerts.Count-1; i >= 0; --i) {
            if (alerts[i] == null) {
                alerts.RemoveAt(i);
            }
        }
        return alerts.Count > 0;
    }

    /// <summary>
    /// Called from Popup_Base.OnDestroy, so a popup leaves the stack only once its object is
    /// destroyed.
    /// </summary>
    public void HandlePopupHided(Popup_Base popup)
    {
        alerts.Remove(popup);
    }

    public void HandleSceneEntered(Scene_Base scene)
    {
        this.scene = scene;
    }

    /// <summary>
    /// Clears the field only if the leaving scene is still the current one, so a new scene that
    /// registered first is not unset by the old scene's OnDestroy.
    /// </summary>
    public void HandleSceneLeft(Scene_Base scene)
    {
        if (this.scene == scene) {
            this.scene = null;
        }
    }

    /// <summary>
    /// Builds one Som_info per row of the som_info table in file order. Float columns use the
    /// invariant culture so a '.' decimal parses under any device locale, while integer columns use
    /// the current culture.
    /// </summary>
    private void Load_Som_Info()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("som_info");
        foreach (Dictionary<string, object> d in data)
        {
            Som_info si = new Som_info();
            si.INDEX = int.Parse(d["INDEX"].ToString());
            si.ID = d["ID"].ToString();
            si.NAME = d["NAME"].ToString();
            si.DESC = d["DESC"].ToString();
            si.IN_TIME = float.Parse(d["IN_TIME"].ToString(), CultureInfo.InvariantCulture);
            si.IN_COIN = long.Parse(d["IN_COIN"].ToString());
            si.OUT_TIME = float.Parse(d["OUT_TIME"].ToString(), CultureInfo.InvariantCulture);
            si.OUT_COIN = long.Parse(d["OUT_COIN"].ToString());
            si.HP = int.Parse(d["HP"].ToString());
            si.RECOVER_TIME = float.Parse(d["RECOVER_TIME"].ToString(), CultureInfo.InvariantCulture);

            somInfo.Add(si);
        }
    }

    /// <summary>
    /// Same row-by-row parsing for the adventure_level table; every listed column must be present
    /// or the dictionary lookup throws.
    /// </summary>
    private void Load_AdventureLevel_Info()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("adventure_level");
        foreach (Dictionary<string, object> d in data)
        {
            Adventure_level al = new Adventure_level();
            al.LEVEL = int.Parse(d["LEVEL"].ToString());
            al.SPEED = float.Parse(d["SPEED"].ToString(), CultureInfo.InvariantCulture);
            al.RANGE = int.Parse(d["RANGE"].ToString());

            al.B_EASY = int.Parse(d["B_EASY"].ToString());
            al.B_MIDDLE = int.Parse(d["B_MIDDLE"].ToString());
            al.B_HARD = int.Parse(d["B_HARD"].ToString());
            al.B_DAMAGE = int.Parse(d["B_DAMAGE"].ToString());

            al.CE_DISTANCE = int.Parse(d["CE_DISTANCE"].ToString());
            al.CE_EASY = int.Parse(d["CE_EASY"].ToString());
            al.CE_MIDDLE = int.Parse(d["CE_MIDDLE"].ToString());
            al.CE_HARD = int.Parse(d["CE_HARD"].ToString());
            al.CE_DAMAGE = int.Parse(d["CE_DAMAGE"].ToString());

            al.LE_TIME = float.Parse(d["LE_TIME"].ToString(), CultureInfo.InvariantCulture);
            al.LE_CHANCE = int.Parse(d["LE_CHANCE"].ToString());
            al.LE_SPEED = float.Parse(d["LE_SPEED"].ToString(), CultureInfo.InvariantCulture);
            al.LE_DAMAGE = int.Parse(d["LE_DAMAGE"].ToString());

            al.P_HEART = int.Parse(d["P_HEART"].ToString());
            al.P_LEAF = int.Parse(d["P_LEAF"].ToString());

            al.LEVELUP_DISTANCE = int.Parse(d["LEVELUP_DISTANCE"].ToString());

            adventureLevel.Add(al);
        }
    }

    /// <summary>
    /// Rows are later found by their KEY and LEVEL pair, as in the TREELEVEL and MAKESOM lookups in
    /// Scene_Base.
    /// </summary>
    private void Load_Shop_Info()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("shop_info");
        foreach (Dictionary<string, object> d in data)
        {
            Shop_info si = new Shop_info();
            si.KEY = d["KEY"].ToString();
            si.LEVEL = int.Parse(d["LEVEL"].ToString());
            si.VALUE = float.Parse(d["VALUE"].ToString(), CultureInfo.InvariantCulture);
            si.UNIT = d["UNIT"].ToString();
            si.PRICE = d["PRICE"].ToString();

            shopInfo.Add(si);
        }
    }

    /// <summary>
    /// Copies each saved field into the existing tplayer rather than replacing the object, so
    /// references to tplayer held elsewhere stay valid and fields not listed keep their current
    /// values.
    /// </summary>
    public void Load_UserData()
    {
        // 1. UserDatt꺼내기
        string uJson = PlayerPrefs.GetString("USER_DATA", string.Empty);
        if (uJson.Length > 0)
        {
            PlayerState ut = JsonUtility.FromJson<PlayerState>(uJson);
            tplayer.gold = ut.gold;
            tplayer.leaf = ut.leaf;
            tplayer.makesom = ut.makesom;
            tplayer.automerge = ut.automerge;
            tplayer.treelevel = ut.treelevel;
            tplayer.basketcap = ut.basketcap;
            tplayer.poopspeed = ut.poopspeed;
            tplayer.poopofftime = ut.poopofftime;
            tplayer.heartprobability = ut.heartprobability;
            tplayer.leafprobability = ut.leafprobability;
            tplayer.reduceblockdamage = ut.reduceblockdamage;
            tplayer.reduceplanedamage = ut.reduceplanedamage;
            tplayer.reducebirddamage = ut.reducebirddamage;
            tplayer.plusheart = ut.plusheart;
            tplayer.deltaAutoMergeTime = ut.deltaAutoMergeTime;
            tplayer.highestsomlevel = ut.highestsomlevel;
            tplayer.highestdistance = ut.highestdistance;
            tplayer.totalmadesom = ut.totalmadesom;
            tplayer.lastFreePaperBoxTime = ut.lastFreePaperBoxTime;
            tplayer.lastWatchAdTime = ut.lastWatchAdTime;
            tplayer.lastFreeFebricBoxTime = ut.lastFreeFebricBoxTime;
            tplayer.treeSomCount = ut.treeSomCount;
            tplayer.FreeAdCount = ut.FreeAdCount;
            tplayer.tutorial = ut.tutorial;
            tplayer.myBookInfo = ut.myBookInfo;
        }
        // 2. Basket_SOM 꺼내기
        string sJson = PlayerPrefs.GetString("SOM_DATA", string.Empty);
        if (sJson.Length>0)
        {
            // SOM_DATA holds entries separated by ':', each of the form index,text,recoverTime.
            // For example, '3,abc,12.5:' yields one basket som, and the empty piece after the
            // trailing ':' is skipped by the length check.
            string[] somDatas = sJson.Split(':');
            foreach(string somData in somDatas)
            {
                string[] som = somData.Split(',');
                if (som[0].Length>0)
                {
                    OneBasketSom bs = new OneBasketSom();
                    bs.MakeBasketSom(Int32.Parse(som[0]), som[1], true);
                    bs.SetDeltaRecoverTime(float.Parse(som[2], CultureInfo.InvariantCulture));
                    tplayer.BasketSom.Add(bs);
                }
            }
        }

        // Event data is read after the player data on every load.
        Load_EventData();
    }

    /// <summary>
    /// isEventOne picks which PlayerPrefs key holds the active event's data. With nothing saved,
    /// the event starts with an openCount of 30, and the other event's key is blanked each time so
    /// its progress does not carry over.
    /// </summary>
    public void Load_EventData()
    {
        if(isEventOne)
        {
            // 3. 이벤트 데이터 가져오기
            string egg = PlayerPrefs.GetString("EVENT_ONE", string.Empty);
            if (egg.Length > 0)
            {
                EventData eggData = JsonUtility.FromJson<EventData>(egg);
                myEventData.lastOpenEventBoxTime = eggData.lastOpenEventBoxTime;
                myEventData.openCount = eggData.openCount;
            }
            else
            {
                // 처음 이벤트 시작
                myEventData.openCount = 30;
            }

            PlayerPrefs.SetString("EVENT_TWO", string.Empty);
        }
        else
        {
            // 3. 이벤트 데이터 가져오기
            string egg = PlayerPrefs.GetString("EVENT_TWO", string.Empty);
            if (egg.Length > 0)
            {
                EventData eggData = JsonUtility.FromJson<EventData>(egg);
                myEventData.lastOpenEventBoxTime = eggData.lastOpenEventBoxTime;
                myEventData.openCount = eggData.openCount;
            }
            else
            {
                // 처음 이벤트 시작
                myEventData.openCount = 30;
            }

            PlayerPrefs.SetString("EVENT_ONE", string.Empty);
        }
    }
}
