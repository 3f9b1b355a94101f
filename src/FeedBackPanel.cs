/*
 * Sends the player's feedback by email and reports the outcome as toasts. Submit checks length and
 * connectivity, shows the loading mask, starts a 30-second timeout coroutine, and sends the
 * message asynchronously with brand, model, OS and app version added. The completion handler only
 * records a SendState, and FixedUpdate turns it into UI work. MailSent stops a second send from
 * starting; a result that arrives after a skip, or from an earlier send, is ignored.
 */
using System.Collections;
using System.ComponentModel;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net.Mail;
using System.Net.Security;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class FeedBackPanel : SettingChildPanelBase {

    public Text CountText;

    public InputField Message;
    public InputField Address;
    public Button SubmitBtn;
    public Button JumpBtn;
    public Image LoadingMask;

    /// <summary>
    /// Written by SendCompletedCallback, then read and reset to None in FixedUpdate.
    /// </summary>
    private SendState _sendState;

    private int _length;
    public bool MailSent { get; private set; }
    private SmtpClient _client;

    /// <summary>
    /// Set in Open, so Submit does nothing before the panel has been opened.
    /// </summary>
    private bool _handleAble;

    private string _warnLimit = "请输入3-100字！";

    private string _successSubmit = "提交成功！感谢你的反馈！";

    private string _failedSubmit = "提交失败.......";


    void Awake()
    {
        EventListener();
    }

    void FixedUpdate()
    {
        if (!MailSent) return;
        if (_sendState == SendState.Success)
        {
            _sendState = SendState.None;
            OnSendSuccess();
        }
        else if (_sendState == SendState.Failed)
        {
            _sendState = SendState.None;
            OnSendFailed();
        }
       
    }
    public override void Open(Callback callback = null)
    {
        base.Open(callback);
        Init();
        _handleAble = true;
    }

    /// <summary>
    /// 当用户点击发送按钮的时候触发这个函数
    /// </summary>
    private void OnSubmitClick()
    {
        if (!_handleAble) return;
        
        // Only the lower bound of the 3-100 range is checked here.
        if (_length < 3)
        {
            CmdNetStageWarring.ShowToast(_warnLimit);
            return;
        }
        if(!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowToast("当前无网络");
            return;
        }
        LoadingMask.gameObject.SetActive(true);
        // Started by name so the success, failure and skip paths can stop it with
        // StopCoroutine(string).
        StartCoroutine("WaitToTimeout", 30);
        SendMail();
    }

    /// <summary>
    /// 当用户点击跳过的时候，停止发送并隐藏loading
    /// </summary>
    public void OnJumpClick()
    {
        // Acts only while a send is showing the mask; clearing MailSent lets a new send start and
        // causes a late completion to be dropped.
        if (LoadingMask.gameObject.activeSelf)
        {
            StopCoroutine("WaitToTimeout");
            LoadingMask.gameObject.SetActive(false);
            MailSent = false;
        }
    }

    private void OnValueChanged(string value)
    {
        _length = value.Length;
        CountText.text = _length + "/100";
    }

    /// <summary>
    /// 当Email 发送服务器端反馈的时候调用这个函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
        var token = (string)e.UserState;
        if (MailSent && sender == _client)
        {
            // A cancelled send without an error sets neither state, so no toast follows.
            if (e.Cancelled == false && e.Error == null)
            {
                Debug.Log("Message sent.");
                _sendState = SendState.Success;
            }
            else if (e.Error != null)
            {
                _sendState = SendState.Failed;
            }
        }
    }

    private void EventListener()
    {
        Message.onValueChanged.AddListener(OnValueChanged);
        SubmitBtn.onClick.AddListener(OnSubmitClick);
        JumpBtn.onClick.AddListener(OnJumpClick);
    }

    private void Init()
    {
        _length = 0;
        // Also runs after a successful send; after a failure it is not called, so the text stays
        // for another try.
        Message.text = "";
        Address.text = "";
        LoadingMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// 获取应用程序的 版本信息
    /// </summary>
    /// <returns></returns>
    private string GetAppVersion()
    {
        string versionVal = Application.version;
        string[] parts = versionVal.Split('.');
        // For example, 1.2.3 becomes V1.2.3, 1.10.2 becomes V1.10.2 and 1.2 becomes V1.2.0.
        if (parts.Length >= 3)
            versionVal = "V" + string.Join(".", parts, 0, 3);
        else
            versionVal = "V" + versionVal + ".0";
        return versionVal;
    }

    private void SendMail()
    {
        if (MailSent == false)
        {
            MailSent = true;
            // Body lines: game name, contact, message, brand and model, OS version and app
            // version.
            string text = "\r逛超市\n\n\r联系方式：" + Address.text + "\n\r反馈：" + Message.text + "\n\r手机标识："+DeviceManager.Instance.CurrentDevice.Brand+  " "+DeviceManager.Instance.CurrentDevice.Model + "\n\r操作系统："+ DeviceManager.Instance.CurrentDevice.OSVersion +"\n\rapp版本号："+ GetAppVersion();  
            //创建实例SmtpClient对象，以指明SMTP服务器的域名和端口号
            SmtpClient client = new SmtpClient(ConfigManager.Instance.SmtpHost)
            {
                Port = ConfigManager.Instance.SmtpPort,
                EnableSsl = true,
                UseDefaultCredentials = false,
                Timeout = 30000,
                Credentials = new NetworkCredential("sender@feedback.example", ConfigManager.Instance.SmtpPassword),
            };
            MailMessage mm = new MailMessage(new MailAddress("sender@feedback.example"), new MailAddress("receiver@feedback.example"));
            mm.Body = text;
            mm.BodyEncoding = Encoding.UTF8;
            mm.Subject = "逛超市-意见反馈";
            mm.SubjectEncoding = Encoding.UTF8;
            Debug.Log("start...");
            // Process-wide setting: certificates are accepted only when the SSL policy check
            // reports no errors.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            _client = client;
            client.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);
            client.SendAsync(mm, "sender@feedback.example");
        }
    }


    /// <summary>
    /// 当发送成功之后显示某种UI
    /// </summary>
    private void OnSendSuccess()
    {
        if (!MailSent) return;
        Init();
        LoadingMask.gameObject.SetActive(false);
        CmdNetStageWarring.ShowToast(_successSubmit);
        StopCoroutine("WaitToTimeout");
        MailSent = false;
    }

    /// <summary>
    /// 当发送失败的时候显示某种UI
    /// </summary>
    private void OnSendFailed()
    {
        if (!MailSent) return;
        LoadingMask.gameObject.SetActive(false);
        CmdNetStageWarring.ShowToast(_failedSubmit);
        StopCoroutine("WaitToTimeout");
        MailSent = false;
    }

    IEnumerator WaitToTimeout(float time)
    {
        // Hides the mask, shows a timeout toast and lets a new send start, only if the mask is still
        // visible when the wait ends.
        yield return new WaitForSeconds(time);
        if (LoadingMask.gameObject.activeSelf)
        {
            LoadingMask.gameObject.SetActive(false);
            CmdNetStageWarring.ShowToast("超时");
            MailSent = false;
        }
    }

    private static bool IsEmail(string source)
    {
        string pattern = "^[A-Za-z0-9](([_\\.\\-]?[a-zA-Z0-9]+)*)@([A-Za-z0-9]+)(([\\.\\-]?[a-zA-Z0-9]+)*)\\.([A-Za-z]{2,})$";
        Regex re = new Regex(pattern);
        return re.IsMatch(source);
    }

    private static bool IsQQ(string source)
    {
        // Matches digits only; because of *, an empty string also matches.
        string pattern = "^[0-9]*$";
        Regex re = new Regex(pattern);
        return re.IsMatch(source);
    }
}
