/*
 * Builds the package objects for one shelf from a shopping list and places them on this container.
 * SpawnPackages chooses one of three layouts by shelf type. Each layout takes packages from
 * PackageCache by the bag type in the goods data and fills them through the package's own spawn
 * methods. It parents each package under a slot transform, resets its local transform, scales it
 * uniformly by BarrowScale and appends it to Packages. Packages is never cleared here, so repeated
 * spawns add up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class PackageContainer : MonoBehaviour 
{
    /// <summary>
    /// In the multi-package layout, group n-1 supplies the slots for n packages. The single-package
    /// layouts use slot 0 of group 0.
    /// </summary>
    [SerializeField]
    private GoodsGroupGameObj[] _groups;

    private List<PackageGameObj> _packages;
    public List<PackageGameObj> Packages
    {
        get { return _packages; }
    }

    public ESHELVESTYPE ShelvesType
    {
        get;
        set;
    }

    public PackageContainer()
    {
        _packages = new List<PackageGameObj>();
    }

    //一次生成一个货架的包裹，子类包裹上的处理要放到子类里处理
    public void SpawnPackages(ESHELVESTYPE shelvesType, List<ShoppingListData> goodsList)
    {
        ShelvesType = shelvesType;
        // Shelf types not listed here spawn nothing, but ShelvesType is still set to them.
        switch (shelvesType)
        {
            //包裹下根port数量为1，并且里面没有物体的包裹
            case ESHELVESTYPE.Fruit:
            case ESHELVESTYPE.Clothes:
            case ESHELVESTYPE.Cake:
                SpawnPackageWithoutGoods(goodsList);
                break;
            //包裹下根port数量等于货架上摆放的物体数量，根据包裹类型生成不同数量的物体
            case ESHELVESTYPE.Drink:
            case ESHELVESTYPE.DailyUse:
            case ESHELVESTYPE.Toy:
                SpawnPackageWithGoods(goodsList, true, false);
                break;
            // Drink, daily use and toy get one item per package. Snack passes isFull true and
            // seafood passes false.
            case ESHELVESTYPE.Snack:
                SpawnPackageWithGoods(goodsList, false, true);
                break;
            case ESHELVESTYPE.Seafood:
                SpawnPackageWithGoods(goodsList, false, false);
                break;
            //包裹下根port数量为1，将同种商品堆叠在一起的包裹
            case ESHELVESTYPE.Ice:
                SpawnPackageWithCombineGoods(goodsList);
                break;
        }
    }

    //生成一个空包裹（水果蔬菜）
    private void SpawnPackageWithoutGoods(List<ShoppingListData> goodsList)
    {
        // Only the first entry sets the bag type and label, and an empty list throws.
        GoodsData goodsData = XmlManager.Instance.GoodsData.GetGoodsData(goodsList[0].GoodsName);
        PackageGameObj package = GetOnePackageFromCache((EPACKAGETYPE) goodsData.PackingBagType);
        package.SetLable(goodsData.LableIndex);
        package.transform.SetParent(_groups[0].AllGoodsTrans[0]);
        package.transform.ResetLocal();
        package.transform.localScale = new Vector3(package.BarrowScale, package.BarrowScale, package.BarrowScale);
        _packages.Add(package);
    }

    //有物体需要生成到包裹中，子类的处理放到对应子类里, 能生成多种类不同物体的包裹
    /// <summary>
    /// isSingle表示放单个，isFull表示放的多个物体是装满包裹的，还是等于购物单上的商品数量
    /// 不满的情况下，会有真有空，真是货架上摆放的商品，空是等于购物单上的商品数量
    /// 装满的情况下，bagSize根据物体个数，小单位的袋子会计算出需要用的大的袋子是哪个，就保证了都是装满的
    /// </summary>
    private void SpawnPackageWithGoods(List<ShoppingListData> goodsList, bool isSingle, bool isFull)
    {
        GoodsGroupGameObj group;
        int goodsCount;
        // Example: five entries with four groups give goodsCount 4, log an error and use
        // _groups[3], and the fifth entry is not spawned. An empty list makes the group index -1
        // and throws.
        if (goodsList.Count > _groups.Length)//当购物单中的物体数量大于摆放这类物体的容器的数量的时候，生成到最多的数量
        {
            goodsCount = _groups.Length;
            Debug.LogError("包装数量过多，无法全部生成");
        }
        else
        {
            goodsCount = goodsList.Count;
        }

        group = _groups[goodsCount - 1];
        for (int i = 0; i < goodsCount; i++)
        {
            GoodsData goodsData = XmlManager.Instance.GoodsData.GetGoodsData(goodsList[i].GoodsName);

            PackageGameObj package = GetOnePackageFromCache((EPACKAGETYPE) goodsData.PackingBagType);
            if (isSingle)
            {
                package.SpawnSingleGoods(goodsList[i].GoodsName);
            }
            else
            {
                package.SpawnFullGoods(goodsList[i], isFull);
            }
            package.transform.SetParent(group.AllGoodsTrans[i]);
            package.transform.ResetLocal();
            package.transform.localScale = new Vector3(package.BarrowScale, package.BarrowScale, package.BarrowScale);
            _packages.Add(package);
        }
    }

    //生成有物体的包裹，摆放碎片的拼接物体
    private void SpawnPackageWithCombineGoods(List<ShoppingListData> partList)
    {
        // The whole list goes into one package, whose bag type comes from the first entry.
        GoodsData goodsData = XmlManager.Instance.GoodsData.GetGoodsData(partList[0].GoodsName);
        PackageGameObj package = GetOnePackageFromCache((EPACKAGETYPE) goodsData.PackingBagType);
        package.SpawnCombineGoods(partList);
        package.transform.SetParent(_groups[0].AllGoodsTrans[0]);
        package.transform.ResetLocal();
        package.transform.localScale = new Vector3(package.BarrowScale, package.BarrowScale, package.BarrowScale);
        _packages.Add(package);
    }

    private PackageGameObj GetOnePackageFromCache(EPACKAGETYPE type)
    {
        return PackageCache.Instance.GetPackageRes(type);
    }
}
