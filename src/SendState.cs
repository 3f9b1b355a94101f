/*
 * Marks a send's outcome; None is the zero default, before Failed and Success.
 */
using UnityEngine;
using LitJson;

//发送状态枚举
internal enum SendState
{
    None = 0,
    Failed,
    Success
}
