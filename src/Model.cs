/*
 * Tracks what a shop model wears in four slots, head, upper, lower and foot, each holding a
 * spawned ClothesMotion and its goods name. OnInit must run first: it stores the ModelMotion,
 * records its parent, strips existing clothes and sets every name to empty, and the skirt check
 * depends on those names. Passing the item already named in a slot takes it off; any other item
 * replaces it. Touch and rotation calls pass straight through to the ModelMotion.
 */
using UnityEngine;
using UnityFramework;

/// <summary>
/// 模特
/// </summary>
public class Model {

    #region Data

    // 模特 - 模型
    private ModelMotion _modelMotion;

    // 穿戴衣服
    private ClothesMotion _curHeadGoods;
    private ClothesMotion _curUpperGoods;
    private ClothesMotion _curLowerGoods;
    private ClothesMotion _curFootGoods;

    // 衣服名字
    private string _curHeadName;
    private string _curUpperName;
    private string _curLowerName;
    private string _curFootName;

    #endregion

    #region Get/Set

    // 模型位置
    public Vector3 ModelPos {
        get {
            // Returns Vector3.zero until OnInit has supplied a motion.
            if (_modelMotion != null)
                return _modelMotion.transform.position;
            return Vector3.zero;
        }
    }

    #endregion

    #region Tool

    // 初始化
    public void OnInit(ModelMotion motion) {
        _modelMotion = motion;
        _modelMotion.SaveInsideParent();
        _modelMotion.ClearClothes();
        _curHeadName = System.String.Empty;
        _curUpperName = System.String.Empty;
        _curLowerName = System.String.Empty;
        _curFootName = System.String.Empty;
    }

    // 单击
    public void OnClick(Vector2 clickPos) {
        _modelMotion.OnClick(clickPos);
    }

    // 按下
    public void OnPress(Vector2 pressPos) {
        _modelMotion.OnPress(pressPos);
    }

    // 抬起
    public void OnUp(Vector2 upPos) {
        _modelMotion.OnUp(upPos);
    }

    // 旋转
    public void RotateAround(int direction = -1) {
        _modelMotion.RotateAround(direction);
    }

    // 穿戴衣服
    public void WearOrTakeoffClothes(string goodsName, EBODYPARTTYPE bodyPart) {
        // Each case destroys the slot's old object first, then compares names. For example, if the
        // head slot holds hat and hat is passed, the hat is destroyed and the name cleared; if cap
        // is passed, the hat is destroyed and the cap spawned. A null goodsName throws at Equals.
        switch(bodyPart) {
            case EBODYPARTTYPE.Head:
                DestroyOldGoods(_curHeadGoods);
                if(!goodsName.Equals(_curHeadName)) {
                    _curHeadName = goodsName;
                    _curHeadGoods = SpawnNewGoods(goodsName, _modelMotion.HeadAnchor);
                } else {
                    _curHeadName = System.String.Empty;
                }
                break;
            case EBODYPARTTYPE.Upper:
                DestroyOldGoods(_curUpperGoods);
                if(!goodsName.Equals(_curUpperName)) {
                    _curUpperName = goodsName;
                    // An upper item whose name contains skirt also removes the current lower item
                    // and clears its name.
                    if(goodsName.Contains("skirt")) {
                        _curLowerName = System.String.Empty;
                        DestroyOldGoods(_curLowerGoods);
                    }
                    _curUpperGoods = SpawnNewGoods(goodsName, _modelMotion.UpperAnchor);
                } else {
                    _curUpperName = System.String.Empty;
                }
                break;
            case EBODYPARTTYPE.Lower:
                DestroyOldGoods(_curLowerGoods);
                if(!goodsName.Equals(_curLowerName)) {
                    _curLowerName = goodsName;
                    // The reverse rule: a new lower item removes an upper item whose name contains
                    // skirt. This reads _curUpperName, which is null unless OnInit ran.
                    if(_curUpperName.Contains("skirt")) {
                        _curUpperName = System.String.Empty;
                        DestroyOldGoods(_curUpperGoods);
                    }
                    _curLowerGoods = SpawnNewGoods(goodsName, _modelMotion.LowerAnchor);
                } else {
                    _curLowerName = System.String.Empty;
                }
                break;
            case EBODYPARTTYPE.Foot:
                DestroyOldGoods(_curFootGoods);
                if(!goodsName.Equals(_curFootName)) {
                    _curFootName = goodsName;
                    _curFootGoods = SpawnNewGoods(goodsName, _modelMotion.FootAnchor);
                } else {
                    _curFootName = System.String.Empty;
                }
                break;
        }
    }

    // 获取穿戴个数
    public int GetWearCnt() {
        // Counts the slots whose object reference is non-null, from 0 to 4.
        int wearCnt = 0;
        if(_curFootGoods != null) wearCnt++;
        if(_curUpperGoods != null) wearCnt++;
        if(_curHeadGoods != null) wearCnt++;
        if(_curLowerGoods != null) wearCnt++;
        return wearCnt;
    }

    // 销毁服装模型
    private void DestroyOldGoods(GoodsMotion goods) {
        if(goods != null)
            MonoBehaviour.Destroy(goods.gameObject);
    }

    // 创建服装模型
    private ClothesMotion SpawnNewGoods(string goodsName, Transform bodyPart) {
        // The cached resource is cast with as, so anything that is not a ClothesMotion gives null,
        // and the caller's slot has no object although its name was set.
        ClothesMotion clothesMotion = GoodsCache.Instance.GetGoodsRes(goodsName) as ClothesMotion;
        if(clothesMotion != null) {
            clothesMotion.GoodsName = goodsName;
            clothesMotion.BeModel();
            // Passing false keeps the item's local position, rotation and scale, so it sits
            // relative to the body anchor.
            clothesMotion.transform.SetParent(bodyPart, false);
        }

        return clothesMotion;
    }

    // 复位(当界面关闭时，设置模特之前父物体)
    public void ResetInside() {
        _modelMotion.ResetInside();
    }

    // 友盟统计
    public void SendUmeng() {
        // Sends one analytics event for each slot that holds an object, with that slot's current
        // name.
        if(_curUpperGoods != null)
            UmengHandle.Instance.Event(UmengEvent.clothes_model_dress, _curUpperName);
        if(_curFootGoods != null)
            UmengHandle.Instance.Event(UmengEvent.clothes_model_dress, _curFootName);
        if(_curHeadGoods != null)
            UmengHandle.Instance.Event(UmengEvent.clothes_model_dress, _curHeadName);
        if(_curLowerGoods != null)
            UmengHandle.Instance.Event(UmengEvent.clothes_model_dress, _curLowerName);
    }

    #endregion
}
