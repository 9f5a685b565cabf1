/*
 * Empty component whose Start and Update have no body.
 */
using UnityEngine;

public class Popup_Adventure_Select : MonoBehaviour
{
    
	void Start ()
    {
	    
	}
	
	void Update ()
    {
	    
	}
}
