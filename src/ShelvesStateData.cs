/*
 * Lock state of one shelf type. Type and NeedScore are fixed by Init, while State stays publicly
 * settable so ScoreManager can unlock shelves as the score rises.
 */
using UnityEngine;

public class ShelvesStateData
{
    public ESHELVESSTATE State
    {
        get;
        set;
    }

    public int NeedScore
    {
        get;
        private set;
    }

    public ESHELVESTYPE ShelvesType
    {
        get;
        private set;
    }

    public void Init(ESHELVESTYPE type, int needScore, ESHELVESSTATE state)
    {
        ShelvesType = type;
        NeedScore = needScore;
        State = state;
    }
}
