/*
 * Serialized data for a path turning point: a range that defaults to 1.5, four direction flags and
 * an optional linked turning point. It has read-only accessors and no behavior.
 */
using System;
using UnityEngine;

public class TurningPoint : MonoBehaviour
{
    [SerializeField]
    private float _range = 1.5f;
    [SerializeField]
    private bool _up;
    [SerializeField]
    private bool _down;
    [SerializeField]
    private bool _left;
    [SerializeField]
    private bool _right;
    [SerializeField]
    private TurningPoint _linkPoint;

    public float Range { get { return _range; } }
    public bool Up { get { return _up; } }
    public bool Down { get { return _down; } }
    public bool Left { get { return _left; } }
    public bool Right { get { return _right; } }
    public TurningPoint LinkPoint { get { return _linkPoint; } }
}
