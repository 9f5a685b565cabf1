/*
 * Runs a timed auto-merge power-up that costs one leaf. A first tap shows a guide naming the
 * duration, and a second tap within three seconds pays and activates it if the player has a leaf.
 * While active, FixedUpdate calls Scene_Basket's AutoMerge every five seconds, drains a sprite
 * fill and a remaining-time label, and copies the remaining time into the player's
 * deltaAutoMergeTime. Refresh swaps the idle and active objects to match isActived.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class Item_AutoMerge : MonoBehaviour 
{
    public GameObject obj_noActive;
    public GameObject obj_Active;
    public UISprite sprite_timer;
    public UILabel label_timer;

    public GameObject obj_tutorial;
    public UILabel label_guide;

    /// <summary>
    /// Seconds until the next merge; 5.0 is both the start value and the period, and the fill bar
    /// shows this value divided by 5.
    /// </summary>
    float deltaTime = 5.0f;
    /// <summary>
    /// Remaining active seconds, written to the player data every tick and reset to 11 when the run
    /// ends.
    /// </summary>
    float deltaActiveTime = 11.0f;
    bool isActived = false;

    float deltaGuideTime = 3.0f;
    bool isShowGuide = false;

    void Start () 
    {
        
    }
    
    void FixedUpdate ()
    {
        if (isActived)
        {
            // A merge runs on any tick where deltaTime still holds exactly 5.0 before counting
            // down, such as the first tick after activation.
            if (deltaTime == 5.0f)
            {
                Scene_Basket.Get().AutoMerge();
            }

            deltaActiveTime -= Time.deltaTime;
            deltaTime -= Time.deltaTime;

            if (deltaTime <= 0)
            {
                deltaTime = 5.0f;
                Scene_Basket.Get().AutoMerge();
            }
            else
            {
                // The fill drains with the countdown, e.g. 2.5 s left gives 0.5.
                sprite_timer.fillAmount = deltaTime / 5.0f;
            }
            

            if (deltaActiveTime <= 0)
            {
                isActived = false;
                deltaActiveTime = 11.0f;
                // Zero in the player data marks that no auto-merge time is left.
                GameManager.Get().tplayer.deltaAutoMergeTime = 0;

                Refresh();
            }
            else
            {
                ShowRemainTime(deltaActiveTime);
                GameManager.Get().tplayer.deltaAutoMergeTime = deltaActiveTime;
            }
        }
        
        if (isShowGuide)
        {
            deltaGuideTime -= Time.deltaTime;

            if (deltaGuideTime <= 0)
            {
                isShowGuide = false;
                obj_tutorial.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resumes an active run from the given remaining seconds without going through the purchase
    /// flow.
    /// </summary>
    public void SetAutoMerge(float _deltaTime)
    {
        deltaActiveTime = _deltaTime;
        isActived = true;

        Refresh();
    }

    void ShowRemainTime (float _time)
    {
        // E.g. 75.4 s gives 1 and 15, shown as 1:15; 9.7 s shows 0:09.
        int min = (int)(_time / 60.0f);
        int sec = (int)(_time % 60.0f);

        if (min > 0)
        {
            label_timer.text = string.Format("{0}:{1:00}", min, sec);
        }
        else
        {
            label_timer.text = string.Format("0:{0:00}", sec);
        }
    }

    public void BuyItem ()
    {
        if (isActived)
        {
            return;
        }

        // First tap: look up the shop row for the player's automerge level and show its VALUE in
        // the guide for three seconds; the extra second on deltaActiveTime makes the label first
        // read the full VALUE.
        if (!isShowGuide)
        {
            AudioController.Play("se_base_btn");
            
            Shop_info info = GameManager.Get().shopInfo.Find(obj=>obj.KEY == "AUTOMERGE" && obj.LEVEL == GameManager.Get().tplayer.automerge);
            label_guide.text = string.Format(Localization.Get("S00092"), info.VALUE);
            obj_tutorial.SetActive(true);

            deltaActiveTime = info.VALUE + 1;
            deltaGuideTime = 3.0f;
            isShowGuide = true;
        }
        else
        {
            // Second tap while the guide is up: pay one leaf and start the run, or play the error
            // sound if the player has no leaf; either way the guide closes.
            if (GameManager.Get().tplayer.MyLeaf >= 1)
            {
                GameManager.Get().tplayer.SubLeaf(1);

                Analytics.CustomEvent("RUN_AUTOMERGE", new Dictionary<string, object>()
                {
                    { "LEVEL", GameManager.Get().tplayer.automerge }
                });

                isActived = true;
                AudioController.Play("se_base_btn");
            }
            else
            {
                AudioController.Play("se_btn_error");
            }

            obj_tutorial.SetActive(false);
            isShowGuide = false;
        }

        Refresh();
    }

    void Refresh ()
    {
        obj_Active.SetActive(isActived);
        obj_noActive.SetActive(!isActived);
    }
}
