/*
 * UI slot that shows one 3D goods model under _goodsPos, with a flag for finished items. Both Init
 * overloads take an existing object, destroy whatever the slot held before, parent the new object
 * to _goodsPos, move GoodsMotion objects to the "3DMaskUI" layer, enable their colliders and
 * remember the object in _curGoods. The slot then owns that object: the next Init or Reset
 * destroys it. ShowOrHideMesh only toggles the object without giving it up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using DG.Tweening;

public class UISingleGoodsItem : MonoBehaviour
{
    [SerializeField] private GameObject _doneFlag; //已经完成模拟糕点或者冰激凌
    [SerializeField] private Transform _goodsPos;
    [SerializeField] private Transform _cake1Pos;
    [SerializeField] private Transform _cake2Pos;
    [SerializeField] private Transform _cake3Pos;
    [SerializeField] private Transform _ice1Pos;
    [SerializeField] private Transform _ice2Pos;
    [SerializeField] private Transform _ice3Pos;
    /// <summary>
    /// Holds the object the slot owns. Callers should not keep using an object after handing it in.
    /// </summary>
    private GameObject _curGoods = null;
    public void Init(GoodsMotion motion, bool isDone)
    {
        if (_curGoods != null)
        {
            Destroy(_curGoods);
        }
        // SetUIShow runs before the reparenting and layer change.
        motion.SetUIShow();
        GameObject gameObj = motion.gameObject;
        GameObjectTool.ChangeChildrenLayerTo(gameObj, "3DMaskUI");
        gameObj.SetActive(true);
        gameObj.transform.SetParent(_goodsPos.transform);
        gameObj.transform.ResetLocal();
		motion.Collider.enabled = true;
        _curGoods = gameObj;
        _doneFlag.SetActive(isDone);
    }
    /// <summary>
    /// Takes a whole hierarchy. trans itself becomes the owned object, and every GoodsMotion found
    /// under it is prepared for display.
    /// </summary>
    public void Init(Transform trans, bool isDone, string goodsName)
    {
        GoodsMotion[] goodsMotion = trans.GetComponentsInChildren<GoodsMotion>();
        // GetComponentsInChildren returns an empty array rather than null when nothing is found,
        // so this block runs for any trans. With no GoodsMotion children the loop below is skipped
        // and _doneFlag keeps its previous state.
        if (goodsMotion != null)
        {
            if (_curGoods != null)
            {
                Destroy(_curGoods);
            }
            _curGoods = trans.gameObject;
            trans.SetParent(_goodsPos.transform);
            trans.ResetLocal();
            
            Transform originGoodsPos = null;
            // The anchor is picked by substring match, checked in order cake1, cake2, cake3, ice1,
            // ice2, ice3, and the first match wins; for example "ice2_box" uses _ice2Pos. With no
            // match the pose stays as ResetLocal left it.
            if (goodsName.Contains("cake1"))
            {
                originGoodsPos = _cake1Pos;
            }
            else if (goodsName.Contains("cake2"))
            {
                originGoodsPos = _cake2Pos;
            }
            else if (goodsName.Contains("cake3"))
            {
                originGoodsPos = _cake3Pos;
            }
            else if (goodsName.Contains("ice1"))
            {
                originGoodsPos = _ice1Pos;
            }
            else if (goodsName.Contains("ice2"))
            {
                originGoodsPos = _ice2Pos;
            }
            else if (goodsName.Contains("ice3"))
            {
                originGoodsPos = _ice3Pos;
            }
            if (originGoodsPos != null)
            {
                // The anchor's local values are copied as they are, so they are applied relative
                // to _goodsPos rather than to the anchor's own parent.
                trans.localPosition = originGoodsPos.localPosition;
                trans.localEulerAngles = originGoodsPos.localEulerAngles;
                trans.localScale = originGoodsPos.localScale;
            }

            // Layer, activation and collider are set per GoodsMotion object. Parts of the
            // hierarchy without a GoodsMotion keep their layer unless ChangeChildrenLayerTo
            // reaches them.
            for (int i = 0; i < goodsMotion.Length; i++)
            {
                GameObject gameObj = goodsMotion[i].gameObject;
                GameObjectTool.ChangeChildrenLayerTo(gameObj, "3DMaskUI");
                gameObj.SetActive(true);
                goodsMotion[i].Collider.enabled = true;
                _doneFlag.SetActive(isDone);
            }
        }
    }

    public void ShowOrHideMesh(bool isShow)
    { 
		if (_curGoods!=null)
		{
            // Hides or shows the model while the slot keeps owning it.
            _curGoods.SetActive(isShow);
		}
    }

    public void Reset()
    {
        if (_curGoods != null)
        {
            Destroy(_curGoods);
        }
        _doneFlag.SetActive(false);
    }
}
