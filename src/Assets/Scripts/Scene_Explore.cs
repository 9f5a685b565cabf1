/*
 * Runs one adventure run. Awake loads the level table and activates the chosen som with downward
 * gravity. Update first counts down, then each frame adds distance, steps up a level, and spawns
 * mountains, bird waves and planes from the pools. GenerateStepBricks lays the next brick with one
 * bonus beside it, and Pop, Bonus and Enemy place pooled objects and give them speed and damage.
 * isPauseGame makes Update return early, while ShowScoreBoard disables the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scene_Explore : Scene_Base
{
    public static Scene_Explore singleton;

    public ObjectPoolMrg poolMrg;
    public MountainMrg mountainMrg;
    public Exploer_SomPool somPool;
    public OneSomExploer mySom;
    public Popup_Pause popupPause;
    public Popup_StartItem popupStartItem;
    public Popup_ScoreBoard popupScoreBoard;
    public UILabel label_counter;
    public UILabel label_distance;
    public UISprite sprite_hp;
    public UILabel label_hp;

    public float UP_GRAVITY = 400f;
    public float GRAVITY = 10f;

    public bool isPauseGame;
    public bool isDoubleHP;
    public bool isResume;
    public bool isMagnet;
    public long goldCount;
    public long leafCount;
    public double result_distance;
    public float plusHeart;

    List<Adventure_level> levels;
    Adventure_level level;
    /// <summary>
    /// Countdown seconds before the run. The label shows the ceiling, so 4.2 reads 5.
    /// </summary>
    float counter = 5f;
    float planeTime;
    float mountainTime;
    double nextCrow;
    GameObject lastBrick;

    public static Scene_Explore Get()
    {
        return singleton;
    }

    public override void Awake()
    {
        singleton = this;
        base.Awake();
        levels = GameManager.Get().adventureLevel;
        // The list must hold at least one level. A level numbered n is expected at index n-1,
        // because the step up reads levels[level.LEVEL].
        level = levels[0];
        nextCrow = level.CE_DISTANCE;
        plusHeart = SomTreeMrg.GetValue("PLUSHEART", GameManager.Get().tplayer.plusheart);

        // somInfo must contain a som whose ID equals exploer_charID, since info is used without a
        // null check.
        Som_info info = GameManager.Get().somInfo.Find(obj => obj.ID == GameManager.Get().exploer_charID);
        mySom = somPool.GetReadySom(info.INDEX).GetComponent<OneSomExploer>();
        mySom.gameObject.SetActive(true);
        mySom.MakeBasketSom(info.ID);
        mySom.gravity = new Vector3(0f, -GRAVITY, 0f);
    }

    void Start()
    {
        popupStartItem.PrePareProduct();
    }

    void Update()
    {
        if (isPauseGame)
        {
            return;
        }

        // While the countdown shows, every active pooled object with a 2D collider is switched off
        // each frame. The return below keeps distance and spawning from starting.
        if (label_counter.gameObject.activeSelf)
        {
            foreach (Collider2D idle in poolMrg.GetComponentsInChildren<Collider2D>())
            {
                idle.gameObject.SetActive(false);
            }
            counter -= Time.deltaTime;
            label_counter.text = Mathf.CeilToInt(counter).ToString();
            // At zero: hide the counter, close the start-item offer, send a small mountain at a
            // tenth of the level speed and lay three bricks.
            if (counter <= 0f)
            {
                label_counter.gameObject.SetActive(false);
                popupStartItem.CloseProduct();
                mountainMrg.PopObject(MountainMrg.TYPE.SMALL).GetComponent<Cell_Mountain>().moveSpeed = level.SPEED * 0.1f;
                for (int i = 0; i < 3; i++)
                {
                    GenerateStepBricks();
                }
            }
            return;
        }

        // Distance grows by a tenth of SPEED per second. SPEED 100 at 60 frames per second adds
        // about 0.17 per frame, or 10 m per second.
        result_distance += level.SPEED * Time.deltaTime * 0.1f;
        label_distance.text = string.Format("{0:0.0}m", result_distance);
        if (result_distance >= level.LEVELUP_DISTANCE && level.LEVEL < levels.Count)
        {
            level = levels[level.LEVEL];
        }

        mountainTime -= Time.deltaTime;
        if (mountainTime <= 0f)
        {
            mountainTime = 3f;
            bool big = Random.Range(0, 2) == 0;
            GameObject mountain = mountainMrg.PopObject(big ? MountainMrg.TYPE.BIG : MountainMrg.TYPE.MIDDLE);
            if (mountain != null)
            {
                mountain.GetComponent<Cell_Mountain>().moveSpeed = level.SPEED * (big ? 0.3f : 0.5f);
            }
        }

        if (result_distance >= nextCrow)
        {
            nextCrow += level.CE_DISTANCE;
            int roll = Random.Range(0, 100);
            // roll 0-99 is checked against cumulative percents. With CE_EASY 50 and CE_MIDDLE 30,
            // 0-49 gives one bird, 50-79 two and 80-99 three, spaced 80 apart from x 640.
            int count = roll < level.CE_EASY ? 1 : roll < level.CE_EASY + level.CE_MIDDLE ? 2 : 3;
            for (int i = 0; i < count; i++)
            {
                Enemy(ObjectPoolMrg.TYPE.BIRD, 640f + i * 80f, Random.Range(150f, 850f), level.SPEED * 1.5f, level.CE_DAMAGE);
            }
        }

        planeTime += Time.deltaTime;
        if (planeTime >= level.LE_TIME)
        {
            planeTime = 0f;
            // Every LE_TIME seconds a LE_CHANCE percent roll may send a plane at the som's current
            // height.
            if (Random.Range(0, 100) < level.LE_CHANCE)
            {
                Enemy(ObjectPoolMrg.TYPE.PLANE, 640f, mySom.transform.localPosition.y, level.LE_SPEED, level.LE_DAMAGE);
            }
        }

        if (isMagnet)
        {
            foreach (Cell_Bonus bonus in poolMrg.GetComponentsInChildren<Cell_Bonus>())
            {
                if (bonus.isMove && Vector3.Distance(bonus.transform.position, mySom.transform.position) < 300f)
                {
                    bonus.transform.position = Vector3.Lerp(bonus.transform.position, mySom.transform.position, 0.1f);
                }
            }
        }
    }

    public void GenerateStepBricks()
    {
        // The new brick goes RANGE past the last brick's current x, but never nearer than the
        // spawn edge at 640.
        float x = lastBrick == null ? 640f : Mathf.Max(640f, lastBrick.transform.localPosition.x + level.RANGE);
        int roll = Random.Range(0, 100);
        // Height by roll: under B_EASY gives 200, under B_EASY+B_MIDDLE gives 350, else 500. The
        // brick then either hangs from the top (its top at 960) or stands on the bottom (its
        // bottom at 0).
        int height = roll < level.B_EASY ? 200 : roll < level.B_EASY + level.B_MIDDLE ? 350 : 500;
        GameObject brick = Pop(ObjectPoolMrg.TYPE.BRICK, x, Random.Range(0, 2) == 0 ? 960f - height * 0.5f : height * 0.5f);
        UISprite sprite = brick.GetComponent<UISprite>();
        sprite.height = height;
        brick.GetComponent<BoxCollider2D>().size = new Vector2(sprite.width, height);
        Cell_Brick cell = brick.GetComponent<Cell_Brick>();
        cell.isMove = true;
        cell.moveSpeed = level.SPEED;
        cell.damage = level.B_DAMAGE;
        lastBrick = brick;

        PlayerState player = GameManager.Get().tplayer;
        // These are cumulative thresholds, with shop values taken as fractions. P_HEART 5 plus
        // 0.02 gives heart 7, and P_LEAF 10 plus 0.03 makes leaf 20. A roll of 20 up to 22 then
        // gives a som, and 22 or more gives three coins 50 apart.
        float heart = level.P_HEART + SomTreeMrg.GetValue("HEARTPROBABILITY", player.heartprobability) * 100f;
        float leaf = heart + level.P_LEAF + SomTreeMrg.GetValue("LEAFPROBABILITY", player.leafprobability) * 100f;
        float chance = Random.Range(0f, 100f);
        float y = Random.Range(150f, 810f);
        // The bonus sits half a RANGE past the brick, in the gap before the next one.
        x += level.RANGE * 0.5f;
        if (chance < heart)
        {
            Bonus(ObjectPoolMrg.TYPE.HEART, x, y);
        }
        else if (chance < leaf)
        {
            Bonus(ObjectPoolMrg.TYPE.LEAF, x, y);
        }
        else if (chance < leaf + 2f)
        {
            // Random.Range's int upper bound is exclusive, so the level runs from 1 to char_value.
            Bonus(ObjectPoolMrg.TYPE.SOM, x, y).SetSomLevel(Random.Range(1, mySom.char_value + 1));
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                Bonus(ObjectPoolMrg.TYPE.COIN, x + i * 50f, y);
            }
        }
    }

    GameObject Pop(ObjectPoolMrg.TYPE type, float x, float y)
    {
        GameObject go = poolMrg.PopObject(type);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    Cell_Bonus Bonus(ObjectPoolMrg.TYPE type, float x, float y)
    {
        Cell_Bonus bonus = Pop(type, x, y).GetComponent<Cell_Bonus>();
        bonus.isMove = true;
        bonus.moveSpeed = level.SPEED;
        return bonus;
    }

    void Enemy(ObjectPoolMrg.TYPE type, float x, float y, float speed, int damage)
    {
        Enemy_Object enemy = Pop(type, x, y).GetComponent<Enemy_Object>();
        enemy.isMove = true;
        enemy.moveSpeed = speed;
        enemy.damage = damage;
    }

    public void ShowPause()
    {
        AudioController.Play("se_base_btn");
        isPauseGame = true;
        popupPause.gameObject.SetActive(true);
        popupPause.ShowPopupPause();
    }

    public void ResumeGame()
    {
        AudioController.Play("se_base_btn");
        isPauseGame = false;
        popupPause.gameObject.SetActive(false);
    }

    public void ShowScoreBoard()
    {
        // Disabling the component stops Update altogether, unlike pause, which only returns early.
        enabled = false;
        popupPause.gameObject.SetActive(false);
        popupScoreBoard.gameObject.SetActive(true);
        popupScoreBoard.OnScoreBoard();
    }
}
