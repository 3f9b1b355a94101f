/*
 * Drink goods that the player picks up, drags in screen space and drops, with the drop point
 * reported through GoodsOnUp. On selection it records its pose, straightens the mesh and the
 * motion, and fixes the screen depth used while dragging. ResetGroundingPos restores the recorded
 * pose. It can also gain a Rigidbody, roll a dirty count and swap to a flash material before it is
 * destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class DrinkGoods : Goods
{
    private Vector3 _initGrounding;

    private Vector3 _initMeshAngles;

    private Vector3 _initMotionAngles;

    private float _goodsZ;

    public Callback<Vector3> GoodsOnUp;

    //用于旋转瓶子
    private Renderer _meshRenderer;

    //饮品原本的方向
    private Vector3 _forward = Vector3.zero;

    //用于计算射线投射点和模型中心的差距
    private Vector3 _offset;

    private Rigidbody _rig;

    public DrinkGoods(GoodsData data)
        : base(data)
    {
    }

    public override void BeSingle(Transform parent = null, int meshIndex = -1)
    {
        base.BeSingle(parent, meshIndex);
        _meshRenderer = _motion.GetComponentInChildren<Renderer>();
        // Half the renderer's world-space height. BeSingle must run before OnClick or dragging,
        // because both use this renderer and offset.
        _offset = new Vector3(0, _meshRenderer.bounds.extents.y, 0);
    }

    public void AddRigidbody()
    {
        _rig = _motion.gameObject.GetOrAddComponent<Rigidbody>();
        _rig.collisionDetectionMode = CollisionDetectionMode.Continuous;
    }

    public void SetRigidbody(bool isOn)
    {
        if(_rig == null)
        {
            return;
        }
        // True makes the body kinematic. Before AddRigidbody this does nothing.
        _rig.isKinematic = isOn;
    }

    public override bool OnClick(Vector2 clickPos)
    {
        bool isSelected = base.OnClick(clickPos);
        if(isSelected)
        {
            _initGrounding = _motion.transform.position;
            _initMeshAngles = _meshRenderer.transform.localEulerAngles;
            _initMotionAngles = _motion.transform.localEulerAngles;
            _meshRenderer.transform.localEulerAngles = Vector3.zero;
            _motion.transform.localEulerAngles = _forward;
            // Screen depth of a point that shares the drink's y and z but uses a fixed x, kept so
            // that OnPress moves it at a constant camera distance.
            _goodsZ = GameManager.Instance.MainCamera.
                WorldToScreenPoint(new Vector3(3996, _motion.transform.position.y, _motion.transform.position.z)).z;
        }
        return isSelected;
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);
        // Subtracting the offset places the pointer at the mesh's half-height point rather than at
        // its pivot.
        _motion.transform.position = GameManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, _goodsZ)) - _offset;
    }

    public override void OnUp(Vector2 clickPos)
    {
        base.OnUp(clickPos);
        Vector3 point = Vector3.zero;
        if(_motion != null)
        {
            // Adding the offset back reports the point under the pointer. With no motion the
            // callback receives Vector3.zero.
            point = _motion.transform.position + _offset;
        }
        if(GoodsOnUp != null)
        {
            GoodsOnUp(point);
        }
    }

    public void SetGroundingPos(Transform parent, Vector3 pos)
    {
        _motion.transform.SetParent(parent);
        _motion.transform.localPosition = pos;
    }

    public void ResetGroundingPos()
    {
        _motion.transform.position = _initGrounding;
        _motion.transform.localEulerAngles = _initMotionAngles;
        _meshRenderer.transform.localEulerAngles = _initMeshAngles;
    }

    public override void InitGoodsDiscardState()
    {
        // Int Random.Range excludes its upper bound, hence the +1: MinTidyCnt 1 and MaxTidyCnt 3
        // give 1, 2 or 3.
        int dirtyCnt = UnityEngine.Random.Range(Data.MinTidyCnt, Data.MaxTidyCnt + 1);
        _motion.BeDirty(dirtyCnt);
    }

    public void ShowFlash(Material mat)
    {
        var mainTex = _meshRenderer.material.mainTexture;
        mat.SetTexture("_MainTex", mainTex);
        _meshRenderer.material = mat;
        // The destroy runs as a coroutine on CoroutineManager's instance, 2.5 seconds after the
        // material swap.
        CoroutineManager.Instance.StartCoroutine(AutoDestroyFlashModel());
    }

    private IEnumerator AutoDestroyFlashModel()
    {
        yield return new WaitForSeconds(2.5f);
        DestroyGoodsMotion();
    }
}
