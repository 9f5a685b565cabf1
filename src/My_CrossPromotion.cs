/*
 * Shows a sliding panel that promotes another app and pays a one-time leaf reward, tracked by the
 * myBookInfo flag at index. On Start, if that flag is unset, the panel slides into view and shows
 * the offer object or the claim object, depending on whether the Android package is installed.
 * GetReward and OpenAppPage slide the panel back out to x 1000. The reward popup's callback adds
 * the leaves, sets the flag and saves.
 */
using UnityEngine;
using DG.Tweening;

public class My_CrossPromotion : MonoBehaviour
{
    public GameObject obj_offer;
    public GameObject obj_claim;
    public GameObject obj_info;

    /// <summary>
    /// Slot in myBookInfo used as the claimed flag for this promotion.
    /// </summary>
    const int index = 79;

    const string bundle = "com.tortavia.homepigs";
    const string AppUrl = "https://play.google.com/store/apps/details?id=" + bundle;

    const long reward = 50;

    /// <summary>
    /// Blocks a second GetReward once the panel has started leaving.
    /// </summary>
    bool isClicked = false;

	void Start ()
    {
        CheckStatus();
    }
	
	void Update ()
    {
	    
	}

    public void GetReward ()
    {
        if (isClicked)
            return;

        isClicked = true;
        transform.DOLocalMove(new Vector3(1000, 374, 0), 1.0f);
        AudioController.Play("se_btn_basic");

        if (!GameManager.Get().tplayer.myBookInfo[index])
        {
            Popup_Confirm popup = (Popup_Confirm)GameManager.Get().ShowPopup("Popup_Confirm");
            popup.label_text.text = string.Format(Localization.Get("S00204"), reward);
            // Any popup result grants the reward leaves, sets the flag and saves, so CheckStatus
            // skips the panel on a later Start.
            popup.Insert_callback(result =>
            {
                GameManager.Get().tplayer.AddLeaf(reward);
                GameManager.Get().tplayer.myBookInfo[index] = true;
                GameManager.Get().tplayer.SaveAdventureInfo();
            });
        }
    }

    public void OpenAppPage ()
    {
        Application.OpenURL(AppUrl);
        transform.DOLocalMove(new Vector3(1000, 374, 0), 1.0f);
    }

    void ShowAppInfo ()
    {
        Vector3 pos = new Vector3(218.0f, 374.0f, 0);
        transform.DOLocalMove(pos, 2.0f);

        obj_offer.SetActive(false);
        obj_claim.SetActive(false);
        obj_info.SetActive(true);
    }

    void CheckStatus ()
    {
        if (!GameManager.Get().tplayer.myBookInfo[index])
        {
            Vector3 pos = new Vector3(218.0f, 374.0f, 0);
            transform.DOLocalMove(pos, 2.0f);

            if (!IsAppInstalled(bundle))
            {
                obj_offer.SetActive(true);
                obj_claim.SetActive(false);
                obj_info.SetActive(false);
            }
            else
            {
                obj_offer.SetActive(false);
                obj_claim.SetActive(true);
                obj_info.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Asks the Android package manager, through the current Unity activity, for a launch intent. A
    /// null intent or a thrown Java exception counts as not installed, and a found intent is
    /// disposed before the method returns true.
    /// </summary>
    public bool IsAppInstalled (string bundleID)
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (System.Exception)
        {
        }

        if (launchIntent == null)
            return false;
        launchIntent.Dispose();
        return true;
    }
}
