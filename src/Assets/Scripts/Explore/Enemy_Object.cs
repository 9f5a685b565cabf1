/*
 * Moves hazard objects tagged "madbird" or "paperair" left across the exploration run. A crow
 * sound plays once per trip as a bird crosses x 560. Each hazard is returned to the shared pool
 * either when it passes x -200 or when it touches the player's "Som" collider. didPlaySound is
 * reset before every return so that a reused object can play the sound again on its next trip.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using DG.Tweening;

public class Enemy_Object : MonoBehaviour
{
    public bool isMove;
    public CircleCollider2D coll;

    [HideInInspector]
    public double moveSpeed;
    [HideInInspector]
    public int damage;

    /// <summary>
    /// Local x at or below which the hazard is pooled.
    /// </summary>
    float min_Xpos = -200f;
    /// <summary>
    /// One-shot flag so the appear sound plays once per trip, not every step after crossing 560.
    /// </summary>
    bool didPlaySound;

    public Enemy_Object()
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
                // Plays as the object enters x < 560. Only "madbird" has a sound.
                if (transform.localPosition.x < 560f && !didPlaySound)
                {
                    didPlaySound = true;
                    if (gameObject.tag.Equals("madbird"))
                    {
                        AudioController.Play("se_crow_appear");
                    } 
                } 

                transform.Translate(Vector3.left * (float)moveSpeed * Time.deltaTime);
                if (transform.localPosition.x <= min_Xpos)
                {
                    ObjectPoolMrg.TYPE gb_type = ObjectPoolMrg.TYPE.NONE;
                    // Any other tag is pooled under TYPE.NONE.
                    if (gameObject.tag == "madbird")
                    {
                        gb_type = ObjectPoolMrg.TYPE.BIRD;
                    }
                    else if (gameObject.tag == "paperair")
                    {
                        gb_type = ObjectPoolMrg.TYPE.PLANE;
                    }
                    // Reset before pooling, because the same object is reused for later spawns.
                    didPlaySound = false;
                    Scene_Explore.Get().poolMrg.PushObject(gameObject, gb_type);
                }
            }
        }
        else
        {
            // Even when stopped, an object already past the edge is still sent back to the pool.
            if (transform.localPosition.x <= min_Xpos)
            {
                ObjectPoolMrg.TYPE gb_type = ObjectPoolMrg.TYPE.NONE;
                if (gameObject.tag == "madbird")
                {
                    gb_type = ObjectPoolMrg.TYPE.BIRD;
                }
                else if (gameObject.tag == "paperair")
                {
                    gb_type = ObjectPoolMrg.TYPE.PLANE;
                }
                didPlaySound = false;
                Scene_Explore.Get().poolMrg.PushObject(gameObject, gb_type);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D _coll)
    {
        if (isMove == true && _coll.gameObject.tag == "Som")
        {
            // Cleared first so further trigger events for the same contact do not push it to the
            // pool again. No damage is applied in this method.
            isMove = false;
            ObjectPoolMrg.TYPE gb_type = ObjectPoolMrg.TYPE.NONE;
            if (gameObject.tag == "madbird")
            {
                gb_type = ObjectPoolMrg.TYPE.BIRD;
            }
            else if (gameObject.tag == "paperair")
            {
                gb_type = ObjectPoolMrg.TYPE.PLANE;
            }
            didPlaySound = false;
            Scene_Explore.Get().poolMrg.PushObject(gameObject, gb_type);
        }
    }
}
