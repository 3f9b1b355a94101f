/*
 * Drives one seafood good in the pond. It swims between random points inside a set rectangle, gets
 * parented to a net and parked at a catch point when caught, then jumps back into the water and
 * can flash its heart twice. MoveWithNet must run before ResetParent and JumpToWater, because it
 * records the parent and the height they restore. BeGroup caches the Animator that MoveWithNet and
 * BeginMove switch off and on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SeafoodMotion : GoodsMotion
{
    #region 成员变量
    [SerializeField] private Transform _heart;

    private Animator _anim;
    private Transform _initParent;
    private float _initY;

    /// <summary>
    /// These are the bounds for random targets. Normally X is drawn between _front and _back and Z
    /// between _right and _left, and inside show swaps the two axes.
    /// </summary>
    [SerializeField] private float _left;
    [SerializeField] private float _right;
    [SerializeField] private float _front;
    [SerializeField] private float _back;
    [SerializeField] private bool _canMove;

    private bool _insideShow;

    private List<GameObject> _staleEffect;//水蒸汽特效
    #endregion

    public float Speed { get; set; }

    #region 唯一接口函数
    protected override void Awake()
    {
        base.Awake();
        // At 0.5 units per second, a 3-unit swim takes 6 seconds.
        Speed = 0.5f;
        _insideShow = false;

        _collider.enabled = true;
    }

    public override void BeSingle(Transform parentTrans = null, int meshIndex = -1)
    {
        base.BeSingle(parentTrans, meshIndex);
        _staleEffect = new List<GameObject>();
        for (int i = 0; i < _meshList.Count; i++)
        {
            // Inactive particle systems are found too. A mesh without one adds nothing, so this
            // list can be shorter than the mesh list.
            var ps = _meshList[i].GetComponentInChildren<ParticleSystem>(true);
            if (ps != null) _staleEffect.Add(ps.gameObject);
        }
    }

    public override void BeGroup()
    {
        base.BeGroup();
        _anim = GetComponentInChildren<Animator>();
        _staleEffect = new List<GameObject>();
        for (int i = 0; i < _meshList.Count; i++)
        {
            var ps = _meshList[i].GetComponentInChildren<ParticleSystem>(true);
            if (ps != null) _staleEffect.Add(ps.gameObject);
        }
    }

    public override void BeDirty(int count = -1, Material mat = null)
    {
        base.BeDirty(count, mat);

        // Nothing lights up when there are no effects or when count asks for more than exist. A
        // count of 0 or -1 means all of them, and effects only turn on when a material is passed.
        if (_staleEffect == null || count > _staleEffect.Count || _staleEffect.Count <= 0) return;
        int tempCount = count <= 0 ? _staleEffect.Count : count;
        if (mat != null)
        {
            for (int i = 0; i < tempCount; i++) _staleEffect[i].SetActive(true);
        }
    }

    public override void SetInsideShow(bool beGray)
    {
        base.SetInsideShow(beGray);
        _insideShow = true;
    }
    #endregion

    #region 功能函数
    public void SetMoveBoundary(float left, float right, float front, float back)
    {
        _left = left;
        _right = right;
        _front = front;
        _back = back;
    }

    public void MoveWithNet(NetMotion net, string goodsName, EGOODSSTATE state)
    {
        // Stopping the animator and every tween halts swimming, so the net alone moves the fish
        // from here on.
        _anim.enabled = false;
        transform.DOKill();

        // The parent is saved for ResetParent, and the height for the landing in JumpToWater.
        _initParent = transform.parent;
        _initY = transform.position.y;
        transform.SetParent(net.transform);

        // A discarded fish or shrimp goes to the turned catch point, any shell goes to the shell
        // point, and everything else goes to CatchPos.
        if (goodsName.Contains("fish") || goodsName.Contains("shrimp"))
        {
            if (state == EGOODSSTATE.Discard)
            {
                transform.position = net.CatchPosTurn;
                return;
            }
        }
        if (goodsName.Contains("shell"))
        {
            transform.position = net.CatchShellPos;
            return;
        }
        transform.position = net.CatchPos;
    }

    public void ResetParent()
    {
        transform.SetParent(_initParent);
    }

    public void ShowDeathAngle()
    {
        // Each call turns the body a further 90 degrees on Z, so repeated calls keep adding.
        transform.localEulerAngles -= new Vector3(0, 0, 90);
    }

    public void JumpToWater(Vector3 targetPos, Callback animOver)
    {
        // The landing keeps the water height recorded when the net took the fish.
        targetPos.y = _initY;
        // Without free movement, the landing point is drawn again inside the bounds, and the given
        // X and Z are ignored.
        if (!_canMove)
        {
            float newX = Random.Range(_front, _back);
            float newZ = Random.Range(_right, _left);
            targetPos = new Vector3(newX, targetPos.y, newZ);
        }
        var scale = transform.localScale * 1.3f;
        // The body grows by 30% over 0.9s while making one 1.8-high jump that lasts 1s, and
        // animOver runs when the jump ends.
        transform.DOScale(scale, 0.9f).SetEase(Ease.Linear);

        Debug.Log("目标位置：" + targetPos);
        transform.DOJump(targetPos, 1.8f, 1, 1).SetEase(Ease.Linear).OnComplete(() =>
        {
            Debug.Log("实际位置：" + this.transform.position);
            animOver();
        });
    }

    public void BeginMove()
    {
        _anim.enabled = true;
        // Killing the tweens first keeps only one swim chain alive.
        transform.DOKill();
        if (_canMove) MoveToRandomPoint();
    }
    private void MoveToRandomPoint()
    {
        float newX;
        float newZ;
        // Inside show swaps which bounds feed X and which feed Z.
        if (_insideShow)
        {
            newX = Random.Range(_right, _left);
            newZ = Random.Range(_front, _back);
        }
        else
        {
            newX = Random.Range(_front, _back);
            newZ = Random.Range(_right, _left);
        }
        Vector3 randomPoint = new Vector3(newX, transform.position.y, newZ);
        transform.LookAt(randomPoint);
        // The heart's world rotation is set again after LookAt has turned the body.
        _heart.transform.eulerAngles = new Vector3(0, 90, 0);
        // Duration is distance divided by Speed, so the speed stays constant. OnComplete picks the
        // next point, so the fish keeps swimming until its tweens are killed.
        float timeSpeed = Vector3.Distance(randomPoint, transform.position) / this.Speed;
        transform.DOMove(randomPoint, timeSpeed).SetEase(Ease.Linear).OnComplete(MoveToRandomPoint);
    }

    public bool ShowHeart()
    {
        if (_heart != null)
        {
            StartCoroutine(ShowHeartTwice());
            return true;
        }
        return false;
    }

    private IEnumerator ShowHeartTwice()
    {
        // The heart shows for 0.8s, hides for 0.25s, then shows for 0.8s again, about 1.85s in
        // all.
        float timeSpeed = 0.8f;
        float targetTime = 0.25f;
        WaitForSeconds wfs = new WaitForSeconds(timeSpeed);
        WaitForSeconds wfs2 = new WaitForSeconds(targetTime);

        //显示
        _heart.gameObject.SetActive(true);
        yield return wfs;
        _heart.gameObject.SetActive(false);
        yield return wfs2;

        //第二次显示
        _heart.gameObject.SetActive(true);
        yield return wfs;
        _heart.gameObject.SetActive(false);
    }
    #endregion
}
