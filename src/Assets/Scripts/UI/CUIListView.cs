/*
 * Init clones the rows. Refresh then binds row i to item first+i through OnUpdateItem and hides
 * rows past OnGetItemCount, and SetFocus and Scroll move first and refresh.
 */
using System;
using UnityEngine;

// A window of m_nRowCount rows, cloned from the row template (the first child of m_scItemList), that scrolls over the items.
public class CUIListView : MonoBehaviour
{
    public GameObject m_scItemList;
    public int m_nRowCount = 5;

    public Action<int, GameObject> OnUpdateItem;
    public Func<int> OnGetItemCount;

    private GameObject[] rows = new GameObject[0];
    private int first;

    public void Init()
    {
        GameObject item = m_scItemList.transform.GetChild(0).gameObject;
        rows = new GameObject[m_nRowCount];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = Instantiate(item);
            rows[i].name = "row" + i;
            rows[i].transform.parent = m_scItemList.transform;
        }
    }

    public void Refresh()
    {
        // Before Init, rows is empty and nothing is drawn.
        for (int i = 0; i < rows.Length; i++)
        {
            bool used = first + i < OnGetItemCount();
            rows[i].SetActive(used);
            if (used)
            {
                OnUpdateItem(first + i, rows[i]);
            }
        }
    }

    public void Reset()
    {
        first = 0;
        Refresh();
    }

    public void SetFocus(int _index)
    {
        // first is clamped so the last row stays filled. With 12 items and 5 rows, SetFocus(10)
        // gives first 7 and rows 7 to 11, while fewer items than rows keep first at 0.
        first = Mathf.Max(0, Mathf.Min(_index, OnGetItemCount() - rows.Length));
        Refresh();
    }

    public void Scroll(int _rows)
    {
        SetFocus(first + _rows);
    }
}
