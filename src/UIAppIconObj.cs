/*
 * Fills a list entry from a ParentCenter record (title, info, picture and URL). When the click
 * region is pressed, it passes the URL and the shown name to the callback given to Init. The
 * listener is added on enable and removed on disable, so toggling the object does not stack
 * handlers.
 */
using UnityEngine; 
using UnityEngine.UI;

/// <summary> 
/// 主题图标对象 
/// </summary> 
public class UIAppIconObj : MonoBehaviour
{
    private int _id;
    /// <summary> 
    /// 图标 
    /// </summary> 
    public RawImage Icon;
    /// <summary> 主题名字 </summary> 
    public Text Name; 
    public Text Describe; 
    /// <summary> 点击区域 </summary> 
    public Button ClickRegion; 
    /// <summary> 点击按钮跳转的url地址 </summary> 
    public string URL;

    public Image IsNew;

    public int Id
    {
        get { return _id; }
    }

    /// <summary>
    /// 美术个人信息的链接打开，需添加回调
    /// </summary>
    private Callback<string, string> _clickCallBack;

    public Callback<string, string> ClickCallBack
    {
        get { return _clickCallBack; }
        set { _clickCallBack = value; }
    }

    void OnEnable()
    {
        if (ClickRegion)
        {
            ClickRegion.onClick.AddListener(OnButtonClick);
        }
    }
    void OnDisable() 
    { 
        if (ClickRegion) 
        {
            ClickRegion.onClick.RemoveListener(OnButtonClick);
        } 
    }

    public virtual void Init(ParentCenter parent, Callback<string, string> clickCb)
    {
        // A null parent leaves the texts, URL and callback as they were. The picture arrives
        // through a callback, and a null texture keeps the old one.
        if (parent != null)
        {
            if (Name != null)
            {
                Name.text = parent.Title;
            } 
            if (Describe != null)
            {
                Describe.text = parent.Info;
            } 
            if (Icon != null)
            {
                parent.GetPic(delegate (Texture2D getTex)
                { 
                    if (getTex != null) 
                    { 
                        Icon.texture = getTex; 
                    } 
                });
            }
            URL = parent.URL;
            _clickCallBack = clickCb;
        }
    }

    protected void OnButtonClick()
    {
        // Does nothing until Init has stored a callback.
        if (_clickCallBack != null)
        {
            _clickCallBack(URL, Name.text);
        }
    }
}
