/*
 * Shows a settings screen with one child panel per tab, switched by toggles. Init pairs the four
 * inspector lists index by index into dictionaries keyed by toggle and by panel type. OnCreate
 * wires each toggle to ToggleChanged and opens the AboutUs panel first. ToggleChanged opens or
 * closes the panel for a toggle's type and hides that type's menu image while it is selected. The
 * back key closes the innermost open overlay before returning to the main menu, and OnVisible and
 * OnStop pair the big-image listener with the music calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System.Collections.Generic;

public class UISetting : UIBase
{
    public Button HomeBtn;
    public List<SettingChildPanelType> TypeList;
    public List<Toggle> ToggleList;
    public List<SettingChildPanelBase> UIPanelList;
    public List<Image> MenuBtnImgList;
    public BigImgPanel ImgPanel;


    private Dictionary<Toggle, SettingChildPanelType> _toggleToType;
    private Dictionary<SettingChildPanelType, SettingChildPanelBase> _uIPanelList;
    private Dictionary<SettingChildPanelType, Image> _menuBtnImgList;
    private SettingChildPanelType _currentType;


    public override void OnCreate()
    {
        base.OnCreate();

        HomeBtn.onClick.AddListener(OnHomeClick);
        Init();

        if (ToggleList != null)
        {
            for (int i = 0; i < ToggleList.Count; ++i)
            {
                // Copies the index so each lambda keeps its own value instead of sharing the loop
                // variable, which would end at ToggleList.Count.
                int iTmp = i;
                ToggleList[i].onValueChanged.AddListener((bool isOn) => {
                    ToggleChanged(isOn, iTmp);
                });
            }
        }

        // Requires TypeList to contain AboutUs; otherwise the dictionary indexers here throw
        // KeyNotFoundException.
        _currentType = SettingChildPanelType.AboutUs;
        _uIPanelList[SettingChildPanelType.AboutUs].Open(null);
        _menuBtnImgList[SettingChildPanelType.AboutUs].gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if(_toggleToType !=null)
        {
            _toggleToType.Clear();
            _toggleToType = null;
        }
        if (_uIPanelList != null)
        {
            _uIPanelList.Clear();
            _uIPanelList = null;
        }
        if (_menuBtnImgList != null)
        {
            _menuBtnImgList.Clear();
            _menuBtnImgList = null;
        }
    }

    public override void OnVisible()
    {
        base.OnVisible();

        InitShowRecApp();

        // Added here and removed in OnStop with the same method group, so each visible period
        // holds one registration.
        BroadcastManager.AddListener<Sprite>((ushort)EBROADCASTEVENT_UI.OpenBigImgPanelKey, OpenBigImgPanel);
        AudioManager.Instance.PushMusic();
    }

    public override void OnStop()
    {
        base.OnStop();

        BroadcastManager.RemoveListener<Sprite>((ushort)EBROADCASTEVENT_UI.OpenBigImgPanelKey, OpenBigImgPanel);
        AudioManager.Instance.PlayMusic();
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ResumeOutsideAudio);
    }

    public override void OnBackPressed()
    {
        // The `as` cast gives null when the current panel is not a FeedBackPanel, so the check
        // falls through to the next overlay.
        FeedBackPanel feedBackPanel = _uIPanelList[_currentType] as FeedBackPanel;
        if (feedBackPanel != null && feedBackPanel.MailSent)
        {
            feedBackPanel.OnJumpClick();

            return;
        }
        if (ImgPanel.gameObject.activeInHierarchy)
        {
            ImgPanel.OnQRClick();
            return;
        }

        // A hard cast, so the PersonCenter entry must be a PersonCenterPanel or this throws. Its
        // overlays are checked in order: photo choice, date picker, then head chooser. Only the
        // first one found open is closed per press.
        PersonCenterPanel personCenterPanel = (PersonCenterPanel)_uIPanelList[SettingChildPanelType.PersonCenter];
        if (personCenterPanel.BabyPanel.TakePicChoose.activeInHierarchy)
        {
            personCenterPanel.BabyPanel.OnCancelClick();
            return;
        }
        if (personCenterPanel.BabyPanel.DateP.gameObject.activeInHierarchy)
        {
            personCenterPanel.BabyPanel.DateP.Close();
            return;
        }
        if (personCenterPanel.BabyPanel.ChooseHeadPanel.gameObject.activeInHierarchy)
        {
            personCenterPanel.BabyPanel.ShwoHeadList(false);
            return;
        }
        OnHomeClick();
    }

    private void OnHomeClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this, null);
            UIManager.Instance.OpenUI(EUITYPE.MainMenu, null);
        }
    }

    private void ToggleChanged(bool isOn, int index)
    {
        SettingChildPanelType typeTmp;
        // The return value is ignored, so an unmapped toggle leaves typeTmp at the enum's default
        // value, and that type's panel is used.
        _toggleToType.TryGetValue(ToggleList[index], out typeTmp);
        if (isOn)
        {
            _uIPanelList[typeTmp].Open(null);
            _currentType = typeTmp;
            // Sends one analytics event per selected type; a type not listed sends none.
            if(_currentType == SettingChildPanelType.AboutUs)
            {
                UmengHandle.Instance.Event(UmengEvent.parents_aboutus, null);
            }
            else if(_currentType == SettingChildPanelType.PersonCenter)
            {
                UmengHandle.Instance.Event(UmengEvent.parents_message, null);
            }
            else if (_currentType == SettingChildPanelType.FeedBack)
            {
                UmengHandle.Instance.Event(UmengEvent.parents_view, null);
            }
            else if (_currentType == SettingChildPanelType.Setting)
            {
                UmengHandle.Instance.Event(UmengEvent.parents_rest, null);
            }
            else if (_currentType == SettingChildPanelType.RecFriend)
            {
                UmengHandle.Instance.Event(UmengEvent.parents_share, null);
            }
            else if (_currentType == SettingChildPanelType.RecApp)
            {
                UmengHandle.Instance.Event(UmengEvent.parents_recapp, null);
            }

        }
        else
        {
            _uIPanelList[typeTmp].Close(); 
        }
        // A tab's menu image is visible only while its panel is not selected.
        _menuBtnImgList[typeTmp].gameObject.SetActive(!isOn);
    }

    private void OpenBigImgPanel(Sprite sprite)
    {
        if (ImgPanel != null)
        {
            ImgPanel.Open(sprite);
        }        
    }

    private void Init()
    {
        _toggleToType = new Dictionary<Toggle, SettingChildPanelType>();
        _uIPanelList = new Dictionary<SettingChildPanelType, SettingChildPanelBase>();
        _menuBtnImgList = new Dictionary<SettingChildPanelType, Image>();
        // The lists are paired by position, so TypeList[i], ToggleList[i], UIPanelList[i] and
        // MenuBtnImgList[i] describe one tab. The loop runs to TypeList.Count, so the other lists
        // must be at least that long. A duplicate toggle or type makes Add throw
        // ArgumentException.
        if (TypeList != null && ToggleList != null && UIPanelList!=null && MenuBtnImgList != null)
        {
            for (int i = 0; i < TypeList.Count; ++i)
            {
                _toggleToType.Add(ToggleList[i], TypeList[i]);
                _uIPanelList.Add(TypeList[i], UIPanelList[i]);
                _menuBtnImgList.Add(TypeList[i], MenuBtnImgList[i]);
            }
        }        
    }

    private void InitShowRecApp()
    {
        // Shows the sixth toggle only when the network check passes, navigation data is
        // initialised and ParentCenterAppShow is true. With five or fewer toggles, nothing
        // changes.
        if(ToggleList.Count>5 && ToggleList[5]!=null)
        {
            ToggleList[5].gameObject.SetActive(ProxyNetData.Instance.CheckNetStage() && ProxyNetData.Instance.NavigationInited
                && ProxyNetData.Instance.Navigation.ParentCenterAppShow);
        }
    }
}
