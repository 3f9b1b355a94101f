/*
 * Lets the player pick a date from three scrolling columns. Open stores the callback, wires the
 * buttons, fills the year, month and day grids with label clones and scrolls each grid to the
 * saved date or to today. Each frame, Update maps each grid's scroll offset to a value. Listening
 * then sizes the day column to the chosen month and caps months and days at today when the current
 * year is chosen. OK passes the three strings to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DatePanel : MonoBehaviour
{

    /// <summary>
    /// Earliest year offered; if it is not below the current year, it is moved to eight years
    /// before it.
    /// </summary>
    public int StartYear = 2001;

    /// <summary>
    /// Replaced by the current year in Init, so the inspector value never reaches the lists.
    /// </summary>
    public int EndYear = 2018;

    public Button CancelBtn;
    public Button OkBtn;
    public GridLayoutGroup YearGrid;
    public GridLayoutGroup MonthGrid;
    public GridLayoutGroup DayGrid;

    /// <summary>
    /// Template cloned for every label; it must carry a Text component.
    /// </summary>
    public GameObject _textPatten;

    //数据集合
    private List<string> _yearList;
    /// <summary>
    /// Each list has a blank entry at both ends, so the first and last real values can still sit in
    /// the selection slot.
    /// </summary>
    private List<string> _monthList;
    private List<string> _dayList;

    //定位点记录
    private List<int> _initYearLocal;
    /// <summary>
    /// Per-label y offsets from InitLabels (0, 80, 160 and so on), used as the bands in Changed.
    /// </summary>
    private List<int> _initMonthLocal;
    private List<int> _initDayLocal;

    //选择记录
    private string _year = "";
    private string _month ="";
    private string _day = "";

    //当前定位点
    private int _currentYearY;
    /// <summary>
    /// Last scroll value seen per grid, so Changed only searches the bands when a grid has moved.
    /// </summary>
    private int _currentMonthY;
    private int _currentDayY;

    //回调函数集合
    private DateResult _dateResult;

    void Update()
    {
        // Skips frames before Init has built the offsets; year and month are read first so
        // Listening reacts to this frame's choice.
        if(_initDayLocal == null || _initDayLocal.Count == 0) return;
        _year = Changed(YearGrid, _initYearLocal, _yearList,_currentYearY,0,_year);
        _month = Changed(MonthGrid, _initMonthLocal, _monthList,_currentMonthY,1,_month);
        if(DayGrid != null)
            _day = Changed(DayGrid, _initDayLocal, _dayList,_currentDayY,2,_day);
        Listening();
    }

    public void Open(DateResult result)
    {
        _dateResult = result;
        EventListener();
        Init();
        transform.gameObject.SetActive(true);
    }

    void EventListener()
    {
        CancelBtn.onClick.RemoveListener(OnCancelClick);
        OkBtn.onClick.RemoveListener(OnOkClick);
        CancelBtn.onClick.AddListener(OnCancelClick);
        OkBtn.onClick.AddListener(OnOkClick);
    }

    void Init()
    {
        EndYear = DateTime.Now.Year;
        _initYearLocal = new List<int>();
        _initMonthLocal = new List<int>();
        _initDayLocal = new List<int>();
        _currentYearY = _currentMonthY = _currentDayY = int.MinValue;
        EndYear = DateTime.Now.Year;
        if (StartYear >= EndYear)
            StartYear = EndYear - 8;
        _yearList = SetList(StartYear, EndYear + 1, _yearList);
        _monthList = SetList(1, 13, _monthList);
        _dayList = SetList(1,32,_dayList);
        for (int i = 0; i < YearGrid.transform.childCount; i++)
        {
            Destroy(YearGrid.transform.GetChild(i).gameObject);
        }
        InitLabels(YearGrid, _yearList, _initYearLocal);
        InitLabels(MonthGrid, _monthList, _initMonthLocal);
        InitLabels(DayGrid, _dayList, _initDayLocal);
        // The stored date is expected as year-month-day; with fewer than three parts today is
        // used, and with more than three no grid is moved.
        var time = ProxyPlayer.Instance.BabyDataList[1];
        string[] currentData = time.Split('-');

        if (currentData.Length < 3)
        {
            currentData = new string[3];
            var month = DateTime.Now.Month;
            var day = DateTime.Now.Day;
            currentData[0] = EndYear.ToString();
            currentData[1] = month.ToString();
            currentData[2] = day.ToString();
        }

        if (currentData.Length == 3)
        {
            
            var indexY = _yearList.IndexOf(currentData[0]);
            if (indexY >= 0)
            {
                var posX = YearGrid.GetComponent<RectTransform>().anchoredPosition.x;
                // A list index of 1 is the first real value, so it maps to y 0 and each later
                // value adds 80, matching the label spacing.
                var posY = (indexY - 1) * 80;
                YearGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
            }
            var indexM = _monthList.IndexOf(currentData[1]);
            if (indexM >= 0)
            {
                var posX = MonthGrid.GetComponent<RectTransform>().anchoredPosition.x;
                var posY = (indexM - 1) * 80;
                MonthGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
            }
            var indexD = _dayList.IndexOf(currentData[2]);
            if (indexD >= 0)
            {
                var posX = DayGrid.GetComponent<RectTransform>().anchoredPosition.x;
                var posY = (indexD - 1) * 80;
                DayGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
            }
        }
    }

    public void Close()
    {
        transform.gameObject.SetActive(false);
    }

    void OnCancelClick()
    {
        Close();
    }

    void OnOkClick()
    {
        // Any of the three may still be empty if its grid has not resolved a value yet.
        if(_dateResult!= null)
            _dateResult(_year, _month, _day);
        Close();
    }

    /// <summary>
    /// 监听天数数组的更新
    /// </summary>
    void Listening()
    {
        // Runs every frame once a year and a month are known.
        if (_year == "" || _month == "" || DayGrid == null) return;
        
        //刷新Day 
        var month = int.Parse(_month);
        var year = int.Parse(_year);
        // Months 1, 3, 5, 7, 8, 10 and 12 get 31 days and months 4, 6, 9 and 11 get 30. February
        // gets 29 in leap years such as 2000 or 2016 and 28 otherwise (1900, 2015). SetList's end
        // is exclusive, hence 32 down to 29.
        if (month < 8 && month%2 != 0 || month> 7 && month%2 == 0)
        {
            _dayList = SetList(1, 32, _dayList);
        }
        else if (month > 2 &&
                 (month < 8 && month % 2 == 0 ||
                  month > 8 && month%2 != 0))
        {
            _dayList = SetList(1, 31, _dayList);
        }
        else if(year%400 == 0 ||(year%4 == 0 && year%100 != 0))
        {
            _dayList = SetList(1, 30, _dayList);
        }
        else
        {
            _dayList = SetList(1, 29, _dayList);
        }

        //当年份月份超过当前时间点的时候重新计算月份day的list
        var nowYear = DateTime.Now.Year;
        var nowMonth = DateTime.Now.Month;
        // With the current year chosen and a month not before today's, months stop at the current
        // one and days at today, e.g. 1 to 15 on the 15th.
        if (nowYear == year && nowMonth <= month)
        {
            _monthList = SetList(1, nowMonth+1, _monthList);
            var nowDay = DateTime.Now.Day;
            _dayList = SetList(1,nowDay+1,_dayList);
        }
        else
        {
            _monthList = SetList(1, 13, _monthList);
        }
        
        //删除原来多余显示的textView
        if (DayGrid.transform.childCount !=0)
        {
            // Destroy only takes effect at the end of the frame, so childCount does not shrink
            // while this loop runs and every old label is reached.
            for (int i = 0; i < DayGrid.transform.childCount; i++)
            {
                Destroy(DayGrid.transform.GetChild(i).gameObject);
            }
        }
        _initDayLocal.Clear();
        InitLabels(DayGrid, _dayList, _initDayLocal);

        //刷新Month
        if (MonthGrid.transform.childCount !=0)
        {
            for (int i = 0; i < MonthGrid.transform.childCount; i++)
            {
                Destroy(MonthGrid.transform.GetChild(i).gameObject);
            }
        }
        _initMonthLocal.Clear();
        InitLabels(MonthGrid, _monthList,_initMonthLocal);
    }

    /// <summary>
    /// 改变函数
    /// </summary>
    string Changed(GridLayoutGroup Grid, List<int> initLocal,List<string> textList, int current,int type, string text)
    {
        
        var localV = (int) (Grid.GetComponent<RectTransform>().localPosition.y - 100);
        if (!localV.Equals(current))
        {
            // Only real entries are tested: value i is picked when localV lies strictly between
            // (i-1)*80-40 and i*80-40. For example, localPosition.y 260 gives localV 160, which is
            // inside 120 to 200 for i = 3, so the third value is picked. On an exact edge the old
            // text stays.
            for (var i = 1; i < textList.Count-1; i++)
            {
                if (localV > initLocal[i-1]-40 && localV < initLocal[i]-40)
                {
                    text = textList[i];
                }                
            }
            // type picks which cached offset to update: 0 is year, 1 is month, anything else is
            // day.
            if(type == 0)
                _currentYearY = localV;
            else if(type == 1)
                _currentMonthY = localV;
            else
                _currentDayY = localV;
        }
        return text;
    }

    /// <summary>
    /// 设置数组
    /// </summary>
    /// <param name="beginNum">数组起始点</param>
    List<string> SetList(int beginNum, int endNum,List<string> list)
    {
        if(list != null && list.Count != 0)
        {
            // Reuses the existing list when its last real value is already endNum - 1; beginNum is
            // not compared.
            if(int.Parse(list[list.Count - 2]) ==  endNum-1)
                return list;
        }
      
        list = new List<string> {""};
        for (var i = beginNum; i < endNum; i++)
        {
            list.Add(i.ToString());
        }
        list.Add("");
        return list;
    }

    /// <summary>
    /// 初始化textLable
    /// </summary>
    void InitLabels(GridLayoutGroup Grid, List<string> datas,List<int> local)
    {
        if(_textPatten != null)
        {
            _textPatten.transform.SetParent(gameObject.GetComponent<RectTransform>());
            _textPatten.name = _textPatten.name.Replace("(Clone)", "");
            _textPatten.transform.localScale = Vector3.one;
            _textPatten.transform.localPosition = Vector3.zero;
            _textPatten.SetActive(false);
        }
        var rect = Grid.GetComponent<RectTransform>().rect;
        var count = datas.Count;
        if (datas.Count % 1 != 0)
            count++;
        Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, (Grid.cellSize.y + Grid.spacing.y) * count);
        
        for (var i = 0; i < datas.Count; i++)
        {
            var go = Instantiate(_textPatten);           
            go.SetActive(true);
            go.name = i.ToString();
            go.AddComponent<LayoutElement>();
            go.transform.SetParent(Grid.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.GetComponent<Text>().text = datas[i].ToString();
            go.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
            go.GetComponent<Text>().fontSize = 40;
            go.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
            go.GetComponent<Text>().fontStyle = FontStyle.Normal;
            var goLocalY = ((int)go.transform.localPosition.y + i * 80);
            local.Add(goLocalY);
        }
    }
    public delegate void DateResult(string year, string month, string day);
}
