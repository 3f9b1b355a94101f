/*
 * A snack good that, at setup, leaves a random number of its grouped meshes out and counts the
 * rest as waiting to drop. It then reveals those one at a time, each sliding from a start point to
 * its own spot. InitGroundingState must run first, since it sets the count the drop sequence uses.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 零食道具
/// </summary>
public class SnackGoods : Goods
{
    private int _waitGroundingCnt;//剩余未落地个数

    public SnackGoods(GoodsData data) : base(data) { }

    /// <summary>
    /// 初始化落地状态
    /// </summary>
    public override void InitGroundingState()
    {
        base.InitGroundingState();
        int totalCount = _motion.GroupMeshCnt;
        int maxHideMeshCnt = 10;
        if (totalCount < maxHideMeshCnt) maxHideMeshCnt = totalCount;

        // Integer Random.Range excludes the max. With 25 meshes, 0 to 9 are left out and 16 to 25
        // will drop, and with 4 meshes 0 to 3 are left out.
        int hiddenMeshCnt = Random.Range(0, maxHideMeshCnt);
        _waitGroundingCnt = totalCount - hiddenMeshCnt;
        _motion.GroupHiddenTo(_waitGroundingCnt);
    }

    public void GroundingAllOneByOne(Vector3 startPos, Callback onDone)
    {
        UnityFramework.CoroutineManager.Instance.StartCoroutine(ShowGroundingAnima(startPos, onDone));
    }

    private System.Collections.IEnumerator ShowGroundingAnima(Vector3 startPos, Callback onDone)
    {
        float waitTime = 0.1f;
        // Nuts drop faster, 0.04s apart instead of 0.1s.
        if (_data.Name.Contains("nut")) waitTime = 0.04f;
        for (int i = 0; i < _waitGroundingCnt; i++)
        {
            GameObject mesh = _motion.GetOneHideMesh();
            if (mesh != null)
            {
                // The mesh's placed position becomes its target, and it slides there from startPos
                // in 0.2s.
                var targetPos = mesh.transform.position;
                mesh.transform.position = startPos;
                _motion.GroupShowTo(1);
                mesh.transform.DOMove(targetPos, 0.2f);
                yield return new WaitForSeconds(waitTime);
            }
        }
        yield return new WaitForSeconds(0.1f);
        // The count is cleared, so a second run drops nothing until InitGroundingState runs again.
        _waitGroundingCnt = 0;
        onDone();
    }
}
