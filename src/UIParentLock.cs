/*
 * Parent gate that shows shapes in the ImageList slots and names one of them in QuestionT. Tapping
 * the right shape broadcasts (true, false), a wrong shape broadcasts (false, true), and closing
 * broadcasts (false, false), for another listener to act on. Init collects shape ids from
 * XmlManager's shape data, and Refresh draws a random set of distinct ids and picks one of them as
 * the answer. Ids are used as 1-based positions into the shape data list, so id n must be the n-th
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIParentLock : UIBase
{
    public Text QuestionT;
    public List<Image> ImageList;
    public List<GameObject> SpriteList;

    private List<int> _shapeList = new List<int>();
    private List<Shapedata> _shapedata;
    private int _right;

    /// <summary>
    /// Pressing back does nothing on this panel.
    /// </summary>
    public override void OnBackPressed()
    {

    }

    public override void OnCreate()
    {
        base.OnCreate();
        Init();
        Refresh("init");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (ImageList != null)
        {
            ImageList.Clear();
        }
    }

    public override void OnVisible()
    {
        base.OnVisible();
        GameStepBase.PlaySound("sound/maoxiaoshuai", "parent_help", false, null);
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    private void Refresh(string init)
    {

        ShapeXToData shapeTable = XmlManager.Instance.ShapeData;
        if (init == "init")
        {
            shapeTable.ResetCount();
        }

        List<int> question = new List<int>();
        List<int> lastQuestion = shapeTable.LastID;
        // Ids from the previous quiz are taken out of the pool so this draw cannot repeat them,
        // and they are put back at the end.
        if (lastQuestion != null)
        {
            for (int i = 0; i < lastQuestion.Count; i++)
            {
                _shapeList.Remove(lastQuestion[i]);
            }
        }

        // Draws without replacement, because each picked id leaves the pool. The pool must
        // therefore hold at least ImageList.Count ids after the previous ones are removed.
        for (int i = 0; i < ImageList.Count; i++)
        {
            int random = UnityEngine.Random.Range(0, _shapeList.Count);
            question.Add(_shapeList[random]);
            _shapeList.Remove(_shapeList[random]);
        }
        shapeTable.SetList(question);
        LoadImage(question);

        // For example, question [4, 2, 7] and answerIndex 1 give answer id 2 and _right = 1.
        int answerIndex = UnityEngine.Random.Range(0, question.Count);
        _right = question[answerIndex] - 1;
        SetQusText(question, answerIndex);

        // Restores the pool so it again holds every id for the next draw.
        _shapeList.AddRange(question);
        if (lastQuestion != null)
        {
            for (int i = 0; i < lastQuestion.Count; i++)
            {
                _shapeList.Add(lastQuestion[i]);
            }
        }


    }

    public void OnClick(GameObject ob)
    {
        int index;
        // LoadImage named each image after its shape id, so parsing the tapped object's name gives
        // that id. A name that does not parse gives 0.
        int.TryParse(ob.name, out index);

        if (_handelAble)
        {
            if (index - 1 == _right)
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ParentLockResult, true, false);
            }
            else
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ParentLockResult, false, true);
            }
        }
    }

    public void OnCloseClick()
    {
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ParentLockResult, false, false);
    }

    private void Init()
    {
        ShapeXToData data = XmlManager.Instance.ShapeData;
        if (data != null && data.List.Count > 0)
        {
            _shapedata = data.List;
            for (int i = 0; i < _shapedata.Count; i++)
            {
                _shapeList.Add(_shapedata[i].Id);
            }
        }
    }

    private void SetQusText(List<int> qus, int right)
    {
        // The id minus 1 is the position of the shape in _shapedata, and its Shape text becomes
        // the question.
        Shapedata shape = _shapedata[qus[right] - 1];
        QuestionT.text = shape.Shape;
    }

    private void LoadImage(List<int> qus)
    {

        for (int i = 0; i < ImageList.Count; i++)
        {
            Shapedata tempShape = _shapedata[qus[i] - 1];
            ImageList[i].name = tempShape.Id.ToString();
            ChangePic(ImageList[i], tempShape.Path);

        }
    }

    /// <summary>
    /// Finds the sprite object whose name matches the path. The last match wins, and when nothing
    /// matches, index 0 is used.
    /// </summary>
    private void ChangePic(Image image, string namePic)
    {
        int index = 0;
        if (SpriteList != null)
        {
            for (int i = 0; i < SpriteList.Count; i++)
            {
                if (namePic == SpriteList[i].name)
                {
                    index = i;
                }
            }
        }
        image.sprite = SpriteList[index].GetComponent<SpriteRenderer>().sprite;
    }
}
