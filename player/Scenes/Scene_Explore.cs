/*
 * Builds Scene_Explore. The reflected mySom is removed and the HP bar sprite is named. A floor
 * object tagged "bottom" is added, and the object pool gets templates for bonuses, bricks and two
 * enemy kinds. Mountains are built into their pools and 32 hidden soms are made. The start-item,
 * pause and score popups are arranged.
 */
using UnityEngine;

public static partial class Layouts
{
    static void SceneExplore()
    {
        Scene_Explore scene = Layout.Scene<Scene_Explore>("Scene_Explore");
        // The som built by reflection is destroyed at once. Under Unity's equality the field then
        // reads as null.
        Object.DestroyImmediate(scene.mySom.gameObject);
        scene.sprite_hp.spriteName = "hp_bar";
        GameObject bottom = Layout.Child(scene, "bottom");
        bottom.tag = "bottom";
        bottom.transform.localPosition = new Vector3(270, 10, 0);
        // The bottom collider spans 1200 by 20 units, centred at local position (270, 10).
        bottom.AddComponent<BoxCollider2D>().size = new Vector2(1200, 20);

        ObjectPoolMrg pool = scene.poolMrg;
        pool.obj_coin = Bonus("coin");
        pool.obj_leaf = Bonus("leaf");
        pool.obj_heart = Bonus("heart");
        pool.obj_som = Bonus("bonus_som");
        // Brick and enemy templates are sprites named after their image, each with a 2D collider.
        // The crow's circle has radius 40 and is stored in Enemy_Object.coll.
        pool.obj_brick = Host.Template(() =>
        {
            GameObject go = Sprite("brick");
            go.AddComponent<Cell_Brick>();
            go.AddComponent<BoxCollider2D>();
            return go;
        });
        pool.obj_madbird = Host.Template(() =>
        {
            GameObject go = Sprite("crow");
            go.AddComponent<Enemy_Object>().coll = go.AddComponent<CircleCollider2D>();
            go.GetComponent<CircleCollider2D>().radius = 40;
            return go;
        });
        pool.obj_paperplane = Host.Template(() =>
        {
            GameObject go = Sprite("paperplane");
            go.AddComponent<Enemy_Object>();
            // The paper plane's collider is a triangle 80 units long and 40 tall, pointing toward
            // positive x.
            go.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-40, -20), new Vector2(40, 0), new Vector2(-40, 20) };
            return go;
        });

        MountainMrg mountains = scene.mountainMrg;
        // The loop makes two big and two middle mountains. Only one small mountain is made, and it
        // is placed at x = -109.
        for (int i = 0; i < 2; i++)
        {
            mountains.pool_big.Add(Mountain(mountains, "mountain_big", MountainMrg.TYPE.BIG));
            mountains.pool_middle.Add(Mountain(mountains, "mountain_middle", MountainMrg.TYPE.MIDDLE));
        }
        mountains.pool_small.Add(Mountain(mountains, "mountain_small", MountainMrg.TYPE.SMALL));
        mountains.pool_small[0].transform.localPosition = new Vector3(-109, 0, 0);

        // Builds som0 through som31 under the pool. Each is tagged "Som", placed at (120, 480),
        // given a trigger circle of radius 40, and hidden.
        scene.somPool.somPool = Layout.Many<OneSomExploer>(scene.somPool, "som", 32);
        foreach (OneSomExploer som in scene.somPool.somPool)
        {
            som.tag = "Som";
            som.transform.localPosition = new Vector3(120, 480, 0);
            som.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            som.GetComponent<CircleCollider2D>().radius = 40;
            som.gameObject.SetActive(false);
        }

        Popup_StartItem items = scene.popupStartItem;
        // The gold and leaf labels move under obj_asset, so they show and hide with it.
        items.label_gold.transform.SetParent(items.obj_asset.transform, false);
        items.label_leaf.transform.SetParent(items.obj_asset.transform, false);
        Product(items.obj_product1, items.obj_content1, items.label_price1, items.obj_onclick1, items.obj_default1, "item_doublehp");
        Product(items.obj_product2, items.obj_content2, items.label_price2, items.obj_onclick2, items.obj_default2, "item_magnet");
        Product(items.obj_product3, items.obj_content3, items.label_price3, items.obj_onclick3, items.obj_default3, "item_resume");

        // The pause and score board popups both start hidden, 1200 units above the centre.
        scene.popupPause.gameObject.AddComponent<UISprite>().spriteName = "popup_pause";
        scene.popupPause.transform.localPosition = new Vector3(0, 1200, 0);
        scene.popupPause.gameObject.SetActive(false);
        scene.popupScoreBoard.transform.localPosition = new Vector3(0, 1200, 0);
        scene.popupScoreBoard.gameObject.SetActive(false);
    }

    /// <summary>
    /// The object's name doubles as its sprite name, so Sprite("brick") shows the "brick" sprite.
    /// </summary>
    static GameObject Sprite(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<UISprite>().spriteName = name;
        return go;
    }

    /// <summary>
    /// The bonus script is given the object's own UISprite and a circle collider of radius 25.
    /// </summary>
    static GameObject Bonus(string name)
    {
        return Host.Template(() =>
        {
            GameObject go = Sprite(name);
            Cell_Bonus bonus = go.AddComponent<Cell_Bonus>();
            bonus.sprite_bonus = go.GetComponent<UISprite>();
            bonus.coll = go.AddComponent<CircleCollider2D>();
            bonus.coll.radius = 25;
            return go;
        });
    }

    static GameObject Mountain(MountainMrg mountains, string name, MountainMrg.TYPE type)
    {
        // Each mountain is a child of the manager, with its size type set and a sprite named after
        // the object.
        Cell_Mountain mountain = Layout.Make<Cell_Mountain>(mountains, name);
        mountain.type = type;
        mountain.gameObject.AddComponent<UISprite>().spriteName = name;
        return mountain.gameObject;
    }

    /// <summary>
    /// Nests content under product, then the price, selected and default objects under content. The
    /// selected object shows "item_selected" and the default object shows the item's icon.
    /// </summary>
    static void Product(GameObject product, GameObject content, UILabel price, GameObject onclick, GameObject normal, string icon)
    {
        content.transform.SetParent(product.transform, false);
        price.transform.SetParent(content.transform, false);
        onclick.transform.SetParent(content.transform, false);
        normal.transform.SetParent(content.transform, false);
        onclick.AddComponent<UISprite>().spriteName = "item_selected";
        normal.AddComponent<UISprite>().spriteName = icon;
    }
}
