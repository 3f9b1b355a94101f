/*
 * Lets the parent choose a rest-reminder length from a row of toggles. TimeList, ToggleList,
 * ChoosedImg, NumTextList and TextList are parallel lists, so index i in each of them describes
 * the same option. Open reads the saved length into _currentTime, highlights its option and shows
 * its text. After that, toggle changes go through OnTimeClick, which saves the new value and moves
 * the highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class SettingRestTimePanel : SettingChildPanelBase
{
    public List<int> TimeList;
    public List<Image> ChoosedImg;
    public List<Toggle> ToggleList;
    public List<Text> NumTextList;
    public List<Text> TextList;
    public GameObject BottomTip;
    public Text Time;

    /// <summary>
    /// Holds a TimeList value, not an index: a number of minutes as ChangeText formats it, or -1,
    /// which hides the bottom text. FindIndexByTime maps it back to a position.
    /// </summary>
    private int _currentTime = -1;//重要：当前选中的休息时长

    private bool _handleAble;

    public override void Open(Callback callback = null)
    {
        EventListener();

        //初始化页面
        Init();
        //刷新页面
        Refresh();

        _handleAble = true;

        base.Open(callback);
    }
    private void OnTimeClick(bool boo)
    {
        if (_handleAble)
        {
            // onValueChanged fires both when a toggle turns off and when one turns on, and only
            // the "on" call acts.
            if (boo)
            {
                for (int i = 0; i < ToggleList.Count; i++)
                {
                    // Handler for every toggle: the changed option is found by scanning for the
                    // toggle that is on with a time different from the current one.
                    if (ToggleList[i].isOn && TimeList[i] != _currentTime)
                    {
                        // The old option is unhighlighted before _currentTime changes, because its
                        // index is looked up from that value.
                        ChangeChoosed(FindIndexByTime(_currentTime), false);
                        ProxyPlayer.Instance.Savetime(TimeList[i]);
                        _currentTime = TimeList[i];
                        Refresh();

                        // Analytics labels are tied to positions, so they match TimeList only if
                        // the inspector lists 10, 20, 30, 60 and -1 in that order.
                        if (i == 0)
                        {
                            UmengHandle.Instance.Event(UmengEvent.rest_time_setting, "10");
                        }
                        else if (i == 1)
                        {
                            UmengHandle.Instance.Event(UmengEvent.rest_time_setting, "20");
                        }
                        else if (i == 2)
                        {
                            UmengHandle.Instance.Event(UmengEvent.rest_time_setting, "30");
                        }
                        else if (i == 3)
                        {
                            UmengHandle.Instance.Event(UmengEvent.rest_time_setting, "60");
                        }
                        else if (i == 4)
                        {
                            UmengHandle.Instance.Event(UmengEvent.rest_time_setting, "-1");
                        }
                        return;

                    }
                }
            }
        }
    }

    private void EventListener()
    {
        if (ToggleList != null)
        {
            for (int i = 0; i < ToggleList.Count; i++)
            {
                ToggleList[i].onValueChanged.RemoveListener(OnTimeClick);
                ToggleList[i].onValueChanged.AddListener(OnTimeClick);
            }
        }
    }

    private void Init()
    {
        _currentTime = ProxyPlayer.Instance.RestTime;
    }

    private void Refresh()
    {
        ChangeChoosed(FindIndexByTime(_currentTime), true);
        ChangeText(_currentTime);
    }

    private void ChangeChoosed(int index, bool boo)
    {
        if (boo)
        {
            ChoosedImg[index].gameObject.SetActive(true);
            // Highlight colour for the selected option, given as RGB values out of 255.
            NumTextList[index].color = new Color(249 / 255f, 135 / 255f, 169 / 255f);
            TextList[index].color = new Color(249 / 255f, 135 / 255f, 169 / 255f);
        }
        else
        {
            ChoosedImg[index].gameObject.SetActive(false);
            // Normal colour for an option that is not selected.
            NumTextList[index].color = new Color(159 / 255f, 78 / 255f, 57 / 255f);
            TextList[index].color = new Color(159 / 255f, 78 / 255f, 57 / 255f);
        }

    }

    private void ChangeText(int time)
    {
        // -1 hides the bottom tip instead of showing a length.
        if (time == -1)
        {
            BottomTip.SetActive(false);
            return;
        }
        string timeText = "";
        // Formats minutes, for example 45 → "45分钟", 120 → "2小时", 90 → "1小时30分钟".
        if (time < 60)
        {
            timeText = time + "分钟";

        }
        else if (time % 60 == 0)
        {
            timeText = (time / 60) + "小时";
        }
        else
        {
            timeText = (time / 60) + "小时" + (time % 60) + "分钟";
        }
        Time.text = timeText;
        BottomTip.SetActive(true);

    }

    private int FindIndexByTime(int time)
    {
        if (TimeList != null)
        {
            for (int i = 0; i < TimeList.Count; i++)
            {
                if (TimeList[i] == time)
                {
                    return i;
                }
            }
        }
        // Returns -1 when the time is not in TimeList or the list is missing.
        return -1;
    }
}
