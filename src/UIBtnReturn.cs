/*
 * A return-button panel: a click and the back key both run the set callback and then close the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIBtnReturn : UIBase
{
    public Button BtnReturn;

    private Callback _onClick;

    public override void OnCreate()
    {
        base.OnCreate();
        BtnReturn.onClick.AddListener(OnBtnClick);
    }

    public override void OnBackPressed()
    {
        OnBtnClick();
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
        // Closing comes after the callback and happens even when no callback is set.
        UIManager.Instance.CloseUI(EUITYPE.BtnReturn);
    }
}
