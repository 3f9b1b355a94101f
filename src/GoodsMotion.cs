/*
 * Owns the per-item model instances and every visual operation on them. Models are spawned from
 * _meshTemplate into group slots or a single holder and tracked in _meshList, whose front entry is
 * treated as the top model. Hiding moves front entries to the end of _hideList, and showing takes
 * them back from that end, so shows undo hides in reverse. Three counters track pending work:
 * BeDisorder sets the messy count and BeDirty the discard count, each discard turns one discard
 * count into a restock count, and each restock or tidy call consumes one.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

public class GoodsMotion : MotionComponent
{
    [SerializeField]
    private Transform _uiPos;

    [SerializeField]
    protected GoodsGroupGameObj _group;

    [SerializeField]
    private Transform _single;

    [SerializeField]
    protected MeshRenderer[] _meshTemplate;

    /// <summary>
    /// Point used as the item's centre, found as a CenterPos child or created in Awake.
    /// </summary>
    private Transform _centerPos;
    /// <summary>
    /// _meshList holds visible models in display order with index 0 first; _hideList holds hidden
    /// ones with the most recently hidden last.
    /// </summary>
    protected List<MeshRenderer> _meshList;
    protected List<MeshRenderer> _hideList;

    //被整理的个数
    protected int _disorderCnt;
    //要被丢弃的个数
    protected int _discardCnt;
    //被补充上架的个数
    protected int _groundingCnt;

    protected Collider _collider;

    private bool _isUIShow;

    public int DisorderCnt { get { return _disorderCnt; } }
    public int DiscardCnt { get { return _discardCnt; } }
    public int GroundingCnt { get { return _groundingCnt; } }

    public int HideCnt
    {
        get
        {
            if (_hideList == null)
            {
                return 0;
            }
            return _hideList.Count;
        }
    }

    public Collider Collider { get { return _collider; } }

    public int GroupMeshCnt { get { return _group.AllGoodsTrans.Length; } }


    protected virtual void Awake()
    {
        _meshList = new List<MeshRenderer>();
        _hideList = new List<MeshRenderer>();
        _disorderCnt = 0;
        _discardCnt = 0;
        _groundingCnt = 0;

        // Falls back to children, inactive ones included, for models whose collider sits below the
        // root.
        _collider = GetComponent<Collider>();
        if (_collider == null)
        {
            _collider = GetComponentInChildren<Collider>(true);
        }

        _centerPos = transform.Find("CenterPos");
        if (_centerPos == null)
        {
            _centerPos = new GameObject("CenterPos").GetOrAddComponent<Transform>();
            _centerPos.transform.SetParent(transform);
            if (_collider != null)
            {
                // The collider is enabled only while its bounds are read, because a disabled
                // collider reports empty bounds, and it is left disabled afterwards. The centre
                // sits half the collider height above the origin, e.g. extents.y 0.1 gives local
                // (0, 0.1, 0), or along z for cabbage models.
                _collider.enabled = true;
                //水果类型加了cabbage 需要设置的是z轴
                _centerPos.localPosition = name.Contains("fruit_cabbage") ? new Vector3(0, 0, _collider.bounds.extents.z) : new Vector3(0, _collider.bounds.extents.y, 0);
                _collider.enabled = false;
            }
        }
    }

    public Vector3 GetCenterPos()
    {
        return _centerPos.position;
    }

    public override bool OnClick(Vector2 clickPos)
    {
        // The base result is ignored. A hit counts only if the ray lands on an object tagged Goods
        // whose GoodsMotion, on it or its parent, is this same instance, so clicks on neighbouring
        // items return false.
        base.OnClick(clickPos);

        Vector3 pos = Vector3.zero;
        var trans = CommonUtil.RayHitTransform(clickPos, ref pos, LayerMask.NameToLayer("Barrow"));
        if (trans != null && trans.gameObject.CompareTag("Goods"))
        {
            GoodsMotion p = trans.GetComponent<GoodsMotion>();
            if (p == null)
            {
                p = trans.parent.GetComponent<GoodsMotion>();
            }
            return p != null && p.Equals(this);
        }

        return false;
    }

    /// <summary>
    /// Returns the most recently hidden model, the one the next GroupShowTo would restore first, or
    /// null when none are hidden.
    /// </summary>
    public GameObject GetOneHideMesh()
    {
        if (_hideList != null && _hideList.Count > 0)
        {
            return _hideList[_hideList.Count - 1].gameObject;
        }

        return null;
    }

    [ContextMenu("SetUIShow")]
    public void SetUIShow()
    {
        // _isUIShow makes this a one-time move of the front model onto the _uiPos pose; later
        // calls do nothing.
        if (_isUIShow || _meshList.Count <= 0)
            return;

        _meshList[0].transform.position = _uiPos.position;
        _meshList[0].transform.eulerAngles = _uiPos.eulerAngles;
        _meshList[0].transform.localScale = _uiPos.localScale;

        //需要特殊调整物品的Pos
        if (_meshList[0].gameObject.name.Contains("candybar"))
        {
            // Applied after the world pose, so candybar models end at this fixed offset relative
            // to their parent instead of at _uiPos.
            _meshList[0].transform.localPosition = new Vector3(0.193f, -0.283f, -0.189f);
        }

        _isUIShow = true;
    }

    /// <summary>
    /// 重制材质展示用
    /// </summary>
    /// <param name="beGray"></param>
    public virtual void SetInsideShow(bool beGray)
    {
        //改原有材质
        if (beGray)
        {
            // Greys every renderer, inactive ones included, through CommonUtil.GetGrayMaterial,
            // while alpha-blend materials are only tinted half grey.
            var rendererList = GetComponentsInChildren<Renderer>(true);
            if (rendererList != null && rendererList.Length > 0)
            {
                Material grayMat = CommonUtil.GetGrayMaterial(rendererList[0].material.mainTexture);

                Material originalMat = rendererList[0].material;

                //脏乱材质变灰逻辑
                for (int a = 0; a < rendererList.Length; a++)
                {
                    //半透明材质
                    if (rendererList[a].material.shader.name.Contains("Unlit/AlphaBlend"))
                    {
                        rendererList[a].material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1.0f));
                        continue;
                    }
                    
                    // A grey material is rebuilt only when the material name differs from the last
                    // one converted, so runs of renderers sharing a material share one grey copy.
                    if (rendererList[a].material.name.Equals(originalMat.name))
                    {
                        rendererList[a].material = grayMat;
                    }
                    else
                    {
                        grayMat = CommonUtil.GetGrayMaterial(rendererList[a].material.mainTexture);

                        originalMat = rendererList[a].material;


                        rendererList[a].material = grayMat;
                    }
                }
            }
        }

        // Runs whether or not greying happened, so grouping always follows, including for
        // subclasses that override BeGroup to do nothing.
        BeGroup();
    }

    public virtual void BeGroup()
    {
        if (_group == null)
        {
            Debug.LogWarning("成组表现失败，Group不存在");
            return;
        }

        //没有对应的节点时 直接随机实例化
        if (_group.AllGoodsTrans == null || _group.AllGoodsTrans.Length == 0)
        {
            // With no slots, one random template goes under the group root, so _meshList gets
            // exactly one entry.
            var index = Random.Range(0, _meshTemplate.Length);
            var go = Instantiate(_meshTemplate[index]);
            go.transform.SetParent(_group.transform, false);
            _meshList.Add(go);
            return;
        }

        //随机实例化
        for (int index = 0; index < _group.AllGoodsTrans.Length; index++)
        {
            // One random template per slot, appended in slot order, so _meshList[i] starts in slot
            // i; BeDisorder relies on this when it looks up MessyPos by the same index. Calling
            // again appends more models.
            var randomIndex = Random.Range(0, _meshTemplate.Length);
            var go = Instantiate(_meshTemplate[randomIndex]);
            go.transform.SetParent((_group.AllGoodsTrans[index]), false);
            _meshList.Add(go);
        }
    }

    public void GroupShowTo(int count)
    {
        // Restores up to count models, taking the newest hidden first and inserting each at the
        // front. E.g. hiding m0 then m1 gives _hideList [m0, m1], and GroupShowTo(2) inserts m1
        // then m0, restoring [m0, m1, ...]. The index guard stops early when fewer are hidden.
        var cnt = _hideList.Count;
        if (cnt <= 0)
        {
            return;
        }
        for (int index = cnt - 1; index >= cnt - count; index--)
        {
            if (index < 0)
            {
                break;
            }
            _hideList[index].gameObject.SetActive(true);
            _meshList.Insert(0, _hideList[index]);
            _hideList.RemoveAt(index);
        }
    }

    public void GroupHiddenTo(int count)
    {
        //直接删除会有异常
        if (_meshList.Count < count)
        {
            count = _meshList.Count;
        }
        //把展示的放进隐藏的列表里
        for (int index = 0; index < count; index++)
        {
            _meshList[0].gameObject.SetActive(false);
            _hideList.Add(_meshList[0]);
            _meshList.RemoveAt(0);
        }
    }

    public virtual void BeSingle(Transform parentTrans = null, int meshIndex = -1)
    {
        if (_single == null)
        {
            Debug.LogWarning("单个表现失败，Single不存在");
            return;
        }

        // meshIndex -1 picks a random template, an in-range index uses that template, and anything
        // else falls back to template 0.
        var index = 0;
        //随机表现
        if (meshIndex == -1)
        {
            index = Random.Range(0, _meshTemplate.Length);
        }
        else if (meshIndex < _meshTemplate.Length)
        {
            index = meshIndex;
        }

        var go = Instantiate(_meshTemplate[index]);
        go.transform.SetParent(_single, false);
        if (parentTrans != null)
        {
            // Position is copied local to local, while rotation is copied in world space.
            _single.localPosition = parentTrans.localPosition;
            _single.eulerAngles = parentTrans.eulerAngles;
        }
        _meshList.Add(go);
    }

    public void BeDisorder(int count = -1)
    {
        // Rejects counts above the visible model count and empty lists; a count of zero or less
        // means every visible model.
        if (count > _meshList.Count || _meshList.Count <= 0)
        {
            return;
        }

        var iCount = count <= 0 ? _meshList.Count : count;
        for (int a = 0; a < iCount; a++)
        {
            // Only slots with a MessyPos child move their model and raise _disorderCnt, so the
            // counter matches the models actually displaced.
            var trans = _group.AllGoodsTrans[a].Find("MessyPos");
            if (trans != null)
            {
                _meshList[a].transform.SetParent(trans, false);
                _disorderCnt += 1;
            }
        }
    }

    //脏乱是遮罩 颜色改成浅白 渗入底板
    public virtual void BeDirty(int count = -1, Material mat = null)
    {
        // Same guard as BeDisorder; past it, _discardCnt is set even when no material is given.
        if (count > _meshList.Count || _meshList.Count <= 0)
        {
            return;
        }
        var iCount = count <= 0 ? _meshList.Count : count;
        _discardCnt = iCount;

        if (mat != null)
        {
            for (int a = 0; a < iCount; a++)
            {
                // GetComponentsInChildren returns the model's own renderer at index 0. With more
                // than one renderer, renderers from index 1 on get the mask textured from renderer
                // 1, while index 0 keeps its material.
                var meshRenderer = _meshList[a].GetComponentsInChildren<Renderer>();
                if (meshRenderer != null && meshRenderer.Length > 1)
                {
                    //用底板的纹理
                    var texture = meshRenderer[1].material.mainTexture;
                    mat.SetTexture("_MainTex", texture);
                    for (int i = 1; i < meshRenderer.Length; i++)
                    {
                        meshRenderer[i].material = mat;
                    }
                }
                else
                {
                    //用原始的纹理
                    var texture = _meshList[0].material.mainTexture;
                    // Single-renderer models take the texture of the front model, _meshList[0],
                    // not of model a.
                    mat.SetTexture("_MainTex", texture);
                    //脏乱底板的情况 可能有两个材质球 改底板的材质球
                    _meshList[a].material = mat;
                }
            }
        }
    }

    public virtual void ResumeNormalShow(int count = -1)
    {
        if (count > _meshList.Count || _meshList.Count <= 0)
        {
            return;
        }

        // A count of zero or less resets every visible model. The loop walks from index
        // iCount - 1 down to 0, so ResumeNormalShow(1) touches only the front model. Reading
        // .material gives each renderer its own material instance before _Color is set to white.
        var iCount = count <= 0 ? _meshList.Count : count;
        //将正在展示的物品改回原有颜色
        for (int a = iCount - 1; a >= 0; a--)
        {
            //脏乱的原本是没有color 这一步在超市里没有问题 在商品栏中会影响到显示
            _meshList[a].material.SetColor("_Color", Color.white);
        }
    }

    public Transform LastHideTrans
    {
        get
        {
            if (_hideList == null || _hideList.Count <= 0)
            {
                return null;
            }

            return _hideList[_hideList.Count - 1].transform;
        }
    }

    public void SetPos(Transform trans)
    {
        transform.SetParent(trans);
        transform.ResetLocal();
    }

    public float DoSelectErrorAnim()
    {
        if (_meshList.Count <= 0)
        {
            return 0f;
        }
        // Lifts the front model by 0.05 over 0.2 s, shakes it for 0.3 s, then drops it back to
        // local y 0 over 0.1 s. The sequence lasts 0.6 s, the value returned for callers to wait
        // on; with no model the result is 0.
        var shake = DOTween.Sequence();
        shake.Append(_meshList[0].transform.DOLocalMoveY(0.05f, 0.2f))
            .Append(_meshList[0].transform.DOShakePosition(0.3f, 0.05f))
            .Append(_meshList[0].transform.DOLocalMoveY(0, 0.1f));
        shake.Play();

        return 0.60f;
    }

    public void DoArrangementAnim()
    {
        // Undoes one BeDisorder move per call, newest index first: the model goes from MessyPos
        // back to MessyPos's parent slot. E.g. after BeDisorder(3), the calls restore models 2, 1,
        // then 0.
        if (_disorderCnt <= 0 || _disorderCnt > _meshList.Count)
            return;

        _meshList[_disorderCnt - 1].transform.SetParent(_meshList[_disorderCnt - 1].transform.parent.parent, false);
        _disorderCnt -= 1;
    }

    public void DoBuyAnim()
    {
        // Buying hides the front model and changes no counter.
        GroupHiddenTo(1);
    }

    public void DoDiscardAnim()
    {
        if (_discardCnt <= 0)
            return;

        // Each discard hides the front model and converts one discard count into a restock count,
        // so the models dirtied first, from index 0 up, are removed first.
        GroupHiddenTo(1);
        _discardCnt -= 1;
        _groundingCnt += 1;
    }

    public void DoGroundingAnim()
    {
        if (_groundingCnt <= 0)
            return;

        // Brings the last hidden model back to the front and resets only its colour, so a dirtied
        // model returns white; e.g. after discarding m0 then m1, restocks bring back m1 then m0.
        GroupShowTo(1);
        //还原顶部的物品
        ResumeNormalShow(1);
        _groundingCnt -= 1;
    }


    public void CombineMesh()
    {
        // Every MeshFilter below this object is combined into one mesh in this object's local
        // space, using worldToLocalMatrix times each child's localToWorldMatrix.
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        Matrix4x4 transMatrixToLocal = transform.worldToLocalMatrix;

        for (int i = 0; i < meshFilters.Length; i++)
        {
            MeshFilter meshFilter = meshFilters[i];
            MeshRenderer meshRenderer = meshFilters[i].GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                continue;
            }

            combine[i].mesh = meshFilter.sharedMesh;
            combine[i].transform = transMatrixToLocal * meshFilter.transform.localToWorldMatrix;
            //禁用模型自带MeshRenderer
            meshRenderer.enabled = false;
        }

        //添加combineMesh替换MeshFilter
        MeshFilter meshFilterBase = gameObject.AddComponent<MeshFilter>();
        Mesh combineMesh = new Mesh();
        combineMesh.name = name;
        meshFilterBase.mesh = combineMesh;
        // mergeSubMeshes true yields a single submesh, so one material, the first filter's, covers
        // the whole result.
        combineMesh.CombineMeshes(combine, true);
        //添加MeshRenderer并使用第一个子模型的材质
        MeshRenderer meshRendererBase = gameObject.AddComponent<MeshRenderer>();
        meshRendererBase.sharedMaterial = meshFilters[0].GetComponent<MeshRenderer>().sharedMaterial;
        meshRendererBase.enabled = true;

        // An existing MeshCollider is pointed at the merged mesh so ray hits match the new shape.
        MeshCollider mc = GetComponent<MeshCollider>();
        if (mc != null)
        {
            mc.sharedMesh = combineMesh;
        }

        //清除子节点的Mesh模型
        for (int i = 0; i < meshFilters.Length; i++)
        {
            // The source objects are destroyed and _meshList is cleared, so list-based operations
            // see no visible models afterwards; _hideList is not touched.
            Destroy(meshFilters[i].gameObject);
        }

        _meshList.Clear();
    }
}
