using UnityEngine;

/// <summary>
/// 零食货架的单个cell
/// </summary>
public class SnackShelfCell : MonoBehaviour
{
    //order from left to right
    [SerializeField]
    private int _index;
    public int Index => _index;

    //snack cover
    [SerializeField]
    private SnackCover _cover;
    public SnackCover Cover => _cover;

    //cover teaching btn
    [SerializeField]
    private SnackCellBtn _btn;
    public SnackCellBtn Btn => _btn;

    //grounding anchors
    [SerializeField]
    private Transform _groundingPos;
    public Transform GroundingPos => _groundingPos;

    //grounding goods anchor
    [SerializeField]
    private Transform _groundingGoodsPos;
    public Transform GroundingGoodsPos => _groundingGoodsPos;

    public BuyBag Jar;
    public void PutJarIn(BuyBag jar)
	{
        Jar = jar;
        jar.SetPos(_buyBagPos);
    }

    //pos to pick bag
    [SerializeField]
    private Transform _buyBagPos;

    //pos to buy goods
    [SerializeField]
    private Transform _buyGoodsPos;

    public Transform BuyGoodsPos => _buyGoodsPos;
}
