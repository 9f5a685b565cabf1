/*
 * Scrolls background mountain layers. The direction of Translate depends on whether the object is
 * flipped around Y. Small mountains loop in place by snapping back to a fixed x, while big and
 * middle ones are handed back to MountainMrg once they scroll past their limit.
 */
using UnityEngine;

public class Cell_Mountain : MonoBehaviour
{
    public bool isMove;
    public MountainMrg.TYPE type;

    [HideInInspector]
    public double moveSpeed;

    /// <summary>
    /// Limit for big and middle mountains before they are pooled.
    /// </summary>
    float min_Xpos = -1200f;
    /// <summary>
    /// Wrap limit for small mountains, which are never pooled here.
    /// </summary>
    float min_Xsmallpos = -1850f;

    public Cell_Mountain()
    {
    }

    void Start()
    {
        if (type != MountainMrg.TYPE.SMALL)
        {
            // Big and middle mountains start at local x 0, keeping their y.
            transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
        }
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
                // The y component of the quaternion is 0 when there is no rotation about Y. A 180°
                // flip makes local right point to parent left, so both branches move the mountain
                // the same way on screen. Abs makes the sign of moveSpeed irrelevant.
                if (transform.localRotation.y == 0)
                {
                    transform.Translate(Vector3.left * Mathf.Abs((float)moveSpeed) * Time.deltaTime);
                }
                else
                {
                    transform.Translate(Vector3.right * Mathf.Abs((float)moveSpeed) * Time.deltaTime);
                }

                if (type == MountainMrg.TYPE.SMALL)
                {
                    if (transform.localPosition.x <= min_Xsmallpos)
                    {
                        // Jumps from -1850 back to -109, a 1741-unit shift, so the small layer
                        // repeats endlessly.
                        transform.localPosition = new Vector3(-109, transform.localPosition.y, 0);
                    }
                }
                else
                {
                    if (transform.localPosition.x <= min_Xpos)
                    {
                        Scene_Explore.Get().mountainMrg.PushObject(gameObject, type);
                    }
                }
            }
        }
    }
}
