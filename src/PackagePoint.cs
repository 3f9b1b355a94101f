/*
 * Tags a scene point with a shelves type for GetPackagePoint.
 */
using UnityEngine;

public class PackagePoint : MonoBehaviour {

    [SerializeField]
    ESHELVESTYPE _shelvesType;

    public ESHELVESTYPE ShelvesType { get { return _shelvesType; } }
}
