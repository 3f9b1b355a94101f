/*
 * Decides whether a newer app package should be offered and, once the user agrees, downloads and
 * installs it while a slider shows progress. The static part (CheckNeedUpdate, AskForUpdate and
 * the tip window handlers) compares versions, counts today's prompts in PlayerPrefs and keeps the
 * chosen state in _askState. OnDownloadApkWindowAppear copies that state into UpdateState before
 * calling PrepareLoad. The instance then checks the network, warns on mobile data and starts an
 * HTTP file download, restarting it after network changes. Update polls progress and the done flag
 * each frame. DownLoadApkCheckDone is broadcast whenever the flow ends without a forced update
 * holding the user.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using LitJson;
using System.IO;

public class UIDownloadApk : UIBase
{
    private const string _apkSaveKey = "apkLenghtSaveKey";
    /// <summary>
    /// Prefix of the PlayerPrefs key that counts update prompts per day; the date string is
    /// appended to it.
    /// </summary>
    private const string _showDownLoadTimesKey = "showDownLoadTimesKey";
    [SerializeField]
    private Slider ProSlider;
    [SerializeField]
    private Text ProValue;
    [SerializeField]
    private Text SizeValue;

    private HttpHandle _downloadHandle;
    /// <summary>
    /// True from BeginLoad until the download is stopped or fails; while true, ShouldBeginReload
    /// refuses to start another.
    /// </summary>
    private bool _isDownloading = false;
    /// <summary>
    /// Set when the package is ready, either already on disk or just finished; CheckLoadDone
    /// consumes it from Update.
    /// </summary>
    private bool _loadDoneKey = false;

    public enum EAPKUPDATESTATE
    {
        none,
        normalUpdate,
        forceUpdate
    }

    public EAPKUPDATESTATE UpdateState { get; set; }

    /// <summary>
    /// Static and shared by the prompt flow and the window instance, so only one prompt state
    /// exists at a time.
    /// </summary>
    private static EAPKUPDATESTATE _askState = EAPKUPDATESTATE.none;

    #region 公共方法
    /// <summary>
    /// 界面销毁
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        // Closes a running download so it does not outlive the window.
        if (_downloadHandle != null)
        {
            _downloadHandle.Close();
            _downloadHandle = null;
        }
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, NetworkStageChanged);
        Refresh();
    }

    public override void OnStop()
    {
        base.OnPause();
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, NetworkStageChanged);
    }

    public override void OnBackPressed()
    {
        // The back key is ignored, so this window cannot be dismissed that way.
        return;
    }

    private void Update()
    {
        // Runs every frame: checks the network state, redraws progress, then installs if the done
        // flag is set.
        DeviceManager.Instance.CheckNetworkState();
        Refresh();
        CheckLoadDone();
    }

    #endregion

    #region 私有方法

    private void Refresh()
    {
        float value = 0;
        long totalLenght = 0;
        long readLenght = 0;
        if (_downloadHandle != null)
        {
            totalLenght = _downloadHandle.TotalLength;
            readLenght = _downloadHandle.ReadLength;
            // A zero total shows 0% instead of dividing by zero.
            if (totalLenght != 0)
            {
                value = (float)readLenght / totalLenght;
            }
            else
            {
                value = 0;
            }
        }
        ProSlider.value = value;
        ProValue.text = string.Format("{0}%", (int)(value * 100));
        // Integer division by 1024 twice gives whole megabytes: 5,242,880 of 20,971,520 bytes
        // shows 25% and 5M/20M, and 1.5 MB shows as 1M.
        SizeValue.text = string.Format("{0}M/{1}M", readLenght / 1024 / 1024, totalLenght / 1024 / 1024);
    }

    private void NetworkStageChanged(ENETWORKTYPE lastType, ENETWORKTYPE newType)
    {
        // Any network change stops a running download first; here it restarts only on Wi-Fi, or
        // after the user accepts the mobile-data prompt.
        if (_isDownloading)
        {
            StopLoad();
        }
        if (newType == ENETWORKTYPE.NoneNetwork)
        {
            ShowNoneNetworkTipWindow();
        }
        else if (newType == ENETWORKTYPE.MOBILE)
        {
            ShowMobileNetWorkTipWindow();
        }
        else if (newType == ENETWORKTYPE.WIFI)
        {
            ShouldBeginReload();
        }
    }

    public void PrepareLoad()
    {
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NoneNetwork)
        {
            ShowNoneNetworkTipWindow();
        }
        else if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.MOBILE)
        {
            ShowMobileNetWorkTipWindow();
        }
        else
        {
            BeginLoad();
        }
    }

    private void BeginLoad()
    {
        DeleteApkLowerThan(ConfigManager.Instance.Version);
        VerUpInfo verInfo = ProxyNetData.Instance.VerUpInfo;
        // A complete package for the target version already on disk skips the download and goes
        // straight to install through the done flag.
        if (FileTool.ExistsFile(FileTool.GetFullPath(Define_Path.ApkPath, verInfo.Version + ".apk")))
        {
            _loadDoneKey = true;
            return;
        }
        if (_downloadHandle != null)
        {
            _downloadHandle.Close();
            _downloadHandle = null;
        }
        _loadDoneKey = false;
        _isDownloading = true;
        // DownloadFinish adds .apk to the handle's file name only after a complete read.
        _downloadHandle = NetworkManager.HttpLoadFileAction(verInfo.URL, Define_Path.ApkPath, verInfo.Version, true, DownloadFinish);
        NetworkManager.Instance.HttpAction(_downloadHandle);
    }

    private void ShouldBeginReload()
    {
        if (_isDownloading)
        {
            return;
        }
        // When neither Wi-Fi nor mobile is up, NetworkStageChanged is reused with the current
        // state to show the matching tip instead of starting.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.WIFI && DeviceManager.Instance.NetworkState != ENETWORKTYPE.MOBILE)
        {
            NetworkStageChanged(DeviceManager.Instance.NetworkState, DeviceManager.Instance.NetworkState);
            return;
        }
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        BeginLoad();
    }

    private void StopLoad()
    {
        if (_downloadHandle != null)
        {
            _downloadHandle.Close();
            _downloadHandle = null;
        }
        _isDownloading = false;
    }

    private void ShowMobileNetWorkTipWindow()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, SetMobileNetWindowData);
    }

    private void SetMobileNetWindowData(UIBase uI)
    {
        (uI as UITipWindow).SetData( BgType.Normal, "流量提醒", "继续下载", "取  消", OnMobileNetWindowOkClick, OnMobileNetWindowCancelClick,"<color=#F17866FF>当前非wifi网络，下载安装包可能产生费用</color>\n建议连接wifi后下载");
    }

    private void OnMobileNetWindowOkClick()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        ShouldBeginReload();
    }

    private void OnMobileNetWindowCancelClick()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        // Declining mobile data ends the check for a normal update; any other state shows the
        // update prompt again, which also counts toward today's prompts.
        if (UpdateState == EAPKUPDATESTATE.normalUpdate)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.DownLoadApkCheckDone);
            UIManager.Instance.CloseUI(this);
        }
        else
        {
            AskForUpdate(UpdateState);
        }

    }

    private void ShowNoneNetworkTipWindow()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, SetNoneNetworkWindowData);
    }

    private void SetNoneNetworkWindowData(UIBase uI)
    {
        (uI as UITipWindow).SetData( BgType.Normal, "更新不成功，请检查网络是否正常哦~", "好的", "", OnNoneNetworkWindowOkClick, null, "" );
    }

    private void OnNoneNetworkWindowOkClick()
    {
        // Under a forced update, confirming quits the application; otherwise both windows close
        // and the check is reported done.
        if (ProxyNetData.Instance.VerUpInfo.Force)
        {
            Application.Quit();
        }
        else
        {
            UIManager.Instance.CloseUI(EUITYPE.DownloadApk);
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.DownLoadApkCheckDone);
            
        }
    }

    private void DownloadFinish(HttpHandle handele)
    {
        if (handele != null)
        {
            // Success needs the DONE state, a known total and all bytes read; anything else is
            // handled as a failure.
            if (handele.State == EHTTPHANDLESTATE.DONE && handele.TotalLength != 0 && handele.ReadLength >= handele.TotalLength)
            {
                FileInfo deletInfo = new FileInfo(FileTool.GetFullPath(Define_Path.ApkPath, handele.FileName));
                if (deletInfo.Exists)
                {
                    // The name with .apk appended is what BeginLoad and CheckLoadDone look for.
                    deletInfo.MoveTo(FileTool.GetFullPath(Define_Path.ApkPath, handele.FileName + ".apk"));
                }
                _loadDoneKey = true;
            }
            else
            {
                Debug.Log("UIDownloadApk 超时警告");
                // The handle is dropped and the flag cleared so ShouldBeginReload may start a
                // fresh download at once.
                _downloadHandle = null;
                _isDownloading = false;
                ShouldBeginReload();
            }
        }
    }

    private void CheckLoadDone()
    {
        if (_loadDoneKey)
        {
            _loadDoneKey = false;
            VerUpInfo verInfo = ProxyNetData.Instance.VerUpInfo;
            string path = FileTool.GetFullPath(Define_Path.ApkPath, verInfo.Version + ".apk");
            InstallApk(path);
        }
    }

    private void InstallApk(string path)
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        // Native install is requested only if the file exists; the window closes either way unless
        // the update is forced.
        if (File.Exists(path))
        {
            DeviceEventHandle.Instance.CallFunction("InstallApk", path);
        }
        if( _askState != EAPKUPDATESTATE.forceUpdate)
        {
            UIManager.Instance.CloseUI(this);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.DownLoadApkCheckDone);
        }
    }

    public static EAPKUPDATESTATE CheckNeedUpdate(string version, bool isForce)
    {
        EAPKUPDATESTATE state = EAPKUPDATESTATE.none;
        // If either version string is null or empty, the result is none.
        if(!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(ConfigManager.Instance.Version))
        {
            bool needUpdate = false;
            // Dot-separated numeric parts are compared left to right, and the first differing part
            // decides. Remote 1.3.0 against local 1.2.9 needs an update, as does remote 1.2.1
            // against local 1.2 (extra part). Equal versions give none. A non-numeric part makes
            // int.Parse throw.
            string[] versionUnionList = version.Split('.');
            string[] localVersionUnionList = ConfigManager.Instance.Version.Split('.');
            for (int i = 0; i < versionUnionList.Length; i++)
            {
                if (i < localVersionUnionList.Length)
                {
                    if (int.Parse(versionUnionList[i]) > int.Parse(localVersionUnionList[i]))
                    {
                        needUpdate = true;
                        break;
                    }
                    else if (int.Parse(versionUnionList[i]) < int.Parse(localVersionUnionList[i]))
                    {
                        needUpdate = false;
                        break;
                    }
                }
                else
                {
                    needUpdate = true;
                }
            }
            if (needUpdate)
            {
                if (isForce)
                {
                    state = EAPKUPDATESTATE.forceUpdate;
                }
                else
                {
                    state = EAPKUPDATESTATE.normalUpdate;
                    // A normal update is suppressed once three prompts were already counted today;
                    // forced updates ignore the count.
                    if (TodayShowedTimes() >= 3)
                    {
                        state = EAPKUPDATESTATE.none;
                    }
                }
            }
        }
        return state;
    }

    private void DeleteApkLowerThan(string version)
    {
        FileTool.CreateDirectory(Define_Path.ApkPath);
        DirectoryInfo directory = new DirectoryInfo(Define_Path.ApkPath);
        FileInfo[] infos = directory.GetFiles();
        for (int i = 0; i < infos.Length; i++)
        {
            // isLower starts true, so a package equal to the given version is deleted along with
            // older ones, while a newer or longer one with an equal prefix is kept. For version
            // 1.2, files 1.1.apk and 1.2.apk go, while 1.2.5.apk and 1.3.apk stay.
            if (infos[i].Name.Contains(".apk"))
            {
                string[] versionUnionList = infos[i].Name.Replace(".apk", "").Split('.');
                string[] localVersionUnionList = version.Split('.');
                bool isLower = true;
                for (int j = 0; j < versionUnionList.Length; j++)
                {
                    if (localVersionUnionList.Length > j)
                    {
                        if (int.Parse(versionUnionList[j]) > int.Parse(localVersionUnionList[j]))
                        {
                            isLower = false;
                            break;
                        }
                        else if (int.Parse(versionUnionList[j]) < int.Parse(localVersionUnionList[j]))
                        {
                            break;
                        }
                    }
                    else
                    {
                        isLower = false;
                    }
                }
                if (isLower)
                {
                    infos[i].Delete();
                }
            }
        }
    }

    public static void AskForUpdate(EAPKUPDATESTATE state)
    {
        _askState = state;
        // Each prompt adds one to today's counter, which CheckNeedUpdate reads.
        TodayShowedTimes(1);
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, OnTipWindowAppear);
    }

    public static void OnTipWindowAppear(UIBase uibase)
    {
        UITipWindow tipWindow = uibase as UITipWindow;
        // Normal updates get a cancel button; any other state shows only the update button.
        if (_askState == EAPKUPDATESTATE.normalUpdate)
        {
            tipWindow.SetData( BgType.Normal, "发现新版本", "去  更  新", "取     消", OnOKBtnClick, OnCancelBtnClick, ProxyNetData.Instance.VerUpInfo.Intro);
        }
        else
        {
            tipWindow.SetData( BgType.Normal, "发现新版本", "马上更新", "", OnOKBtnClick, null, ProxyNetData.Instance.VerUpInfo.Intro);
        }
    }

    public static void OnOKBtnClick()
    {
        UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        UIManager.Instance.OpenUI(EUITYPE.DownloadApk, OnDownloadApkWindowAppear);
    }

    public static void OnCancelBtnClick()
    {
        // Under a forced update cancel does nothing, leaving the prompt open.
        if(_askState != EAPKUPDATESTATE.forceUpdate)
        {
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.DownLoadApkCheckDone);
        }
    }

    public static void OnDownloadApkWindowAppear(UIBase uibase)
    {
        (uibase as UIDownloadApk).UpdateState = _askState;
        (uibase as UIDownloadApk).PrepareLoad();
    }

    /// <summary>
    /// Returns the count stored before addTimes is added. The key includes today's short date
    /// string, so the count starts from zero on a new day. With addTimes 0 it only reads, rewriting
    /// the same value.
    /// </summary>
    private static int TodayShowedTimes(int addTimes = 0)
    {
        int showToDayTimes = 0;
        string showTodayTimesKey = _showDownLoadTimesKey + System.DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(showTodayTimesKey))
        {
            showToDayTimes = PlayerPrefs.GetInt(showTodayTimesKey);
        }
        PlayerPrefs.SetInt(showTodayTimesKey, showToDayTimes + addTimes);
        PlayerPrefs.Save();
        return showToDayTimes;
    }
    #endregion
}
