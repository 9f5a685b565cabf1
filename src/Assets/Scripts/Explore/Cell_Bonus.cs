/*
 * Drives one collectible pickup in the exploration run. Each physics step it slides left by
 * moveSpeed and, once past the left edge, goes back to the shared object pool according to its
 * tag. When the player's "Som" collider touches it, the pickup flies to the player's position,
 * grants a reward chosen by tag (gold, leaf, healing, or a new basket entry), then returns to the
 * pool. Pause state, counters, the player object and the pool are all reached through the
 * Scene_Explore and GameManager singletons.
 */
using DG.Tweening;
using UnityEngine;

public class Cell_Bonus : MonoBehaviour
{
    /// <summary>
    /// Gates both scrolling and pickup. It is cleared on first contact, so a second trigger during
    /// the fly-in tween cannot grant the reward twice.
    /// </summary>
    public bool isMove;
    public CircleCollider2D coll;
    public UISprite sprite_bonus;

    [HideInInspector]
    public double moveSpeed;

    /// <summary>
    /// Level stored by SetSomLevel. It is read only when a "bonus_som" pickup is collected, to
    /// build the new basket entry.
    /// </summary>
    int som_level;

    /// <summary>
    /// Local x at or below which the pickup counts as off screen and is pooled.
    /// </summary>
    float min_Xpos = -100f;

    public Cell_Bonus()
    {
    }

    void Start()
    {
    }

    void FixedUpdate()
    {
        if (Scene_Explore.Get().isPauseGame)
        {
            return;
        }

        if (isMove == true)
        {
            if (Scene_Explore.Get().enabled == true)
            {
                // Speed is in units per second. Inside FixedUpdate, Time.deltaTime is the fixed
                // step, so movement does not depend on frame rate.
                transform.Translate(Vector3.left * (float)moveSpeed * Time.deltaTime);
                if (transform.localPosition.x <= min_Xpos)
                {
                    //오브젝트 풀로... 다시 돌려준다. 
                    ObjectPoolMrg.TYPE gb_type = ObjectPoolMrg.TYPE.NONE;
                    // Tag picks the pool bucket. Any other tag is pushed with TYPE.NONE.
                    if (CompareTag("Coin"))
                    {
                        gb_type = ObjectPoolMrg.TYPE.COIN;
                    }
                    else if (CompareTag("Leaf"))
                    {
                        gb_type = ObjectPoolMrg.TYPE.LEAF;
                    }
                    else if (CompareTag("Heart"))
                    {
                        gb_type = ObjectPoolMrg.TYPE.HEART;
                    }
                    else if (CompareTag("bonus_som"))
                    {
                        gb_type = ObjectPoolMrg.TYPE.SOM;
                    }
                    Scene_Explore.Get().poolMrg.PushObject(gameObject, gb_type);
                }
            }
        }
    }

    public void SetSomLevel(int _level)
    {
        som_level = _level;
        // The sprite name is the level number as text, so level 3 shows sprite "3".
        // MakePixelPerfect sets native size, and the 0.6 scale then shrinks it.
        sprite_bonus.spriteName = _level.ToString();
        sprite_bonus.MakePixelPerfect();
        transform.localScale = Vector3.one * 0.6f;
    }

    void OnTriggerEnter2D(Collider2D _coll)
    {
        if (isMove == true && _coll.gameObject.tag == "Som")
        {
            isMove = false;
            // The target is the player's local position at contact time, reached in 0.15 s. The
            // reward is only applied when this tween completes.
            Tweener t = transform.DOLocalMove(Scene_Explore.Get().mySom.transform.localPosition, 0.15f);
            t.OnComplete(() =>
            {
                ObjectPoolMrg.TYPE gb_type = ObjectPoolMrg.TYPE.NONE;
                if (gameObject.tag == "Coin")
                {
                    gb_type = ObjectPoolMrg.TYPE.COIN;
                    GameManager.Get().tplayer.AddGold(1);
                    Scene_Explore.Get().goldCount++;
                    AudioController.Play("se_gold_farming");
 
                }
                else if (gameObject.tag == "Leaf")
                {
                    gb_type = ObjectPoolMrg.TYPE.LEAF;
                    GameManager.Get().tplayer.AddLeaf(1);
                    Scene_Explore.Get().leafCount++;
                    AudioController.Play("se_leaf");
                }
                else if (gameObject.tag == "Heart")
                {
                    AudioController.Play("se_heart");
                    // Heals 14% of GetSomHP (28% while isDoubleHP), scaled by 1 + plusHeart. For
                    // example, HP 100 with plusHeart 0.5 and no double gives 14 × 1.5 = 21.
                    float offesetHp = (Scene_Explore.Get().isDoubleHP ? Scene_Explore.Get().mySom.GetSomHP() * 0.28f : Scene_Explore.Get().mySom.GetSomHP() * 0.14f) * (1 + Scene_Explore.Get().plusHeart);
                    Scene_Explore.Get().mySom.AddHP(offesetHp);
                    gb_type = ObjectPoolMrg.TYPE.HEART;
 
                }
                else if (gameObject.tag == "bonus_som")
                {
                    gb_type = ObjectPoolMrg.TYPE.SOM;
                    AudioController.Play("se_som_farming");
                    OneBasketSom tmp = new OneBasketSom();
                    // Creates a working entry at the stored som_level and appends it to the
                    // player's saved basket list.
                    tmp.MakeBasketSom(som_level, OneBasketSom.STATE.WORKING, true);
                    GameManager.Get().tplayer.BasketSom.Add(tmp);
                } 

                // Runs for every tag after the reward, so the pickup is always recycled once
                // collected.
                Scene_Explore.Get().poolMrg.PushObject(gameObject, gb_type);
            });
        }
    }
}
