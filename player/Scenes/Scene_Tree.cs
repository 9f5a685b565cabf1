/*
 * Builds Scene_Tree. Eight som cells each get an animated "som1_" sprite, the basket is lowered
 * and its three ranking sprites named, and templates replace the reflected oneSom, leaf and gold
 * objects. A DayNight_Control child is added.
 */
using UnityEngine;

public static partial class Layouts
{
    static void SceneTree()
    {
        Scene_Tree tree = Layout.Scene<Scene_Tree>("Scene_Tree");
        tree.somTreeMrg.cells = Layout.Many<Cell_SOM>(tree.somTreeMrg, "Cell_SOM", 8);
        foreach (Cell_SOM cell in tree.somTreeMrg.cells)
        {
            cell.sprite_som.spriteName = "som1_";
            cell.sprite_som.gameObject.AddComponent<UISpriteAnimation>();
        }
        tree.obj_basket.transform.localPosition = new Vector3(0, -350, 0);
        tree.sprite_som_1st.spriteName = "basket_som_1";
        tree.sprite_som_2nd.spriteName = "basket_som_2";
        tree.sprite_som_3rd.spriteName = "basket_som_3";
        // The children that reflection made for these three fields are destroyed before the fields
        // are given templates.
        Object.DestroyImmediate(tree.obj_oneSom);
        Object.DestroyImmediate(tree.obj_leaf);
        Object.DestroyImmediate(tree.obj_gold);
        tree.obj_oneSom = Host.Template(() =>
        {
            GameObject go = new GameObject("OneSom");
            Layout.Make<UISprite>(go.AddComponent<UIPanel>(), "sprite");
            return go;
        });
        tree.obj_leaf = Reward("leaf");
        tree.obj_gold = Reward("gold");
        Layout.Make<DayNight_Control>(tree, "DayNight_Control");
    }

    /// <summary>
    /// Makes a template named Reward_ plus the sprite name, with that sprite and an empty label as
    /// children.
    /// </summary>
    static GameObject Reward(string sprite)
    {
        return Host.Template(() =>
        {
            GameObject go = new GameObject("Reward_" + sprite);
            Layout.Make<UISprite>(go.transform, "sprite").spriteName = sprite;
            Layout.Make<UILabel>(go.transform, "label");
            return go;
        });
    }
}
