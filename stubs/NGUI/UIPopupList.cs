// Stand-in for NGUI's UIPopupList (the real plug-in is not available): holds the chosen value.
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public string value;
}
