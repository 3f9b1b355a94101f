/*
 * Barrow wraps a BarrowGameObj and takes in package containers. PutPackagesIn records the
 * container's packages and places the container at the barrow's out point. After one second,
 * MovePackage tweens the container onto the package point for its shelves type and gives each
 * package a rigidbody once the tween ends. The onDone callback is timed separately from the tween.
 * The remaining methods show, hide, place, move or destroy the wrapped object, or pass calls
 * straight on to it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityFramework;


public class Barrow {

    BarrowGameObj _gameObj;

    /// <summary>
    /// Grows with every PutPackagesIn call; nothing here ever removes entries.
    /// </summary>
    List<PackageGameObj> _packages = new List<PackageGameObj>();

    /// <summary>
    /// 构造盆栏
    /// </summary>
    public Barrow(BarrowGameObj obj)
    {
        _gameObj = obj;
    }

    /// <summary>
    /// 盆栏里装有的盒子
    /// </summary>
    public List<PackageGameObj> Packages { get { return _packages; } }

    /// <summary>
    /// 把盒子装进盆栏
    /// </summary>
    /// <param name="packageContainer"></param>
    /// <param name="needReverse"></param>
    /// <param name="angle"></param>
    /// <param name="onDone"></param>
    public void PutPackagesIn(PackageContainer packageContainer, bool needReverse, Vector3 angle, Callback onDone)
    {
        // Packages are recorded before any animation starts, so Packages already includes them
        // while the container is still moving.
        for (int i = 0; i < packageContainer.Packages.Count; i++)
        {
            _packages.Add(packageContainer.Packages[i]);
        }

        var trans = packageContainer.transform;
        trans.SetParent(_gameObj.transform);
        trans.localPosition = _gameObj.PackageOutTran.localPosition;
        trans.localScale = _gameObj.PackageOutTran.localScale;

        // The extra angle is added to the out point's local euler angles, for example (0,90,0)
        // plus (0,180,0) gives (0,270,0).
        var euler = _gameObj.PackageOutTran.localEulerAngles;
        if (needReverse)
            euler += angle;
        packageContainer.transform.localEulerAngles = euler;

        // GetPackagePoint falls back to a random point when no point matches the shelves type.
        var target = _gameObj.GetPackagePoint(packageContainer.ShelvesType);
        CoroutineManager.Instance.StartCoroutine(MovePackage(packageContainer, target, onDone));
    }

    /// <summary>
    /// The caller starts this on CoroutineManager, because Barrow is a plain class and cannot run
    /// coroutines itself.
    /// </summary>
    IEnumerator MovePackage(PackageContainer packageContainer, Transform target, Callback onDone)
    {
        yield return new WaitForSeconds(1f);

        // If the container is gone after the one-second wait, nothing moves and onDone is never
        // called.
        if (packageContainer != null)
        {
            var trans = packageContainer.transform;
            trans.DOScale(target.localScale, 0.4f);
            // The container ends 0.28 units above the target point's world position, and the scale
            // tween runs for the same 0.4 seconds.
            trans.DOMove(target.position + new Vector3(0, 0.28f, 0), 0.4f).OnComplete(() =>
            {
                var packages = packageContainer.Packages;
                for (int i = 0; i < packages.Count; i++)
                {
                    // Rigidbodies are attached only after the move tween completes, so physics
                    // does not act on the packages while DOTween is still driving the transform.
                    var rigidbody = packages[i].gameObject.GetOrAddComponent<Rigidbody>();
                    rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    rigidbody.angularDrag = 0;
                }
            });
            // Runs alongside the tween and does not wait for it: onDone fires 1 second after the
            // tween starts, which is 0.6 seconds after it ends and about 2 seconds after
            // PutPackagesIn.
            CoroutineManager.Instance.StartCoroutine(PackageInBarrowDone(onDone));
        }
    }

    IEnumerator PackageInBarrowDone(Callback cb)
    {
        yield return new WaitForSeconds(1);
        if (cb != null)
        {
            cb();
        }
    }


    /// <summary>
    /// 设置出现位置
    /// </summary>
    /// <param name="trans"></param>
    public void SetPos(Transform trans)
    {
        _gameObj.transform.SetParent(trans);
        // After being reparented, the barrow's local transform is reset by ResetLocal, so it is
        // placed relative to trans.
        _gameObj.transform.ResetLocal();
    }

    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        _gameObj.gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        _gameObj.gameObject.SetActive(false);
    }

    public void OpenOrCloseColliders(bool isOpen)
    {
        _gameObj.OpenOrCloseColliders(isOpen);
    }

    public void SetMoveAnima(bool isPlay)
    {
        _gameObj.SetMoveAnima(isPlay);
    }

    public void StopAnima()
    {
        _gameObj.StopAnim();
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void DisposeRes()
    {
        // Only this method checks _gameObj for null; the other methods use it directly.
        if (_gameObj != null)
        {
            GameObject.Destroy(_gameObj.gameObject);
        }
    }

    public void MoveToPoint(Vector3 targetPos, float duration)
    {
        // The linear ease moves the barrow at constant speed toward the world position over
        // duration seconds.
        _gameObj.transform.DOMove(targetPos, duration).SetEase(Ease.Linear);
    }

}
