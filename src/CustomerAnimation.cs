/*
 * Relays two parameterless methods to optional callbacks, calling each only when one is assigned;
 * the callbacks are not cleared after firing, so each can fire again.
 */
using UnityEngine;

public class CustomerAnimation : MonoBehaviour
{
    public Callback ShoppingDoneAnimDoneCb;
    public Callback WaveAnimDoneCb;

    void ShoppingDoneAnimDone()
    {
        if (ShoppingDoneAnimDoneCb != null)
        {
            ShoppingDoneAnimDoneCb();
        }
    }

    void PushWaveDone()
    {
        if (WaveAnimDoneCb != null)
        {
            WaveAnimDoneCb();
        }
    }
}
