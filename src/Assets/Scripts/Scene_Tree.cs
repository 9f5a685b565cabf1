using UnityEngine;

public class Scene_Tree : Scene_Base
{
    public static Scene_Tree singleton;

    public SomTreeMrg somTreeMrg;
    public GameObject obj_basket;
    public GameObject obj_oneSom;
    public GameObject obj_anchor;
    public GameObject obj_leaf;
    public GameObject obj_gold;
    public UISprite sprite_som_1st;
    public UISprite sprite_som_2nd;
    public UISprite sprite_som_3rd;

    public int current_som;
    public bool isFullTree;
    public bool isApplyNutrient;
    public bool isApplyNutrientX4;

    public static Scene_Tree Get()
    {
        return singleton;
    }

    public override void Awake()
    {
        singleton = this;
        base.Awake();
    }

    public void UpGradeTree()
    {
    }
}
