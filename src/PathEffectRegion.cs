/*
 * Serializable path regions: the one-value constructor makes a line at At, and the two-value one
 * makes an area from From to To. PathEffectArea holds a list of them for the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PathEffectRegion
{
    public enum RegionType
    {
        area,
        line
    }

    public static float lineWidth = 1.0f;

    public float From = 0;
    public float To = 0;

    public float At = 0;


    public RegionType type;

    public PathEffectRegion(float value)
    {
        At = value;
        type = RegionType.line;
    }

    public PathEffectRegion(float A, float B)
    {
        From = A;
        To = B;
        type = RegionType.area;
    }

    /// <summary>
    /// Area span; From 2 and To 5 give 3.
    /// </summary>
    public float Length { get { return To - From; } }
}

public class PathEffectArea : MonoBehaviour
{
    public List<PathEffectRegion> cfgs;

}
