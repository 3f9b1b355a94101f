/*
 * Displays one DiscoveryInfo entry as a clickable cell and passes its URL and title to the click
 * callback given to Init; pooled cells are reused, so Init may run many times on one instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDiscoveryTableCell : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text info;
    [SerializeField]
    private Text readCount;
    [SerializeField]
    private RawImage image;
    private DiscoveryInfo _info;
    private string url;
    private Callback<string, string> _onClickCallback;
    void Awake()
    {
        Button btn = GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.AddListener(OnCellClick);
        }
    }

    public void Init(DiscoveryInfo disInfo , Callback<string, string> clickCb)
    {
        if (disInfo != null)
        {
            _info = disInfo;
            if (title != null)
            {
                title.text = disInfo.Title;
            }
            if (info != null)
            {
                info.text = disInfo.Info;
            }
            if (readCount != null)
            {
                readCount.text = disInfo.ReadCount + " 人阅读";
            }
            if (image != null) 
            {
                disInfo.GetPic(getTex=> {
                    // The picture may arrive after the cell was reused for another entry;
                    // comparing _info with the captured disInfo drops such late textures.
                    if (getTex != null && _info == disInfo)
                    {
                        image.texture = getTex;
                    }
                });
            }
            url = disInfo.URL;
        }
        // Set even when disInfo is null, in which case the cell keeps showing its previous entry.
        _onClickCallback = clickCb;
    }

    private void OnCellClick()
    {
        if (_onClickCallback != null && _info != null)
        {
            _onClickCallback(_info.URL, _info.Title);
        }
    }
}
