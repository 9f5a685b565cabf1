using UnityEngine;
using System.Collections;
using System;
using som;

public class Popup_Option : Popup_Base
{
    public GameObject obj_option;
    public GameObject obj_credit;

    public UISprite sprite_music;
    public UISprite sprite_sfx;
    public UISprite sprite_push;

    public UILabel label_csCode;
    public GameObject obj_copied;

    public UILabel label_nickname;
    public GameObject obj_alert;

    public UIPopupList popupList;

    private int currentLang;
    
    public GameObject obj_connect_disable;
    public UISprite sprite_social;

    public GameObject obj_scret;

    private int counter = 10;

    private void Awake()
    {
        base.Awake();
        obj_copied.SetActive(false);
    }

    private void Start()
    {
        obj_credit.SetActive(false);
        obj_option.SetActive(true);

        obj_alert.SetActive(false);

        currentLang = GameManager.Get().tplayer.Language;
        popupList.value = Localization.language;

        if (GameManager.Get()._bgmVolume == 1f)
        {
            sprite_music.spriteName = "option_toggle_on";
        }
        else
        {
            sprite_music.spriteName = "option_toggle_off";
        }

        if (GameManager.Get()._fxVolume == 1f)
        {
            sprite_sfx.spriteName = "option_toggle_on";
        }
        else
        {
            sprite_sfx.spriteName = "option_toggle_off";
        }

        if (GameManager.Get()._sendPush == 1)
        {
            sprite_push.spriteName = "option_toggle_on";
        }
        else
        {
            sprite_push.spriteName = "option_toggle_off";
        }

        // Social
        if (GameManager.Get().isLoginGPGS)
        {
            if (GameManager.Get().tplayer.platformID != null)
            {
                if (GameManager.Get().tplayer.platformID.StartsWith("G_") == true)
                {
                    obj_connect_disable.SetActive(false);
                }
                else
                {
                    obj_connect_disable.SetActive(true);
                }
            }
            else
            {
                obj_connect_disable.SetActive(false);
            }

            
        }
        else
        {
            obj_connect_disable.SetActive(false);
        }

        sprite_social.spriteName = "icon_connect_google";

        label_csCode.text = GameManager.Get().tplayer.csCode;
        label_nickname.text = GameManager.Get().tplayer.nickName;
    }

    public void CheckNickName()
    {
        if (label_nickname.text.Equals(GameManager.Get().tplayer.nickName) == false)
        {
            som.Packet packet = new Packet();
            NickNameChange change = new NickNameChange();

            packet.type = Packet.Type.NICKNAME_CHANGE;
            change.playerID = GameManager.Get().tplayer.id;
            change.nickName = label_nickname.text;

            Utility.AppendValue(packet, change);
            HttpConnection.Get().SendPacket(packet);
        }
    }

    public void OnCopyMyCscode()
    {
        if (obj_copied.activeSelf == true) return;

        AudioController.Play("se_base_btn");

        Utility.Clipboard = GameManager.Get().tplayer.csCode;
        obj_copied.SetActive(true);

        TweenAlpha tweenAlpha = TweenAlpha.Begin(obj_copied.GetComponentInChildren<UISprite>().gameObject, 1.8f, 0, 0);
        tweenAlpha.from = 1f;
        tweenAlpha.to = 0;

        tweenAlpha = TweenAlpha.Begin(obj_copied.GetComponentInChildren<UILabel>().gameObject, 1.8f, 0, 0);
        tweenAlpha.from = 1f;
        tweenAlpha.to = 0;

        CoroutineManager.PerformWithDelay(
            delegate ()
            {
                obj_copied.SetActive(false);
            },
            2f
        );
    }

    public void ShowCredit()
    {
        AudioController.Play("se_base_btn");
        obj_credit.SetActive(true);
        obj_option.SetActive(false);
    }

    public void CloseCredit()
    {
        AudioController.Play("se_base_btn");
        obj_credit.SetActive(false);
        obj_option.SetActive(true);
    }

    public void OnLanguage()
    {
        if(popupList.value.Contains("한국어") )
        {
            GameManager.Get().tplayer.Language = 0;
            Localization.language = "Korean";

        }
        else if(popupList.value.Contains("English") )
        {
            GameManager.Get().tplayer.Language = 1;
            Localization.language = "English";
        }
        else if(popupList.value.Contains("Thai"))
        {
            GameManager.Get().tplayer.Language = 2;
            Localization.language = "Thai";
        }
        else if(popupList.value.Contains("日本語") )
        {
            GameManager.Get().tplayer.Language = 3;
            Localization.language = "Japanese";
        }
    }
    
    public void ClickMusic()
    {
        AudioController.Play("se_base_btn");

        if (GameManager.Get()._bgmVolume == 1f)
        {
            sprite_music.spriteName = "option_toggle_off";
            AudioController.SetCategoryVolume("BGM", 0f);
            PlayerPrefs.SetFloat("VolumeBGM", 0f);

            GameManager.Get()._bgmVolume = 0;
        }
        else
        {
            sprite_music.spriteName = "option_toggle_on";
            AudioController.SetCategoryVolume("BGM", 1f);
            PlayerPrefs.SetFloat("VolumeBGM", 1f);

            GameManager.Get()._bgmVolume = 1f;
        }
    }

    public void ClickSFX()
    {
        AudioController.Play("se_base_btn");
        if (GameManager.Get()._fxVolume == 1f)
        {
            sprite_sfx.spriteName = "option_toggle_off";
            AudioController.SetCategoryVolume("FX", 0f);
            PlayerPrefs.SetFloat("VolumeFX", 0f);

            GameManager.Get()._fxVolume = 0f;
        }
        else
        {
            sprite_sfx.spriteName = "option_toggle_on";
            AudioController.SetCategoryVolume("FX", 1f);
            PlayerPrefs.SetFloat("VolumeFX", 1f);

            GameManager.Get()._fxVolume = 1f;
        }
    }

    public void ClickPush()
    {
        AudioController.Play("se_base_btn");
        if (GameManager.Get()._sendPush == 1)
        {
            sprite_push.spriteName = "option_toggle_off";
            PlayerPrefs.SetInt("PUSH", 0);
            GameManager.Get()._sendPush = 0;

            #if UNITY_ANDROID
            Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
            #endif
        }
        else
        {
            sprite_push.spriteName = "option_toggle_on";
            PlayerPrefs.SetInt("PUSH", 1);
            GameManager.Get()._sendPush = 1;
        }
    }

    public void LoadDataFromCloud()
    {
        GooglePlayServiceManager.Get().LoadFromCloud(LoadCloudData, GooglePlayServiceManager.SAVE_TYPE.SOM_Data);
    }

    public void LoadCloudData(string _data)
    {
    }

    public void ClickClose()
    {
        AudioController.Play("se_base_btn"); 
        
        TweenPosition tweenPosition = TweenPosition.Begin(gameObject, 0.5f, new Vector3(0f,900f,0f));
        tweenPosition.from = Vector3.zero;
        tweenPosition.to = new Vector3(0f, 900f, 0f);
        tweenPosition.onFinished.Add(new EventDelegate(this, "OnHideFinished"));

        if (callback != null)
        {
            callback(0);
        }
    }

    public void OnHideFinished()
    {
        Destroy(gameObject);
    }

    public void ClickProduction()
    {
        if(counter <= 0)
        {
            var tween = TweenAlpha.Begin(obj_scret, 2.0f, 0.0f, 0.0f);
            tween.from = 1.0f;
            tween.to = 0.0f;

            counter = 10;
        }
        else
        {
            counter--;
        }
    }

    // Social
    public void ConnectSocialAccount()
    {
        if (obj_connect_disable.activeSelf == true) return;
        
        StartCoroutine(ConnectWithSocial());
    }

    IEnumerator ConnectWithSocial()
    {
        GameManager.Get().isLoginGPGS = false;

        GooglePlayServiceManager.Get().Login();

        int count = 0;
        while (GameManager.Get().isLoginGPGS == false && count < 20)
        {
            count++;

            yield return new WaitForSeconds(0.5f);
        }

        AudioController.Play("se_btn_basic");
        if (UnityEngine.Social.localUser.id.Length > 0)
        {
            som.Packet packet = new Packet();
            som.AccountChange change = new AccountChange();

            packet.type = Packet.Type.ACCOUNT_CHANGE;
            change.platformID = UnityEngine.Social.localUser.id;
            change.playerID = GameManager.Get().tplayer.id;

            Utility.AppendValue(packet, change);
            HttpConnection.Get().SendPacket(packet);
        }
        else
        {
            Popup_Confirm confirmPopup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
            confirmPopup.label_text.text = "플레이 스토어 계정 정보를 확인하지 못했습니다.";
            Utility.SetActive(confirmPopup, true);
        }
    }

    public override void HandleEvent(GameEvent e)
    {
        if (e.type == GameEventType.MESSAGE)
        {
            som.Packet packet = e.args[0] as som.Packet;

            if (packet.type == Packet.Type.ACCOUNT_CHANGE_RESULT)
            {
                som.AccountChangeResult result = Utility.GetExtensible<som.AccountChangeResult>(packet);
                if (result.status == STATUS.STATUS_FAIL_ACCONT_EXITST)
                {
                    // 이미 연동된 플랫폼 계정 입니다.
                    GameManager.Get().tplayer.platformID = UnityEngine.Social.localUser.id;
                    PlayerPrefs.SetString("USER_PLATFORMID", UnityEngine.Social.localUser.id);

                    Popup_Confirm confirmPopup = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
                    confirmPopup.label_text.text = Localization.Get("S00195");
                    confirmPopup.Insert_callback(
                        delegate(int _result)
                        {
                            Application.Quit();
                        }
                    );
                }
                else if (result.status == STATUS.STATUS_SUCCESS)
                {
                    PlayerPrefs.SetString("USER_PLATFORMID", UnityEngine.Social.localUser.id);
                    GameManager.Get().tplayer.platformID = UnityEngine.Social.localUser.id;

                    // 연동 성공 
                    obj_connect_disable.SetActive(true);
                }
            }
            else if (packet.type == Packet.Type.NICKNAME_CHANGE_RESULT)
            {
                som.NickNameChangeResult result = Utility.GetExtensible<som.NickNameChangeResult>(packet);
                if(result.status == STATUS.STATUS_SUCCESS)
                {
                    GameManager.Get().tplayer.nickName = label_nickname.text;
                }
                else
                {
                    obj_alert.SetActive(true);

                    TweenAlpha tweenAlpha = TweenAlpha.Begin(obj_alert, 1.0f, 0, 0);
                    tweenAlpha.from = 1f;
                    tweenAlpha.to = 0;
                }
            }
        }
    }
}
