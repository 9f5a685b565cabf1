/*
 * Keeps FIFO pools of mountain objects by size for the exploration background. PopObject removes
 * the first object of the requested size, marks it moving, stamps its type and returns it, or
 * returns null when that pool is empty. PushObject reparents an object under the manager, resets
 * its position, stops it and appends it to the matching pool. Cell_Mountain calls PushObject when
 * a big or middle mountain scrolls off.
 */
using System.Collections.Generic;
using UnityEngine;

public class MountainMrg : MonoBehaviour
{
    /// <summary>
    /// Size key for both pools and Cell_Mountain.type. NONE selects no pool on push.
    /// </summary>
    public enum TYPE
    {
        NONE = 0,
        BIG = 1,
        MIDDLE = 2,
        SMALL = 3,
    }
    
    public GameObject bottom_setA_0;
    public GameObject bottom_setA_1;
    public GameObject bottom_setB_0;
    public GameObject bottom_setB_1;
    
    public List< GameObject > pool_big = new List< GameObject >();
    public List< GameObject > pool_middle = new List< GameObject >();
    public List< GameObject > pool_small = new List< GameObject >();
    
    void Start()
    {
        // Fixes the manager at local (654, 0, 0). Pooled objects are placed relative to this.
        transform.localPosition = new Vector3( 654, 0, 0 );
    }
    
    void Update()
    {
    }
    
    public GameObject PopObject( TYPE _type )
    {
        GameObject tmp;
        // Any value other than BIG or MIDDLE, including NONE, takes from the small pool.
        if( _type == TYPE.BIG )
        {
            if( pool_big.Count == 0 )
            {
                return null;
            }
            
            // Takes index 0 and appends on push, so the oldest returned mountain is reused first.
            tmp = pool_big[ 0 ];
            tmp.GetComponent< Cell_Mountain >().isMove = true;
			// The type is stamped on each pop, so Cell_Mountain's wrap or pool choice follows the
			// pool the object came from.
			tmp.GetComponent< Cell_Mountain >().type = TYPE.BIG;
            pool_big.RemoveAt( 0 );
        }
        else if( _type == TYPE.MIDDLE )
        {
             if( pool_middle.Count == 0 )
            {
                return null;
            }
            
            tmp = pool_middle[ 0 ];
            tmp.GetComponent< Cell_Mountain >().isMove = true;
			tmp.GetComponent< Cell_Mountain >().type = TYPE.MIDDLE;
            pool_middle.RemoveAt( 0 );
        }
        else
        {
            if( pool_small.Count == 0 )
            {
                return null;
            }
            
            tmp = pool_small[ 0 ];
            tmp.GetComponent< Cell_Mountain >().isMove = true;
            tmp.GetComponent< Cell_Mountain >().type = TYPE.SMALL;
            pool_small.RemoveAt( 0 );
        }
        
        return tmp;
    }
    
    public void PushObject( GameObject _obj, TYPE _type )
    {
        _obj.transform.parent = transform;
        // The y comes from the manager's own localPosition.y, which is 0 after Start, not from the
        // object.
        _obj.transform.localPosition = new Vector3( 0, transform.localPosition.y, 0 );
        // With TYPE.NONE, the object is reparented and placed but keeps its isMove value and joins
        // no pool.
        if( _type == TYPE.BIG )
        {
            _obj.GetComponent< Cell_Mountain >().isMove = false;
        }
        else if( _type == TYPE.MIDDLE )
        {
            _obj.GetComponent< Cell_Mountain >().isMove = false;
        }
        else if( _type == TYPE.SMALL )
        {
            _obj.GetComponent< Cell_Mountain >().isMove = false;
        }
        
        if( _type == TYPE.BIG )
        {
            pool_big.Add( _obj );
        }
        else if( _type == TYPE.MIDDLE )
        {
            pool_middle.Add( _obj );
        }
        else if( _type == TYPE.SMALL )
        {
            pool_small.Add( _obj );
        }
    }
}
