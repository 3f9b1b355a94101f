/*
 * Cell-collider control for the clothes shelf, working on the anchor array inherited from
 * ShelvesMotion.
 */
using UnityEngine;

public class ClothesShelvesMotion : ShelvesMotion
{
    public void SetCellCollider(float val)
    {
        // Enables the collider of each anchor whose world x is at or below val and disables the
        // rest. With val 0, an anchor at x -1 gets a collider and one at x 2 does not.
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            _shelvesAnchorTrans[i].SetCollider(_shelvesAnchorTrans[i].transform.position.x <= val);
        }
    }

    public void RemoveCellCollider(int index)
    {
        // Indexes past the end are ignored.
        if (index >= _shelvesAnchorTrans.Length)
        {
            return;
        }
        if(_shelvesAnchorTrans[index] != null)
        {
            GameObject.Destroy(_shelvesAnchorTrans[index].GetComponent<Collider>());
        }
    }
}
