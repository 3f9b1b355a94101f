/*
 * Recommendation entry that adds an icon string to the shared fields.
 */
using UnityEngine;
using UnityFramework;

public class ParentCenter : RecommendInfo
{
    public string Icon;
}
