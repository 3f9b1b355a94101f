/*
 * Edits a baby profile held as a list of strings, indexed as name, birth date, gender flag and
 * head id, and saves it through the player proxy. Open stores the list and a save callback, fills
 * the fields and subscribes to avatar results; Close unsubscribes and hides the child panels. A
 * head is chosen from a toggle grid, where the pick is staged in a temporary id until the
 * save-head button copies it into the list and saves at once. A date panel returns year, month and
 * day for the birth date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine ;
using UnityEngine.UI;
using System.IO;
using UnityFramework;
using Debug = UnityEngine.Debug;

public class BabyDataPanel : MonoBehaviour
{
    public Button SaveBtn;
    public Button PortraitBtn;
    public InputField NameInput;
    public InputField DateInput;
    public Toggle TogglePrince;
    public Toggle TogglePrincess;
    public Image BoyTog;
    public Image GirlTog;
    public Image Head;
    public Text UploadTip;
    public DatePanel DateP;
    public Button CancelBtn;
    public Button GetPicBtn;
    public Button ToCameraBtn;
    public GameObject TakePicChoose;
    public GameObject ChooseHeadPanel;
    public GameObject HeadPanel;
    public Sprite[] HeadList;
    public Button SaveHeadBtn;
    public Button NotSaveHeadBtn;
    
    /// <summary>
    /// headid indexes both HeadList and toggles, so it must stay below both counts; headidtemp
    /// holds a pick that has not been confirmed yet.
    /// </summary>
    private int headid = 0;
    private int headidtemp = 0;
    private List<string> _babyDataList;
    private Callback _saveCallback;
    private bool _handleAble;
    private List<Toggle> toggles = new List<Toggle>();

    void Start()
    {
        EventListener();
        ShwoHeadList(false);
    }

    public void Open(Callback callback, List<string> babyDataList)
    {
        _saveCallback = callback;
        _babyDataList = babyDataList;
        Refresh();
        gameObject.SetActive(true);
        // The save and gender handlers do nothing until the first Open sets this flag, and Close
        // does not clear it.
        _handleAble = true;
        // Removed again in Close, so avatar results reach this panel only between Open and Close.
        BroadcastManager.AddListener<string>((ushort)EBROADCASTEVENT_DEVICE.AvatarCallback, OnAvaterCallBack);
    }

    public void Close()
    {
        BroadcastManager.RemoveListener<string>((ushort)EBROADCASTEVENT_DEVICE.AvatarCallback, OnAvaterCallBack);
        if (ChooseHeadPanel.activeSelf)
        {
            ShwoHeadList(false);
        }
        if (DateP.gameObject.activeSelf)
        {
            DateP.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    public void ChooseDate()
    {
        DateP.gameObject.SetActive(true);
        DateP.Open(new DatePanel.DateResult(SetDate));
    }

    void EventListener()
    {
        PortraitBtn.onClick.AddListener(OnPortraitClick);
        CancelBtn.onClick.AddListener(OnCancelClick);
        GetPicBtn.onClick.AddListener(OnGetPicClick);
        ToCameraBtn.onClick.AddListener(OnToCameraClick);
        SaveBtn.onClick.AddListener(OnSaveClick);
        NameInput.onValueChanged.AddListener(OnNameChanged);
        TogglePrince.onValueChanged.AddListener(OnTogPriceChanged);
        TogglePrincess.onValueChanged.AddListener(OnTogPricessChanged);

        // Child i of the head panel gets HeadList[i], so HeadList needs at least as many sprites
        // as there are children. The toggle variable is declared inside the loop, so each lambda
        // reports its own toggle.
        for (int i = 0; i < HeadPanel.transform.childCount; i++)
        {
            var toggle = HeadPanel.transform.GetChild(i).GetComponent<Toggle>();
            toggles.Add(toggle);
            toggle.image.sprite = HeadList[i];
            toggle.onValueChanged.AddListener((bool value) => { ChooseHead(toggle,value); });
        }

        SaveHeadBtn.onClick.AddListener(OnSaveHeadClick);
        NotSaveHeadBtn.onClick.AddListener(OnNotSaveHeadClick);
    }

    void ChooseHead(Toggle toggle, bool value)
    {
        if (value)
        {
            // Toggle names are one-based numbers: a toggle named 3 stages head id 2. A name that
            // is not an integer makes int.Parse throw.
            headidtemp = (int.Parse(toggle.name) - 1);
        }
    }

    private void Refresh()
    {
        NameInput.text = "小宝贝";
        // Index 1 holds the date text. For index 2, "1" shows the girl marker and any other value
        // the boy marker. An empty index 3 keeps the current headid, which starts at 0.
        DateInput.text = _babyDataList[1];
        GirlTog.gameObject.SetActive(false);
        BoyTog.gameObject.SetActive(true);
        if ("1".Equals(_babyDataList[2]))
        {
            GirlTog.gameObject.SetActive(true);
            BoyTog.gameObject.SetActive(false);
        }

        if (!String.IsNullOrEmpty(_babyDataList[3]))
        {
            // A stored id that is not numeric makes int.Parse throw.
            headid = int.Parse(_babyDataList[3]);
        }
        SetHead();
    }

    private void OnPortraitClick()
    {
        ShwoHeadList(true);
    }

    public void OnCancelClick()
    {
        TakePicChoose.gameObject.SetActive(false);
        SaveBtn.gameObject.SetActive(true);
    }

    private void OnGetPicClick()
    {
        OnCancelClick();
        // Both avatar buttons ask the native side for an image saved as userHeadImage.png and
        // reported back through the avatar callback; the last argument is 2 here and 1 for the
        // camera button.
        DeviceEventHandle.Instance.CallFunction("SettingAvaterFormMobile", "DeviceEventHandle", "OnAvaterCallBack", "userHeadImage.png", "2");
    }

    private void OnToCameraClick()
    {
        OnCancelClick();
        DeviceEventHandle.Instance.CallFunction("SettingAvaterFormMobile", "DeviceEventHandle", "OnAvaterCallBack", "userHeadImage.png", "1");
    }

    private void OnSaveClick()
    {
        if (_handleAble)
        {
            //存储数据
            ProxyPlayer.Instance.SaveDatas(_babyDataList);
            // The callback runs after the list is saved and before the panel hides.
            if (_saveCallback != null)
            {
                _saveCallback();
            }
            Close();
        }
    }

    private void OnNameChanged(string text)
    {     
        _babyDataList[0] = "小宝贝";
    }

    private void OnNameEndEdit(string text)
    {
        if (text.Length > 5)
        {
            text = text.Substring(0,5);
        }
        _babyDataList[0] = text;
        NameInput.text = text;
        _babyDataList[0] = "小宝贝";
        NameInput.text = "小宝贝";
    }

    private void OnTogPriceChanged(bool boo)
    {
        if (_handleAble)
        {
            // A toggle turning off is ignored, so only the newly selected gender writes the flag:
            // "0" here, "1" in the princess handler.
            if (boo)
            {
                GirlTog.gameObject.SetActive(false);
                BoyTog.gameObject.SetActive(true);
                _babyDataList[2] = "0";
            }
        }
    }

    private void OnTogPricessChanged(bool boo)
    {
        if (_handleAble)
        {
            if (boo)
            {
                GirlTog.gameObject.SetActive(true);
                BoyTog.gameObject.SetActive(false);
                _babyDataList[2] = "1";
            }
        }
    }

    private void OnAvaterCallBack(string strResult)
    {
        // Success loads the saved file from persistent data into the head image; cancel and
        // failure leave the head unchanged.
        if (strResult.Equals(ENUM_AVATAR_RESULT.eResult_Success.ToString()))
        {
            StartCoroutine(LoadTexture("userHeadImage.png"));
        }
        else if (strResult.Equals(ENUM_AVATAR_RESULT.eResult_Cancel.ToString()))
        {
        }
        else if (strResult.Equals(ENUM_AVATAR_RESULT.eResult_Failed.ToString()))
        {
        }

    }

    private void SetPortrait()
    {
        Texture2D texture = null;
        string path = "";
        path = Application.persistentDataPath;
        if (File.Exists(path + "/userHeadImage.png"))
        {
            texture = FileTool.LoadTextureFile(path, "userHeadImage.png");
            if (texture != null)
            {
                // The sprite covers the whole texture and has a centred pivot.
                Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                Head.sprite = s;
                UploadTip.gameObject.SetActive(false);
            }
        }
    }

    private void SavePortraitPic()
    {
        Sprite s = Head.sprite;
        // Saving is skipped while the head shows the sprite named UI_Setting_Head. EncodeToPNG
        // needs a readable texture.
        if (s != null && s.name != "UI_Setting_Head")
        {
            byte[] byt = s.texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/userHeadImage.png", byt);
        }
    }

    private void SetDate(string x, string y, string z)
    {
        // Example: 2019, 04, 02 becomes 2019-04-02; the parts are joined as given, with no padding
        // added.
        DateInput.text = x + "-" + y + "-" + z;
        _babyDataList[1] = x + "-" + y + "-" + z;
    }

    private IEnumerator LoadTexture(string name)
    {
        Debug.Log("BabyDataPanel LoadTexture");
        // The load finishes before the first yield, so the head updates on the frame the coroutine
        // starts.
        Texture2D texture = FileTool.LoadTextureFile(Application.persistentDataPath, name);
        if (texture != null)
        {
            Debug.Log("BabyDataPanel LoadTexture Success");
            Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            Head.sprite = s;
            UploadTip.gameObject.SetActive(false);
        }
        yield return null;
    }
    
    public void ShwoHeadList(bool value)
    {
        if (ChooseHeadPanel)
        {
            if (ChooseHeadPanel.activeSelf != value) ChooseHeadPanel.SetActive(value);
            // Turning the saved head's toggle on fires ChooseHead if it was off, which stages
            // headid again in headidtemp.
            if (value) toggles[headid].isOn = true;
        }
    }

    private void OnSaveHeadClick()
    {
        ShwoHeadList(false);
        // Confirming copies the staged pick to list index 3 and saves straight away, without
        // waiting for the main save button.
        headid = headidtemp;
        _babyDataList[3] = headid.ToString() ;
        ProxyPlayer.Instance.SaveDatas(_babyDataList);
        SetHead();
    }

    private void SetHead()
    {
        Head.sprite = HeadList[headid];
    }

    private void OnNotSaveHeadClick()
    {
        // Cancelling only hides the grid, and headidtemp keeps the unconfirmed pick.
        ShwoHeadList(false);
    }



}
