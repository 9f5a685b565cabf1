/*
 * Builds Scene_Basket from the reflected layout, then arranges by hand what reflection does not
 * express. That covers the adventure popup's own panel and close button and the auto-merge
 * widget's active and tutorial groups. It also assigns templates to obj_OneSom, obj_recoverTime
 * and obj_tutorial, and BasketPanels adds the event, free-box and cross-promotion panels.
 */
using UnityEngine;

public static partial class Layouts
{
    static void SceneBasket()
    {
        Scene_Basket scene = Layout.Scene<Scene_Basket>("Scene_Basket");
        // The adventure popup gets its own panel at depth 10, above the som template's depth 3.
        scene.popupAdventure.gameObject.AddComponent<UIPanel>().depth = 10;
        Layout.Make<UISprite>(scene.popupAdventure, "btn_close").spriteName = "btn_close";

        Item_AutoMerge auto = scene.autoMerge;
        // The timer sprite and label go under obj_Active, and the guide goes under obj_tutorial,
        // so hiding those groups hides them too.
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
        // The som template is built with no parent. It carries a "Som" tag, a 2D box collider, a
        // depth-3 panel and a "poop" sprite with the gold label beneath it.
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
        // This is the scene's own obj_tutorial field, separate from the auto-merge widget's
        // obj_tutorial hidden above.
        scene.obj_tutorial = Host.Template(() =>
        {
            GameObject hand = new GameObject("obj_tutorial");
            Layout.Make<UISprite>(hand.transform, "hand").spriteName = "tutorial_hand";
            return hand;
        });
        BasketPanels(scene);
    }

    // The event box, the free fabric box (each with the box views it opens) and the two cross promotions.
    static void BasketPanels(Scene_Basket scene)
    {
        // These panels are made here rather than through fields, so Layout builds their fields as
        // it creates them.
        Panel_BoxEvent boxEvent = Layout.Make<Panel_BoxEvent>(scene, "Panel_BoxEvent");
        // The count, timer and period labels and the box animation all go under obj_panel, so
        // hiding the panel hides all four.
        foreach (Component c in new Component[] { boxEvent.label_count, boxEvent.label_timer, boxEvent.label_period, boxEvent.eventBox_ani })
        {
            c.transform.SetParent(boxEvent.obj_panel.transform, false);
        }
        Panel_FreeFebricBox freeBox = Layout.Make<Panel_FreeFebricBox>(scene, "Panel_FreeFebricBox");
        // The wooden and fabric views of both the event box and the free box start hidden.
        foreach (Box_Base view in new Box_Base[] { boxEvent.boxWooden, boxEvent.boxFabric, freeBox.boxWooden, freeBox.boxFabric })
        {
            view.gameObject.SetActive(false);
        }
        Panel_CrossPromotion cp = Layout.Make<Panel_CrossPromotion>(scene, "Panel_CrossPromotion");
        cp.gameObject.AddComponent<UIPanel>();
        cp.transform.localPosition = new Vector3(900, -424, 0);
        cp.label_text.text = "Monster Defence";
        My_CrossPromotion my = Layout.Make<My_CrossPromotion>(scene, "My_CrossPromotion");
        my.transform.localPosition = new Vector3(1000, 374, 0);
        foreach (GameObject go in new[] { my.obj_offer, my.obj_claim, my.obj_info })
        {
            // The sprite name drops the first four characters of the object's name, so obj_offer
            // gets cp_offer, obj_claim cp_claim and obj_info cp_info.
            Layout.Make<UISprite>(go.transform, "sprite").spriteName = "cp_" + go.name.Substring(4);
            go.SetActive(false);
        }
    }
}
