/*
 * Decides whether the privacy prompt must show and handles its buttons. Two PlayerPrefs keys hold
 * the state: Privacy is 1 once the user agreed and 0 otherwise, and PrivacyUpdateVersion is the
 * last accepted policy version as a string, or -1 when none was known. IsShowPrivacy compares
 * these with the policy info fetched over the network. Agreeing stores both keys and runs
 * CloseFunc, while closing withdraws agreement and quits. The detail panel shows a document
 * fetched from the policy URL, or a bundled text resource when offline or after a request error.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Collections;

using UnityFramework;
using Debug = UnityEngine.Debug;

public class UIPrivacy : UIBase
{

    [SerializeField] private Button CloseBtn;
    [SerializeField] private Button AgreeBtn;
    [SerializeField] private Button UseBtn;
    [SerializeField] private Button PrivacyBtn;
    [SerializeField] private GameObject PrivacyPanel;
    [SerializeField] private Button BackBtn;
    [SerializeField] private Text Title;
    [SerializeField] private Text contentTxt;
    [SerializeField] private ScrollRect scrollRect;
    public Callback CloseFunc;

    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(OnClose);
        AgreeBtn.onClick.AddListener(OnAgree);
        UseBtn.onClick.AddListener(OnUseAgreement);
        PrivacyBtn.onClick.AddListener(OnPrivacy);
        BackBtn.onClick.AddListener(OnBack);
        PrivacyPanel.SetActive(false);
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(OnClose);
        AgreeBtn.onClick.RemoveListener(OnAgree);
        UseBtn.onClick.RemoveListener(OnUseAgreement);
        PrivacyBtn.onClick.RemoveListener(OnPrivacy);
        BackBtn.onClick.RemoveListener(OnBack);
    }

    public override void OnBackPressed()
    {
        OnBack();
    }

    public static void InitLocalVersion()
    {
        // Writes only when the key is missing, so later the version changes only through
        // SheckUpdateVersion or OnAgree.
        if (!PlayerPrefs.HasKey("PrivacyUpdateVersion"))
        {
            //如果想本地初始化后，可以弹隐私的话，这里的判定应该是没有网络弹出为false
            if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NoneNetwork)
            {
                PlayerPrefs.SetString("PrivacyUpdateVersion", "-1");
            }
            else
            {
                //有网络就需要检测了
                if (ProxyNetData.Instance.PrivacyInfo != null)
                {
                    PlayerPrefs.SetString("PrivacyUpdateVersion", ProxyNetData.Instance.PrivacyInfo.Version);
                }
                else
                {
                    PlayerPrefs.SetString("PrivacyUpdateVersion", "-1");
                }
            }

        }
    }

    public static bool IsShowPrivacy()
    {
        InitLocalVersion();

        // A user who has not agreed always sees the prompt; a user who agreed sees it only when
        // the network policy asks for a popup and its version is newer than the stored one.
        bool isShow = true;
        if (CheckShowed())
        {
            //进入缓存版本与网络版本检测
            if (ProxyNetData.Instance.PrivacyInfo != null)
            {
                //存在即需要判断是否可以弹出
                if (ProxyNetData.Instance.PrivacyInfo.Popup && SheckUpdateVersion())
                {
                    //显示弹框
                    isShow = true;
                }
                else
                {
                    //不显示弹框
                    isShow = false;
                }
            }
            else
            {
                //网络未返回协议
                isShow = false;
            }

        }
        return isShow;
    }

    public static bool CheckShowed()
    {
        var data = 0;

        if (PlayerPrefs.HasKey("Privacy"))
        {
            data = PlayerPrefs.GetInt("Privacy");
        }
        else
        {
            //没有的话设置下，0为未查看
            PlayerPrefs.SetInt("Privacy", 0);
        }

        // Any nonzero stored value counts as agreed; a missing key is created as 0 and reads as
        // not agreed.
        return data == 0 ? false : true;
    }

    public static bool SheckUpdateVersion()
    {
        bool isCanShow = false;//true:弹框

        var updateVersionStr = PlayerPrefs.GetString("PrivacyUpdateVersion");
        var updateVersion = ProxyNetData.Instance.PrivacyInfo.Version;

        // Both versions must be integer strings, since Int32.Parse throws otherwise. Example:
        // stored 3 and network 4 gives true; stored 4 and network 4 gives false.
        int localV = Int32.Parse(updateVersionStr);

        isCanShow = Int32.Parse(updateVersion) > localV;

        // A stored -1 means no version was known at the first check: the prompt is held back this
        // time and the network version is stored, so only a later increase shows it.
        if (updateVersionStr == "-1")
        {
            isCanShow = false;
            if (ProxyNetData.Instance.PrivacyInfo != null)
            {
                PlayerPrefs.SetString("PrivacyUpdateVersion", ProxyNetData.Instance.PrivacyInfo.Version);
            }
        }

        return isCanShow;
    }

    private void OnAgree()
    {
        // Only a 0 becomes 1 here; PlayerPrefs.Save below runs only when policy info exists.
        if (PlayerPrefs.GetInt("Privacy") == 0)
        {
            PlayerPrefs.SetInt("Privacy", 1);
        }

        //每次同意，将本地缓存版本设置为最新
        if (ProxyNetData.Instance.PrivacyInfo != null)
        {
            PlayerPrefs.SetString("PrivacyUpdateVersion", ProxyNetData.Instance.PrivacyInfo.Version);
            PlayerPrefs.Save();
        }


        if (CloseFunc != null)
        {
            CloseFunc();
        }

        UIManager.Instance.CloseUI(this);
    }
    private void OnClose()
    {
        // Agreement is withdrawn before the app quits, so the next launch prompts again.
        if (PlayerPrefs.GetInt("Privacy") == 1)
        {
            //隐私清单检查改为0
            PlayerPrefs.SetInt("Privacy", 0);
        }
        Application.Quit();
    }
    private void OnBack()
    {
        PrivacyPanel.SetActive(false);
        contentTxt.text = "";
    }
    private void OnPrivacy()
    {
        PrivacyPanel.SetActive(true);
        SetInfo(PrivacyType.Privacy);
    }
    private void OnUseAgreement()
    {
        PrivacyPanel.SetActive(true);
        SetInfo(PrivacyType.UseAgreement);
        scrollRect.verticalScrollbar.value = 1;
    }
    public void SetInfo(PrivacyType privacyType)
    {
        Title.text = privacyType == PrivacyType.Privacy ? "用户隐私政策" : "用户协议";
        // Stopping the earlier load keeps a slower previous request from overwriting this
        // document's text.
        StopAllCoroutines();
        StartCoroutine(GetData(privacyType));
        scrollRect.verticalScrollbar.value = 1;
    }

    IEnumerator GetData(PrivacyType privacyType)
    {
        if (CmdNetStageWarring.CheckNetStage() && ProxyNetData.Instance.PrivacyInfo != null)
        {
            var url = privacyType == PrivacyType.Privacy ? ProxyNetData.Instance.PrivacyInfo.Privacy_url : ProxyNetData.Instance.PrivacyInfo.Protocol_url;

            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            // With no error the downloaded text is shown. Any error falls back to the bundled
            // resource Privacy/Privacy or Privacy/UseAgreement, named after the enum value.
            if (www.error == null)
            {
                if (www.isDone)
                {
                    contentTxt.text = www.downloadHandler.text;
                }
            }
            else
            {
                var data = Resources.Load<TextAsset>("Privacy/" + privacyType.ToString());
                contentTxt.text = data.text;
            }
        }
        else
        {
            var data = Resources.Load<TextAsset>("Privacy/" + privacyType.ToString());
            contentTxt.text = data.text;
            yield return null;
        }
    }
}
