/*
 * Declares the shared enumerations the rest of the game switches on: play steps and their stages,
 * customer, goods and shelf states, guide hints, broadcast event ids, UI screens and layers, and
 * parental rest and settings choices. Nothing here runs code apart from attributes; the meaning
 * lies in each member's underlying number. Most enums count up from zero in declaration order, so
 * inserting a member mid-list renumbers everything after it. Explicit values pin the blocks that
 * must not move.
 */
using UnityEngine;
using UnityFramework;
using DG.Tweening;

#region BgType 背景类型枚举
/// <summary>
/// Normal is 0, so an unset default reads as Normal.
/// </summary>
public enum BgType
{
    Normal = 0,
    Warn,
    Error,
}
#endregion

#region EBODYPARTTYPE 身体部位枚举
public enum EBODYPARTTYPE
{
    Head = 0,
    Upper,
    Lower,
    Foot,
}
#endregion

#region ECAKEORICETYPE 蛋糕或冰淇淋类型枚举
public enum ECAKEORICETYPE
{
    Type1 = 0,
    Type2,
    Type3,
}
#endregion

#region ECHARACTERFACETYPE 角色朝向枚举
public enum ECHARACTERFACETYPE
{
    Left = 0,
    Right,
    Up,
    Down,
}
#endregion

#region 顾客动画状态枚举
/// <summary>
/// ShoppingDone sits at 0 rather than Idle, so an unset field of this type reads as ShoppingDone,
/// not as the idle animation.
/// </summary>
public enum ECUSTOMERANIMTYPE
{
    ShoppingDone = 0,
    Idle,//闲置
    Walk,//走路
    Push,//推购物车
    PushIdle,//原地推购物车
    Turn,//转身
    Wave,//挥手
}
#endregion

#region 顾客碰撞角色类型枚举
public enum ECUSTOMERCOLLIDERTYPE
{
    None = 0,
    Big,
    Small,
}
#endregion

#region ECUSTOMERSTATE 顾客状态枚举
/// <summary>
/// AIWalking is 0, so a new customer state defaults to walking outside until something sets it.
/// </summary>
public enum ECUSTOMERSTATE
{
    AIWalking = 0,
    AIWalkingHide,
    InsideShopping,
    ShelveShopping,
    Clearing,
}
#endregion

#region EGAMESTEPTYPE 游戏流程节点名枚举  首尾None
/// <summary>
/// Each Buy step gets an even number and its Tidy step the next odd one, e.g. FruitBuy 2 and
/// FruitTidy 3, IceBuy 16 and IceTidy 17. None at -1 lies below every real step.
/// </summary>
public enum EGAMESTEP
{
    None = -1,
    Outside,
    Inside,
    FruitBuy,
    FruitTidy,
    SnackBuy,
    SnackTidy,
    DailyBuy,
    DailyTidy,
    DrinkBuy,
    DrinkTidy,
    ClothesBuy,
    ClothesTidy,
    SeafoodBuy,
    SeafoodTidy,
    CakeBuy,
    CakeTidy,
    IceBuy,
    IceTidy,
    /// <summary>
    /// ToyBuy jumps to 20 because 18 and 19 are pinned to Settlement and ShoppingDone below.
    /// Without the jump, ToyBuy and ToyTidy would take 18 and 19 and silently share those values,
    /// since C# allows duplicate enum values. A new member placed right after IceTidy would hit the
    /// same clash.
    /// </summary>
    ToyBuy = 20,
    ToyTidy,
    /// <summary>
    /// Although declared after the toy steps, these are numbered 18 and 19, so ordering by value
    /// puts them between IceTidy and ToyBuy, not at the end.
    /// </summary>
    Settlement = 18,
    ShoppingDone = 19,
}
#endregion

#region EGAMESTEPSTAGE 游戏流程节点阶段枚举  首尾None
/// <summary>
/// None is 0, then the stages count up to StepFinish at 19; only StepBegin and StepFinish bracket
/// the waiting and control stages between them.
/// </summary>
public enum EGAMESTEPSTAGE
{
    None = 0,
    StepBegin,
    WaitClick,
    WaitCellClick,
    WaitGroundingObjClick,
    IsDragControl,
    IsDoAnim,
    WaitJarClick,
    WaitScannerClick,
    WaitRagClick,
    WaitPushBtnClick,
    WaitNetClick,
    WaitTemOrOxyBtnClick,
    WaitCupClick,
    WaitBaseClick,
    WaitMiddleClick,
    WaitTopClick,
    WaitPackageClick,
    WaitBillClick,
    StepFinish,
}
#endregion

#region EBROADCASTEVENT_GAME 游戏类广播事件ID枚举  开头为EBROADCASTEVENT_GAME_
/// <summary>
/// Game ids are ushort and start at 2000, ending with DestorySettlementScene at 2026. UI ids start
/// at 1000 and test ids at 3000, so the three enums keep apart while each stays under a thousand
/// members. Append new ids at the end, because inserting mid-list renumbers the later ones.
/// </summary>
public enum EBROADCASTEVENT_GAME : ushort
{
    OnLetterSeleted = 2000,
    RequestAdData,
    GoStep,
    SetOutsideActive,
    StopOutsideAudio,
    ResumeOutsideAudio,
    ReadyToComeInSupermarket,
    LeaveSupermarket,
    InsidePlayGetHeartAudio,
    InsidePlayGetHeartAudioDone,
    DeactiveInsideScene,
    OnBtnQuitShoppingClick,
    CustomerUpOrDown,
    CustomerGotoShelves,
    ShoppingFinish,
    SelectCashPayment,
    SelectMobilePayment,
    PayCashDone,
    ShowClothesShelves,
    ShowShoeshatsShelves,
    ModelRotateAround,
    ModelWearOrTakeoffClothes,
    QuitClothesTidy,
    BeginMakeCakeOrIce,
    SelectCakeOrIceOnePart,
    CompleteCakeOrIceCurPart,
    DestorySettlementScene,
}
#endregion

#region EBROADCASTEVENT_UI UI类广播事件ID枚举  开头为EBROADCASTEVENT_UI_
/// <summary>
/// These run from 1000 up to RestTimeChanged at 1021.
/// </summary>
public enum EBROADCASTEVENT_UI : ushort
{
    DisplayPlayGameBtnKey = 1000,
    UIAdClosed,
    UISupermarketNear_ShowGuidepost,
    UISupermarketNear_HideGuidepost,
    UISupermarketNear_SetLeftGuidepost,
    UISupermarketNear_SetRightGuidepost,
    UIShoppingList_Reset,
    UIShoppingList_Filter,
    UIShoppingList_GoodsBuyEnough,
    UISettlement_SpawnMoney,
    UISettlement_DestroyMoney,
    UISettlement_SetMoneyPosEff,
    UICakeIceTidy_ShowCompleteBtn,
    UICakeIceTidy_ShowNextGoodsList,
    OpenBigImgPanelKey,
    ShareBackKey,
    ParentLockResult,
    UIRestPanelClosed,
    Discovery_TablePage,
    GuideReleaseAudio,
    DownLoadApkCheckDone,
    RestTimeChanged,
}
#endregion

#region EBROADCASTEVENT_UI_Test Test类广播事件ID枚举  开头为EBROADCASTEVENT_Test_
/// <summary>
/// These run from 3000 to ReplayWelcomeTalk at 3002.
/// </summary>
public enum EBROADCASTEVENT_Test : ushort
{
    JumpToStep = 3000,
    GuestApper,
    ReplayWelcomeTalk,
}
#endregion

#region EBROADCASTEVENT_DEVICE 设备类广播事件ID枚举
/// <summary>
/// What the phone's native side reports back through DeviceEventHandle and DeviceManager. The uuid
/// keeps the id 6 that its listener was written against; the others follow it.
/// </summary>
public enum EBROADCASTEVENT_DEVICE : ushort
{
    DeviceUuid = 6,
    AvatarCallback,
    WebViewClosed,
    NetworkStageChanged,
}
#endregion

#region EGOODSSTATE 商品状态枚举
/// <summary>
/// There are no explicit values, so Normal is 0 and the unset default.
/// </summary>
public enum EGOODSSTATE
{
    Normal,
    Buy,
    Arrangement,
    Discard,
    Grounding
}
#endregion

#region EGOODSTEMPERATURE 商品温度枚举
public enum EGOODSTEMPERATURE
{
    Normal = 0,
    Ice,
}
#endregion

#region EGUIDENAME 引导动画枚举
/// <summary>
/// Hints take implicit values from 0 in list order. Blank lines group them by sub-flow but add no
/// gap, so Guide_ClickFruitDiscard simply follows Guide_ClickHeart.
/// </summary>
public enum EGUIDENAME
{
    Guide_ClickCustomer,
    Guide_CustomerRightMove,
    Guide_ClickShoppingList,
    Guide_FirstTidyGuide,
    Guide_ClickSnackTidy,
    Guide_ClickFruitTidy,
    Guide_ClickDrinkTidy,
    Guide_ClickBabyTidy,
    Guide_ClickDailyTidy,
    Guide_ClickToyTidy,
    Guide_ClickClothesTidy,
    Guide_ClickSeafoodTidy,
    Guide_ClickMeatTidy,
    Guide_ClickFastfoodTidy,
    Guide_ClickIceTidy,
    Guide_ClickCakeTidy,
    Guide_CustomerDownMove,
    Guide_ClickMedalWall,
    Guide_ClickBarrowGoods,
    Guide_DragMoney,
    Guide_ClickBill,
    Guide_ClickHeart,

    Guide_ClickFruitDiscard,
    Guide_DragFruitGrounding,
    Guide_ClickFruitBuy,

    Guide_ClickSnackCover,
    Guide_DragSnackGrounding,
    Guide_ClickSnackBuyBtn,
    Guide_ClickSnackJar,

    Guide_ClickDrinkBuy,
    Guide_DragDrinkScanner,
    Guide_DragDrinkGrounding,

    Guide_ClickDailyBuy,
    Guide_ClickDailyArrangement,

    Guide_ClickSeafoodNetDiscard,
    Guide_DragSeafoodTemBtn,
    Guide_ClickSeafoodOxyBtn,
    Guide_ClickSeafoodNetBuy,

    Guide_ClickClothSecondUI,
    Guide_ClickClothFirstUI,
    Guide_ClickClothFinishBtn,
    Guide_DragClothShelves,
    Guide_ClickClothBuy,
    Guide_ClickClothShelvesBtn,

    Guide_ClickCakeFirstUI,
    Guide_ClickCakeFinishOnePart,
    Guide_ClickCakeBuy,

    Guide_ClickIceFirstUI,
    Guide_ClickIceFinishOnePart,
    Guide_ClickIceBuy,

    Guide_ClickToyBtn,
    Guide_DragToyRag,
    Guide_ClickToyGoods,
}
#endregion

#region EGUIDETYPE 引导动作枚举
public enum EGUIDETYPE
{
    Click,//点击
    Drag,//拖拽
}
#endregion

#region EINSIDETYPE 室内场景类型枚举
public enum EINSIDETYPE
{
    Far,
    Near
}
#endregion

#region ELEARNINGCARDDRAGMODE 拖拽模式枚举
public enum ELEARNINGCARDDRAGMODE
{
    Unchange = 0,
    LeftMove,
    RightMove,
}
#endregion

#region EGESTURESHOWTYPE 手势模式枚举
public enum EGESTURESHOWTYPE
{
    Normal = 0,
    Left,
    Up,
}
#endregion

#region ENUM_AVATAR_RESULT 头像结果枚举
/// <summary>
/// eResult_Failed is 0, so an unset result reads as a failure, not as success or cancel.
/// </summary>
public enum ENUM_AVATAR_RESULT
{
    eResult_Failed = 0,
    eResult_Camera,
    eResult_Picture,
    eResult_Cancel,
    eResult_Success,
    eResult_Finish,
}
#endregion

#region EPACKAGETYPE 包装类型枚举
public enum EPACKAGETYPE
{
    None = 0,
    Jar,
    KraftBag,
    TransparentBag,
    PastryBox,
    FastFoodBox,
    TransparentCover,
}
#endregion

#region EPROXYTYPE 代理类型枚举
public enum EPROXYTYPE
{
    ProxyPlayer,
    ProxyGame,
    ProxyNetData
}
#endregion

#region ESEAFOODCONTROLTYPE 海鲜控制类型枚举
public enum ESEAFOODCONTROLTYPE
{
    None = 0,
    Tem,
    Oxy,
}
#endregion

#region ESHELVESSTATE 货架状态枚举
public enum ESHELVESSTATE
{
    Lock = 0,
    Unlock,
}
#endregion

#region ESHELVESTYPE 货架类型枚举
/// <summary>
/// None is 0 and Cake is 13. The list also holds BabyUse, Meat, FastFood and Shoeshats, which have
/// no matching step in EGAMESTEP.
/// </summary>
public enum ESHELVESTYPE
{
    None = 0,
    Fruit,
    Snack,
    Drink,
    BabyUse,
    DailyUse,
    Toy,
    Clothes,
    Shoeshats,
    Seafood,
    Meat,
    FastFood,
    Ice,
    Cake,
}
#endregion

#region ETALKINDEX 对话序号枚举
/// <summary>
/// Numbering starts at 1, so each value equals the number in its name; the default 0 matches no
/// member.
/// </summary>
public enum ETALKINDEX
{
    One = 1,
    Two,
    Three,
}
#endregion

#region NETWORKSAVEKEY 网络数据存储键枚举
public enum NETWORKSAVEKEY
{
    startAd = 0,
    discoveryAd,
    discovery,
    parentCenterAd,
    parentCenter,
    share,
}
#endregion

#region NETWORKSTATE 网络标记状态枚举
public enum NETWORKSTATE
{
    None = 0,
    New,
    Hot,
    Rec,
}
#endregion

#region PrivacyType 隐私协议类型枚举
public enum PrivacyType
{
    Privacy = 0,
    UseAgreement,
}
#endregion

#region RestState 休息状态枚举
/// <summary>
/// UnCount is 0, so rest state starts out uncounted until set.
/// </summary>
public enum RestState
{
    UnCount = 0,
    StateNormal,
    StateRest,
}
#endregion

#region SettingChildPanelType 设置子面板类型枚举
public enum SettingChildPanelType
{
    None = 0,
    PersonCenter,
    AboutUs,
    FeedBack,
    Setting,
    RecFriend,
    RecApp,
}
#endregion

#region EUILEVELTYPE UI层级枚举
namespace UnityFramework
{
    /// <summary>
    /// Tooltip attributes only change how Unity's inspector describes a member. The levels count
    /// from Hide 0 up to Tip 4.
    /// </summary>
    public enum EUILEVELTYPE
    {
        Hide = 0,
        [Tooltip("主屏UI弹窗层级，单一存在")]
        Main,
        [Tooltip("中UI弹窗层级")]
        Middle,
        [Tooltip("弹窗层级")]
        Pop,
        [Tooltip("提示UI弹窗层级")]
        Tip
    }
}
#endregion

#region EUIMANAGERSTAGE 管理器阶段枚举
namespace UnityFramework
{
    public enum EUIMANAGERSTAGE
    {
        Normal,
        Loading
    }
}
#endregion

#region EUITYPE UI名枚举

///！！！添加新UI的时候这里也得添加，路径在UIConfigData中 保持一致即可
namespace UnityFramework
{
    /// <summary>
    /// Screens fall into numbered blocks: 0 up to LearningCard at 13, TipWindow pinned at 99, 100
    /// up to MoreApp at 111, and 200 up to PermitGuideTip at 205. A member appended to a block
    /// continues from its last value, so the first block has room up to 98 before it reaches
    /// TipWindow.
    /// </summary>
    public enum EUITYPE
    {
        None = 0,
        MainMenu,
        Loading,
        SupermarketFar,
        SupermarketNear,
        ShoppingList,
        Settlement,
        ShoppingListWin,
        ShoppingDone,
        ClothesBuy,
        ClothesTidy,
        CakeIceTidy,
        ShelvesLoading,
        LearningCard,
        TipWindow = 99,
        Setting = 100,
        ParentLock,
        Rest,
        CakeAlbum,
        SharePanel,
        AnimaCity,
        Discovery,
        StartAd,
        Guide,
        TipAd,
        DownloadApk,
        MoreApp,
        BtnReturn = 200,
        BtnYes,
        Privacy,
        PermitTip,
        PermitFailTip,
        PermitGuideTip,
    }
    #endregion

    #region UIDestroyType UI销毁过渡方式枚举
    /// <summary>
    /// Destory is 0, so an unset value means destroy-on-hide.
    /// </summary>
    public enum UIDestroyType
    {
        /// <summary> 单次使用的UI，隐藏的同时销毁，仅需maximun个Panal就可支持同时最大数量，且该ui不能被隐藏，动画委托 </summary>
        Destory = 0,
        /// <summary> 可被重复使用的UI，隐藏到父节点下，需控制对象池大小，动画会造成其他UI穿透点击 </summary>
        Hide
    };
    #endregion
}
