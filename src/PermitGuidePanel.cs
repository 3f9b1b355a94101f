/*
 * Shows a swipeable set of guide images for the phone's ROM type, with a row of step dots under
 * them. Start maps each ROM button to its sprite array and wires the clicks. It then selects a
 * default ROM from the value the device returns for GetRomType. Selecting a ROM highlights its
 * label, hides the picker and calls changeMobile. That method rebuilds the images and dots from
 * prefabs and gives the page count to scrollModule, whose end-of-drag callback moves the
 * highlighted dot. btndic must be filled before any selection, because changeMobile looks the
 * button up there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



public class PermitGuidePanel : MonoBehaviour
{


    [SerializeField]
    private Button open_btn;

    [SerializeField]
    private Text tipMobil_txt;

    [SerializeField]
    private GameObject mobile_panel;

    [SerializeField]
    private GameObject mobile_parent;


    [SerializeField]
    private GameObject guide_parent;
    [SerializeField]
    private Transform stepPoint_parent;

    /// <summary>
    /// Keyed by the five ROM buttons and filled once in Start. Dictionary.Add throws on a duplicate
    /// or null key, so each button field must be a distinct assigned object.
    /// </summary>
    private Dictionary<Button, Sprite[]> btndic = new Dictionary<Button, Sprite[]>();

    public Sprite[] xiaomi_icons;
    public Sprite[] huawei_icons;
    public Sprite[] vivo_icons;
    public Sprite[] oppo_icons;
    public Sprite[] other_icons;

    public Button xiaomi_btn;
    public Button vivo_btn;
    public Button oppo_btn;
    public Button huawei_btn;
    public Button other_btn;

    private Button currentBtn;

    List<Image> guideImgArray = new List<Image>();
    List<Image> guidePointArray = new List<Image>();
    [SerializeField]
    private GameObject guidePrefab;
    public ScrollPermitModule scrollModule;

    [SerializeField]
    private GameObject pointPrefab;

    void Start()
    {
        btndic.Add(xiaomi_btn, xiaomi_icons);
        btndic.Add(vivo_btn, vivo_icons);
        btndic.Add(huawei_btn, huawei_icons);
        btndic.Add(other_btn, other_icons);
        btndic.Add(oppo_btn, oppo_icons);


        open_btn.onClick.AddListener(OnOpenBtnClick);

        xiaomi_btn.onClick.AddListener(() => { OnMobliClick(xiaomi_btn); });
        vivo_btn.onClick.AddListener(() => { OnMobliClick(vivo_btn); });
        huawei_btn.onClick.AddListener(() => { OnMobliClick(huawei_btn); });
        other_btn.onClick.AddListener(() => { OnMobliClick(other_btn); });
        oppo_btn.onClick.AddListener(() => { OnMobliClick(oppo_btn); });

        // If the device call throws, the panel still falls back to the default images before the
        // exception is rethrown out of Start.
        try
        {
            SetDefultMoblie(UnityFramework.DeviceEventHandle.Instance.CallFunction<string>("GetRomType"));
        }
        catch (System.Exception)
        {

            SetDefultMoblie("");
            throw;
        }
    }

    /// <summary>
    /// 切换机型后执行
    /// </summary>
    /// <param name="_btn"></param>
    private void changeMobile(Button _btn)
    {

        // Old guide images are destroyed before the new set is built, so only the selected ROM's
        // images remain under guide_parent.
        if (guideImgArray.Count > 0)
        {
            for (int i = 0; i < guideImgArray.Count; i++)
            {
                Destroy(guideImgArray[i].gameObject);
            }
            guideImgArray.Clear();
        }



        // Throws KeyNotFoundException for a button that Start did not register.
        Sprite[] spriteArray = btndic[_btn];


        for (int i = 0; i < spriteArray.Length; i++)
        {

            // The clone is activated explicitly because it inherits the prefab's active state.
            GameObject newObj = Instantiate(guidePrefab, guide_parent.transform);
            newObj.SetActive(true);
            newObj.GetComponent<Image>().sprite = spriteArray[i];
            guideImgArray.Add(newObj.GetComponent<Image>());
        }

        // Dots are rebuilt as one per sprite, so a dot index always equals a page index.
        if (guidePointArray.Count > 0)
        {
            for (int i = 0; i < guidePointArray.Count; i++)
            {
                Destroy(guidePointArray[i].gameObject);
            }
            guidePointArray.Clear();
        }

        for (int i = 0; i < spriteArray.Length; i++)
        {
            GameObject newObj = Instantiate(pointPrefab, stepPoint_parent.transform);
            newObj.SetActive(true);
            guidePointArray.Add(newObj.GetComponent<Image>());
        }

        // A single page needs no indicator, so its only dot is hidden.
        if (guidePointArray.Count == 1)
        {
            guidePointArray[0].gameObject.SetActive(false);
        }


        // The scroll module computes one snap position per sprite and calls SetPointCurrent with
        // the page index after each drag.
        scrollModule.SetPageARR(spriteArray.Length, SetPointCurrent);
        // Reset before SetPointCurrent(0), because the old index can exceed the new dot list. For
        // example, index 3 left over from a 4-dot ROM would fail against a new 2-dot list.
        currentPointIndex = 0;

        SetPointCurrent(0);

    }
    void OnOpenBtnClick()
    {
        mobile_panel.gameObject.SetActive(true);

    }
    /// <summary>
    /// 切换机型
    /// </summary>
    /// <param name="btn"></param>
    void OnMobliClick(Button btn)
    {
        // The previously selected label is set back to grey. The Text component sits on the button
        // object itself, and its text is reused as the tip title.
        if (currentBtn != null)
        {
            currentBtn.GetComponent<Text>().color = new Color(0.45f, 0.45f, 0.45f, 1);
        }
        currentBtn = btn;
        currentBtn.GetComponent<Text>().color = new Color(0.99f, 0.7f, 0, 1);
        mobile_panel.gameObject.SetActive(false);

        tipMobil_txt.text = btn.GetComponent<Text>().text;
        changeMobile(btn);

    }


    int currentPointIndex;
    /// <summary>
    /// 设置底部小圆点
    /// </summary>
    /// <param name="i"></param>
    void SetPointCurrent(int i)
    {
        // Indexes past the dot count are ignored. Otherwise the old dot turns light grey and the
        // new one orange.
        if (i < guidePointArray.Count)
        {
            guidePointArray[currentPointIndex].GetComponent<Image>().color = new Color(0.87f, 0.87f, 0.87f, 1);
            currentPointIndex = i;
            guidePointArray[currentPointIndex].GetComponent<Image>().color = new Color(1, 0.7f, 0, 1);
        }
    }
    /// <summary>
    /// 设置引导图
    /// </summary>
    /// <param name="_str"></param>
    void SetDefultMoblie(string _str)
    {
        Debug.Log("权限引导图默认手机型号:" + _str);
        Button _btn = null;
        // Known ROM names map to their vendor button. Any other value, including the empty string
        // used after a failed device call, falls back to other_btn.
        switch (_str)
        {
            case "MIUI":
                _btn = xiaomi_btn;
                break;
            case "EMUI":
                _btn = huawei_btn;
                break;
            case "ColorOS":
                _btn = oppo_btn;
                break;
            case "FuntouchOS":
                _btn = vivo_btn;
                break;
            default:
                _btn = other_btn;
                break;
        }

        OnMobliClick(_btn);
    }


}
