/*
 * Recommendation card that, after the base setup, switches on one badge chosen by the entry's Icon
 * value: "new", "rec" or "hd". Each badge is shown only if its object is assigned, and any other
 * value leaves all three badges as they were.
 */
using UnityEngine;

public class SongRecommendUI : UIAppIconObj
{

    [SerializeField]
    GameObject Activity;
    [SerializeField]
    GameObject Recommend;
    [SerializeField]
    GameObject New;

    public override void Init(ParentCenter parent, Callback<string, string> clickCb)
    {
        base.Init(parent, clickCb);

        //临时显示
        if (parent.Icon == "new")
        {
            if (New)
            {
                New.SetActive(true);
            }
            return;
        }
        if (parent.Icon == "rec")
        {
            if (Recommend)
            {
                Recommend.SetActive(true);
            }
            return;
        }
        if (parent.Icon == "hd")
        {
            if (Activity)
            {
                Activity.SetActive(true);
            }

        }
    }

}
