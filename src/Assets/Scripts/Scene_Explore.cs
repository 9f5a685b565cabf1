using UnityEngine;

public class Scene_Explore : Scene_Base
{
    public static Scene_Explore singleton;

    public ObjectPoolMrg poolMrg;
    public MountainMrg mountainMrg;
    public OneSomExploer mySom;
    public UILabel label_counter;
    public UISprite sprite_hp;
    public UILabel label_hp;

    public float UP_GRAVITY;
    public float GRAVITY;

    public bool isPauseGame;
    public bool isDoubleHP;
    public bool isResume;
    public bool isMagnet;
    public long goldCount;
    public long leafCount;
    public double result_distance;

    public static Scene_Explore Get()
    {
        return singleton;
    }

    public override void Awake()
    {
        singleton = this;
        base.Awake();
    }

    public void GenerateStepBricks()
    {
    }

    public void ShowScoreBoard()
    {
    }
}
