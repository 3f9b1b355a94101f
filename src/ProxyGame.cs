/*
 * Holds the current game step and tutorial guide key in a singleton that is created on first
 * access; changing to a different step resets the guide key to -1.
 */
using UnityEngine;

public class ProxyGame : ProxyBase
{
    private static ProxyGame _instance;

    private EGAMESTEP _currentGameStep;

    public static ProxyGame Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyGame();
            }
            return _instance;
        }
    }

    private ProxyGame() : base(EPROXYTYPE.ProxyGame)
    {
    }

    public EGAMESTEP CurrentGameStep
    {
        get { return _currentGameStep; }
        set
        {
            // Setting the same step again does nothing, so the guide key survives repeated
            // assignments of the current step.
            if (value != _currentGameStep)
            {
                _currentGameStep = value;
                CurrentGuideKey = -1;
                Debug.Log("_currentGameStep = " + _currentGameStep.ToString());
            }
        }
    }

    private int _currentGuideKey;

    public int CurrentGuideKey
    {
        get { return _currentGuideKey; }
        set { _currentGuideKey = value; }
    }
}
