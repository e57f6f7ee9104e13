/*
 * Reports the car's drift play on one road, driven by frame updates and touches. ResetAreas loads
 * the road's regions and starts watching. A touch down inside an unused area begins a drift;
 * Update then fires OnDrift each frame, counts combo lines inside that area and ends the drift
 * with OnTooLate once the car passes the area's end. Touch up ends the drift as OnOutCombo when
 * the car is on a line, otherwise as OnDriftEnd. Each frame also reports areas crossed without a
 * drift as OnMiss and lines outside every area as OnSpeed, and the passed set makes each region
 * report once until the next ResetAreas.
 */
using System.Collections.Generic;
using UnityEngine;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator;
using FluffyUnderware.Curvy.Generator.Modules;

/// <summary>
/// Watches the car on the road that inputSplinePath names and turns touches and its passage through
/// the road's drift areas and lines into drift, combo, penalty and speed events. A road's areas are
/// the PathEffectArea regions on its spline, in distance along the spline.
/// </summary>
public class DriftAreaMgr : MonoBehaviour
{
    public delegate void D_Event();
    public delegate void D_OnEnter(float dir);
    public delegate void D_OnLine(int lineIdx);

    public D_OnEnter OnDriftBegin;
    public D_Event OnDrift;
    public D_Event OnDriftEnd;
    public D_OnLine OnDriftLine;
    public D_Event OnEnterCombo;
    public D_Event OnOutCombo;
    public D_Event OnComboLost;
    public D_Event OnTooSoon;
    public D_Event OnTooLate;
    public D_Event OnMiss;
    public D_Event OnSpeed;

    public CurvyGenerator curvyGenerator;
    public InputSplinePath inputSplinePath;
    public CarMgr carController;

    List<PathEffectRegion> regions = new List<PathEffectRegion>();
    // Areas and lines whose moment has come: a drift began or the car passed them.
    HashSet<PathEffectRegion> passed = new HashSet<PathEffectRegion>();
    PathEffectRegion driftArea;
    PathEffectRegion curLine;
    int lineCount;
    /// <summary>
    /// This is the previous frame's position. Crossings test lastPos against pos, so a point jumped
    /// over within one frame still counts.
    /// </summary>
    float lastPos;
    bool running = false;

    public void init()
    {
        regions.Clear();
        running = false;
    }

    public void ResetAreas()
    {
        PathEffectArea area = inputSplinePath.Spline.GetComponent<PathEffectArea>();
        // The list is PathEffectArea.cfgs itself, not a copy.
        regions = area != null ? area.cfgs : new List<PathEffectRegion>();
        passed.Clear();
        driftArea = null;
        curLine = null;
        // Watching starts from the current position, so nothing behind the car counts as crossed.
        lastPos = carController.AbsolutePosition;
        curvyGenerator.Refresh(false);
        running = true;
    }

    public void Clear()
    {
        init();
        driftArea = null;
        curvyGenerator.Refresh(false);
    }

    public void Stop()
    {
        running = false;
        driftArea = null;
        curLine = null;
    }

    public void Run()
    {
        // This resumes without clearing passed, so regions already reported stay quiet.
        lastPos = carController.AbsolutePosition;
        running = true;
    }

    bool OnRoad()
    {
        // Touches and frames count only while running and on this road; on a jump or another road
        // they are ignored.
        return running && carController.Spline == inputSplinePath.Spline;
    }

    public void OnTouchDown()
    {
        if (!OnRoad() || driftArea != null)
            return;

        float pos = carController.AbsolutePosition;
        foreach (var r in regions)
        {
            // The first unused area containing the car, in list order, starts the drift.
            if (r.type == PathEffectRegion.RegionType.area && !passed.Contains(r) && pos >= r.From && pos <= r.To)
            {
                driftArea = r;
                passed.Add(r);
                lineCount = 0;
                Fire(OnDriftBegin, Turning(r));
                Fire(OnDrift);
                return;
            }
        }
        // Any other touch, whether before an area or past it, reports too soon.
        Fire(OnTooSoon);
    }

    public void OnTouchUp()
    {
        if (!OnRoad() || driftArea == null)
            return;

        // Releasing while the car is on a line counts as perfect.
        bool perfect = curLine != null;
        driftArea = null;
        curLine = null;
        Fire(perfect ? OnOutCombo : OnDriftEnd);
    }

    /// <summary>
    /// Above zero when the road turns left (anticlockwise seen from above) from From to To, below
    /// zero when it turns right.
    /// </summary>
    float Turning(PathEffectRegion r)
    {
        CurvySpline spline = inputSplinePath.Spline;
        Vector3 a = spline.GetTangentByDistance(r.From);
        Vector3 b = spline.GetTangentByDistance(r.To);
        // This is the y part of the cross product. From north (0,0,1) to west (-1,0,0) it gives
        // 0·0 - 1·(-1) = 1, a left turn.
        return a.x * b.z - a.z * b.x;
    }

    void Update()
    {
        if (!OnRoad())
            return;

        float pos = carController.AbsolutePosition;
        float half = PathEffectRegion.lineWidth / 2;

        if (driftArea != null)
        {
            Fire(OnDrift);

            PathEffectRegion line = null;
            foreach (var r in regions)
                if (r.type == PathEffectRegion.RegionType.line && InArea(r.At, driftArea) && pos >= r.At - half && pos <= r.At + half)
                    line = r;
            if (line != curLine)
            {
                // Leaving a line loses the combo, even when the car moves straight onto the next
                // line.
                if (curLine != null)
                    Fire(OnComboLost);
                curLine = line;
                // Add fails for a line already used, so re-entering it scores nothing.
                if (line != null && passed.Add(line))
                {
                    Fire(OnEnterCombo);
                    lineCount++;
                    if (OnDriftLine != null) OnDriftLine(lineCount);
                }
            }

            // The area is already in passed, so the loop below reports no miss for it.
            if (pos > driftArea.To)
            {
                driftArea = null;
                curLine = null;
                Fire(OnTooLate);
            }
        }

        foreach (var r in regions)
        {
            // A crossing needs lastPos at or before the point and pos past it, so each crossing
            // counts in one frame only.
            if (r.type == PathEffectRegion.RegionType.area && lastPos <= r.To && pos > r.To && passed.Add(r))
                Fire(OnMiss);
            else if (r.type == PathEffectRegion.RegionType.line && lastPos < r.At && pos >= r.At && !InAnyArea(r.At) && passed.Add(r))
                Fire(OnSpeed);
        }
        lastPos = pos;
    }

    static bool InArea(float at, PathEffectRegion area)
    {
        return at >= area.From && at <= area.To;
    }

    bool InAnyArea(float at)
    {
        return regions.Exists(r => r.type == PathEffectRegion.RegionType.area && InArea(at, r));
    }

    static void Fire(D_Event e)
    {
        if (e != null) e();
    }

    static void Fire(D_OnEnter e, float dir)
    {
        if (e != null) e(dir);
    }
}
