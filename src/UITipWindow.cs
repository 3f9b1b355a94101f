/*
 * Generic confirm dialog. SetData stores the texts, button labels, callbacks and background type
 * and then calls Refresh for the layout. Button clicks run the stored callbacks when _handelAble
 * is set. The window does not close itself, so the callbacks must close it. OnResume also runs the
 * cancel callback.
 */
using UnityEngine.UI;
using UnityFramework;
using UnityEngine.EventSystems;
using UnityEngine;
using DG.Tweening;

public class UITipWindow : UIBase
{
    public Text Title;
    public Text LittleTitle;

    public Button BtnCancel;
    public Button BtnOK;

    public Text BtnCancelText;
    public Text BtnOKText;

    public Image[] BackImage;

    public Transform ArchorMiddle;
    public Transform ArchorLeft;
    public Transform ArchorRight;

    /// <summary>
    /// Either callback may be null; the matching click then does nothing.
    /// </summary>
    Callback OKCallbackFunc;
    Callback CancelCallbackFunc;

    /// <summary>
    /// An empty string means the matching text or button is hidden in Refresh.
    /// </summary>
    string Content = "";
    string SmallContent = "";
    string CancelText = "";
    string OKText = "";

    BgType Bgtype;

    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        EventListener();
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnResume()
    {
        // Resuming this window runs the cancel callback before base.OnResume.
        if(_handelAble)
        {
            OnCloseClick();
        }
        base.OnResume();

    }

    public override void OnPause()
    {
        base.OnPause();
    }

    /// <summary>
    /// The back key is ignored, so the dialog can only be left through its buttons or the
    /// callbacks.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    void OnCloseClick()
    {
        if (_handelAble)
        {
            if (CancelCallbackFunc != null)
            {
                CancelCallbackFunc();
            }
        }
    }

    void OnCancelClick()
    {
        if (_handelAble)
        {
            if (CancelCallbackFunc != null)
            {
                CancelCallbackFunc();
            }
        }
    }

    void OnOKClick()
    {
        if (_handelAble)
        {
            if (OKCallbackFunc != null)
            {
                OKCallbackFunc();
            }
        }
    }

    /// <summary>
    /// Every argument except bgtype has a default, so a bare SetData(type) shows no title, hides
    /// Cancel and leaves the OK label unchanged.
    /// </summary>
    public void SetData(BgType bgtype, string content = "",string okText = "",string cancelText = "", Callback okCallbackFunc = null, Callback cancelCallbackFunc = null, string smallContent = "") 
    {
        Bgtype = bgtype;
		Content = content;
		OKText = okText;
		CancelText = cancelText;
		OKCallbackFunc = okCallbackFunc;
		CancelCallbackFunc = cancelCallbackFunc;
        SmallContent = smallContent;
        Refresh();
    }

    void Refresh()
    {
        Title.text = Content;
        LittleTitle.text = SmallContent;

        Title.gameObject.SetActive(Content != "");
        LittleTitle.gameObject.SetActive(SmallContent != "");

        // With no cancel label only OK is shown, centred; otherwise OK moves to the right anchor
        // next to Cancel.
        if (CancelText == "")
        {
            BtnCancel.gameObject.SetActive(false);
            BtnOK.transform.position = ArchorMiddle.position;
        }
        else
        {
            BtnCancel.gameObject.SetActive(true);
            BtnCancelText.text = CancelText;
            BtnOK.transform.position = ArchorRight.position;
        }

        // With an empty okText the OK label keeps its previous text, whether from the prefab or an
        // earlier SetData.
        if(OKText != "")
        {
            BtnOKText.text = OKText;
        }

        if (BackImage != null)
        {
            for (int i = 0; i < BackImage.Length; i++)
            {
                // Only the entry whose index equals the BgType value is shown. Example: a value of
                // 1 shows BackImage[1] and hides the rest; a value outside the array hides all of
                // them.
                if (i == (int)Bgtype)
                {
                    BackImage[i].gameObject.SetActive(true);
                }
                else
                {
                    BackImage[i].gameObject.SetActive(false);
                }
            }
        }
    }

    void EventListener()
    {

        BtnOK.onClick.AddListener(OnOKClick);
        BtnCancel.onClick.AddListener(OnCancelClick);
    }
    
}
