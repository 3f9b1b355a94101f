/*
 * A confirm-button panel that runs the set callback on click; the back key does nothing, and the
 * panel stays open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 用来确认
/// </summary>
public class UIBtnYes : UIBase
{
    public Button Btn;

    private Callback _onClick;

    public override void OnCreate()
    {
        base.OnCreate();
        Btn.onClick.AddListener(OnBtnClick);
    }

    /// <summary>
    /// Left empty, so the back key neither confirms nor closes the panel.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    public void SetClickCallback(Callback onClick)
    {
        _onClick = onClick;
    }

    private void OnBtnClick()
    {
        if (_onClick != null)
        {
            _onClick();
        }
    }
}
