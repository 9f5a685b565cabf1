using UnityEngine;

public static partial class Layouts
{
    static void SceneBasket()
    {
        Scene_Basket scene = Layout.Scene<Scene_Basket>("Scene_Basket");
        scene.popupAdventure.gameObject.AddComponent<UIPanel>().depth = 10;
        Layout.Make<UISprite>(scene.popupAdventure, "btn_close").spriteName = "btn_close";

        Item_AutoMerge auto = scene.autoMerge;
        auto.sprite_timer.transform.SetParent(auto.obj_Active.transform, false);
        auto.label_timer.transform.SetParent(auto.obj_Active.transform, false);
        auto.label_guide.transform.SetParent(auto.obj_tutorial.transform, false);
        auto.sprite_timer.spriteName = "automerge_timer";
        Layout.Make<UISprite>(auto.obj_noActive.transform, "icon").spriteName = "automerge_off";
        auto.obj_Active.SetActive(false);
        auto.obj_tutorial.SetActive(false);

        scene.label_madeSom.transform.SetParent(scene.obj_madeSom.transform, false);
        Layout.Make<UISprite>(scene.obj_getNewSom.transform, "icon").spriteName = "new_som";
        scene.Fx_merge.gameObject.SetActive(false);
        scene.obj_OneSom = Host.Template(() =>
        {
            OneBasketSom som = Layout.Make<OneBasketSom>(null, "obj_OneSom");
            som.gameObject.tag = "Som";
            som.gameObject.AddComponent<BoxCollider2D>();
            som.gameObject.AddComponent<UIPanel>().depth = 3;
            som.sprite_poop.spriteName = "poop";
            som.label_gold.transform.SetParent(som.sprite_poop.transform, false);
            return som.gameObject;
        });
        scene.obj_recoverTime = Host.Template(() =>
        {
            GameObject time = new GameObject("obj_recoverTime");
            Layout.Make<UILabel>(time.transform, "label_time");
            return time;
        });
        scene.obj_tutorial = Host.Template(() =>
        {
            GameObject hand = new GameObject("obj_tutorial");
            Layout.Make<UISprite>(hand.transform, "hand").spriteName = "tutorial_hand";
            return hand;
        });
    }
}
