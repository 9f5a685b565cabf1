/*
 * Runs the tree scene. Start rebuilds the tree from the player's saved soms, grows extra ones for
 * the time kept in treeSceneTime, and replays time spent away once. FixedUpdate refreshes the
 * wallet labels, basket fill icons and nutrient flags and counts basketSceneTime. SomTreeMrg does
 * the growing and keeps isFullTree.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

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
    public UILabel label_gold;
    public UILabel label_leaf;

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

    void Start()
    {
        PlayerState player = GameManager.Get().tplayer;
        CheckNutrient();
        current_som = player.BasketSom.Count;
        UpGradeTree();

        // AddSom(false) fills cells without raising treeSomCount, so restoring the saved soms does
        // not count them twice.
        for (int i = 0; i < player.treeSomCount; i++)
        {
            somTreeMrg.AddSom(false);
        }

        // soms grown while the player was in the basket
        int treeSom = (int)SomTreeMrg.GetValue("TREELEVEL", player.treelevel);
        // One som grows per MAKESOM seconds, capped by free places. 95 s at 30 s each gives 3, but
        // with TREELEVEL 5 and 4 soms already on the tree only 1 is added. The time is then reset
        // so it is not granted again.
        int newSom = Mathf.Min((int)(GameManager.Get().treeSceneTime / SomTreeMrg.GetValue("MAKESOM", player.makesom)), treeSom - player.treeSomCount);
        for (int i = 0; i < newSom; i++)
        {
            somTreeMrg.AddSom(true);
        }
        GameManager.Get().treeSceneTime = 0f;

        // the time away since the app was last left, once after the intro
        if (GameManager.Get().isreservedPoop)
        {
            GameManager.Get().isreservedPoop = false;
            OnApplicationFocus(true);
        }
    }

    void FixedUpdate()
    {
        PlayerState player = GameManager.Get().tplayer;
        CheckNutrient();
        GameManager.Get().basketSceneTime += Time.deltaTime;

        label_gold.text = Utility.BeautyMoney(player.MyGold, false);
        label_leaf.text = Utility.BeautyMoney(player.MyLeaf, false);

        // Fill fraction: 3 of 6 gives 0.5 and shows the first two sprites, and a full basket shows
        // all three.
        float percent = current_som / (float)player.GetMaxBasketCapacity;
        Utility.SetActive(sprite_som_1st, percent > 0);
        Utility.SetActive(sprite_som_2nd, percent >= 0.5f);
        Utility.SetActive(sprite_som_3rd, percent >= 1);

        if (player.tutorial == 0 && player.totalmadesom > 0)
        {
            player.tutorial = 1;
            player.SaveGameInfo();
        }
    }

    void CheckNutrient()
    {
        DateTime now = UnbiasedTime.Instance.Now().ToLocalTime();
        // The stored times are tick counts. Each boost stays on for 10 minutes after its stored
        // time.
        isApplyNutrient = (now - new DateTime(long.Parse(GameManager.Get().lastNutrientTime))).TotalMinutes < 10;
        isApplyNutrientX4 = (now - new DateTime(long.Parse(GameManager.Get().lastNutrientX4Time))).TotalMinutes < 10;
    }

    public void UpGradeTree()
    {
        int treeSom = (int)SomTreeMrg.GetValue("TREELEVEL", GameManager.Get().tplayer.treelevel);
        for (int i = 0; i < somTreeMrg.cells.Length; i++)
        {
            somTreeMrg.cells[i].gameObject.SetActive(i < treeSom);
        }
        // Cleared so growing resumes; the next AddSom sets it again from the cells now active.
        isFullTree = false;
    }

    public void GoToBasket()
    {
        AudioController.Play("se_base_btn");
        SavePlayerData();
        SceneManager.LoadScene("Scene_Basket");
    }
}
