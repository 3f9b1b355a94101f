/*
 * Fills a parent-area scroll view with two groups of recommendation cards: a fixed set of ad cards
 * assigned in the inspector, and app cards cloned from a template and reused through a queue. Open
 * stores the click handler, then Init copies the ad and app lists out of ProxyNetData and resets
 * the content height, and then Refresh binds data to cards and grows the content height. The order
 * matters because Refresh relies on the pool, the list and the arrays that Init prepares. Clicks
 * from every card go through OnRecommendClick to the handler given to Open, which Close clears.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecAppScroll : MonoBehaviour
{
    public GameObject Ads;
    [SerializeField] SongRecommendUI AdTemplate;
    [SerializeField] SongRecommendUI AppTemplate;
    [SerializeField] Transform Archor;
    [SerializeField] RectTransform ScrollContent;
    [SerializeField] RectTransform AppContent;

    /// <summary>
    /// These are new arrays built from the ProxyNetData lists, so adding or removing entries in
    /// those lists later does not change what the cards were bound to.
    /// </summary>
    ParentCenter[] ParentCenterAd;
    ParentCenter[] ParentCenterValue;

    List<int> _adIndex;

    Callback<string, string> _onRecommendClick;

    GameObject _copyline;

    /// <summary>
    /// Ad cards are prebuilt in the scene, and Refresh fills them by position, one card per ad
    /// entry.
    /// </summary>
    [SerializeField]
    List<SongRecommendUI> ParentCenterAdObj;
    /// <summary>
    /// App cards currently shown under AppContent, in the same order as ParentCenterValue.
    /// </summary>
    List<SongRecommendUI> ParentCenterAPPObj;

    /// <summary>
    /// Pool of inactive app cards: Refresh returns every shown card here before it redraws, and
    /// CloneTableCell tops it up so Dequeue always has a card to hand out.
    /// </summary>
    Queue<SongRecommendUI> _loadedCells;


    public void Open(Callback<string, string> onClick)
    {
        _onRecommendClick = onClick;
        Init();
        Refresh();
        gameObject.SetActive(true);
    }

    public void Close()
    {
        _onRecommendClick = null;
        gameObject.SetActive(false);
    }

    private void Init()
    {
        if (ProxyNetData.Instance.ParentCenterAd != null)
        {
            //初始化广告Icon
            Ads.SetActive(true);
            List<ParentCenter> alList = new List<ParentCenter>();
            alList.AddRange(ProxyNetData.Instance.ParentCenterAd);
            ParentCenterAd = alList.ToArray();

            // A list that exists but is empty is handled like a missing one: the ad row is hidden
            // and AppContent's top edge moves to 0 so the app grid takes the freed space.
            if (ProxyNetData.Instance.ParentCenterAd.Count == 0)
            {
                Ads.SetActive(false);
                AppContent.offsetMax = new Vector2(AppContent.offsetMax.x, 0);
            }
        }
        else
        {
            Ads.SetActive(false);
            AppContent.offsetMax = new Vector2(AppContent.offsetMax.x, 0);
        }

        if (ProxyNetData.Instance.ParentCenterValue != null)
        {
            List<ParentCenter> alList = new List<ParentCenter>();
            alList.AddRange(ProxyNetData.Instance.ParentCenterValue);
            ParentCenterValue = alList.ToArray();
        }

        if (_loadedCells == null)
        {
            _loadedCells = new Queue<SongRecommendUI>();
        }

        if (ParentCenterAPPObj == null)
        {
            ParentCenterAPPObj = new List<SongRecommendUI>();
        }

        // Resets the content to a base height of 450 on every Open. Refresh adds rows on top of
        // this, so without the reset the height would grow again on each reopening.
        ScrollContent.sizeDelta = new Vector2(0, 450);
    }

    private void Refresh()
    {
        //刷新Ad
        if (ParentCenterAd != null)
        {
            for (int i = 0; i < ParentCenterAd.Length; i++)
            {
                ParentCenterAdObj[i].gameObject.SetActive(true);
                ParentCenterAdObj[i].Init(ParentCenterAd[i], OnRecommendClick);
            }
        }

        //回收
        for (int i = 0; i < ParentCenterAPPObj.Count;)
        {
            ParentCenterAPPObj[i].gameObject.SetActive(false);
            ParentCenterAPPObj[i].transform.SetParent(transform);
            _loadedCells.Enqueue(ParentCenterAPPObj[i]);

            ParentCenterAPPObj.RemoveAt(i);

        }

        //刷新App
        int length = 0;

        if (ParentCenterValue != null)
        {

            // Makes sure the pool holds at least one card per entry before the loop dequeues.
            CloneTableCell(ParentCenterValue.Length);

            for (int i = 0; i < ParentCenterValue.Length; i++)
            {
                SongRecommendUI obj = _loadedCells.Dequeue();
                obj.Init(ParentCenterValue[i], OnRecommendClick);
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(AppContent);
                // SetParent keeps the world scale by default, which can leave a cloned card at an
                // odd local scale, so it is forced back to 1.
                obj.transform.localScale = Vector3.one;
                ParentCenterAPPObj.Add(obj);

                // Counts one grid row per five cards: i = 0, 5, 10 … each start a row, so 7
                // entries give 2 rows.
                if (i % 5 == 0)
                {
                    length += 1;
                }
            }
        }
        // The height grows by 255 per row on top of the base set in Init; for example, 7 apps give
        // 450 + 2 × 255 = 960.
        float height = ScrollContent.rect.height + length * 255;

        ScrollContent.sizeDelta = new Vector2(0, height);
    }

    void AddTableCells(ParentCenter[] info)
    {
        int length = 0;

        CloneTableCell(info.Length);

        for (int i = 0; i < info.Length; i++)
        {
            SongRecommendUI obj = _loadedCells.Dequeue();
            obj.Init(info[i], OnRecommendClick);
            obj.gameObject.SetActive(true);
            obj.transform.SetParent(AppContent);

            if (i % 5 == 0)
            {
                length += 1;
            }
        }
        float height = ScrollContent.rect.height + length * 255;
        ScrollContent.sizeDelta = new Vector2(0, height);
    }



    /// <summary>
    /// 克隆出对应数量的对象
    /// </summary>
    private void CloneTableCell(int infoCount)
    {


        // Creates only the shortfall: with 3 pooled cards and 8 entries it instantiates 5. New
        // cards start inactive and without a parent until Refresh places them.
        if (infoCount > _loadedCells.Count)
        {
            int needAmount = infoCount - _loadedCells.Count;

            for (int i = 0; i < needAmount; i++)
            {
                var instance = (GameObject.Instantiate(AppTemplate.gameObject) as GameObject).GetComponent<SongRecommendUI>();
                instance.gameObject.SetActive(false);
                _loadedCells.Enqueue(instance);
            }
        }
    }

    /// <summary>
    /// Forwards the click only while a handler is set, so clicks after Close are dropped.
    /// </summary>
    private void OnRecommendClick(string url, string title)
    {
        if (_onRecommendClick != null)
        {
            _onRecommendClick.Invoke(url, title);
        }
    }

    private bool AdIndex(int index)
    {
        if (index == 0 || index == 1)
        {
            return true;
        }
        return false;
    }

}
