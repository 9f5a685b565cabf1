/*
 * Drives one character in the basket scene: char_value picks both its sprite and its Som_info row,
 * and state decides what FixedUpdate does. While WORKING it jitters a few units every couple of
 * seconds and, at each poop interval, adds IN_COIN gold with a floating poop effect. While RECOVER
 * it counts down under a timer overlay and then returns to WORKING. Dragging a held character onto
 * another with the same char_value destroys the held one and upgrades the other to the next value.
 * GetSomData gives the saved form, and the string MakeBasketSom overload rebuilds from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Analytics;
using DG.Tweening;

public class OneBasketSom : MonoBehaviour
{
    public enum STATE
    {
        NONE,
        WORKING,
        RECOVER,
    }

    public STATE state;
    
    public UISprite sprite_char;
    public UISprite sprite_poop;
    public UILabel label_gold;

    /// <summary>
    /// Press state set by OnPress; true marks the character being held and dragged, which is what
    /// the merge rule in OnCollisionEnter2D checks.
    /// </summary>
    [HideInInspector]
    bool isClicked = false;

    public int char_value;

    Som_info baseInfo = new Som_info();

    /// <summary>
    /// Seconds until the next FreeMove jitter.
    /// </summary>
    float deltaTime = 2.0f;

    /// <summary>
    /// Seconds until the next poop; reset from GetPoopTime whenever the level or state changes.
    /// </summary>
    float deltaPoopTime = 60.0f;
    /// <summary>
    /// Seconds left in RECOVER; also saved by GetSomData.
    /// </summary>
    float deltaRecoverTime = 60.0f;

    /// <summary>
    /// Timer overlay created by BeginRecover or SetRecoverTime and destroyed by BeginWorking.
    /// </summary>
    GameObject obj_recover;
    UILabel label_counter;


    /// <summary>
    /// Returns the value, the state name and the recover time, e.g. 5, RECOVER and 42.5; the
    /// invariant culture keeps the decimal point a dot in every locale.
    /// </summary>
    public string[] GetSomData ()
    {
        List<string> data = new List<string>();

        data.Add(char_value.ToString());
        data.Add(state.ToString());
        data.Add(deltaRecoverTime.ToString(CultureInfo.InvariantCulture));

        return data.ToArray();
    }

    public void SetDeltaRecoverTime (float _time)
    {
        deltaRecoverTime = _time;
    }

    public float GetDeltaRecoverTimr ()
    {
        return deltaRecoverTime;
    }

    public long GetPoopGold ()
    {
        return baseInfo.IN_COIN;
    }

    public string ID
    {
        get { return baseInfo.ID; }
    }

    void Awake()
    {
        Utility.SetActive(sprite_poop, false);
    }

    void Start ()
    {
        // Grants gold for the time spent away from the scene, but only to characters that start in
        // WORKING.
        if (state == STATE.WORKING)
        {
            CheckPauseTime();
        }
    }

	void FixedUpdate ()
    {
        if (state == STATE.WORKING)
        {
            deltaTime -= Time.deltaTime;
            if (deltaTime <= 0)
            {
                deltaTime = Random.Range(1.8f, 2.3f);
                FreeMove();
            }

            deltaPoopTime -= Time.deltaTime;
            if (deltaPoopTime <= 0)
            {
                deltaPoopTime = GetPoopTime(true);
                MakePoop(true);
            }
        }
        else if (state == STATE.RECOVER)
        {
            // The overlay and the red tint show only while the adventure popup is open.
            obj_recover.SetActive(Scene_Basket.Get().popupAdventure.gameObject.activeSelf);
            sprite_char.color = obj_recover.activeSelf ? new Color(1.0f, 0.38f, 0.38f) : Color.white;

            deltaRecoverTime -= Time.deltaTime;

            ShowRemainTime(deltaRecoverTime);

            if (deltaRecoverTime <= 0)
            {
                BeginWorking();
            }
        }

        if (state != STATE.NONE)
        {
            int width = Screen.width;
            // Keeps the character inside a 540-wide area centred on the screen. E.g. a
            // 1080-pixel-wide screen gives padding 270, so x below -270 snaps to -220 and x above
            // 810 snaps to 770; y outside 0 to 960 snaps to 50 or 900.
            float padding = (width - 540) / 2;
            if (transform.localPosition.x < -1 * padding)
            {
                transform.localPosition = new Vector3(50 - padding, transform.localPosition.y, 0);
            }
            if (transform.localPosition.x > 540 + padding)
            {
                transform.localPosition = new Vector3(500 + padding, transform.localPosition.y, 0);
            }
            if (transform.localPosition.y > 960)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 900, 0);
            }
            if (transform.localPosition.y < 0)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 50, 0);
            }
        }
    }
    
    public void CheckPauseTime ()
    {
        float pauseTime = 0.0f;
        float getPoopTime = GetPoopTime(true);

        pauseTime = GameManager.Get().basketSceneTime;

        // Each full poop interval spent away pays once without animation, e.g. 130 s at a 60 s
        // interval gives two payments; an absence no longer than one interval pays nothing.
        if (pauseTime > getPoopTime)
        {
            int countPoop = (int)(pauseTime / getPoopTime);

            for (int i = 0; i < countPoop; i++)
                MakePoop(false);
        }
    }
    
    /// <summary>
    /// Copies the value and state from another character, sizes the collider to 60 percent of the
    /// sprite, and loads that value's info and gold label.
    /// </summary>
    public void MakeBasketSom (OneBasketSom _som)
    {
        char_value = _som.char_value;
        state = _som.state;

        sprite_char.spriteName = _som.char_value.ToString();
        sprite_char.MakePixelPerfect();
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        box.size = new Vector2(sprite_char.width * 0.6f, sprite_char.height * 0.6f);

        Som_info info = GameManager.Get().somInfo.Find(obj => obj.INDEX == char_value);
        baseInfo.Set(info);
        deltaPoopTime = GetPoopTime(true);

        label_gold.text = Utility.BeautyMoney(info.IN_COIN);
    }

    /// <summary>
    /// Rebuilds a character from saved strings; any state text other than WORKING or RECOVER
    /// becomes NONE. Unlike the enum overload, this one updates the sprite by default.
    /// </summary>
    public void MakeBasketSom (int _index, string _state, bool _onlyInfo = false)
    {
        STATE state = STATE.NONE;

        if (_state == "WORKING")
        {
            state = STATE.WORKING;
        }
        else if (_state == "RECOVER")
        {
            state = STATE.RECOVER;
        }

        MakeBasketSom(_index, state, _onlyInfo);
    }

    /// <summary>
    /// With _onlyInfo true, only the data is set; the sprite and collider are left as they are.
    /// </summary>
    public void MakeBasketSom (int _index, STATE _state = STATE.WORKING, bool _onlyInfo = true)
    {
        char_value = _index;

        if (!_onlyInfo)
        {
            sprite_char.spriteName = _index.ToString();
            sprite_char.MakePixelPerfect();
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            box.size = new Vector2(sprite_char.width * 0.6f, sprite_char.height * 0.6f);
        }
        
        Som_info info = GameManager.Get().somInfo.Find(obj => obj.INDEX == _index);
        baseInfo.Set(info);

        state = _state;

        deltaPoopTime = GetPoopTime(true);
    }

    /// <summary>
    /// Shortens IN_TIME by the fraction in the POOPSPEED shop row for the player's level, e.g. 60 s
    /// with VALUE 0.2 gives 48 s; with _isIngame false it returns 0.
    /// </summary>
    public float GetPoopTime (bool _isIngame)
    {
        float time = 0;

        if (_isIngame)
        {
            time = baseInfo.IN_TIME;

            Shop_info info = GameManager.Get().shopInfo.Find(obj => obj.KEY == "POOPSPEED" && obj.LEVEL == GameManager.Get().tplayer.poopspeed);
            time = time - (time * info.VALUE);

            return time;
        }

        return time;
    }

    /// <summary>
    /// Adds the POOPOFFTIME shop row's VALUE, taken as minutes, to OUT_TIME, e.g. 3600 s plus VALUE
    /// 2 gives 3720 s.
    /// </summary>
    public float GetPoopOffTime ()
    {
        float time = baseInfo.OUT_TIME;

        Shop_info info = GameManager.Get().shopInfo.Find(obj => obj.KEY == "POOPOFFTIME" && obj.LEVEL == GameManager.Get().tplayer.poopofftime);
        time = time + (info.VALUE * 60.0f);

        return time;
    }
    
    void MakePoop (bool _isAni = false)
    {
        long getGold = baseInfo.IN_COIN;
        label_gold.text = Utility.BeautyMoney(baseInfo.IN_COIN);

        GameManager.Get().tplayer.AddGold(getGold);

        // Animated path: the character pulses from 0.9 to full scale while a copy of sprite_poop
        // appears at its lower-right corner.
        if (_isAni)
        {
            AudioController.Play("se_gold_farming");

            Tweener tween = sprite_char.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1.0f);
            tween.ChangeValues(Vector3.one * 0.9f, Vector3.one, 1.0f);

            GameObject poop = GameObject.Instantiate(sprite_poop.gameObject, Vector3.zero, Quaternion.identity);
            poop.transform.parent = this.transform;
            poop.transform.localScale = Vector3.one;
            float w = (float)(sprite_char.width * 0.5);
            float h = (float)((sprite_char.height * 0.5) * -1);
            poop.transform.localPosition = new Vector3(w, h, 0.0f);

            // Reparenting to the scene anchor keeps the world position, so the effect stays in
            // place while the character keeps moving.
            poop.transform.parent = Scene_Basket.Get().obj_anchor.transform;
            poop.SetActive(true);

            // The copy fades in over two seconds, then fades back out while rising 50 units, and
            // it is destroyed when the rise completes.
            TweenAlpha tp = TweenAlpha.Begin(poop, 2.0f, 1.0f, 0.0f);
            tp.from = 0;
            tp.to = 1;

            tp.AddOnFinished(() => {
                tp.PlayReverse();
                Tweener move = poop.transform.DOLocalMoveY(poop.transform.localPosition.y + 50.0f, 2.0f);
                move.OnComplete(() => {
                    poop.SetActive(false);
                    Object.DestroyImmediate(poop);
                });
            });
        }
    }

    public void UpgradeSom ()
    {
        AudioController.Play("se_som_compose");

        // Advances the tutorial from step 2 to step 3.
        if (GameManager.Get().tplayer.tutorial == 2)
        {
            GameManager.Get().tplayer.tutorial = 3;
        }

        // A character whose value equals the number of somInfo rows is at the top level and does
        // not upgrade.
        if (char_value == GameManager.Get().somInfo.Count)
            return;

        GameObject fx_obj = GameObject.Instantiate(Scene_Basket.Get().Fx_merge.gameObject, Vector3.zero, Quaternion.identity);
        fx_obj.transform.parent = this.transform;
        fx_obj.transform.localScale = Vector3.one;
        fx_obj.transform.localPosition = Vector3.zero;
        fx_obj.transform.localRotation = Scene_Basket.Get().Fx_merge.transform.localRotation;
        fx_obj.SetActive(true);

        // The merge effect copy is removed after one second.
        CoroutineManager.PerformWithDelay(() => 
        {
            Object.DestroyImmediate(fx_obj);
        }, 1.0f);
        

        char_value++;

        sprite_char.spriteName = char_value.ToString();
        sprite_char.MakePixelPerfect();

        BoxCollider2D box = GetComponent<BoxCollider2D>();
        box.size = new Vector2(sprite_char.width * 0.6f, sprite_char.height * 0.6f);

        Som_info info = GameManager.Get().somInfo.Find(obj => obj.INDEX == char_value);

        // BeginWorking below recomputes deltaPoopTime once baseInfo holds the new row, and it also
        // ends any recovery.
        deltaPoopTime = GetPoopTime(true);

        baseInfo.Set(info);

        BeginWorking();

        // Reaching a value for the first time marks it in myBookInfo, sets getNewSom, saves and
        // logs an analytics event.
        if (!GameManager.Get().tplayer.myBookInfo[char_value])
        {
            GameManager.Get().getNewSom = true;
            GameManager.Get().tplayer.myBookInfo[char_value] = true;
            GameManager.Get().tplayer.SaveAdventureInfo();

            Analytics.CustomEvent("UPGRADE_SOM", new Dictionary<string, object>()
            {
                { "LEVEL", char_value }
            });
        }

        Scene_Basket.Get().SaveSomData();
    }

    /// <summary>
    /// Enters RECOVER for the full RECOVER_TIME and attaches a timer overlay at the sprite's
    /// upper-right corner.
    /// </summary>
    public void BeginRecover ()
    {
        deltaRecoverTime = baseInfo.RECOVER_TIME;
        state = STATE.RECOVER;

        

        GameObject newObj = GameObject.Instantiate(Scene_Basket.Get().obj_recoverTime, Vector3.zero, Quaternion.identity);

        newObj.transform.parent = this.transform;
        newObj.transform.localScale = Vector3.one;

        newObj.transform.localPosition = new Vector3(sprite_char.width / 2, sprite_char.height / 2, 0);

        obj_recover = newObj;
        label_counter = newObj.GetComponentInChildren<UILabel>();

        int min = (int)(baseInfo.RECOVER_TIME / 60.0f);
        int sec = (int)(baseInfo.RECOVER_TIME % 60.0f);

        if (min > 0)
        {
            label_counter.text = string.Format("{0}:{1:00}", min, sec);
        }
        else
        {
            label_counter.text = string.Format("0:{0:00}", sec);
        }
    }

    /// <summary>
    /// Works like BeginRecover, except the countdown starts from _recoverTime instead of
    /// RECOVER_TIME.
    /// </summary>
    public void SetRecoverTime(float _recoverTime)
    {
        deltaRecoverTime = _recoverTime;
        state = STATE.RECOVER;



        GameObject newObj = GameObject.Instantiate(Scene_Basket.Get().obj_recoverTime, Vector3.zero, Quaternion.identity);

        newObj.transform.parent = this.transform;
        newObj.transform.localScale = Vector3.one;

        newObj.transform.localPosition = new Vector3(sprite_char.width / 2, sprite_char.height / 2, 0);

        obj_recover = newObj;
        label_counter = newObj.GetComponentInChildren<UILabel>();

        int min = (int)(deltaRecoverTime / 60.0f);
        int sec = (int)(deltaRecoverTime % 60.0f);

        if (min > 0)
        {
            label_counter.text = string.Format("{0}:{1:00}", min, sec);
        }
        else
        {
            label_counter.text = string.Format("0:{0:00}", sec);
        }
    }

    void ShowRemainTime (float _time)
    {
        // Returns while no overlay label exists.
        if (label_counter == null) return;

        int min = (int)(_time / 60.0f);
        int sec = (int)(_time % 60.0f);

        if (min > 0)
        {
            label_counter.text = string.Format("{0}:{1:00}", min, sec);
        }
        else
        {
            label_counter.text = string.Format("0:{0:00}", sec);
        }
    }

    /// <summary>
    /// The overlay is destroyed only when leaving RECOVER, the one state in which it was created.
    /// </summary>
    public void BeginWorking ()
    {
        deltaPoopTime = GetPoopTime(true);

        if (state == STATE.RECOVER)
        {
            Object.DestroyImmediate(obj_recover);
        }

        sprite_char.color = Color.white;
        state = STATE.WORKING;
    }
    
    void FreeMove ()
    {
        // Picks 0 to 3: 1, 2 and 3 step left, right and up, and 0 steps down, each by 5 units.
        int move = Random.Range(0, 4);

        Vector3 pos = Vector3.zero;
        Vector3 curPos = this.transform.localPosition;

        if (move == 1)
        {
            pos = curPos + Vector3.left * 5.0f;
        }
        else if (move == 2)
        {
            pos = curPos + Vector3.right * 5.0f;
        }
        else if (move == 3)
        {
            pos = curPos + Vector3.up * 5.0f;
        }
        else
        {
            pos = curPos + Vector3.down * 5.0f;
        }

        this.transform.localPosition = pos;
    }

    void OnPress(bool _OnOff)
    {
        // While the adventure popup is open, a press selects this character for the adventure
        // instead of starting a drag. A recovering character first asks the player to pay leaves,
        // priced by GetPriceRecover, and a short balance leads to a second popup that offers the
        // shop.
        if (_OnOff && Scene_Basket.Get().popupAdventure.gameObject.activeSelf)
        {
            if (state == STATE.RECOVER)
            {
                Popup_YESNO popup = (Popup_YESNO)GameManager.Get().ShowPopup("Popup_YESNO");
                popup.label_text.text = string.Format(Localization.Get("S00141"), GetPriceRecover());
                popup.isGold = false;
                popup.isSellingItem = true;
                popup.price = (ulong)GetPriceRecover();
                popup.Insert_callback(result =>
                {
                    if (result == 1)
                    {
                        long price = GetPriceRecover();
                        if (price > GameManager.Get().tplayer.MyLeaf)
                        {
                            Popup_YESNO poppup = (Popup_YESNO)GameManager.Get().ShowPopup("Popup_YESNO");
                            poppup.label_text.text = "나뭇잎이 부족합니다. 상점으로 이동 할까요?";
                            poppup.isSellingItem = false;
                            poppup.Insert_callback(result1 =>
                            {
                                if (result1 == 1)
                                {
                                    Popup_shop popup_shop = (Popup_shop)GameManager.Get().ShowPopup("Popup_Shop");
                                    popup_shop.goToLeafshop = true;
                                }
                            });
                        }
                        else
                        {
                            GameManager.Get().tplayer.SubLeaf(price);
                            Scene_Basket.Get().SelectedAdventureSom(this);
                        }
                    }
                });
            }
            else
            {
                Scene_Basket.Get().SelectedAdventureSom(this);
            }
            
            return;
        }

        // Otherwise isClicked follows the press: true on press and false on release.
        isClicked = _OnOff;
    }

    /// <summary>
    /// Price in leaves by value band, e.g. 8 costs 3, 20 costs 9, and 28 or more costs 15.
    /// </summary>
    int GetPriceRecover ()
    {
        int price = 0;

        if (char_value <= 3)
        {
            price = 1;
        }
        else if (char_value <= 6)
        {
            price = 2;
        }
        else if (char_value <= 9)
        {
            price = 3;
        }
        else if (char_value <= 12)
        {
            price = 4;
        }
        else if (char_value <= 15)
        {
            price = 5;
        }
        else if (char_value <= 18)
        {
            price = 7;
        }
        else if (char_value <= 21)
        {
            price = 9;
        }
        else if (char_value <= 24)
        {
            price = 11;
        }
        else if (char_value <= 27)
        {
            price = 13;
        }
        else
        {
            price = 15;
        }

        return price;
    }

    void OnDrag (Vector2 _pos)
    {
        // Follows the pointer in world space through the main camera, flattened to z 0.
        Vector2 touchPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        this.gameObject.transform.position = new Vector3(touchPos.x, touchPos.y, 0);
    }

    /// <summary>
    /// Both characters receive this callback. The held one is destroyed if the other has the same
    /// value; the resting one, seeing a held partner of the same value, upgrades after 0.1 s.
    /// Scene_Basket's isUpgrade stays set until then, so a second contact cannot start another
    /// upgrade.
    /// </summary>
    void OnCollisionEnter2D(Collision2D _coll)
    {
        if (char_value == GameManager.Get().somInfo.Count)
            return;

        if (Scene_Basket.Get().popupAdventure.gameObject.activeSelf)
            return;

        if (_coll.gameObject.GetComponent<OneBasketSom>() == null)
            return;

        if (isClicked && _coll.gameObject.GetComponent<OneBasketSom>().isClicked)
            return;

        if (isClicked)
        {
            if (_coll.gameObject.tag == "Som" && _coll.gameObject.GetComponent<OneBasketSom>().char_value == char_value)
            {
                Scene_Basket.Get().RemoveSom(this);
                Object.Destroy(this.gameObject);
            }
        }
        else
        {
            if (_coll.gameObject.tag == "Som")
            {
                OneBasketSom collSom = _coll.gameObject.GetComponent<OneBasketSom>();
                if (collSom.isClicked && collSom.char_value == char_value && !Scene_Basket.Get().isUpgrade)
                {
                    Scene_Basket.Get().isUpgrade = true;
                    CoroutineManager.PerformWithDelay(() => {
                        Scene_Basket.Get().isUpgrade = false;
                        UpgradeSom();
                    }, 0.1f);
                }
            }
        }
    }
}
