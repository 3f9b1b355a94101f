/*
 * One icon cell in the more-apps list. Init copies an App's title, info, texture and new state
 * into whichever UI parts are assigned. It then shows either the open marker or the view marker,
 * depending on whether the package is installed. The click listener is attached only while the
 * object is enabled, and a click passes the stored App to the callback given to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityFramework;

public class UIMoreAppRecIcon : MonoBehaviour
{
    /// <summary>图标ID</summary>
    private int _id;
    /// <summary>图标</summary>
    public RawImage Icon;
    /// <summary>名字</summary>
    public Text Name;
    /// <summary>描述</summary>
    public Text Describe;
    /// <summary>点击区域</summary>
    public Button ClickRegion;
    /// <summary>URL</summary>
    public string URL;
    /// <summary>PackageName</summary>
    public string PackageName;
    /// <summary>New</summary>
    public Image IsNew;

    public GameObject OpenAPP;
    public GameObject LookAPP;

    private Callback<App> _clickCallBack;
    private App _app;

    /// <summary>回调</summary>
    public Callback<App> ClickCallBack
    {
        get { return _clickCallBack; }
        set { _clickCallBack = value; }
    }

    #region Public

    /// <summary>
    /// Adding the listener here and removing it in OnDisable means toggling the cell on and off
    /// does not pile up listeners.
    /// </summary>
    private void OnEnable()
    {
        if (ClickRegion)
        {
            ClickRegion.onClick.AddListener(OnButtonClick);
        }
    }

    private void OnDisable()
    {
        if (ClickRegion)
        {
            ClickRegion.onClick.RemoveListener(OnButtonClick);
        }
    }

    /// <summary>默认界面图标初始化</summary>
    public virtual void Init(App app, Callback<App> clickCb)
    {
        // A null app leaves the cell as it was, including any earlier callback.
        if (app == null)
        {
            return;
        }

        _app = app;

        if (Name != null)
        {
            Name.text = _app.Title;
        }

        if ( Describe != null)
        {
            Describe.text = _app.Info;
        }

        if (Icon != null)
        {
            // The texture arrives through a callback, and a null result keeps whatever texture the
            // cell already showed.
            _app.GetPic(getTex => {
                if (getTex != null)
                    Icon.texture = getTex;
            });
        }

        if (IsNew != null)
        {
            ////判断显示
            IsNew.gameObject.SetActive(_app.State == NETWORKSTATE.New);
        }

        // Both markers must be assigned before either of them is toggled.
        if (OpenAPP && LookAPP)
        {
            if (UIMoreApp.IsInstalledADiscountApp(_app.PackageName))
            {
                OpenAPP.SetActive(true);
                LookAPP.SetActive(false);
            }
            else
            {
                OpenAPP.SetActive(false);
                LookAPP.SetActive(true);
            }
        }

        URL = _app.URL;
        PackageName = _app.PackageName;
        _clickCallBack = clickCb;
    }
    #endregion
    #region Private
    /// <summary>点击事件</summary>
    protected void OnButtonClick()
    {
        // Until Init has set a callback, clicks do nothing.
        if (_clickCallBack != null)
        {
            _clickCallBack(_app);
        }
    }
    #endregion
    #region Property
    /// <summary>ID</summary>
    public int Id
    {
        get { return _id; }
    }
    #endregion
}
