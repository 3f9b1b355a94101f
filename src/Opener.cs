/*
 * Shows exactly one of two assigned objects, the open look or the closed look, depending on the
 * flag passed in.
 */
using UnityEngine;

/// <summary>
/// 开瓶器类型的显示
/// 打开和关闭的mesh显示互斥
/// </summary>
public class Opener : MonoBehaviour
{
    [SerializeField] private GameObject OpenShowPart;
    [SerializeField] private GameObject CloseShowPart;

    public void SetOpenOrClose(bool isOpen)
    {
        OpenShowPart.SetActive(isOpen);
        CloseShowPart.SetActive(!isOpen);
    }
}
