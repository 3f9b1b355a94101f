/*
 * A teaching button on a snack cell that plays a press animation and supplies a guide position.
 */
using DG.Tweening;
using UnityEngine;

public class SnackCellBtn : MonoBehaviour
{
    [SerializeField]
    private int _index;
    public int CellIndex => _index;

    [SerializeField]
    private Transform _btnTrans;
    private Transform _centerPos;

    private void Awake()
    {
        _centerPos = _btnTrans.GetChild(0);
    }

    public void PlayAnima(Callback onDone = null)
    {
        // Moves out to local Z 1.6 and back in two 0.5 second yoyo loops, so onDone runs after
        // about one second.
        _btnTrans.DOLocalMoveZ(1.6f, 0.5f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            if(onDone != null)
            {
                onDone();
            }
        });
    }	

    public Vector3 GetBtnTrans()
	{
        return _centerPos.position;
    }
}
