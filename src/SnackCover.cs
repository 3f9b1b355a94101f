/*
 * A cover lid on a snack cell that rotates open and shut and tells SnackShelves whether a clicked
 * collider is its own.
 */
using DG.Tweening;
using UnityEngine;

public class SnackCover : MonoBehaviour
{
	[SerializeField]
	private Transform _mod;
	private Collider _modCollider;
	private Transform _modCenter;

	private bool _isOpen;
    public bool IsOpen => _isOpen;

    private void Awake()
    {
        _modCollider = _mod.GetComponent<Collider>();
        _modCenter = _mod.GetChild(0);
    }

    public bool EqualsCollider(Collider col)
	{
        return _modCollider.Equals(col);
    }

    public void OpenOrClose()
	{
		if (_isOpen)
		{
            Close();
        }
        else
		{
            Open();
		}
	}

    public void Open()
	{
        // _isOpen changes at once, before the 0.3 second rotation to -60 degrees on X has
        // finished, so IsOpen reports the target state.
        _isOpen = true;
        _mod.transform.DOLocalRotate(new Vector3(-60, 0, 0), 0.3f);
    }

    public void Close()
	{
        _isOpen = false;
        _mod.transform.DOLocalRotate(Vector3.zero, 0.3f);
    }

    public Vector3 GetGuidePos()
	{
        return _modCenter.position;
	}
}
