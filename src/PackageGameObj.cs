/*
 * Holds one packaged item in the shopping scene: it spawns goods models from GoodsCache into
 * anchor transforms, resizes its own BoxCollider to fit them, and tweens itself toward a target.
 * Awake sets up the center anchor that CenterPos reports, and the spawn methods later move that
 * anchor or reshape the collider. InitData should run before ResetPos, because ResetPos applies
 * the stored barrow scale. SaveInitPos records the parent and local pose that ResetPos restores.
 * MoveToDelay stores a target and a callback that MoveImmediately reads when it fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using DG.Tweening;

/// <summary>
/// 物品包装
/// </summary>
public class PackageGameObj : MonoBehaviour
{
    /// <summary>
    /// Alternative models; SetLable activates the one at the given index and hides the rest.
    /// </summary>
    [SerializeField]
    GameObject[] Styles;

    /// <summary>
    /// 商品锚点组
    /// </summary>
    [SerializeField]
    GoodsGroupGameObj[] _posGroup;

    /// <summary>
    /// 单体商品锚点
    /// </summary>
    [SerializeField]
    Transform[] _singlePos;

    /// <summary>
    /// 包装壳锚点
    /// </summary>
    [SerializeField]
    Transform[] _coverPos;

    /// <summary>
    /// 包装壳
    /// </summary>
    [SerializeField]
    GameObject _cover;

    /// <summary>
    /// 目标
    /// </summary>
    Transform _target;

    /// <summary>
    /// 完成回调
    /// </summary>
    Callback _onDone;

    /// <summary>
    /// 初始父物体
    /// </summary>
    Transform _initParent;

    /// <summary>
    /// 初始本地坐标
    /// </summary>
    Vector3 _initPos;

    /// <summary>
    /// 初始本地旋转
    /// </summary>
    Vector3 _initRot;

    /// <summary>
    /// 小推车比例
    /// </summary>
    float _barrowScale;

    /// <summary>
    /// 收银台比例
    /// </summary>
    float _cashierScale;

    /// <summary>
    /// 中点锚点
    /// </summary>
    Transform _centerTrans;

    /// <summary>
    /// SpawnFullGoods uses only the last group in this array.
    /// </summary>
    public GoodsGroupGameObj[] PosGroups { get { return _posGroup; } }

    /// <summary>
    /// 获取包装壳
    /// </summary>
    public GameObject Cover { get { return _cover; } }

    /// <summary>
    /// 包装中心位置
    /// </summary>
    public Vector3 CenterPos { get { return _centerTrans.position; } }

    /// <summary>
    /// 小推车比例
    /// </summary>
    public float BarrowScale { get { return _barrowScale; } }

    /// <summary>
    /// 收银台比例
    /// </summary>
    public float CashierScale { get { return _cashierScale; } }

    /// <summary>
    /// Awake resets this to false; nothing else in this class reads or writes it.
    /// </summary>
    public bool BeginMove { get; set; }

    void Awake()
    {
        Debug.Log("生成包装");

        BeginMove = false;

        // Reuses a child named CenterPos if the prefab has one; otherwise one is created under
        // this transform.
        _centerTrans = transform.Find("CenterPos");

        if(_centerTrans == null)
        {
            _centerTrans = new GameObject("CenterPos").GetOrAddComponent<Transform>();

            _centerTrans.transform.SetParent(transform);
        }

        _centerTrans.transform.localPosition = Vector3.zero;

        // With a collider, the anchor sits at half its bounds height above the pivot; for example,
        // bounds 0.4 tall give a local y of 0.2.
        Collider col = GetComponent<Collider>();

        if (col != null)
        {
            float half = col.bounds.extents.y;

            _centerTrans.transform.localPosition = new Vector3(0, half, 0);
        }
    }

    /// <summary>
    /// ResetPos applies the barrow scale; the cashier scale is only exposed through CashierScale.
    /// </summary>
    public void InitData(float barrowScale, float cashierScale)
    {
        _barrowScale = barrowScale;
        _cashierScale = cashierScale;
    }

    /// <summary>
    /// 鼠标是否点中包装
    /// </summary>
    /// <returns></returns>
    public bool CheckBeClicked(Vector2 clickPos)
    {
        // Receives the ray hit point; this local shadows the _target field, so the move target is
        // untouched.
        Vector3 _target = Vector3.zero;

        Transform result = CommonUtil.RayHitTransform(clickPos, ref _target, LayerMask.NameToLayer("Barrow"));

        if (result != null)
        {
            PackageGameObj package = result.GetComponent<PackageGameObj>();

            // True only when the hit object is this very package, not another package on the same
            // layer.
            if (package != null && package.Equals(this))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 设置模型
    /// </summary>
    public void SetLable(int index)
    {
        // An index of -1 keeps the current model, and an index at or past Styles.Length is ignored
        // as well.
        if (index == -1)
        {
            return;
        }

        if (index < Styles.Length)
        {
            for (int i = 0; i < Styles.Length; i++)
            {
                Styles[i].SetActive(i == index);
            }
        }
    }

    /// <summary>
    /// 生成单个商品
    /// </summary>
    /// <param name="name"></param>
    public void SpawnSingleGoods(string name)
    {
        GoodsMotion go = GoodsCache.Instance.GetGoodsRes(name);

        go.BeSingle();

        go.transform.SetParent(transform);

        go.transform.ResetLocal();

        // Names containing daily get an extra 90-degree turn about Y after the local reset.
        if (name.Contains("daily"))
        {
            go.transform.localEulerAngles += new Vector3(0, 90, 0);
        }

        // The makeup box is spawned with every Opener closed.
        if (name.Equals("toy_makeupbox"))
        {
            Opener[] openers = go.GetComponentsInChildren<Opener>();

            foreach (Opener open in openers)
            {
                open.SetOpenOrClose(false);
            }
        }

        // The goods collider is enabled briefly so its bounds can be read. Its size times 0.9 goes
        // to this BoxCollider, and its center is lowered by 5% of the height; for example, bounds
        // 1 tall centered at y 0.5 give size 0.9 and center y 0.45. Afterwards the goods collider
        // is switched off again, so only the package collider is left enabled.
        BoxCollider col = GetComponent<BoxCollider>();

        go.Collider.enabled = true;

        Vector3 size = go.Collider.bounds.size * 0.9f;

        Vector3 center = go.Collider.bounds.center - new Vector3(0, go.Collider.bounds.size.y * 0.05f, 0);

        col.center = center;
        col.size = size;

        go.Collider.enabled = false;

        // Moves the center anchor to half the new collider height, for example 0.45 for size 0.9.
        _centerTrans.transform.localPosition = new Vector3(0, col.size.y * 0.5f, 0);
    }

    /// <summary>
    /// 生成满盒数量商品
    /// </summary>
    /// <param name="data"></param>
    /// <param name="full">填充整个点位</param>
    public void SpawnFullGoods(ShoppingListData data, bool full)
    {
        GoodsGroupGameObj group = _posGroup[_posGroup.Length - 1];

        List<Transform> posGoods = new List<Transform>(group.AllGoodsTrans);

        // Nut goods may use every anchor, while all other goods drop anchors whose names contain
        // nut; for example, 10 anchors including 2 nut anchors leave 8.
        int spawnCount = posGoods.Count;

        //不是坚果则不加载坚果
        if (!data.GoodsName.Contains("nut"))
        {
            posGoods.Clear();

            for (int i = 0; i < group.AllGoodsTrans.Length; i++)
            {
                if (!group.AllGoodsTrans[i].gameObject.name.Contains("nut"))
                {
                    posGoods.Add(group.AllGoodsTrans[i]);
                }
            }

            spawnCount = posGoods.Count;
        }

        // With full set, every remaining anchor gets one item and NeedCnt is ignored. Otherwise
        // NeedCnt items fill the anchors in list order, and a NeedCnt above the anchor count logs
        // an error and spawns nothing.
        if (!full)
        {
            if (data.NeedCnt > spawnCount)
            {
                Debug.LogError("商品数量大于包装锚点数，无法生成商品");
                return;
            }

            spawnCount = data.NeedCnt;
        }

        for (int i = 0; i < spawnCount; i++)
        {
            GoodsMotion go = GoodsCache.Instance.GetGoodsRes(data.GoodsName);

            go.BeSingle();

            go.transform.SetParent(posGoods[i], false);

            go.transform.ResetLocal();

            go.Collider.enabled = false;


            // Candy snacks move to a BarPos or CandyPos child of their anchor, chosen by whether
            // the mesh name contains bar. When no such child exists, they stay at the anchor
            // origin.
            if (go.gameObject.name.Contains("candy"))
            {
                SnackMotion snack = go as SnackMotion;

                if (snack != null)
                {
                    //得到棒棒糖坐标点位
                    Transform pos = posGoods[i].Find(snack.MeshName.Contains("bar") ? "BarPos" : "CandyPos");

                    if (pos != null)
                    {
                        go.transform.localPosition = pos.localPosition;

                        go.transform.localEulerAngles = pos.localEulerAngles;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 合并商品
    /// </summary>
    public void SpawnCombineGoods(List<ShoppingListData> partList)
    {
        Transform parent = null;

        Transform coverParent = null;

        // The first entry's name picks the slot: it is checked for 1, then 2, then 3, selecting
        // single and cover anchors 0, 1 or 2. A name containing both 1 and 3 therefore uses index
        // 0.
        if (partList[0].GoodsName.Contains("1"))
        {
            parent = _singlePos[0];

            coverParent = _coverPos[0];
        }
        else if (partList[0].GoodsName.Contains("2"))
        {
            parent = _singlePos[1];

            coverParent = _coverPos[1];
        }
        else if (partList[0].GoodsName.Contains("3"))
        {
            parent = _singlePos[2];

            coverParent = _coverPos[2];
        }

        // The cover moves only when both the cover and a cover anchor exist.
        if (_cover != null && coverParent != null)
        {
            _cover.transform.SetParent(coverParent);

            _cover.transform.ResetLocal();
        }

        // With no matching digit, every part goes directly under this package.
        if (parent == null)
        {
            parent = this.transform;
        }

        for (int i = 0; i < partList.Count; i++)
        {
            GoodsMotion go = GoodsCache.Instance.GetGoodsRes(partList[i].GoodsName);

            go.BeSingle();

            go.transform.SetParent(parent, false);

            go.transform.ResetLocal();

            go.Collider.enabled = false;
        }

        // When the chosen slot has a BoxCollider, its bounds size this package's collider as in
        // SpawnSingleGoods, and the slot collider is switched back off. When no slot matched, the
        // parent is this package, so its own BoxCollider is shrunk and then disabled.
        Collider bounds = parent.GetComponent<BoxCollider>();

        if (bounds != null)
        {
            bounds.enabled = true;

            BoxCollider col = GetComponent<BoxCollider>();

            Vector3 size = bounds.bounds.size * 0.9f;

            Vector3 center = bounds.bounds.center - new Vector3(0, bounds.bounds.size.y * 0.05f, 0);

            col.center = center;

            col.size = size;

            bounds.enabled = false;
        }

    }

    /// <summary>
    /// 移动到指定目标
    /// </summary>
    /// <param name="target"></param>
    public void MoveToDelay(Transform target, float delayTime, Callback onDone)
    {
        // The target and callback are stored before any delay so MoveImmediately can read them
        // later. A second call before the delay ends replaces both.
        _onDone = onDone;

        if (delayTime > 0)
        {
            _target = target;

            // Invoke finds the method by its name string, so renaming MoveImmediately breaks the
            // delayed path.
            Invoke("MoveImmediately", delayTime);
        }
        else
        {
            _target = target;

            MoveImmediately();
        }
    }


    /// <summary>
    /// 立马移动, 进行缩放
    /// </summary>
    void MoveImmediately()
    {
        // Scale and position tween together over 0.8 seconds toward the target's local scale and
        // world position.
        this.transform.DOScale(_target.localScale, 0.8f);

        this.transform.DOMove(_target.position, 0.8f).OnComplete(delegate ()
        {
            // The Rigidbody is added only on arrival, so SetRigidbodyKinematic finds none before
            // then.
            this.gameObject.AddComponent<Rigidbody>();

            if (_onDone != null)
            {
                _onDone();
            }
        });
    }

    /// <summary>
    /// 保存初始坐标和父物体
    /// </summary>
    public void SaveInitPos()
    {
        // Call this before the package leaves its spot so ResetPos has a pose to return to.
        _initParent = transform.parent;

        _initPos = transform.localPosition;

        _initRot = transform.localEulerAngles;
    }

    /// <summary>
    /// 回归初始坐标
    /// </summary>
    public void ResetPos()
    {
        if (_initParent != null)
        {
            transform.SetParent(_initParent);
        }

        // Scale is always set uniformly to the barrow scale, which stays 0 until InitData runs.
        transform.localScale = new Vector3(_barrowScale, _barrowScale, _barrowScale);

        transform.localPosition = _initPos;

        transform.localEulerAngles = _initRot;
    }

    /// <summary>
    /// 设置刚体物理状态
    /// </summary>
    public void SetRigidbodyKinematic(bool isOn)
    {
        // Does nothing when no Rigidbody exists, such as before a move has completed.
        Rigidbody rd = GetComponent<Rigidbody>();

        if (rd != null)
        {
            rd.isKinematic = isOn;
        }
    }


    /// <summary>
    /// Toggles the first Collider found on this object; does nothing without one.
    /// </summary>
    public void SetCollider(bool isOn)
    {
        Collider collider = GetComponent<Collider>();

        if (collider != null)
        {
            collider.enabled = isOn;
        }
    }
}
