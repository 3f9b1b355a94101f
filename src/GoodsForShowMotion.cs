/*
 * Display-only goods motion whose BeGroup does nothing, so no group models spawn.
 */
using UnityEngine;

public class GoodsForShowMotion : GoodsMotion
{
    /// <summary>
    /// 陈列物体不做成组表现
    /// </summary>
    public override void BeGroup()
    {
    }
}
