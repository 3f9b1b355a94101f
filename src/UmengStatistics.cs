/*
 * Names the analytics events and level tags reported for menu, parent-center and supermarket
 * actions. Event members take implicit values from 0 in list order, while level tags are pinned in
 * blocks of a thousand.
 */
using UnityEngine;
using UnityEngine.UI;

public enum UmengEvent
{
    #region
    //首页
    main_start,// 开始界面-开始游戏
    main_parents,// 开始界面-家长中心
    main_card,// 开始界面-学习卡片
    main_news,// 开始界面-发现新事物
    main_cartoon,// 开始界面-卡通形象
    main_moreapp,// 开始界面-更多好玩应用
                 //家长中心
    parents_message,// 家长中心-关于留言
    parents_aboutus,// 家长中心-关于我们
    parents_view,// 家长中心-查看卡片
    parents_rest,// 家长中心-儿童游戏时间管理
    parents_share,// 家长中心-分享好友
    parents_recapp,// 家长中心-应用推荐

    rest_time_setting,// 开始分钟自动退出-cout
    card_select,// 学习卡片-选项

    share_frind,// 分享好友-cout

    //一楼
    inside_heart,// 内导览点击爱心-cout
    inside_agreen_shopping,// 内导览接取购物单-同意
    inside_refuse_shopping,// 内导览接取购物单-拒绝
    inside_quit_shopping,// 内导览判定失败退出-cout
    inside_shoppinglist_up,// 购物单完成-round
    inside_shoppinglist_down,// 购物单失效
    inside_shoppinglist,// 购物单列表-round
    inside_shelves_tidy,// 点击砸墙活动

    //子流程统计
    cake_big,// 点击二维码大
    cake_cup,// 点击二维码杯
    cake_doughnut,// 点击二维码甜甜圈
    cake_select,// 点击土司选择

    clothes_change_shelves,// 点击切换货架
    clothes_model_dress,// 选择换装衣服
    clothes_drag_shelves,// 拖拽购买的衣服

    toy_drag_rag,// 拖拽抹布按钮
    #endregion

    #region
    /// <summary>
    /// These two come after toy_drag_rag, so adding events above them shifts their values.
    /// </summary>
    cake_type_select,//点击切头不切头
    ice_type_select,//点击马卡龙、甜筒、方形
    #endregion

}

#region 游戏场景标签
/// <summary>
/// Within each block the last digits match by category, so a tidy tag and its buy tag differ by
/// exactly 1000, e.g. clothes_tidy 1004 and clothes_buy 2004.
/// </summary>
public enum UmengLevel
{
    // 燃烧卡路里
    snack_tidy = 1000,// 零食
    fruit_tidy = 1001,// 生鲜
    drink_tidy = 1002,// 饮品
    daily_tidy = 1003,// 日化
    clothes_tidy = 1004,// 服饰
    seafood_tidy = 1005,// 海鲜
    cake_tidy = 1006,// 蛋糕

    // 购物指南
    snack_buy = 2000,// 零食
    fruit_buy = 2001,// 生鲜
    drink_buy = 2002,// 饮品
    daily_buy = 2003,// 日化
    clothes_buy = 2004,// 服饰
    seafood_buy = 2005,// 海鲜
    cake_buy = 2006,// 蛋糕

    // 动物城
    ashan_buy = 3000,// 阿杉
    hulaoshi_buy = 3001,// 胡老师
    maoba_buy = 3002,// 猫霸
    maoma_buy = 3003,// 猫妈
    maoxiaomei_buy = 3004,// 猫小妹
    tuxiaobai_buy = 3005,// 兔小白
    xiaolang_buy = 3006,// 小浪
}
#endregion
