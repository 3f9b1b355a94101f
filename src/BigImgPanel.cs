/*
 * Shows a sprite in a popup that tweens its scale to full size over half a second; both the image
 * and background buttons shrink it to zero and then deactivate it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BigImgPanel : MonoBehaviour
{

    public Button QRBtn;
    public Button BgBtn;
    void Awake()
    {
        QRBtn.onClick.AddListener(OnQRClick);
        BgBtn.onClick.AddListener(OnQRClick);
    }
    public void Open(Sprite  sprite)
    {
        QRBtn.GetComponent<Image>().sprite = sprite;
        gameObject.SetActive(true);
        transform.DOScale(Vector3.one, 0.5f);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnQRClick()
    {
        transform.DOScale(Vector3.zero, 0.5f)
            .OnComplete(Close);
    }
}
