using System;
using UnityEngine;

public class CUIListView : MonoBehaviour
{
    public GameObject m_scItemList;

    public Action<int, GameObject> OnUpdateItem;
    public Func<int> OnGetItemCount;

    public void Init()
    {
    }

    public void Refresh()
    {
    }

    public void Reset()
    {
    }

    public void SetFocus(int _index)
    {
    }
}
