/*
 * Wraps one CustomerMotion, which holds the scene object, movement and input, together with a
 * CustomerData shopping list. Most calls are forwarded unchanged to one of the two. Character data
 * is looked up lazily by the motion's name, and the score is read once at construction. Pack
 * spawns packages for CurEnterShelves, hands them to the motion's barrow with an orientation
 * chosen from shelf type and facing, and then clears the current buy list. The constructor also
 * hooks the motion's turning-point callback so the down-move guide can appear.
 */
using System.Collections.Generic;
using UnityFramework;
using UnityEngine;

public class Customer
{
    CustomerMotion _motion;
    CustomerData _data;
    CharacterData _characterData;
    /// <summary>
    /// Fetched on first read and cached; if the lookup returns null, the next read tries again.
    /// </summary>
    public CharacterData CharacterData
    {
        get
        {
            if (_characterData == null)
            {
                _characterData = XmlManager.Instance.CharData.GetCharacterData(_motion.Name);
            }
            return _characterData;
        }
    }

    /// <summary>
    /// Set from outside before Pack and RemoveShelvesPointInList, which both read it to know which
    /// shelf the customer is at.
    /// </summary>
    public ESHELVESTYPE CurEnterShelves;
    public int CurrentScore { get; private set; }
    public Customer(CustomerMotion motion)
    {
        _motion = motion;

        _data = new CustomerData();

        // Read once here, so later score changes are not reflected in CurrentScore.
        CurrentScore = ScoreManager.Instance.GetCustomerScore(Name);

        //顾客转身回调
        _motion.EnterTurningPointCallback = new Callback(ShowCustomerDownGuide);
    }

    public string Name
    {
        get
        {
            return _motion.Name;
        }
    }
    public Vector3 CustomerPos
    {
        get
        {
            return _motion.transform.position;
        }
        set
        {
            _motion.transform.position = value;
        }
    }
    /// <summary>
    /// Write-only; it sets world Euler angles in degrees on the motion's transform.
    /// </summary>
    public Vector3 CustomerRot
    {
        set
        {
            _motion.transform.eulerAngles = value;
        }
    }
    public bool Moving
    {
        get
        {
            return _motion.Moving;
        }
    }
    public bool CanControl
    {
        get { return _motion.CanControl; }
        set
        {
            _motion.CanControl = value;
        }
    }


    /// <summary>
    /// The motion is always reparented, and with no parent it is detached to the scene root.
    /// AIWalking keeps the mesh with a Big collider and InsideShopping with a Small one. The hidden
    /// states turn off both the mesh and the collider. A state not listed is only reparented.
    /// </summary>
    public void SetCustomerState(ECUSTOMERSTATE state, Transform parent = null)
    {
        _motion.transform.SetParent(parent);

        switch (state)
        {
            case ECUSTOMERSTATE.AIWalking:
                _motion.SetMeshActive(true);
                _motion.SetCollider(ECUSTOMERCOLLIDERTYPE.Big);
                break;
            case ECUSTOMERSTATE.AIWalkingHide:
                _motion.SetMeshActive(false);
                _motion.SetCollider(ECUSTOMERCOLLIDERTYPE.None);
                break;
            case ECUSTOMERSTATE.InsideShopping:
                _motion.SetMeshActive(true);
                _motion.SetCollider(ECUSTOMERCOLLIDERTYPE.Small);
                break;
            case ECUSTOMERSTATE.ShelveShopping:
                _motion.SetMeshActive(false);
                _motion.SetCollider(ECUSTOMERCOLLIDERTYPE.None);
                break;
            case ECUSTOMERSTATE.Clearing:
                _motion.SetMeshActive(false);
                _motion.SetCollider(ECUSTOMERCOLLIDERTYPE.None);
                break;
        }
    }

    public void OnClick(Vector2 clickPos)
    {
        _motion.OnClick(clickPos);
    }

    public void OnPress(Vector2 pressPos)
    {
        _motion.OnPress(pressPos);
    }

    public void OnTouchUp()
    {
        _motion.OnTouchUp();
    }

    public void GotoLinkPoint()
    {
        _motion.GotoLinkPoint();
    }

    public void GotoCashierPoint(Vector3 targetPos, TurningPoint nearTurningPoint, Callback<CustomerMotion> arriveCashier)
    {
        _motion.GotoCashierPoint(targetPos, nearTurningPoint, arriveCashier);
    }

    public void GotoShelvesPoint(ShelvesPoint point, Callback<ESHELVESTYPE> arriveShelves)
    {
        _motion.GotoShelvesPoint(point, arriveShelves);
    }

    public void StopAIWalk(TurningPoint[] points)
    {
        _motion.StopAIWalk(points);
    }

    /// <summary>
    /// Destroys the motion's GameObject; this Customer still holds the reference afterwards.
    /// </summary>
    public void DestoryCustomer()
    {
        GameObject.Destroy(_motion.gameObject);
    }
    /// <summary>
    /// A null or empty buy list calls onDone at once and spawns nothing, so onDone runs on both
    /// paths.
    /// </summary>
    public void Pack(PackageContainer packageContainer, Callback onDone)
    {
        List<ShoppingListData> goods = GetCurrentBuyList();
        if (goods == null || goods.Count == 0)
        {
            onDone();
            return;
        }
        packageContainer.SpawnPackages(CurEnterShelves, goods);
        PutPackagesToBarrow(packageContainer, onDone);
    }

    void PutPackagesToBarrow(PackageContainer packageContainer, Callback onDone)
    {
        Barrow barrow = _motion.Barrow;
        bool isLayDown = false;
        Vector3 eularAngle = Vector3.zero;
        // Only Fruit, Cake and Clothes can lay packages down. Facing Right flips them 180 degrees
        // about x, and facing Down tips them -90 degrees about x. Any other shelf or facing puts
        // them in upright with zero angles.
        if (CurEnterShelves == ESHELVESTYPE.Fruit || CurEnterShelves == ESHELVESTYPE.Cake || CurEnterShelves == ESHELVESTYPE.Clothes)
        {
            if (_motion.FaceType == ECHARACTERFACETYPE.Right)
            {
                isLayDown = true;
                eularAngle = new Vector3(180, 0, 0);
            }
            else if (_motion.FaceType == ECHARACTERFACETYPE.Down)
            {
                isLayDown = true;
                eularAngle = new Vector3(-90, 0, 0);
            }
        }
        barrow.PutPackagesIn(packageContainer, isLayDown, eularAngle, onDone);
        // The list is cleared as soon as PutPackagesIn returns, not inside onDone.
        ClearCurrentBuyList();
    }

    public void AddShelvesPointInList(ESHELVESTYPE type)
    {
        _motion.AddShelvesPointInList(type);
    }
    public void RemoveShelvesPointInList()
    {
        _motion.RemoveShelvesPointInList(CurEnterShelves);
    }

    public ShoppingListData[] GetShoppingList()
    {
        return _data.GetShoppingList();
    }

    public List<GoodsData> GetGoodsDataList()
    {
        return _data.GetGoodsDataList();
    }

    public ShoppingListData[] GetShoppingList(ESHELVESTYPE shelvesType)
    {
        return _data.GetShoppingList(shelvesType);
    }
    public bool CheckShelvesCanBuy(ESHELVESTYPE shelvesType)
    {
        return _data.CheckShelvesCanBuy(shelvesType);
    }
    public bool CheckContainDownShelves()
    {
        return _data.CheckContainDownShelves();
    }

    public bool CheckAllShoppingListDone()
    {
        return _data.CheckAllShoppingListDone();
    }

    public void BuySuccessOneGoods(Goods goods)
    {
        _data.BuySuccessOneGoods(goods);
    }
    public bool CheckGoodsBuyDone(Goods goods)
    {
        return _data.CheckGoodsBuyDone(goods);
    }

    public List<ShoppingListData> GetCurrentBuyList()
    {
        return _data.CurrentBuyList;
    }
    public void ClearCurrentBuyList()
    {
        _data.ClearCurrentBuyList();
    }

    /// <summary>
    /// Rebuilds the shopping list through CreateShoppingList rather than clearing it.
    /// </summary>
    public void ResetShoppingList()
    {
        _data.CreateShoppingList();
    }

    public void ShowShoppingList()
    {
        _data.ShowShoppingList();
    }

    void ShowCustomerDownGuide()
    {
        // The guide appears only if it was never completed, no other guide is showing, the
        // shopping list includes down-side shelves, and the SupermarketNear UI is already loaded.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_CustomerDownMove) && !GuideManager.Instance.GuideShow && CheckContainDownShelves())
        {
            UISupermarketNear ui = UIManager.Instance.GetLoadedUI(EUITYPE.SupermarketNear) as UISupermarketNear;
            if (ui != null)
            {
                ui.ShowDownBtnGuide();
            }
        }
    }
}
