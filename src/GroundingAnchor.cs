/*
 * Scene marker that records which goods name a grounding spot is tied to and whether the spot is
 * still free, starting as free.
 */
using UnityEngine;

public class GroundingAnchor : MonoBehaviour
{
    public string GoodsName
    {
        get;
        set;
    }

    public bool IsEmpty = true;
}
