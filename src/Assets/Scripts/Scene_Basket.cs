/*
 * Runs the basket scene through a static singleton. On entry it instantiates a OneBasketSom object
 * for each saved basket entry, shortening recovery timers by the time spent away. listSom stays
 * the live list while the scene runs and is copied back to tplayer.BasketSom before each scene
 * change. Every physics step it refreshes the labels, saves every 5 s, and checks every 1 s how
 * many soms were produced while away. It also runs an auto-merge coroutine that combines equal
 * char_value soms, and builds the candidate list for the adventure popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scene_Basket : Scene_Base
{
    /// <summary>
    /// Assigned in Awake, so Get returns null before this scene has woken.
    /// </summary>
    public static Scene_Basket singleton;

    public GameObject obj_anchor;
    public Popup_Adventure_Select popupAdventure;
    public Item_AutoMerge autoMerge;
    public UILabel label_som_capacity;
    public UILabel label_gold;
    public UILabel label_leaf;

    [HideInInspector] public bool isUpgrade;

    /// <summary>
    /// Cap on the produced-som count shown by CheckPlayOtherSceneTime. It is read from the
    /// TREELEVEL shop row.
    /// </summary>
    int som_amount;
    public GameObject obj_OneSom;
    public ParticleSystem Fx_merge;

    public GameObject obj_recoverTime;
    public GameObject obj_getNewSom;
    public GameObject obj_madeSom;
    public UILabel label_madeSom;

    public GameObject obj_sunshine1;
    public GameObject obj_sunshine2;
    public GameObject obj_sunshine3;

    public GameObject obj_tutorial;

    /// <summary>
    /// Live components in the scene. Every copy to tplayer.BasketSom takes a new List built from
    /// this one.
    /// </summary>
    List<OneBasketSom> listSom = new List<OneBasketSom>();

    /// <summary>
    /// Countdown to the next periodic save, reset to 5 s each time it fires.
    /// </summary>
    float deltaTime = 5f;
    /// <summary>
    /// Countdown to the next produced-som check, reset to 1 s each time it fires.
    /// </summary>
    float deltaMadeSom = 1f;
    /// <summary>
    /// Set for the lifetime of StartAutoMerge, so AutoMerge ignores calls while a merge is running.
    /// </summary>
    bool isMerging = false;
    bool isOpenedRank = false;

    /// <summary>
    /// Kept after the popup opens so that ClosePopupAdventureSelect can reset the same objects'
    /// panel depths.
    /// </summary>
    List<OneBasketSom> listCandidate = new List<OneBasketSom>();

    public Scene_Basket()
    {
    }

    public static Scene_Basket Get()
    {
        return singleton;
    }

    private void Awake()
    {
        // Set before registering with GameManager so that listeners can already reach Get().
        singleton = this;

        Utility.SetActive(popupAdventure, false);
        GameManager.Get().AddListener(this);
        GameManager.Get().HandleSceneEntered(this);
    }

    private void Start()
    {
        StartCoroutine(PrepareBasket());

        //BGM 세팅
        int randomNum = UnityEngine.Random.Range(1,3);
        // Music starts after 0.5 s only when no playlist is set, or when a playlist exists but is
        // not playing, in which case it is cleared first. A playlist that is already playing
        // continues.
        if (AudioController.GetMusicPlaylist().Length == 0)
        {
            if (randomNum == 1)
            {  
                string[] musicPlayList = { "bgm_main" }; 
                AudioController.SetMusicPlaylist(musicPlayList); 
                CoroutineManager.PerformWithDelay(() =>
                {
                  AudioController.PlayMusicPlaylist();
                }, 0.5f); 
            }
            else
            {
                string[] musicPlayList = { "bgm_main" }; 
                AudioController.SetMusicPlaylist(musicPlayList); 
                CoroutineManager.PerformWithDelay(() =>
                { 
                  AudioController.PlayMusicPlaylist();
                }, 0.5f);
            } 
        } 
        else
        {
            if (!AudioController.IsPlaylistPlaying())
            { 
                AudioController.ClearPlaylist();
                if (randomNum == 1)
                {
                    string[] musicPlayList = { "bgm_main" }; 
                    AudioController.SetMusicPlaylist(musicPlayList); 
                    CoroutineManager.PerformWithDelay(() =>
                    {
                        AudioController.PlayMusicPlaylist();
                    }, 0.5f); 
                }
                else
                { 
                    string[] musicPlayList = { "bgm_main" }; 
                    AudioController.SetMusicPlaylist(musicPlayList); 
                    CoroutineManager.PerformWithDelay(() =>
                    { 
                        AudioController.PlayMusicPlaylist();
                    }, 0.5f);
                } 
            }
        }  
         

        // Resumes a pending auto-merge timer saved on the player.
        if (GameManager.Get().tplayer.deltaAutoMergeTime > 0)
        {
            autoMerge.SetAutoMerge(GameManager.Get().tplayer.deltaAutoMergeTime);
        }

        // Requires a TREELEVEL row matching the player's current treelevel. Its VALUE becomes the
        // int cap som_amount.
        Shop_info shopinfo = GameManager.Get().shopInfo.Find((obj => obj.KEY == "TREELEVEL" && obj.LEVEL == GameManager.Get().tplayer.treelevel));
        som_amount = (int)shopinfo.VALUE;

        // Tutorial step 1 shows the merge hint after 1 s, then advances to 2 and saves, so the
        // hint appears once.
        if (GameManager.Get().tplayer.tutorial == 1)
        {
            CoroutineManager.PerformWithDelay(() =>
            {
                Tutorial_Merge();    
                GameManager.Get().tplayer.tutorial = 2;
                SavePlayerData();
            }, 1f);
        }
    }

    private void Update()
    {
        // On Android, the back button reports as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GotoTreeScene();
        }
    }

    private void FixedUpdate()
    {
        if (listSom.Count > GameManager.Get().tplayer.GetMaxBasketCapacity)
        {
            // NGUI colour markup: [FF0000]…[-] turns the count red, for example "12/10" when over
            // capacity.
            label_som_capacity.text = string.Format("[FF0000]{0}[-]/{1}", listSom.Count, GameManager.Get().tplayer.GetMaxBasketCapacity);
        }
        else
        {
            label_som_capacity.text = string.Format("{0}/{1}", listSom.Count, GameManager.Get().tplayer.GetMaxBasketCapacity);
        }

        label_gold.text = Utility.BeautyMoney(GameManager.Get().tplayer.MyGold, false);
        label_leaf.text = Utility.BeautyMoney(GameManager.Get().tplayer.MyLeaf, false);
      
        obj_getNewSom.SetActive(GameManager.Get().getNewSom);

        //5초마다 저장 
        deltaTime -= Time.deltaTime;
        if (deltaTime <= 0f)
        {
            deltaTime = 5f;
            GameManager.Get().tplayer.SaveGameInfo();
        }

        // Throttles CheckPlayOtherSceneTime to roughly once per second.
        deltaMadeSom -= Time.deltaTime;
        if (deltaMadeSom <= 0f)
        {
            deltaMadeSom = 1f;
            CheckPlayOtherSceneTime();
        }

        // Keeps accumulating here too. CheckPlayOtherSceneTime divides this total by the creation
        // time.
        GameManager.Get().treeSceneTime += Time.deltaTime;
    }

    IEnumerator PrepareBasket()
    {
        // Raised while the basket objects are being built and lowered after the loop.
        GameManager.Get().DontSaveLoad = true;

        // Waits 3 s once when somInfo is still empty. It does not check again afterwards.
        if (GameManager.Get().somInfo.Count == 0)
        {
            yield return new WaitForSeconds(3f);
        }

        foreach (OneBasketSom one in GameManager.Get().tplayer.BasketSom)
        {
            GameObject obj = Instantiate(obj_OneSom, Vector3.zero, Quaternion.identity);
            obj.transform.parent = obj_anchor.transform;
            obj.transform.localScale = Vector3.one;
            // Random spot inside x 50–400, y 50–900 of obj_anchor.
            obj.transform.localPosition = new Vector3(UnityEngine.Random.Range(50f, 400f), UnityEngine.Random.Range(50f, 900f), 0);

            OneBasketSom som = obj.GetComponent<OneBasketSom>();
            som.MakeBasketSom(one);

            if (som.state == OneBasketSom.STATE.RECOVER)
            {
                // This local shadows the save-countdown field.
                float deltaTime = one.GetDeltaRecoverTimr();
                float timeAway = GameManager.Get().basketSceneTime;
                // Remaining recovery equals the stored time minus the time away. For example, 120
                // s stored and 150 s away gives -30, so the som starts working. With 50 s away, 70
                // s of recovery remains.
                if ((deltaTime - timeAway) < 0)
                {
                    som.BeginWorking();
                }
                else
                {
                    som.SetRecoverTime(deltaTime - timeAway);
                }
            }
            else
            {
                som.SetDeltaRecoverTime(one.GetDeltaRecoverTimr());
            }

            listSom.Add(som);
        }

        GameManager.Get().DontSaveLoad = false;
        yield return null;
    }

    public void AddBasketSom(OneBasketSom _som)
    {
        GameObject obj = Instantiate(obj_OneSom, Vector3.zero, Quaternion.identity);
        obj.transform.parent = obj_anchor.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(UnityEngine.Random.Range(50f, 400f), UnityEngine.Random.Range(50f, 900f), 0);

        OneBasketSom som = obj.GetComponent<OneBasketSom>();
        som.MakeBasketSom(_som);

        if (som.state == OneBasketSom.STATE.RECOVER)
        {
            // A som added here starts its recovery on creation instead of reducing it by time
            // away.
            som.BeginRecover();
        }

        som.SetDeltaRecoverTime(_som.GetDeltaRecoverTimr());
        listSom.Add(som); 
        // Copies listSom to the player right away, so the new som is in the saved list.
        SaveSomData();
    }

    public void ShowPopupAdventureSelect()
    {
        AudioController.Play("se_base_btn");
        Utility.SetActive(popupAdventure, true);

        // Cleared first so each opening rebuilds the candidate set from the current listSom.
        listCandidate.Clear();

        //쉬고 있는 어린이 타입별로 정렬
        List<OneBasketSom> listRestSom = new List<OneBasketSom>();
        List<OneBasketSom> listWorkSom = new List<OneBasketSom>();
        foreach (OneBasketSom one in listSom)
        {
            if (one.state == OneBasketSom.STATE.RECOVER)
            {
                // Keeps only the first som of each char_value, giving one representative per kind.
                OneBasketSom som = listRestSom.Find((obj) => (obj.char_value == one.char_value));
                if (som == null)
                {
                    listRestSom.Add(one);
                }
            }
            else
            {
                OneBasketSom som = listWorkSom.Find((obj) => (obj.char_value == one.char_value));
                if (som == null)
                {
                    listWorkSom.Add(one);
                }
            }
        }

        //휴식중인 것이 있다면.. 휴식중인 종류 중 일하는 것과 일치하지 않는 건 후보에 넣는다. 후보에 우선 휴식중이 남은 어린이 후보에 등록 
        if (listRestSom.Count > 0)
        {
            // For example, working kinds {1,2,3} and resting kinds {2} give candidates 1 and 3,
            // followed by the resting 2.
            foreach (OneBasketSom tmp in listWorkSom)
            {
                OneBasketSom overlapsom = listRestSom.Find((obj) => (obj.char_value == tmp.char_value));
                if (overlapsom == null)
                {
                    listCandidate.Add(tmp);
                }
            }
        }
        else
        {
            listCandidate.AddRange(listWorkSom);
        }

        listCandidate.AddRange(listRestSom);

        foreach (OneBasketSom tmp in listCandidate)
        {
            UIPanel myPanel = tmp.gameObject.GetComponent<UIPanel>();
            // Candidates are drawn one depth above the popup panel. ClosePopupAdventureSelect
            // lowers them to 3.
            myPanel.depth = popupAdventure.gameObject.GetComponent<UIPanel>().depth + 1;

            // Candidates sitting low are moved up to a random y between 200 and 350 over 0.5 s.
            if (tmp.gameObject.transform.localPosition.y < 200)
            {
                float f = UnityEngine.Random.Range(200f, 350f);
                tmp.transform.DOLocalMoveY(f, 0.5f);
            }
        }
    }

    public void SelectedAdventureSom(OneBasketSom _selected)
    {
        AudioController.Play("se_base_btn");
        GameManager.Get().basketSceneTime = 0.0f;
        // Recovery starts before listSom is copied, so the saved list already shows this som
        // recovering.
        _selected.BeginRecover();

        // The chosen som's ID is stored on GameManager for the explore scene to read.
        GameManager.Get().exploer_charID = _selected.ID;
        GameManager.Get().tplayer.BasketSom = new List<OneBasketSom>(listSom);
        SceneManager.LoadScene("Scene_Explore");
    }

    public void GotoTreeScene()
    {
        AudioController.Play("se_base_btn");
        GameManager.Get().basketSceneTime = 0.0f;
        // The list is copied back before leaving the scene, so the saved basket matches what was
        // shown.
        GameManager.Get().tplayer.BasketSom = new List<OneBasketSom>(listSom);
        GameManager.Get().tplayer.SaveShopInfo();
        SceneManager.LoadScene("Scene_Tree");
    }

    //Others scene
    public void SaveSomData()
    {
        GameManager.Get().tplayer.BasketSom = new List<OneBasketSom>(listSom);
    }

    public void ClosePopupAdventureSelect()
    {
        Utility.SetActive(popupAdventure, false);
        foreach (OneBasketSom tmp in listCandidate)
        {
            UIPanel myPanel = tmp.gameObject.GetComponent<UIPanel>();
            // Skips candidates that have no UIPanel.
            if (myPanel != null)
            {
                myPanel.depth = 3;
            }
        }
    }

    public void RemoveSom(OneBasketSom _som)
    {
        // Removes the entry from the list only. Destroying the GameObject is left to the caller.
        listSom.Remove(_som);
    }

    public void AutoMerge()
    {

        if (isMerging == false)
        {
            StartCoroutine(StartAutoMerge());
        }
    }

    IEnumerator StartAutoMerge()
    {
        isMerging = true;

        bool isEnd = false;
        // Each pass sorts ascending, takes the first som as "one" and scans upward. An equal pair
        // below somInfo.Count merges: "two" is removed and destroyed, "one" is upgraded, then the
        // loop waits 0.2 s and restarts the pass. A larger value becomes the new "one". For
        // example, [1,2,3] finds no pair and ends at the last index. With [1,1,2], 0 and 1 merge
        // first. An empty or single-element list ends at once.
        while (isEnd == false)
        {
            SortSomList();

            //listSom에서 하나씩 뺀다
            OneBasketSom one = GetSomFromList();
            if (listSom.Count <= 1)
            {
                isEnd = true;
            }
            else
            {
                for (int i = 1; i < listSom.Count;)
                {
                    OneBasketSom two = GetSomFromList(i);
                    if (two == null)
                    {
                        isEnd = true;
                        break;
                    }

                    if (i == (listSom.Count - 1))
                    {
                        isEnd = true;
                    }

                    if (one.char_value == two.char_value)
                    {
                        // Equal soms at or above somInfo.Count are not merged, and the scan moves
                        // on.
                        if (one.char_value < GameManager.Get().somInfo.Count)
                        {
                            RemoveSom(two);
                            // Removed from listSom before destruction, so later passes never touch
                            // the destroyed object.
                            DestroyImmediate(two.gameObject);

                            one.UpgradeSom();
                            yield return new WaitForSeconds(0.2f);
                            break;
                        }
                    }
                    else
                    {
                        // After sorting, two is never smaller, so the scan always advances "one".
                        if (two.char_value >= one.char_value)
                        {
                            one = two;
                        }
                    }

                    ++i;
                }
            }
        }//End while 

        isMerging = false;
    }

    void SortSomList()
    {
        listSom.Sort(
            delegate (OneBasketSom x, OneBasketSom y)
            {
                return x.char_value.CompareTo(y.char_value);
            }
        );
    }

    /// <summary>
    /// With no argument it returns the first som or null. An index equal to Count returns null. Any
    /// other index is read directly.
    /// </summary>
    OneBasketSom GetSomFromList(int _index = -1)
    {
        if (_index == listSom.Count)
        {
            return null;
        }

        if (_index >= 0)
        {
            return listSom[_index];
        }

        return listSom.Count > 0 ? listSom[0] : null;
    }

    void ActionSunShine(GameObject _obj, float _time)
    {
        TweenAlpha ta = _obj.GetComponent<TweenAlpha>();

        // Alpha toggles between 0.4 and a target chosen by object name: "1" gives 0.57, "2" gives
        // 1, and any other name gives 0.5.
        float to, from = 0.4f;

        if (_obj.name == "1")
        {
            to = 0.57f;
        }
        else if (_obj.name == "2")
        {
            to = 1f;
        }
        else
        {
            to = 0.5f;
        }

        if (ta == null)
        {
            // With no TweenAlpha yet, the object first fades to 0.4.
            TweenAlpha tmp = TweenAlpha.Begin(_obj, _time, from);
            tmp.to = from;
        }
        else
        {
            // At exactly 0.4 it fades up to the target. Otherwise it fades from the target back
            // down to 0.4.
            if (ta.value == from)
            {
                TweenAlpha tmp = TweenAlpha.Begin(_obj, _time, to);
                tmp.from = from;
                tmp.to = to;
            }
            else
            {
                TweenAlpha tmp = TweenAlpha.Begin(_obj, _time, from);
                tmp.from = to;
                tmp.to = from;
            }
        }
    }

    float GetCreateSomTime()
    {
        // Requires a MAKESOM row for the player's makesom level. VALUE is used as seconds per
        // produced som.
        Shop_info info = GameManager.Get().shopInfo.Find(obj => obj.KEY == "MAKESOM" && obj.LEVEL == GameManager.Get().tplayer.makesom);
        return info.VALUE;
    }

    //메인씬에 없는 동안 와플 생겼는지 검사 
    void CheckPlayOtherSceneTime()
    {
        float timeAway = 0;

        float createSomTime = GetCreateSomTime();
        timeAway = GameManager.Get().treeSceneTime;
        if (timeAway > createSomTime)
        {
            // For example, 95 s away with 30 s per som gives 3. With som_amount 2, the label shows
            // 2.
            int more_som = Mathf.Min((int)(timeAway / createSomTime), som_amount);
            obj_madeSom.SetActive(true);
            label_madeSom.text = more_som.ToString();
        }
        else
        {
            obj_madeSom.SetActive(false);
        }
    }

    public void ShowLeaderBoard()
    {
        AudioController.Play("se_base_btn");
        // Prevents opening a second rank popup until the popup's callback resets the flag.
        if (isOpenedRank == false)
        {
            isOpenedRank = true;
            Popup_Rank popup = GameManager.Get().ShowPopup("Popup_Rank") as Popup_Rank;
            popup.Insert_callback((int result) =>
            {
                isOpenedRank = false;
            });
        }
    }

    public override void OnApplicationFocus(bool focusStatus)
    {
        base.OnApplicationFocus(focusStatus);
    }

    void Tutorial_Merge()
    {
        List<OneBasketSom> som_list = listSom.FindAll((obj) => obj.char_value == 1);
        // The hint appears only when at least two soms with char_value 1 exist.
        if (som_list.Count >= 2)
        {
            //두 개임
            OneBasketSom som1 = som_list[0];
            OneBasketSom som2 = som_list[1];

            GameObject obj = Instantiate(obj_tutorial, Vector3.zero, Quaternion.identity);
            obj.transform.parent = obj_anchor.transform;
            obj.transform.localScale = Vector3.one;
            // Both objects sit under obj_anchor, so copying the local position puts the hint on
            // som1.
            obj.transform.localPosition = som1.transform.localPosition;

            Tweener t = obj.transform.DOMove(som2.transform.position, 1f);
            // Three passes from som1 to som2, each taking 1 s, after which the hint object is
            // hidden.
            t.SetLoops(3);
            t.OnComplete(()=>
            {
                obj.SetActive(false); 
            });
        }
    }
}
