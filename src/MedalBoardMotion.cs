/*
 * Fills a board's anchor slots with medals in serialized order. Init copies the anchors into a
 * list of free slots, and each add parents the medal to the first free anchor and removes that
 * anchor from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityFramework;

public class MedalBoardMotion : MotionComponent
{
    [SerializeField]
    private Transform[] _medalAnchors;

    private List<Transform> _emptyAnchorList;

    public void Init()
    {
        _emptyAnchorList = new List<Transform>();
        for (int i = 0; i < _medalAnchors.Length; ++i)
        {
            _emptyAnchorList.Add(_medalAnchors[i]);
        }
    }

    public void AddNewMedal(MedalGameObj medal)
    {
        // If Init has not run, or every anchor is taken, the call does nothing and the medal stays
        // where it was.
        if (_emptyAnchorList != null && _emptyAnchorList.Count > 0)
        {
            medal.transform.SetParent(_emptyAnchorList[0]);
            medal.transform.ResetLocal();
            _emptyAnchorList.RemoveAt(0);
        }
    }

    public void AddNewMedalAnim(MedalGameObj medal, Vector3 pos, Callback animDone)
    {
        if (_emptyAnchorList != null && _emptyAnchorList.Count > 0)
        {
            medal.gameObject.ChangeChildrenLayerTo("Default");
            medal.transform.SetParent(_emptyAnchorList[0]);
            medal.transform.ResetLocal();
            _emptyAnchorList.RemoveAt(0);

            // The medal is parented and reset first, then moved back to pos in world space.
            // MoveToMedalBoard's local move to zero then slides it from pos onto the anchor.
            medal.transform.position = pos;
            medal.MoveToMedalBoard(animDone);
        }
    }
}
