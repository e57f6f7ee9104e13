// Stand-in for the Curvy spline toolkit (FluffyUnderware.Curvy): splines are straight lines between
// their control points, a controller moves along them and reports the connections it reaches, and
// a generator only reports its refreshes (it builds no mesh).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace FluffyUnderware.Curvy
{
    public enum ConnectionHeadingEnum { Auto }

    /// <summary>Its control points are the CurvySplineSegments on its children, in child order.</summary>
    public class CurvySpline : MonoBehaviour
    {
        public bool Closed;
        public bool IsInitialized { get; private set; }

        void Start() { IsInitialized = true; }

        public List<CurvySplineSegment> ControlPoints =>
            transform.children.Select(c => c.GetComponent<CurvySplineSegment>()).Where(c => c != null).ToList();

        public CurvySplineSegment FirstVisibleControlPoint => ControlPoints[0];
        public CurvySplineSegment LastVisibleControlPoint => ControlPoints[ControlPoints.Count - 1];

        List<Vector3> Points
        {
            get
            {
                var points = ControlPoints.Select(c => c.transform.position).ToList();
                if (Closed) points.Add(points[0]);
                return points;
            }
        }

        public float Length
        {
            get
            {
                var p = Points;
                float length = 0;
                for (int i = 1; i < p.Count; i++) length += (p[i] - p[i - 1]).magnitude;
                return length;
            }
        }

        /// <summary>The point at a distance, and the heading of the line it lies on (the next one at a control point).</summary>
        Vector3 Seek(float distance, out Vector3 tangent)
        {
            var p = Points;
            if (Closed) distance = (distance % Length + Length) % Length;
            int i = 1;
            for (; i < p.Count - 1; i++)
            {
                float length = (p[i] - p[i - 1]).magnitude;
                if (distance < length) break;
                distance -= length;
            }
            tangent = (p[i] - p[i - 1]).normalized;
            return p[i - 1] + tangent * distance;
        }

        public Vector3 InterpolateByDistance(float distance) => Seek(distance, out _);

        public Vector3 GetTangentByDistance(float distance)
        {
            Seek(distance, out var tangent);
            return tangent;
        }
    }

    public class CurvySplineSegment : MonoBehaviour
    {
        public CurvyConnection Connection;

        public CurvySpline Spline => transform.parent.GetComponent<CurvySpline>();

        /// <summary>Distance from the first control point along the spline.</summary>
        public float Distance
        {
            get
            {
                float distance = 0;
                Transform last = null;
                foreach (var cp in Spline.ControlPoints)
                {
                    if (last != null) distance += (cp.transform.position - last.position).magnitude;
                    if (cp == this) break;
                    last = cp.transform;
                }
                return distance;
            }
        }

        public float TF => Distance / Spline.Length;

        /// <summary>
        /// Unlike Curvy, where the sync options align the connected control points' positions and
        /// rotations, this stub ignores syncPosition, syncRotation and heading and never moves
        /// either point; it only makes both share one connection.
        /// </summary>
        public void ConnectTo(CurvySplineSegment target, bool syncPosition, bool syncRotation, ConnectionHeadingEnum heading)
        {
            var connection = Connection ?? target.Connection ?? new CurvyConnection();
            connection.Add(this);
            connection.Add(target);
        }
    }

    public class CurvyConnection : Object
    {
        public readonly List<CurvySplineSegment> ControlPoints = new List<CurvySplineSegment>();

        internal void Add(CurvySplineSegment cp)
        {
            if (ControlPoints.Contains(cp)) return;
            ControlPoints.Add(cp);
            cp.Connection = this;
        }

        public List<CurvySplineSegment> OtherControlPoints(CurvySplineSegment source) => ControlPoints.Where(c => c != source).ToList();
    }

    public class CurvySplineMoveEventArgs
    {
        public MonoBehaviour Sender;
        public CurvySplineSegment ControlPoint;
        public CurvySpline Spline;
        public float TF;

        /// <summary>
        /// The heading argument is ignored here, while Curvy uses it to choose the direction of
        /// travel on the followed spline; this stub only copies that spline and the control point's
        /// TF into the arguments.
        /// </summary>
        public void Follow(CurvySplineSegment controlPoint, ConnectionHeadingEnum heading)
        {
            Spline = controlPoint.Spline;
            TF = controlPoint.TF;
        }

        /// <summary>Degrees between the heading at the reached control point and the way out from another;
        /// out from the last control point of an open spline is backward.</summary>
        public float AngleTo(CurvySplineSegment controlPoint)
        {
            var here = ControlPoint.Spline.GetTangentByDistance(ControlPoint.Distance);
            var spline = controlPoint.Spline;
            var there = spline.GetTangentByDistance(controlPoint.Distance);
            if (!spline.Closed && controlPoint == spline.LastVisibleControlPoint) there = there * -1;
            return Vector3.Angle(here, there);
        }
    }
}

namespace FluffyUnderware.Curvy.Controllers
{
    public class SplineController : MonoBehaviour
    {
        public CurvySpline Spline;
        public float Speed;
        public float InitialPosition;
        public UnityEvent<CurvySplineMoveEventArgs> OnControlPointReached = new UnityEvent<CurvySplineMoveEventArgs>();
        float distance;
        bool playing;

        public float AbsolutePosition { get => distance; set => distance = value; }
        public float RelativePosition { get => distance / Spline.Length; set => distance = value * Spline.Length; }

        public void Play() => playing = true;
        public void Pause() => playing = false;

        /// <summary>Moves Speed x deltaTime, but stops at the first connected control point on the way and reports it.</summary>
        void Update()
        {
            if (!playing || !Spline) return;
            float length = Spline.Length, to = distance + Speed * Time.deltaTime;
            CurvySplineSegment reached = null;
            foreach (var cp in Spline.ControlPoints.Where(c => c.Connection))
            {
                float at = cp.Distance;
                if (Spline.Closed && at <= distance) at += length;
                if (at > distance + 1e-4f && at <= to) { reached = cp; to = at; }
            }
            if (!Spline.Closed && to >= length)
            {
                to = length;
                playing = reached != null;
            }
            distance = Spline.Closed ? to % length : to;
            if (reached != null)
                OnControlPointReached.Invoke(new CurvySplineMoveEventArgs { Sender = this, ControlPoint = reached, Spline = Spline, TF = reached.TF });
            // Only the position is set, whereas Curvy's controller by default also turns the
            // object to face along the spline, so any rotation the car shows comes from elsewhere.
            transform.position = Spline.InterpolateByDistance(distance);
        }
    }
}

namespace FluffyUnderware.Curvy.Generator
{
    public class CurvyCGEventArgs
    {
        public CurvyGenerator Sender;
    }

    public class CurvyGenerator : MonoBehaviour
    {
        public UnityEvent<CurvyCGEventArgs> OnRefresh = new UnityEvent<CurvyCGEventArgs>();
        public bool IsInitialized { get; private set; }

        void Start() { IsInitialized = true; }

        public void Refresh(bool forceUpdate = false) => OnRefresh.Invoke(new CurvyCGEventArgs { Sender = this });
    }
}

namespace FluffyUnderware.Curvy.Generator.Modules
{
    /// <summary>A generator's input: the spline that it builds along. It sits on a child of the generator.</summary>
    public class InputSplinePath : MonoBehaviour
    {
        public CurvySpline Spline;
        public CurvyGenerator Generator => transform.parent.GetComponent<CurvyGenerator>();
        public bool IsInitialized => Generator.IsInitialized;
    }
}
