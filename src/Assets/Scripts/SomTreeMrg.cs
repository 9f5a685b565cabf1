/*
 * Grows soms on the tree. FixedUpdate adds one every MAKESOM seconds while the tree is not full,
 * AddSom fills the first active empty cell and sets Scene_Tree's isFullTree, and GetValue reads
 * the shop table.
 */
using System;
using UnityEngine;

public class SomTreeMrg : MonoBehaviour
{
    public Cell_SOM[] cells;

    float deltaTime = 0f;

    void FixedUpdate()
    {
        if (Scene_Tree.Get().isFullTree)
        {
            deltaTime = 0f;
            return;
        }

        deltaTime += Time.deltaTime;
        if (deltaTime >= GetValue("MAKESOM", GameManager.Get().tplayer.makesom))
        {
            deltaTime = 0f;
            AddSom(true);
        }
    }

    public static float GetValue(string _key, int _level)
    {
        // The table must have a row for this key and level, since Find returns null otherwise and
        // .VALUE throws.
        return GameManager.Get().shopInfo.Find(obj => obj.KEY == _key && obj.LEVEL == _level).VALUE;
    }

    Cell_SOM FindEmptyCell()
    {
        return Array.Find(cells, cell => cell.gameObject.activeSelf && !cell.sprite_som.gameObject.activeSelf);
    }

    public void AddSom(bool _isAdd)
    {
        Cell_SOM cell = FindEmptyCell();
        if (cell != null)
        {
            cell.MakeSom(_isAdd);
            if (_isAdd)
            {
                GameManager.Get().tplayer.treeSomCount++;
            }
        }
        Scene_Tree.Get().isFullTree = FindEmptyCell() == null;
    }
}
