/*
 * Exposes the serialized slot transforms where group models are placed.
 */
using UnityEngine;

public class GoodsGroupGameObj : MonoBehaviour
{
    [SerializeField]
    private Transform[] _allGoodsTrans;

    public Transform[] AllGoodsTrans
    {
        get { return _allGoodsTrans; }
    }
}
