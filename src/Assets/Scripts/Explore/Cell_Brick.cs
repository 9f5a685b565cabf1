/*
 * Moves one brick left each physics step. When the brick passes the left edge, it asks
 * Scene_Explore to generate the next step of bricks and then returns itself to the pool under
 * TYPE.BRICK.
 */
using UnityEngine;

public class Cell_Brick : MonoBehaviour
{
    public bool isMove;

    [HideInInspector]
    public double moveSpeed;
    [HideInInspector]
    public int damage;

    float min_Xpos = -100f;

    public Cell_Brick()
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
                transform.Translate(Vector3.left * (float)moveSpeed * Time.deltaTime);
                if (transform.localPosition.x <= min_Xpos)
                {
                    // Generation is triggered by a brick leaving the screen, so the supply of
                    // bricks is refilled as old ones are recycled.
                    Scene_Explore.Get().GenerateStepBricks();
                    Scene_Explore.Get().poolMrg.PushObject(gameObject, ObjectPoolMrg.TYPE.BRICK);
                }
            }
        }
    }
}
